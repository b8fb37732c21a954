/*
 * Shows the active calls of one extension, passed in as turi, in a window that refreshes itself.
 * On load it adds the extension to openBAUsers, restores the saved size and position from the
 * "BACallsLoc" key, sets the title and picture from cached directory data, and starts a
 * three-second timer. Each tick rebuilds the call list from allCalls on the UI dispatcher. On
 * closing it saves the geometry, removes the extension from openBAUsers and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SydaTix.ClassGlobals;
using static SydaTix.ClassGlobals.Globals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for BAUserCalls.xaml
    /// </summary>
    public partial class BAUserCalls : Window
    {
        /// <summary>
        /// Set while mTimer_Elapsed runs; a tick that finds it set returns at once.
        /// </summary>
        bool loading = false;
        /// <summary>
        /// Extension this window shows; compared with each call's Extension and used as the entry
        /// in openBAUsers.
        /// </summary>
        string uri = "";
        string ip = "";
        /// <summary>
        /// Icons are loaded once and shared by every row; only TALK, RING and HOLD states get an
        /// icon below.
        /// </summary>
        BitmapImage iconPhoneRing = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonering-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneTalk = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonetalk-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneOffline = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneoffline-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneHold = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonehold-large.png", UriKind.RelativeOrAbsolute));
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so UI updates go through d.
        /// </summary>
        Timer mTimer = new Timer();
        Dispatcher d = Application.Current.Dispatcher;
        public BAUserCalls(string turi)
        {
            uri = turi;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("BA Calls", "BOC", "Version: " + version.ToString());
                });
            }
            catch
            {
                // Placed to avoid crashing Console because Google Analytics failed for some reason.
            }
            try
            {
                openBAUsers.Add(uri);
            }
            catch { }
            try
            {
                // Expected format is "height,width,top,left" in invariant culture, e.g.
                // "600,400,100,200" gives Height 600, Width 400, Top 100, Left 200; a missing or
                // short value throws and the XAML defaults stay.
                string[] loc = BReg.GetKey("BACallsLoc").Split(',');
                Height = Convert.ToDouble(loc[0], CultureInfo.InvariantCulture);
                Width = Convert.ToDouble(loc[1], CultureInfo.InvariantCulture);
                this.Top = Convert.ToDouble(loc[2], CultureInfo.InvariantCulture);
                this.Left = Convert.ToDouble(loc[3], CultureInfo.InvariantCulture);
            }
            catch { }
            try
            {
                // If the cache lookup fails, the title, name and picture keep their XAML values.
                string name = getCacheADfromExt(uri).Name;
                this.Title = name + "'s Active Calls";
                userName.Text = this.Title;
                Itempic.ImageSource = getCachedImageExtended(uri, name, false);
            }
            catch { }
            try
            {
                mTimer.Interval = 3000;
                mTimer.Elapsed += mTimer_Elapsed;
                mTimer.Start();
            }
            catch { }
            try
            {
                // Runs one refresh now, so the list fills without waiting for the first 3000 ms
                // tick; the handler ignores its arguments.
                mTimer_Elapsed(null, null);
            }
            catch { }
        }

        private void mTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (loading)
            {
                return;
            }
            loading = true;
            ip = getBAIPAddress(uri);
            // A new list is built each tick and becomes the whole ItemsSource, replacing the
            // previous rows rather than updating them.
            List<BACallsControl> userCalls = new List<BACallsControl>();
            // Queued at ApplicationIdle, so it runs after higher-priority UI work has finished.
            d.BeginInvoke(new Action(delegate
            {
                foreach (CallsClass item in allCalls)
                {
                    try
                    {
                        // Matches by exact, case-sensitive string equality with the window's
                        // extension.
                        if (item.Extension == uri)
                        {
                            BACallsControl bc = new BACallsControl();
                            bc.cid = item.Callerid;
                            bc.cidname = item.Calleridname;
                            bc.time = item.Seconds;
                            bc.state = item.State;
                            bc.channel = item.Channel;
                            bc.lyncSource = bc.cid;
                            bc.callSource = uri;
                            // State is upper-cased, so "talk" and "Talk" both match; a null State
                            // throws and the catch drops just that call.
                            if (item.State.ToUpper() == "TALK")
                            {
                                bc.statusIcon.Source = iconPhoneTalk;
                                bc.statusIcon.ToolTip = "Talking";
                            }
                            if (item.State.ToUpper() == "RING")
                            {
                                bc.statusIcon.Source = iconPhoneRing;
                                bc.statusIcon.ToolTip = "Ringing";
                            }
                            if (item.State.ToUpper() == "HOLD")
                            {
                                bc.statusIcon.Source = iconPhoneHold;
                                bc.statusIcon.ToolTip = "On Hold";
                            }
                            userCalls.Add(bc);
                        }
                    }
                    catch { }
                }
                callsList.ItemsSource = userCalls;
            }), DispatcherPriority.ApplicationIdle, null);
            // Cleared as soon as the work is queued, not when the dispatcher has run it.
            loading = false;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                try
                {
                    // Written in the same height, width, top, left order that Window_Loaded reads
                    // back.
                    string loc = Height.ToString(CultureInfo.InvariantCulture) + "," + Width.ToString(CultureInfo.InvariantCulture) + "," + Top.ToString(CultureInfo.InvariantCulture) + "," + Left.ToString(CultureInfo.InvariantCulture);
                    BReg.SetKey("BACallsLoc", loc);
                }
                catch { }
                openBAUsers.Remove(uri);
                // The timer is stopped and disposed so no further ticks reach a closed window.
                mTimer.Stop();
                mTimer.Dispose();
            }
            catch { }
        }
    }
}
