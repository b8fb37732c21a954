using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for HuntStatus.xaml
    /// Lists the extensions that are logged in or out of hunt groups, from Globals.hlogin and
    /// Globals.hlogout.
    /// </summary>
    public partial class HuntStatus : Window
    {
        public HuntStatus()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Hunt Status", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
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
            loadStatus();
        }

        private void loadStatus()
        {
            try
            {
                huntLV.ItemsSource = (from p in Globals.cdExt
                                      where Globals.hlogin.Contains(p.Ext) || Globals.hlogout.Contains(p.Ext)
                                      orderby p.Order ascending
                                      select new
                                      {
                                          Ext = p.Ext,
                                          Name = p.Name,
                                          Status = Globals.hlogin.Contains(p.Ext) && Globals.hlogout.Contains(p.Ext) ? "In/Out"
                                                 : Globals.hlogin.Contains(p.Ext) ? "In" : "Out"
                                      }).ToList();
            }
            catch { }
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            try { Globals.loadHlogStatus(); } catch { }
            loadStatus();
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
