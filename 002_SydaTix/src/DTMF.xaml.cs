/*
 * Mirrors a remote phone's screen in this window and forwards key presses to it. A System.Timers
 * timer ticks every 100 ms on a pool thread. When no download is in flight, it fetches a
 * screenshot over HTTP with the stored credentials and decodes it into a frozen bitmap in bm1. It
 * then queues a UI update showing that bitmap and the selected call's state and caller name.
 * Keyboard and button input become key or DTMF names passed to
 * ClassGlobals.Globals.PMInsertMessage. The downloading flag is shared between ticks and the
 * download so that overlapping ticks skip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Net;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using System.Net.Mail;
using System.Net.Mime;
using System.Windows.Media.Animation;
using System.Timers;
using DR;
using WinInterop = System.Windows.Interop;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for DTMF.xaml
    /// </summary>
    public partial class DTMF : Window
    {
        /// <summary>
        /// Elapsed fires on a thread-pool thread rather than the UI thread, so control updates go
        /// through dispatcher.
        /// </summary>
        System.Timers.Timer maintimer = new System.Timers.Timer();

        /// <summary>
        /// Captured in Window_Loaded, which runs on the UI thread, so CurrentDispatcher here is the
        /// window's own dispatcher.
        /// </summary>
        System.Windows.Threading.Dispatcher dispatcher;
        /// <summary>
        /// Holds the latest screenshot; it is replaced only after a successful download, so a
        /// failed download leaves the previous image on screen.
        /// </summary>
        System.Windows.Media.Imaging.BitmapImage bm1;

        /// <summary>
        /// ip is both the host of the screenshot URL and every address argument given to
        /// PMInsertMessage.
        /// </summary>
        private string ip = "", user = "", pw = "";

        /// <summary>
        /// Set true by the timer before downloading and reset false by usewebclient on both success
        /// and failure.
        /// </summary>
        bool downloading = false;
        public DTMF(string cip, string cuser, string cpw)
        {
            InitializeComponent();

            ip = cip;
            user = cuser;
            pw = cpw;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs the tracking call as a background task so loading the window does not wait
                // on it; the surrounding try only covers starting the task.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("DTMF", "BOC", "Version: " + version.ToString());
                });
            }
            catch { }
            try
            {
                // The window stays on top only when the stored AlwaysOnTop value is exactly "1".
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1") { this.Topmost = true; }
            }
            catch { }

            try
            {
                dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                bm1 = new System.Windows.Media.Imaging.BitmapImage();
                // Because the download below runs synchronously inside the tick, a download longer
                // than 100 ms makes later ticks find downloading true and skip.
                maintimer.Interval = 100;
                maintimer.Elapsed += maintimer_Elapsed;
                maintimer.Enabled = true;
            }
            catch { }
        }

        private void maintimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (downloading == false)
                {
                    downloading = true;
                    // Blocks this timer thread until the download finishes or fails, so bm1 is
                    // already updated before the UI update below is queued.
                    usewebclient("http://" + ip + "/CGI/Screenshot", user, pw);
                    Console.WriteLine("Sending Download Reqeust to Phone");
                    dispatcher.BeginInvoke(
                        new ThreadStart(delegate
                        {
                            // Runs later on the UI thread; exceptions thrown there are outside
                            // this method's try.
                            txtCCState.Text = "(" + ClassGlobals.Globals.selectedCall.State + ") " + ClassGlobals.Globals.selectedCall.Calleridname;
                            imagePhone.Source = bm1; //downloaded image
                        }));
                }
                else { Console.WriteLine("Skipping download in progress " + DateTime.Now.ToString()); }
            }
            catch { }
        }

        private void usewebclient(string url, string user, string pw)
        {
            try
            {
                var myNetworkCredential = new NetworkCredential(user, pw);
                var webclient = new WebClient { Credentials = myNetworkCredential };

                // DownloadData throws on network or HTTP errors; the catch below resets
                // downloading so the next tick retries.
                var imgData = webclient.DownloadData(url);
                MemoryStream stream = new MemoryStream(imgData);
                BitmapImage bm = new BitmapImage();

                // OnLoad decodes the whole stream during EndInit, so the image does not depend on
                // the MemoryStream afterwards.
                bm.CacheOption = BitmapCacheOption.OnLoad;
                bm.BeginInit();
                bm.StreamSource = stream;

                bm.EndInit();

                bm1 = new System.Windows.Media.Imaging.BitmapImage();
                bm1 = bm;
                // Freezing lets the UI thread use a bitmap that was created on the timer thread.
                bm1.Freeze();

                downloading = false;
            }
            catch { downloading = false; }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Stopping and disposing prevents further ticks after the window closes; a tick
                // already running can still finish.
                maintimer.Stop();
                maintimer.Dispose();
            }
            catch { }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only numeric keypad digits are mapped; top-row digit keys and * or # keys are
                // ignored here.
                if (e.Key == Key.NumPad0) { sendDTMF("0"); }
                if (e.Key == Key.NumPad1) { sendDTMF("1"); }
                if (e.Key == Key.NumPad2) { sendDTMF("2"); }
                if (e.Key == Key.NumPad3) { sendDTMF("3"); }
                if (e.Key == Key.NumPad4) { sendDTMF("4"); }
                if (e.Key == Key.NumPad5) { sendDTMF("5"); }
                if (e.Key == Key.NumPad6) { sendDTMF("6"); }
                if (e.Key == Key.NumPad7) { sendDTMF("7"); }
                if (e.Key == Key.NumPad8) { sendDTMF("8"); }
                if (e.Key == Key.NumPad9) { sendDTMF("9"); }
            }
            catch { }
        }

        private void sendDTMF(string digits)
        {
            try
            {
                // During a call in state TALK the text goes out as a DTMF message. Otherwise it is
                // turned into a keypad key name with commas removed, for example "1,2," from the
                // dial box becomes "KeyPad12".
                if (ClassGlobals.Globals.selectedCall.State == "TALK")
                {
                    ClassGlobals.Globals.PMInsertMessage(ip, ip, ip, ip, ip, "", digits, "", "", "", "", "DTMF");
                }
                else if (digits == "#")
                {
                    // An exact "#" or "*" outside TALK maps to named keys, since "KeyPad#" would
                    // not match these names.
                    ClassGlobals.Globals.PMInsertMessage(ip, ip, ip, ip, ip, "", "KeyPadPound", "", "", "", "", "KEY");
                }
                else if (digits == "*")
                {
                    ClassGlobals.Globals.PMInsertMessage(ip, ip, ip, ip, ip, "", "KeyPadStar", "", "", "", "", "KEY");
                }
                else
                {
                    ClassGlobals.Globals.PMInsertMessage(ip, ip, ip, ip, ip, "", "KeyPad" + digits.Replace(",", ""), "", "", "", "", "KEY");
                }


            }
            catch { }
        }

        private void sendKEY(string digits)
        {
            try
            {
                // The name is passed unchanged as a KEY message, such as "Line1" or "NavUp".
                ClassGlobals.Globals.PMInsertMessage(ip, ip, ip, ip, ip, "", digits, "", "", "", "", "KEY");
            }
            catch { }
        }

        private void line1Button_Click(object sender, RoutedEventArgs e)
        {
            // Every button shares this handler and is identified by its Name; a name not listed in
            // the switch does nothing.
            Button b = e.OriginalSource as Button;
            if (b == null) { return; }
            string name = b.Name;

            switch (name)
            {
                case "line1Button": sendKEY("Line1"); break;
                case "line2Button": sendKEY("Line2"); break;
                case "line3Button": sendKEY("Line3"); break;
                case "line4Button": sendKEY("Line4"); break;
                case "line5Button": sendKEY("Line5"); break;
                case "line6Button": sendKEY("Line6"); break;
                case "line7Button": sendKEY("Line7"); break;
                case "line8Button": sendKEY("Line8"); break;
                case "soft1Button": sendKEY("Soft1"); break;
                case "soft2Button": sendKEY("Soft2"); break;
                case "soft3Button": sendKEY("Soft3"); break;
                case "soft4Button": sendKEY("Soft4"); break;
                case "soft5Button": sendKEY("Soft5"); break;
                case "vol1Button": sendKEY("VolDwn"); break;
                case "vol2Button": sendKEY("VolUp"); break;
                case "the1Button": sendDTMF("1"); break;
                case "the2Button": sendDTMF("2"); break;
                case "the3Button": sendDTMF("3"); break;
                case "the4Button": sendDTMF("4"); break;
                case "the5Button": sendDTMF("5"); break;
                case "the6Button": sendDTMF("6"); break;
                case "the7Button": sendDTMF("7"); break;
                case "the8Button": sendDTMF("8"); break;
                case "the9Button": sendDTMF("9"); break;
                case "the0Button": sendDTMF("0"); break;
                case "theStarButton": sendDTMF("*"); break;
                case "thePoundButton": sendDTMF("#"); break;
                case "speakerButton": sendKEY("Speaker"); break;
                case "muteButton": sendKEY("Mute"); break;
                case "headsetButton": sendKEY("Headset"); break;
                case "servicesButton": sendKEY("Services"); break;
                case "directoryButton": sendKEY("Directories"); break;
                case "messagesButton": sendKEY("Messages"); break;
                case "settingsButton": sendKEY("Settings"); break;
                case "leftButton": sendKEY("NavLeft"); break;
                case "rightButton": sendKEY("NavRight"); break;
                case "upButton": sendKEY("NavUp"); break;
                case "downButton": sendKEY("NavDwn"); break;
                case "selectButton": sendKEY("NavSelect"); break;
                case "dialButton":
                    {
                        try
                        {
                            if (string.IsNullOrEmpty(txtDialString.Text) == false)
                            {
                                // Interleaves commas after each character, so "5551" becomes
                                // "5,5,5,1," before being handed to sendDTMF as one string.
                                string r = "";
                                char[] chars = txtDialString.Text.ToCharArray();
                                for (int i = 0; i < chars.Length; i++)
                                {
                                    try
                                    {
                                        r = r + chars[i].ToString() + ",";
                                    }
                                    catch { }
                                }
                                // An empty dial box sends nothing, because of the IsNullOrEmpty
                                // check above.
                                sendDTMF(r);
                            }
                        }
                        catch { }
                        break;
                    }
            }
        }
    }
}
