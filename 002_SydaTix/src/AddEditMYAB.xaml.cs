/*
 * Dialog that creates a new address book entry or edits an existing one. The constructor only
 * stores the incoming values. Window_Loaded then applies registry display settings, makes sure a
 * row id exists, rebuilds the category list from the in-memory cache and fills the text boxes.
 * Saving works the same in both modes. It deletes any row and cached record carrying the id,
 * cleans the typed values, then adds them back to the cache and inserts them into speeddial_table
 * before closing. Both modes therefore depend on Window_Loaded having run first, because that is
 * what gives a new entry its id.
 */
using System;
using System.Windows;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Telerik.Windows.Controls;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;

namespace SydaTix
{
    public partial class AddEditMYAB : Window
    {
        /// <summary>
        /// These fields hold the constructor's values until save, which overwrites them with the
        /// cleaned input from the text boxes.
        /// </summary>
        string name = "";
        string num = "";
        string cat = "";
        string email = "";
        string notes = "";
        string rowguid = "";

        /// <summary>
        /// Chooses the window title on load and which branch the save handler takes.
        /// </summary>
        bool edit = false;

        /// <summary>
        /// Controls are not touched here. The stored values are copied into them only when the
        /// window loads.
        /// </summary>
        public AddEditMYAB(string cnum, string cname, string ccat, string cemail, string cnotes, string crowguid, bool cedit)
        {
            InitializeComponent();

            num = cnum;
            name = cname;
            cat = ccat;
            email = cemail;
            notes = cnotes;
            rowguid = crowguid;
            edit = cedit;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Screen tracking runs on a background task so loading does not wait on it. The
                // surrounding catch sees only failures to start the task, not exceptions thrown
                // inside it.
                Task.Factory.StartNew(() =>
                {
                    Version v = Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Edit MYAB", "BOC", "Version: " + v);
                });
            }
            catch { }

            try
            {
                // Only the exact value "1" makes the window topmost. Any other value leaves the
                // default.
                if ((ClassGlobals.BReg.GetKey("AlwaysOnTop")) == "1")
                {
                    Topmost = true;
                }
            }
            catch { }

            // The steps below run in order: create an id if the caller passed none, set the title,
            // load categories, select the entry's category, then fill the text boxes. Each step
            // has its own catch, so one failure does not stop the rest.
            try
            {
                //Font
                try
                {
                    // Both font settings share one try, so a size that fails to convert also skips
                    // the font family.
                    FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                    FontFamily = new FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
                }
                catch { }

                //first, create guid if needed
                try
                {
                    //if guid is empty, create new one
                    if (String.IsNullOrEmpty(rowguid)) rowguid = Guid.NewGuid().ToString();
                }
                catch { }

                //is this a new entry or editing existing
                try
                {
                    // Only the title depends on edit here. The fields are filled the same way for
                    // new and existing records.
                    if (edit) Title = SydaTix.Properties.Resources.lblEditRecord;
                    else Title = SydaTix.Properties.Resources.lblNewRecord;
                }
                catch { }

                //second, reload all categories
                loadMyABCategories();

                //third, select proper category
                try
                {
                    // This runs after loadMyABCategories, so it replaces the LastCategory or
                    // first-item selection. It matches only when cat equals one of the title-cased
                    // list entries exactly.
                    if (!String.IsNullOrEmpty(cat)) myabCat.SelectedItem = cat;
                }
                catch { }

                try
                {
                    // These show the values passed to the constructor, which are empty strings for
                    // a blank new record.
                    txtName.Text = name;
                    txtNumber.Text = num;
                    txtEmail.Text = email;
                    txtNotes.Text = notes;
                }
                catch { }
            }
            catch { }
        }

