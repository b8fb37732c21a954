using System;
using System.Windows;
using System.Windows.Media;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// Edits the connection and phone registry keys; OK writes them back, Cancel leaves them.
    /// </summary>
    public partial class Settings : Window
    {
        public Settings()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Settings", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
            catch { }
            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch { }
            try
            {
                bkPanel.Background = Globals.themeBrush;
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch { }
            try
            {
                serverIPText.Text = BReg.GetKey("ServerIP");
                sqlPortText.Text = BReg.GetKey("SQLPort");
                integratedCheck.IsChecked = BReg.GetKey("SQLIntegratedSecurity") == "1";
                serverUserText.Text = BReg.GetKey("ServerUser");
                serverPassword.Password = Globals.base64Decode(BReg.GetKey("ServerPassword"));
                extensionText.Text = BReg.GetKey("Extension");
                extensionNameText.Text = BReg.GetKey("ExtensionName");
                myPhoneText.Text = BReg.GetKey("MyPhone");
            }
            catch { }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("ServerIP", serverIPText.Text.Trim());
                BReg.SetKey("SQLPort", sqlPortText.Text.Trim());
                BReg.SetKey("SQLIntegratedSecurity", integratedCheck.IsChecked == true ? "1" : "0");
                BReg.SetKey("ServerUser", serverUserText.Text.Trim());
                BReg.SetKey("ServerPassword", Globals.base64Encode(serverPassword.Password));
                BReg.SetKey("Extension", extensionText.Text.Trim());
                BReg.SetKey("ExtensionName", extensionNameText.Text.Trim());
                BReg.SetKey("MyPhone", myPhoneText.Text.Trim());
                BReg.buildSQLConnectionString(BReg.GetKey("ServerIP"));
                this.DialogResult = true;
            }
            catch { }
        }
    }
}
