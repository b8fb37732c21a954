/*
 * Shows a window with a map pinned at the caller's location. The constructor keeps the caller
 * number and name. When the window loads, one background task reports the screen and another
 * fetches a comma-separated geo line for the number. The parsed place, latitude and longitude go
 * back to the UI thread through the captured dispatcher, which sets the caption, adds a pin,
 * centres and zooms the map, and sets the title. Each activation moves the window to the
 * bottom-right corner of the work area.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Windows.Controls.Map;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MapCall.xaml
    /// </summary>
    public partial class MapCall : Window
    {
        /// <summary>
        /// Caller number as passed in; a leading '+' is trimmed before it is used in the geo
        /// lookup.
        /// </summary>
        string cid = "";
        string cidname = "";
        /// <summary>
        /// UI-thread dispatcher captured in Window_Loaded; the lookup task needs it because WPF
        /// controls may only be touched from the thread that created them.
        /// </summary>
        Dispatcher dispatcher;
        public MapCall(string cid1, string cidn1)
        {
            cid = cid1;
            cidname = cidn1;
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() => {
                    var v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Map Call", "BOC", "Version: " + v.ToString());
                });

            }
            catch { }
            dispatcher = Dispatcher.CurrentDispatcher;
            // These are written by the lookup task before it queues the UI delegate and then read
            // by that delegate; if the lookup or parsing fails they stay empty.
            string location = "";
            string lat = "";
            string longi = "";
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    try
                    {
                        // Only the first line of the response is used.
                        string[] geoLines = DR.Dlib.GetPageContent("https://reseller.example/bocreseller/GetGEOFromNum.aspx?phone=" + cid.TrimStart(new char[] { '+' })).Split(new char[] { '\n' });
                        var geoLine = geoLines[0];

                        // Fields are latitude, longitude and place name, so "51.5,-0.12,London"
                        // gives lat "51.5", longi "-0.12" and location "London".
                        location = geoLine.Split(new char[] { ',' })[2];
                        lat = geoLine.Split(new char[] { ',' })[0];
                        longi = geoLine.Split(new char[] { ',' })[1];
                    }
                    catch { }

                    try
                    {
                        // Write from thread
                        dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                        {
                            try
                            {
                                cidText.Text = cid + " - " + cidname + " - " + location;
                                // Invariant culture makes a dot the decimal separator whatever the
                                // user's locale.
                                Location location1 = new Location(Convert.ToDouble (lat, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble (longi, System.Globalization.CultureInfo.InvariantCulture));
                                MapPinPoint pin = new MapPinPoint();
                                pin.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Images/glymph-large.png", UriKind.RelativeOrAbsolute));
                                // Each hyphen becomes a line break, so number, name and place sit
                                // on separate lines of the pin label and balloon.
                                pin.Text = cidText.Text.Replace("-", "\r\n");
                                pin.Foreground = System.Windows.Media.Brushes.Red;
                                pin.FontSize = 8;
                                pin.FontWeight = FontWeights.Bold;
                                pin.BalloonData = cidText.Text.Replace("-", "\r\n");
                                
                                MapLayer.SetLocation(pin, location1);
                                // The pin's scale has no upper limit, and its base zoom level
                                // matches the 10 the map is set to below.
                                MapLayer.SetMaxScale(pin,double.PositiveInfinity);
                                MapLayer.SetBaseZoomLevel(pin,10);
                                
                                iLayer.Items.Add(pin);
                                rMap.Center = location1;
                                rMap.ZoomLevel = 10;
                                this.Title = location;
                            }
                            catch { }
                        }), null);
                    }
                    catch { }
                }
                catch { }
            });
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // This runs on every activation, so the window returns to this corner whenever it
            // regains focus; it uses the primary screen's work area, which excludes the taskbar.
            try
            {

                // Get the working area of the primary screen.
                Rect workingArea = System.Windows.SystemParameters.WorkArea;

                // Align the window's right edge with the work area's right edge.
                this.Left = workingArea.Right - this.Width;

                // Align the window's bottom edge with the work area's bottom edge.
                this.Top = workingArea.Bottom - this.Height;
            }
            catch { }
        }
    }
}
