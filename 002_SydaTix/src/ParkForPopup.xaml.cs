using System;
using System.Windows;
using System.Windows.Media;
using SydaTix.ClassCustom;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ParkForPopup.xaml. Shown once for a call parked for this console's
    /// own extension; Pick Up dials the park slot, as a double-click on the parking lot does.
    /// </summary>
    public partial class ParkForPopup : Window
    {
        parkData park;

        public ParkForPopup(parkData cpark)
        {
            InitializeComponent();

            park = cpark;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Park For Popup", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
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
                this.Title = Properties.Resources.lblParkFor;

                Itempic.ImageSource = park.Calleridpic;
                Itemtext.Text = (park.Calleridname + " (" + park.Callerid + ")").Replace("()", "");
                parkedbyText.Text = Properties.Resources.lblParkedBy + ": " + park.Parkedby;
                slotText.Text = Properties.Resources.lblParkPos + ": " + park.Slot;
            }
            catch
            { }
        }

        private void PickupButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(park.Slot))
                {
                    if (Globals.ConnectionType == "TAPI")
                        Globals.makecall(park.Slot);
                    else
                        Globals.SocketmakeCall(park.Slot);
                }
                this.Close();
            }
            catch
            { }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
