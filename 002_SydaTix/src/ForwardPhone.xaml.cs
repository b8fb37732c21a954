/*
 * Forwards one extension's phone to a number typed into the window. The constructor stores the
 * extension and name. Window_Loaded applies display settings from the registry and shows the
 * contact's picture and label. SaveButton_Click writes a BEGINFORWARD row to the operations table,
 * logs the action and, when a number was entered, posts a notification message. Each loading step
 * has its own try with an empty catch, so one failing setting does not stop the steps after it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using SydaTix.ClassGlobals;


namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ForwardPhone.xaml
    /// </summary>
    public partial class ForwardPhone : Window
    {
        string ext, name;
        public ForwardPhone(string cext, string cname)
        {
            InitializeComponent();

            ext = cext;
            name = cname;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Screen tracking runs on a background task. The surrounding catch only sees a
                // failure to start the task; an exception thrown inside the task stays in the task
                // and is not rethrown here.
                Task.Factory.StartNew(() =>
                {
                    Version appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Forward Phone", "BOC", "Version: " + appVersion.ToString());
                });
            }
            catch
            { }

            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch
            { }

            try
            {
                bkPanel.Background = Globals.themeBrush;

                // If the stored size cannot be converted, the exception also skips the font family
                // line, because both lines share this try.
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch
            { }

            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                Itempic.ImageSource = Globals.getCachedImageExtended(ext, name, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // Removing "()" drops the brackets when the extension is empty, so the name Lobby
                // with no extension shows as "Lobby " with a trailing space.
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
            }
            catch
            { }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Spaces, dots, brackets and hyphens are stripped from the number, so (555)
                // 123-4567 is stored as 5551234567. Single quotes are doubled so each value stays
                // inside its literal. The row is written even when the box is empty; only the
                // notification below depends on the text.
                Globals.RunSQLScript("insert into operations_table(operation, server, exten, destination) values ('BEGINFORWARD','" + ext.Replace("'", "''") + "','" + ext.Replace("'", "''") + "','" + fwdText.Text.Replace(" ", "").Replace(".", "").Replace("(", "").Replace(")", "").Replace("-", "").Replace("'", "''") + "')", true);

                try
                {
                    Globals.logAction("FORWARD:" + ext + ":" + Globals.fixphone(fwdText.Text), "FORWARD");
                }
                catch
                { }

                if (!String.IsNullOrEmpty(fwdText.Text))
                {
                    var MyExt = BReg.GetKey("Extension");
                    var MyName = Globals.getCachedExt(MyExt).Name;
                    Globals.PMInsertMessage(ext, name, MyExt, MyName, "", "Phone Forwarded", "Your Phone has been forwarded", "From: " + MyName + "(" + MyExt + ")", "", "", "", "BOCFORWARD");
                }

                // Close is inside the try, so any failure above leaves the window open and the
                // error is shown.
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The phone could not be forwarded: " + ex.Message, "Forward Phone", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

     }
}