        //ComboBox
        private void loadMyABCategories()
        {
            try
            {
                // Clearing first keeps repeated calls from duplicating entries.
                myabCat.Items.Clear();

                // Records are sorted by raw category, then title-cased and deduplicated. For
                // example, "sales" and "Sales" both become "Sales" and appear once, while "SALES"
                // stays as it is, because ToTitleCase leaves all-uppercase words alone.
                var itemSource = ClassGlobals.Globals.cdMyAB.OrderBy(p => p.Category);

                foreach (ClassGlobals.Globals.cacheAB record in itemSource)
                {
                    try
                    {
                        // A record whose category makes ToTitleCase throw is skipped by the inner
                        // catch. The loop continues.
                        string category = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(record.Category);
                        if (!myabCat.Items.Contains(category))
                        {
                            myabCat.Items.Add(category);
                        }
                    }
                    catch { }
                }

                //set to last category
                if (!String.IsNullOrEmpty(ClassGlobals.BReg.GetKey("LastCategory")))
                {
                    // The stored name becomes the selection only if it matches a loaded entry.
                    try { myabCat.SelectedItem = ClassGlobals.BReg.GetKey("LastCategory"); }
                    catch { }
                }
                else //first in source
                {
                    // This falls back to the first category in sorted order.
                    try { myabCat.SelectedIndex = 0; }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Name and number are both required. Each branch removes the row and cached record with
        /// this rowguid, then adds back one record built from the text boxes. An edit is therefore
        /// a replace by id, and a new entry overwrites any row that happens to share its id.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Editing keeps the existing rowguid, so the replacement row takes over the
                // original's identity.
                if (edit)
                {
                    //don't delete entry unless we have a valid number and name to save
                    if (!String.IsNullOrEmpty(txtNumber.Text) && !String.IsNullOrEmpty(txtName.Text))
                    {
                        // remove from database
                        ClassGlobals.Globals.RunSQLScript("delete from speeddial_table where rowguid='" + rowguid + "'", true);

                        // remove from cache
                        ClassGlobals.Globals.cdMyAB.RemoveAll(item => (item.Rowguid == rowguid));

                        //gather input
                        num = txtNumber.Text;
                        // Values are re-read from the text boxes, so the constructor's copies are
                        // discarded.
                        name = txtName.Text;
                        email = txtEmail.Text;
                        notes = txtNotes.Text;

                        //gather new or existing category
                        if (!String.IsNullOrEmpty(txtCategory.Text))
                        {
                            // A typed category wins over the combo box selection. Apostrophes are
                            // stripped because every value is placed inside single-quoted literals
                            // in the SQL text.
                            cat = txtCategory.Text.Replace("'", "");
                        }
                        else if (myabCat.SelectedItem != null)
                        {
                            // If neither source gives a category, cat keeps the value passed to
                            // the constructor. It falls back to "Misc" only if that value is
                            // empty.
                            cat = myabCat.SelectedItem.ToString();
                        }

                        //clean up
                        num = num.Replace("'", "");
                        // Removing apostrophes changes stored text. For example, "O'Neil" is saved
                        // as "ONeil".
                        name = name.Replace("'", "");
                        email = email.Replace("'", "");
                        notes = notes.Replace("'", "");
                        try
                        {
                            // Title-casing normalizes stored text: "john smith" becomes "John
                            // Smith", and a typed category matches the title-cased entries the
                            // list builds.
                            name = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name);
                            cat = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cat);
                        }
                        catch { }

                        //make sure we always have a category
                        if (String.IsNullOrEmpty(cat)) cat = "Misc";

                        //refresh cache
                        ClassGlobals.Globals.cdMyAB.Add(new ClassGlobals.Globals.cacheAB(num, name, cat, email, notes, rowguid, ClassGlobals.Globals.getCachedImageExtended(num, name, ClassGlobals.Globals.smallImages)));

                        //run sql query to save to database
                        ClassGlobals.Globals.RunSQLScript("insert into speeddial_table(rowguid,exten,number,category,name,notes,email) values ('" + rowguid + "','" + ClassGlobals.BReg.GetKey("Extension") + "','" + num + "','" + cat + "','" + name + "','" + notes + "','" + email + "')", true);

                        //close window
                        this.Close();
                    }
                    else
                    {
                        // Nothing has been deleted at this point, and the window stays open for
                        // correction.
                        MessageBox.Show(this, SydaTix.Properties.Resources.lblNameNumberRequired);
                    }
                }
                else //new entry
                {

                    //protect from add button when adding new record
                    if (!String.IsNullOrEmpty(txtNumber.Text) && !String.IsNullOrEmpty(txtName.Text))
                    {
                        //we don't have an edit case so make sure our rowguid is unused by deleting
                        //remove from database
                        ClassGlobals.Globals.RunSQLScript("delete from speeddial_table where rowguid='" + rowguid + "'", true);

                        // remove from cache
                        ClassGlobals.Globals.cdMyAB.RemoveAll(item => (item.Rowguid == rowguid));

                        //gather input
                        num = txtNumber.Text;
                        // A new entry uses the id created in Window_Loaded.
                        name = txtName.Text;
                        email = txtEmail.Text;
                        notes = txtNotes.Text;

                        if (!String.IsNullOrEmpty(txtCategory.Text))
                        {
                            cat = txtCategory.Text.Replace("'", "");
                        }
                        else
                        {
                            // Unlike the edit branch, this requires a selection. A null
                            // SelectedItem throws, and the outer catch then highlights txtCategory
                            // so a category can be typed.
                            cat = myabCat.SelectedItem.ToString();
                        }

                        try
                        {
                            // Here title-casing runs before apostrophes are stripped. For
                            // "o'neil", ToTitleCase gives "O'neil", which becomes "Oneil". The
                            // edit branch strips first and reaches the same result.
                            cat = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cat);
                            name = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name);
                        }
                        catch { }

                        //clean up
                        num = num.Replace("'", "");
                        // Stripping apostrophes keeps the single-quoted SQL literals below intact.
                        name = name.Replace("'", "");
                        email = email.Replace("'", "");
                        notes = notes.Replace("'", "");

                        //make sure we always have a category
                        if (String.IsNullOrEmpty(cat)) cat = "Misc";

                        //refresh cache
                        ClassGlobals.Globals.cdMyAB.Add(new ClassGlobals.Globals.cacheAB(num, name, cat, email, notes, rowguid, ClassGlobals.Globals.getCachedImageExtended(num, name, ClassGlobals.Globals.smallImages)));

                        //run sql query to save to database
                        ClassGlobals.Globals.RunSQLScript("insert into speeddial_table(rowguid,exten,number,category,name,notes,email) values ('" + rowguid + "','" + ClassGlobals.BReg.GetKey("Extension") + "','" + num + "','" + cat + "','" + name + "','" + notes + "','" + email + "')", true);

                        //close window
                        this.Close();
                    }
                    else
                    {
                        // This is the same message as in the edit branch. No database or cache
                        // change has happened yet.
                        MessageBox.Show(this, SydaTix.Properties.Resources.lblNameNumberRequired);
                    }
                }
            }
            catch
            {
                // Any exception during save ends up here. Instead of closing, the window marks the
                // category box red and focuses it.
                txtCategory.Background = Brushes.Red;
                txtCategory.Focus();
            }
        }
    }
}
