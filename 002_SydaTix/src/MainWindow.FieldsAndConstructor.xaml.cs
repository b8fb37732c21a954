/*
 * Declares the main window's instance state and its constructor. The fields hold one object per
 * data collection (extension groups, extensions, calls, parks and the others), the currently
 * selected item of each kind, a lock object per collection, search settings, performance counters,
 * timers, and preloaded large and small status icons. The constructor first sets the resource
 * culture from the current UI culture. It then enables TLS 1.0, 1.1 and 1.2 for the process and
 * replaces the culture with the one named under the key OV-LANG when that value is present. Last,
 * it builds the XAML tree, reporting any load failure in message boxes instead of letting it
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using SydaTix.ClassCustom;
using SydaTix.ClassGlobals;
using Telerik.Windows.Controls;
using System.Diagnostics;
using System.Threading;
using System.Reflection;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Privates //---------------------------
        private statusBarData sbDataLive = new statusBarData();
        private selectedUserData selUD = new selectedUserData();
        private egClass myExtGroups = new egClass();
        private loClass myLO = new loClass();
        private extClass myExt = new extClass();
        private mycallClass myCalls = new mycallClass();
        private extData myInfo = new extData();
        private parkClass myPark = new parkClass();
        /// <summary>
        /// The selected call starts as a placeholder of empty strings with "IDLE" as the sixth
        /// argument. Code that reads the selection before the user picks a call therefore gets an
        /// idle, empty call rather than null.
        /// </summary>
        private Globals.CallsClass mySelectedCall = new Globals.CallsClass("", "", "", "", "", "IDLE", "", "", "", "", "", "", "");
        /// <summary>
        /// The selected extension starts as a placeholder of empty strings with 0 as the fifth
        /// argument, so it is never null before a real selection.
        /// </summary>
        private Globals.cacheExt mySelectedExt = new Globals.cacheExt("", "", "", "", 0, "", "", "");
        private parkData mySelectedPark = new parkData();
        private loData mySelectedLO = new loData();
        /// <summary>
        /// The address book selections start as empty-string placeholders whose last argument is
        /// null; only that last argument can be null here.
        /// </summary>
        private Globals.cacheAB myselectedAB = new Globals.cacheAB("", "", "", "", "", "", null);
        private Globals.cachGlobalAB myselectedGlobal = new Globals.cachGlobalAB("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null);

        /// <summary>
        /// Reads total processor time across all processors. A rate counter like this returns 0 on
        /// its first NextValue call, so a useful reading needs a second sample after some interval.
        /// As a field initializer it runs before the constructor body and outside its try blocks.
        /// </summary>
        private PerformanceCounter theCPUCounter = new PerformanceCounter
        (
            "Processor",
            "% Processor Time",
            "_Total"
        );
        /// <summary>
        /// Available physical memory in megabytes. This is an instantaneous counter, so a single
        /// read gives a usable value.
        /// </summary>
        private PerformanceCounter theMemCounter = new PerformanceCounter("Memory", "Available MBytes");
        /// <summary>
        /// Version of the executing assembly, read once when the window is created.
        /// </summary>
        private Version ver = Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>
        /// One lock object per collection field above, so code can synchronize on one collection
        /// without blocking the others. They are readonly so the monitor target cannot be swapped
        /// while held.
        /// </summary>
        private readonly object _egLock = new object();
        private readonly object _loLock = new object();
        private readonly object _extLock = new object();
        private readonly object _mycallLock = new object();
        private readonly object _parkLock = new object();

        /// <summary>
        /// BrushConverter returns a SolidColorBrush for a named color, which is what makes these
        /// casts succeed.
        /// </summary>
        private SolidColorBrush DGBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("DimGray");
        private SolidColorBrush WHBrush = (SolidColorBrush)new BrushConverter().ConvertFromString("White");

        /// <summary>
        /// Search defaults are a global search with an empty search string, over the extension
        /// group "All" of type "GLOBAL".
        /// </summary>
        private bool SearchGlobal = true;
        private string SearchString = "";
        private string SelectedEG = "All";
        private string SelectedEGType = "GLOBAL";

        /// <summary>
        /// Two delay values, 250 and 260; the second is 10 larger than the first.
        /// </summary>
        private int searchSleep = 250;
        private int searchSleepwait = 260;

        /// <summary>
        /// Sorts by the Content property in ascending order.
        /// </summary>
        private System.ComponentModel.SortDescription sd = new System.ComponentModel.SortDescription("Content", System.ComponentModel.ListSortDirection.Ascending);

        private Point startPoint = new Point(0, 0);

        /// <summary>
        /// Telerik manager that displays desktop alert popups for this window.
        /// </summary>
        RadDesktopAlertManager manager = new RadDesktopAlertManager();

        /// <summary>
        /// Each icon is loaded from a pack URI into the application's resources, mostly as small
        /// and large pairs. These images are not frozen, so they belong to the thread that
        /// constructs the window.
        /// </summary>
        BitmapImage iconPhoneIdleSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneidle-small2.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneIdle = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneidle-large2.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneRingSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonering-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneRing = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonering-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneTalkSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonetalk-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneTalk = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonetalk-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneOfflineSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneoffline-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneOffline = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneoffline-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneHoldSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonehold-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneHold = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonehold-large.png", UriKind.RelativeOrAbsolute));
        /// <summary>
        /// Unlike the other phone icons, the pending icon sits in the Images root rather than
        /// Images/Status, and it comes in a small size only.
        /// </summary>
        BitmapImage iconPending = new BitmapImage(new Uri("pack://application:,,,/Images/pending-small.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconStatusAway = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusaway-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusBocFwd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusbocfwd-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusOnCall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusoncall-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusOut = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusout-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusPhoneDnd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonednd-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusPhoneFwd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonefwd-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusDnd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusdnd-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusIn = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusin-large.png", UriKind.RelativeOrAbsolute));
        /// <summary>
        /// The alert icons also come from the Images root, not the Status folder.
        /// </summary>
        BitmapImage iconStatusAlert = new BitmapImage(new Uri("pack://application:,,,/Images/alert-large.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconStatusAwaySmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusaway-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusBocFwdSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusbocfwd-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusOnCallSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusoncall-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusOutSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusout-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusPhoneDndSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonednd-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusPhoneFwdSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonefwd-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusDndSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusdnd-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconStatusAlertSmall = new BitmapImage(new Uri("pack://application:,,,/Images/alert-small.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconHuntIn = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntin-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconHuntOut = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntout-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconHuntBoth = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntboth-large.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconHuntInSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntin-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconHuntOutSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntout-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconHuntBothSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntboth-small.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconChatAvailable = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatavailable-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconChatAway = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chataway-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconChatDnd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatdnd-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconChatOffline = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatoffline-large.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconChatAvailableSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatavailable-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconChatAwaySmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chataway-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconChatDndSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatdnd-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconChatOfflineSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatoffline-small.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconVMSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/vm-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconVM = new BitmapImage(new Uri("pack://application:,,,/Images/Status/vm-large.png", UriKind.RelativeOrAbsolute));

        BitmapImage iconNotesSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/editnotes-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconNotes = new BitmapImage(new Uri("pack://application:,,,/Images/Status/editnotes-large.png", UriKind.RelativeOrAbsolute));

        /// <summary>
        /// These three icons exist only in the small size.
        /// </summary>
        BitmapImage iconLOcellphone = new BitmapImage(new Uri("pack://application:,,,/Images/Status/locellphone-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconLOconf = new BitmapImage(new Uri("pack://application:,,,/Images/Status/loconf-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconLOmeetme = new BitmapImage(new Uri("pack://application:,,,/Images/Status/lomeetme-small.png", UriKind.RelativeOrAbsolute));

        /// <summary>
        /// The good and bad icons reuse the toggle on and toggle off images.
        /// </summary>
        BitmapImage iconGood = new BitmapImage(new Uri("pack://application:,,,/Images/toggle-on.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconBad = new BitmapImage(new Uri("pack://application:,,,/Images/toggle-off.png", UriKind.RelativeOrAbsolute));

        /// <summary>
        /// The timers start with default settings, which is disabled with a 100 ms interval. Their
        /// Elapsed events fire on thread-pool threads, so handlers that touch WPF controls must go
        /// through the Dispatcher.
        /// </summary>
        System.Timers.Timer OneSecondTimer = new System.Timers.Timer();
        System.Timers.Timer MyCallsTimer = new System.Timers.Timer();
        System.Timers.Timer ThirtySecondTimer = new System.Timers.Timer();
        System.Timers.Timer VariableTimer = new System.Timers.Timer();
        /// <summary>
        /// The stopwatch is created stopped and shows zero elapsed time until Start is called.
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();

        private BitmapImage mainIcon = new BitmapImage(new Uri("pack://application:,,,/Images/bocnew-large.png", UriKind.RelativeOrAbsolute));

        #endregion

        #region Startup and Closing //----------------
        // ReSharper disable once FunctionComplexityOverflow
        public MainWindow() {

            // Resource lookups default to the user's UI culture. This must run before
            // InitializeComponent so anything resolved from Properties.Resources during load uses
            // it.
            Properties.Resources.Culture = System.Globalization.CultureInfo.CurrentUICulture;

            // The flags are combined with a bitwise OR. This process-wide setting applies to
            // connections that ServicePointManager creates after this point.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls
                                                              | System.Net.SecurityProtocolType.Tls11
                                                              | System.Net.SecurityProtocolType.Tls12;

            // A null or empty OV-LANG value keeps the UI culture set above. An unknown culture
            // name throws, and the empty catch then leaves that earlier culture in place.
            // BReg.GetKey is called twice, once to test the value and once to use it.
            try {
                if (!string.IsNullOrEmpty(ClassGlobals.BReg.GetKey("OV-LANG"))) {
                    Properties.Resources.Culture = new System.Globalization.CultureInfo(ClassGlobals.BReg.GetKey("OV-LANG"));
                }
            }
            catch { }

            try {
                // A failure here is shown to the user, followed by the first inner exception's
                // message if there is one. The constructor then returns normally, so the window
                // may exist with an incompletely loaded visual tree.
                InitializeComponent();
            } catch (Exception
                ex)
            {
                MessageBox.Show(this, ex.Message);
                if (ex.InnerException != null)
                    MessageBox.Show(this, ex.InnerException.Message);
            }

        }
        #endregion

        #region Once Found // ------------------------
        /// <summary>
        /// A list of strings that starts empty when the window is constructed.
        /// </summary>
        private List<string> fndExtGuids = new List<string>();
        #endregion
    }
}
