using System;
using System.Windows;
using System.Windows.Media;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for PopScript.xaml
    /// Shows the script text popped for a call channel.
    /// </summary>
    public partial class PopScript : Window
    {
        string channel, script;

        public PopScript(string cchannel, string cscript)
        {
            InitializeComponent();

            channel = cchannel;
            script = cscript;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Pop Script", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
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
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch { }
            try
            {
                this.Title = "Script - " + channel;
                scriptText.Text = script;
            }
            catch { }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
