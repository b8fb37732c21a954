using SydaTix.ClassCustom;
using SydaTix.ClassGlobals;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Globalization;
using static SydaTix.ClassGlobals.Globals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for BLF.xaml
    /// </summary>
    public partial class BLF : Window
    {
        public BLF()
        {
            this.InitializeComponent();
        }
        
        #region Globals
        
        readonly object _extLock = new object();
        ClassCustom.extClass myExt = new ClassCustom.extClass();
        System.Timers.Timer maintimer = new System.Timers.Timer();
        
        System.Windows.Media.Imaging.BitmapImage iconPhoneIdleSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phoneidle-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneIdle = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phoneidle-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneRingSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phonering-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneRing = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phonering-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneTalkSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phonetalk-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneTalk = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phonetalk-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneOfflineSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phoneoffline-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneOffline = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phoneoffline-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneHoldSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phonehold-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconPhoneHold = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/phonehold-large.png", System.UriKind.RelativeOrAbsolute));

        System.Windows.Media.Imaging.BitmapImage iconStatusAway = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusaway-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusBocFwd = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusbocfwd-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusOnCall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusoncall-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusOut = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusout-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusPhoneDnd = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusphonednd-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusPhoneFwd = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusphonefwd-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusDnd = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusdnd-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusIn = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusin-large.png", System.UriKind.RelativeOrAbsolute));

        System.Windows.Media.Imaging.BitmapImage iconStatusAwaySmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusaway-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusBocFwdSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusbocfwd-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusOnCallSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusoncall-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusOutSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusout-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusPhoneDndSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusphonednd-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusPhoneFwdSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusphonefwd-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconStatusDndSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/statusdnd-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatAvailable = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chatavailable-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatAway = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chataway-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatDnd = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chatdnd-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatOffline = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chatoffline-large.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatAvailableSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chatavailable-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatAwaySmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chataway-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatDndSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chatdnd-small.png", System.UriKind.RelativeOrAbsolute));
        System.Windows.Media.Imaging.BitmapImage iconChatOfflineSmall = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("pack://application:,,,/Images/Status/chatoffline-small.png", System.UriKind.RelativeOrAbsolute));

        List<string> foundexts = new List<string>();
        #endregion

        #region Form
        private void Window_Loaded(object sender, RoutedEventArgs e)

        {
            #region Track
            try
            {
                // Tracking runs on a background task so a slow network call does not hold up
                // opening the window.
                Task.Factory.StartNew(() =>
                {
                    Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("BLF", "BOC", "Version: " + v);
                });
            }
            catch { }
            #endregion

            #region Ontop
            try
            {
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    Topmost = true;
                }
            }
            catch { }
            #endregion


            try
            {
                #region Initialize

                // The checkbox mirrors the saved filter setting. getall reads the setting again on
                // each pass, so toggling takes effect on the next tick.
                if (BReg.GetKey("BLFFilter") == "1")
                {
                    chBLFGroup.IsChecked = true;
                }
                else
                {
                    chBLFGroup.IsChecked = false;
                }
                // The timer and its tasks add and remove rows from thread-pool threads.
                // Registering the lock lets the ListView's collection view accept those changes
                // off the UI thread.
                BindingOperations.EnableCollectionSynchronization(myExt.ExtObjects, _extLock);

                extensionLV.DataContext = myExt;
                extensionLV.ItemsSource = myExt.ExtObjects;

                // One-second refresh interval.
                maintimer.Interval = 1000f;
                maintimer.Elapsed += maintimer_Elapsed;
                maintimer.Enabled = true;
                // If the font size key is missing or not numeric, this throws. The catch then also
                // skips the font family.
                FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                FontFamily = new System.Windows.Media.FontFamily((BReg.GetKey("CustomFontFamily")));
                #endregion


            }
            catch { }
            #region Set WIndow Size
            try
            {
                // The saved value is "Top,Left,Height,Width", e.g. "100,200,450,600". A missing or
                // malformed value leaves the XAML size in place.
                var sReg = BReg.GetKey("BLFLast").Split(',');
                Top = Convert.ToDouble(sReg[0], CultureInfo.InvariantCulture);
                Left = Convert.ToDouble(sReg[1], CultureInfo.InvariantCulture);
                Height = Convert.ToDouble(sReg[2], CultureInfo.InvariantCulture);
                Width = Convert.ToDouble(sReg[3], CultureInfo.InvariantCulture);
            }
            catch { }
            #endregion
        }

        
        
        #endregion

        #region Update Processing
        private void maintimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    getall();
                }
                catch { }
            });

            // Once the application is closing, the timer stops after this tick. The task already
            // started above still runs.
            if (SydaTix.ClassGlobals.Globals.IsClosing)
            {
                maintimer.Enabled = false;
            }
        }

        private bool updateRUnning;
        private void getall()
        {
            // Timer ticks start a new task every second, so a run that takes longer than a second
            // makes later runs wait here instead of editing the list at the same time.
            while (updateRUnning)
                Thread.Sleep(10);
            updateRUnning = true;
            List<string> TempExts = new List<string>();
            List<ClassGlobals.Globals.CallsClass> TempCalls = new List<ClassGlobals.Globals.CallsClass>();

            #region Get All In Use Extentions
            try
            {
                while (ClassGlobals.Globals.CallsRunning)
                {
                    Thread.Sleep(10);
                }
                TempCalls.AddRange(ClassGlobals.Globals.allCalls);
            }
            catch { }
            // Calls are read from a copy of the shared list, taken only once the shared update
            // flag is clear, so the loop never walks the list while it is being rebuilt. With the
            // group filter on, only extensions in the group list are kept.
            try { foreach (ClassGlobals.Globals.CallsClass thisCall in TempCalls.OrderBy(p => p.Extension)) { try { if (BReg.GetKey("BLFFilter") == "1") { if (BLFEG.Contains(thisCall.Extension)) { TempExts.Add(thisCall.Extension); } } else { TempExts.Add(thisCall.Extension); } } catch { } } } catch { }
            #endregion

            #region Get All Logged in users
            // Every user whose status is not IN is listed, even if they have no call. An extension
            // can be added here and also from the call loop above, so TempExts may hold
            // duplicates.
            try { foreach (UserStatus thisOut in Globals.arrayUserStatus.Where(s => s.Status.ToUpper() != "IN").OrderBy(s => s.Ext)) { try { if (BReg.GetKey("BLFFilter") == "1") { if (BLFEG.Contains(thisOut.Ext)) { TempExts.Add(thisOut.Ext); } } else { TempExts.Add(thisOut.Ext); } } catch { } } } catch { }
            #endregion

            #region Add New Extensions
            foreach (var myline in TempExts)
            {
                try
                {
                    // A row is added only for an extension not yet shown. Repeats in TempExts are
                    // skipped because recExists finds the row added on the earlier pass.
                    if (!recExists(myline))
                    {
                        #region Add
                        if (!(string.IsNullOrEmpty(myline) | string.IsNullOrEmpty(myline)))
                        {
                            cacheExt myuserx = Globals.getCachedExt(myline);

                            // Extensions with no cached name never get a row, so an unknown
                            // extension stays off the list even while it has a call.
                            if (!string.IsNullOrEmpty(myuserx.Name))
                            {
                                myExt.ExtObjects.Add(new extData
                                {
                                    Ext = myuserx.Ext,
                                    Name = myuserx.Name,
                                    Title = myuserx.Title,
                                    Department = myuserx.Department,
                                    Photo = ClassGlobals.Globals.getCachedImageExtended(myuserx.Ext, myuserx.Name, true),
                                    Email = myuserx.Email,
                                    Upn = myuserx.Upn,
                                    Statusdesc = "",
                                    Statusicon = null,
                                    Notes = "",
                                    Notesicon = null,
                                    Ibackground = "IDLE"
                                });

                            }
                            
                        }
                        #endregion
                    }
                }
                catch { }
            }
            #endregion

            #region Update Values
            var phonedesc = "";
            var time = "";
            try
            {
                // The loop walks a snapshot so rows can be removed inside it without breaking the
                // enumeration.
                foreach (extData thisExt in myExt.ExtObjects.ToList())
                {
                    // Rows whose extension no longer has a call or a non-IN status are removed.
                    // Rows still present are refreshed with the current call, status and
                    // forwarding.
                    if (TempExts.Contains(thisExt.Ext))
                    {
                        #region Update
                        try
                        {
                            phonedesc = "";
                            time = "";
                            var myStatus = ClassGlobals.Globals.getUserStatus(thisExt.Ext);
                            var myCall = ClassGlobals.Globals.getExtensionMainCall(thisExt.Ext);

                            // The phone text and time stay empty while the line is idle, which
                            // clears the previous call's text from the row.
                            if (myCall.State != "IDLE")
                            {
                                // The line is shown in brackets only when the call is on a line
                                // other than the extension's own, e.g. "TALK [201]  : 5551234" for
                                // extension 200.
                                if (myCall.Line != myCall.Extension)
                                {
                                    phonedesc = myCall.State + " [" + myCall.Line + "]  : " + myCall.Callerid + Environment.NewLine + myCall.Calleridname;
                                }
                                else
                                {
                                    phonedesc = myCall.State + " : " + myCall.Callerid + Environment.NewLine + myCall.Calleridname;
                                }
                                // Breaks the caller text after each arrow so a transferred caller
                                // chain wraps onto its own lines.
                                phonedesc = phonedesc.Replace("-> ", "-> " + Environment.NewLine);
                                time = ClassGlobals.Globals.timestringconv(Convert.ToInt32(ClassGlobals.Globals.getCallTimeSeconds(myCall.Channel)));
                            }
                            thisExt.Photo = ClassGlobals.Globals.getCachedImageExtended(thisExt.Ext, thisExt.Name, true);
                            thisExt.Ibackground = myCall.State;
                            
                            thisExt.Statusdesc = "Status: " + myStatus.Status + "\r\nNotes: " + myStatus.Notes + "\r\nReturn: " + myStatus.ReturnDate;                                                                                   
                            thisExt.Statusicon = getStatusIcon(myStatus.Status, true);
                            try
                            {
                                // A server forward overrides the presence status text and icon set
                                // just above. If the forward lookup throws, the row keeps the
                                // presence status.
                                if (!string.IsNullOrEmpty(Globals.getCachedFWD(thisExt.Ext).Toext))
                                {
                                    Globals.cacheFWD myFWD = (Globals.getCachedFWD(thisExt.Ext));
                                    thisExt.Statusdesc = "BOC Server Forwarded to " + myFWD.Toext + " until " + myFWD.Enddate;
                                    if (Globals.smallImages)
                                    {
                                        thisExt.Statusicon = iconStatusBocFwdSmall;
                                    }
                                    else
                                    {
                                        thisExt.Statusicon = iconStatusBocFwd;
                                    }
                                }
                                    
                            }
                            catch { }
                            
                            
                            thisExt.Phonedesc = phonedesc;
                            thisExt.Phoneicon = getPhoneIcon(myCall.State, true);
                            thisExt.Time = time;
                        }
                        catch { }
                        #endregion
                    }
                    else
                    {
                        #region Remove
                        // With the filter on, the row is removed in this pass. With it off,
                        // removal is queued on another task, which checks first that the row is
                        // still present.
                        if (BReg.GetKey("BLFFilter") == "1")
                        {
                            myExt.ExtObjects.Remove(thisExt);
                        }
                        else
                        {
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    if (myExt.ExtObjects.Contains(thisExt))
                                    {
                                        myExt.ExtObjects.Remove(thisExt);
                                    }
                                }
                                catch { }
                            });
                        }
                        #endregion
                    }
                }                    

            }
            catch { }
            #endregion
            updateRUnning = false;
        }


        /// <summary>
        /// Matches on extension text only. Any error while searching counts as not found.
        /// </summary>
        private bool recExists(string ext)
        {
            extData myrec = new extData();
            bool found = false;
            try
            {
                if (myExt.ExtObjects.FirstOrDefault(r => r.Ext == ext) != null)
                {
                    found = true;
                }
            }
            catch { }
            return found;
        }



        #endregion

        #region Icons
        private System.Windows.Media.Imaging.BitmapImage getPhoneIcon(string status, bool small)
        {

            System.Windows.Media.Imaging.BitmapImage icon = null;
            try
            {
                // A null status is treated as empty. No case matches it, so the result stays null.
                switch (status ?? "")
                {
                    case "IDLE":
                        {
                            icon = null;
                            break;
                        }
                    case "RING":
                        {
                            if (small)
                            {
                                icon = iconPhoneRingSmall;
                            }
                            else
                            {
                                icon = iconPhoneRing;
                            }
                            break;
                        }
                    case "TALK":
                        {
                            if (small)
                            {
                                icon = iconPhoneTalkSmall;
                            }
                            else
                            {
                                icon = iconPhoneTalk;
                            }
                            break;
                        }
                    // An offline phone uses the idle image. The offline images declared above are
                    // never chosen here.
                    case "OFFLINE":
                        {
                            if (small)
                            {
                                icon = iconPhoneIdleSmall;
                            }
                            else
                            {
                                icon = iconPhoneIdle;
                            }
                            break;
                        }
                    case "HOLD":
                        {
                            if (small)
                            {
                                icon = iconPhoneHoldSmall;
                            }
                            else
                            {
                                icon = iconPhoneHold;
                            }
                            break;
                        }
                }
                // IDLE and any unmatched state leave icon null. Freeze then throws, the catch
                // swallows it, and null is returned, so the row shows no phone icon.
                icon.Freeze();
            }
            catch { }
            return icon;
        }

        private System.Windows.Media.Imaging.BitmapImage getStatusIcon(string status, bool small)
        {

            System.Windows.Media.Imaging.BitmapImage icon = null;
            try
            {
                switch (status ?? "")
                {
                    case "AWAY":
                        {
                            if (small)
                            {
                                icon = iconStatusAwaySmall;
                            }
                            else
                            {
                                icon = iconStatusAway;
                            }
                            break;
                        }

                    case "CUPSAWAY":
                        {
                            if (small)
                            {
                                icon = iconChatAwaySmall;
                            }
                            else
                            {
                                icon = iconChatAway;
                            }
                            break;
                        }

                    case "OUT":
                        {
                            if (small)
                            {
                                icon = iconStatusOutSmall;
                            }
                            else
                            {
                                icon = iconStatusOut;
                            }
                            break;
                        }

                    case "DND":
                        {
                            if (small)
                            {
                                icon = iconStatusPhoneDndSmall;
                            }
                            else
                            {
                                icon = iconStatusPhoneDnd;
                            }
                            break;
                        }
                    case "EXCDND":
                        {
                            if (small)
                            {
                                icon = iconStatusDndSmall;
                            }
                            else
                            {
                                icon = iconStatusDnd;
                            }
                            break;
                        }
                    // BOCDND and EXCDND share the same DND image. Plain DND uses the phone-DND
                    // image instead.
                    case "BOCDND":
                        {
                            if (small)
                            {
                                icon = iconStatusDndSmall;
                            }
                            else
                            {
                                icon = iconStatusDnd;
                            }
                            break;
                        }
                    case "CUPSDND":
                        {
                            if (small)
                            {
                                icon = iconChatDndSmall;
                            }
                            else
                            {
                                icon = iconChatDnd;
                            }
                            break;
                        }
                    case "PHONE FWD":
                        {
                            if (small)
                            {
                                icon = iconStatusPhoneFwdSmall;
                            }
                            else
                            {
                                icon = iconStatusPhoneFwd;
                            }
                            break;
                        }
                    case "ONCALL":
                        {
                            if (small)
                            {
                                icon = iconStatusOnCallSmall;
                            }
                            else
                            {
                                icon = iconStatusOnCall;
                            }
                            break;
                        }
                }
                // An unmatched status, including IN, returns null through the same caught
                // exception, so no status icon is shown.
                icon.Freeze();
            }
            catch { }
            return icon;
        }

        #endregion

        #region Objects
        
        private void chBLFGroup_Checked(object sender, RoutedEventArgs e)
        {
            try { BReg.SetKey("BLFFilter", "1"); } catch { }
        }

        private void chBLFGroup_Unchecked(object sender, RoutedEventArgs e)
        {
            try { BReg.SetKey("BLFFilter", "0"); } catch { }
        }
        
        #endregion

        #region Window sizes/States

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            #region Window
            try
            {
                // The timer is stopped before the window's state is saved so no further tick
                // starts an update during close.
                maintimer.Enabled = false;
                maintimer.Dispose();

                // Written in the same Top,Left,Height,Width order that Window_Loaded reads back.
                string WindowSize = Top.ToString(CultureInfo.InvariantCulture) + "," + Left.ToString(CultureInfo.InvariantCulture) + "," + Height.ToString(CultureInfo.InvariantCulture) + "," + Width.ToString(CultureInfo.InvariantCulture);
                ClassGlobals.BReg.SetKey("BLFLast", WindowSize);
            }
            catch { }
            #endregion
        }
        #endregion
    }
}
