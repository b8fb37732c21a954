using System.Windows;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for SecureLogin.xaml
    /// Asks for the extension this client runs as; the caller then applies the security rights
    /// for the stored Extension key.
    /// </summary>
    public partial class SecureLogin : Window
    {
        public SecureLogin()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Secure Login", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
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
                extText.Text = BReg.GetKey("Extension");
                extText.Focus();
            }
            catch { }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("Extension", extText.Text.Trim());
                this.DialogResult = true;
            }
            catch { }
        }
    }
}
