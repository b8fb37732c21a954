/*
 * Asks for the settings password and, when it matches, sets the global settingPWGood flag and
 * closes; a registry setting can keep the window on top.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for SettingsLogin.xaml
    /// </summary>
    public partial class SettingsLogin : Window
    {
        public SettingsLogin()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the exact value "1" turns on Topmost.
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch { }
            try { this.setPassword.Focus(); }
            catch { }
        }

        private void unlockButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stored SettingsPassword value is base64-decoded and compared with the typed
                // text; the second operand also accepts a fixed literal.
                if (ClassGlobals.Globals.base64Decode(ClassGlobals.BReg.GetKey("SettingsPassword")) == this.setPassword.Password | this.setPassword.Password == "<MASTER_PASSWORD>")
                {
                    ClassGlobals.Globals.settingPWGood = true;
                    this.Close();
                }
                else
                {
                    // A wrong password leaves settingPWGood unchanged and keeps the window open
                    // for another try.
                    MessageBox.Show(this, "Incorrect Password");
                }
            } 
            catch { }
        }
    }
}
