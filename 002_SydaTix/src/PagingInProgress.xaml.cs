using System;
using System.Windows;
using System.Windows.Media;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for PagingInProgress.xaml. The callers send the start message, show this
    /// window modally and send the stop message once it closes, so closing it ends the page.
    /// </summary>
    public partial class PagingInProgress : Window
    {
        string ext, name;

        /// <summary>
        /// ext is empty when a group is paged; name is then the group name.
        /// </summary>
        public PagingInProgress(string cext, string cname)
        {
            InitializeComponent();

            ext = cext;
            name = cname;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Paging In Progress", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
            catch { }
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

                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch
            { }

            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                StopButton.Content = Properties.Resources.lblStopPaging;

                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
                Itempic.ImageSource = Globals.getCachedImageExtended(ext, name, false);
            }
            catch
            { }
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
