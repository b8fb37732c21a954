/*
 * Window for viewing and editing two sets of notes about one item, identified by the ext and name
 * passed to the constructor. Shared notes are stored in notes_table by ext, and personal notes in
 * pnotes_table keyed by both the user's own Extension setting and ext. On load it fills both boxes
 * from the in-memory lists arrayNotes and arrayPNotes, applies theme and font settings, and
 * reports the screen view on a background task. Saving replaces each stored note by deleting its
 * row and inserting the current text, drops matching entries from the lists, and closes the window
 * only if every script reported success.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for EditNotes.xaml
    /// </summary>
    public partial class EditNotes : Window
    {
        public EditNotes(string cext,string cname)
        {
            this.InitializeComponent();
            ext = cext;
            name = cname;
        }

        /// <summary>
        /// Both are set once by the constructor; ext is the key used for both note tables, the
        /// lookups and the image, while name is only shown.
        /// </summary>
        string ext = "";
        string name = "";

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    Version myVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Edit Notes", "BOC", "Version: " + myVersion.ToString());
                });
            }
            catch { }
            try
            {
                // With AlwaysOnTop set to 1 the window stays above others; otherwise, after half a
                // second on a worker thread, the dispatcher turns Topmost on and straight off,
                // which raises the window once without pinning it.
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    Topmost = true;
                }
                else
                {
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(500);
                        this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                        {
                            Topmost = true;
                            Topmost = false;
                        }));
                    });
                }
            }
            catch { }
            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                // A setting that does not convert to a number throws here and, because it shares
                // this try, also skips the font family line.
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new System.Windows.Media.FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch { }
            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // Removing "()" drops the parentheses when ext is empty: name Bob with ext 201
                // shows "Bob (201)", and with an empty ext shows "Bob ".
                Itemtext.Text = (name + " (" + ext + ")").Replace("()","");
                notesText.Text = getNotes(ext);
                pnotesText.Text = getPNotes(ext);
            }
            catch { }
            try
            {
            notesText.Focus();
            }
            catch { }
            
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each script is chained with &&, so once one reports failure the later ones in
                // this method are not run and the window stays open.
                bool saved = true;
                try
                {
                    string justsaved = "insert into notes_table(ext,notes) values ('" + SqlText(ext) + "','" + SqlText(notesText.Text) + "')";                    
                    // Any existing shared note for ext is removed first so the insert leaves at
                    // most one row per ext.
                    saved = saved && ClassGlobals.Globals.RunSQLScript("delete from notes_table where ext='" + SqlText(ext) + "'", true);
                    try
                    {
                        ClassGlobals.Globals.arrayNotes.RemoveAll(item => item.Ext == ext);
                    }
                    catch { }
                    // An empty box stores no row, leaving the note deleted.
                    if (!string.IsNullOrEmpty(notesText.Text))
                    {
                        saved = saved && ClassGlobals.Globals.RunSQLScript(justsaved, true);
                    }
                    else
                    {
                        saved = saved && ClassGlobals.Globals.RunSQLScript("delete from notes_table where ext='" + SqlText(ext) + "'", true);
                    }
                }
                catch { }
                try
                {
                    // Personal notes are keyed by this user's Extension setting plus ext, so each
                    // user keeps a separate note for the same item.
                    string justsaved = "insert into pnotes_table(myext,ext,notes) values ('" + SqlText(ClassGlobals.BReg.GetKey("Extension")) + "','" + SqlText(ext) + "','" + SqlText(pnotesText.Text) + "')";
                    saved = saved && ClassGlobals.Globals.RunSQLScript("delete from pnotes_table where ext='" + SqlText(ext) + "' and myext='" + SqlText(ClassGlobals.BReg.GetKey("Extension")) + "'", true);
                    try
                    {
                        ClassGlobals.Globals.arrayPNotes.RemoveAll(item => item.Ext == ext);
                    }
                    catch { }
                    if (!string.IsNullOrEmpty(pnotesText.Text))
                    {
                        saved = saved && ClassGlobals.Globals.RunSQLScript(justsaved, true);
                    }
                    else
                    {
                        saved = saved && ClassGlobals.Globals.RunSQLScript("delete from pnotes_table where ext='" + SqlText(ext) + "' and myext='" + SqlText(ClassGlobals.BReg.GetKey("Extension")) + "'", true);
                    }
                }
                catch { }
                // On failure the message is shown and the window is kept open so the save can be
                // tried again.
                if (!saved) { MessageBox.Show(this, Properties.Resources.lblSQLFail); return; }
                this.Close();
            }
            catch { }
        }
        private string getNotes(string ext)
        {
            string retval = "";
            ClassGlobals.Globals.UserNotes userNotes = null;
            try
            {
                // Reads the in-memory list, not the database; the first entry matching ext wins,
                // and no match or an error yields an empty string.
                userNotes = ClassGlobals.Globals.arrayNotes.FirstOrDefault(r => r.Ext == ext);
                if (userNotes != null)
                {
                    retval = userNotes.Notes;
                }
            }
            catch 
            {
                retval = "";
            }
            return retval;
        }
        /// <summary>
        /// Same lookup as getNotes, against the personal notes list.
        /// </summary>
        private string getPNotes(string ext)
        {
            string retval = "";
            ClassGlobals.Globals.UserNotes userNotes = null;
            try
            {
                userNotes = ClassGlobals.Globals.arrayPNotes.FirstOrDefault(r => r.Ext == ext);
                if (userNotes != null)
                {
                    retval = userNotes.Notes;
                }
            }
            catch
            {
                retval = "";
            }
            return retval;
        }

        /// <summary>
        /// Only empties the boxes; nothing is stored until Save is clicked, and saving with both
        /// boxes empty deletes both notes.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                notesText.Text = "";
                notesText.Focus();
                pnotesText.Text = "";
            }
            catch { }
        }
    }
    
}
