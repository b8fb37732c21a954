/*
 * Shows one extension's live phone, presence, hunt-group, voicemail, chat and notes state in a
 * single-row list, with that person's calendar below it. The constructor only stores the extension
 * and name; Window_Loaded binds the collections, fills the row once through getExtsSearch, then
 * refreshes it through updateAllExt, and starts two System.Timers timers. CallTimer reruns
 * updateAllExt on a background task every second, while CalTimer first fires after 100 ms, then
 * every minute, and reloads appointments from SQL on a background task. The command handlers act on
 * the shared ClassGlobals.Globals.selectedCall and on ext, choosing TAPI or socket calls by
 * ConnectionType.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Data.SqlClient;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Input;
using Timer = System.Timers.Timer;
using System.Text.RegularExpressions;
using System.Windows.Interop;


namespace SydaTix
{
    public partial class Sticky : Window
    {
        #region "Global Parameters"

        /// <summary>
        /// Appointments shown by SchedView; loadCalendar clears and refills it on each calendar
        /// tick, so it only ever holds the latest query result.
        /// </summary>
        private ObservableCollection<Appointment> apps = new ObservableCollection<Appointment>();
        /// <summary>
        /// Free/busy markers, filled by setupCal in the order Busy, Free, OOF, Tentative;
        /// loadCalendar picks them by index 0 to 3, so that order must not change.
        /// </summary>
        private ObservableCollection<TimeMarker> tms = new ObservableCollection<TimeMarker>();
        /// <summary>
        /// Starts at the default interval, is set to 100 ms in setupTimers for a quick first load,
        /// and is switched to 60000 ms by its own first tick.
        /// </summary>
        Timer CalTimer = new Timer();
        /// <summary>
        /// One lock per bound collection, handed to EnableCollectionSynchronization so WPF takes
        /// the matching lock when it reads that collection for binding.
        /// </summary>
        private readonly object _extLock = new object();
        private readonly object _appLock = new object();
        private readonly object _tmsLock = new object();
        /// <summary>
        /// Drives the once-a-second status refresh in CallTimer_Elapsed.
        /// </summary>
        private Timer CallTimer = new Timer();
        /// <summary>
        /// Window height not taken by the scheduler, captured once in Window_Loaded and subtracted
        /// again in Window_SizeChanged.
        /// </summary>
        private double diffheight = 0;
        /// <summary>
        /// Extension this window is about; it is the target of every call, transfer, park, page and
        /// message command, and the extension filter in getExtsSearch.
        /// </summary>
        private string ext;
        /// <summary>
        /// Display name for the header and title; getExtsSearch also uses it as a case-insensitive
        /// substring filter, so a null name makes the search fail.
        /// </summary>
        private string name;

        /// <summary>
        /// Each state has a large and a small image; the lookup methods pick one by their small
        /// flag and updateAllExt always asks for the large one.
        /// </summary>
        BitmapImage iconPhoneHold = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonehold-large.png"));
        BitmapImage iconPhoneHoldSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonehold-small.png"));
        BitmapImage iconPhoneIdle = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneidle-large.png"));
        BitmapImage iconPhoneIdleSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneidle-small.png"));
        BitmapImage iconPhoneOffline = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneoffline-large.png"));
        BitmapImage iconPhoneOfflineSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneoffline-small.png"));
        BitmapImage iconPhoneRing = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonering-large.png"));
        BitmapImage iconPhoneRingSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonering-small.png"));
        BitmapImage iconPhoneTalk = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonetalk-large.png"));
        BitmapImage iconPhoneTalkSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonetalk-small.png"));
        /// <summary>
        /// Presence-status images returned by getStatusIcon; iconStatusBocFwd is set directly by
        /// updateAllExt when a server-side forward is cached.
        /// </summary>
        BitmapImage iconStatusAway = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusaway-large.png"));

        BitmapImage iconStatusBocFwd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusbocfwd-large.png"));
        BitmapImage iconStatusOnCall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusoncall-large.png"));
        BitmapImage iconStatusOut = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusout-large.png"));
        BitmapImage iconStatusPhoneDnd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonednd-large.png"));
        BitmapImage iconStatusPhoneFwd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonefwd-large.png"));
        BitmapImage iconStatusDnd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusdnd-large.png"));
        BitmapImage iconStatusIn = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusin-large.png"));
        BitmapImage iconStatusAwaySmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusaway-small.png"));
        BitmapImage iconStatusBocFwdSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusbocfwd-small.png"));
        BitmapImage iconStatusOnCallSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusoncall-small.png"));
        BitmapImage iconStatusOutSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusout-small.png"));
        BitmapImage iconStatusPhoneDndSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonednd-small.png"));
        BitmapImage iconStatusPhoneFwdSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusphonefwd-small.png"));
        BitmapImage iconStatusDndSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/statusdnd-small.png"));

        /// <summary>
        /// Hunt-group images: in, out, and both, chosen by getHuntIcon from the hlogin and hlogout
        /// lists.
        /// </summary>
        BitmapImage iconHuntIn = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntin-large.png"));
        BitmapImage iconHuntOut = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntout-large.png"));
        BitmapImage iconHuntBoth = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntboth-large.png"));
        BitmapImage iconHuntInSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntin-small.png"));
        BitmapImage iconHuntOutSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntout-small.png"));
        BitmapImage iconHuntBothSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/huntboth-small.png"));

        /// <summary>
        /// Chat presence images, shared by getChatIcon and by the CUPSAWAY and CUPSDND cases of
        /// getStatusIcon.
        /// </summary>
        BitmapImage iconChatAvailable = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatavailable-large.png"));
        BitmapImage iconChatAway = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chataway-large.png"));
        BitmapImage iconChatDnd = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatdnd-large.png"));
        BitmapImage iconChatOffline = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatoffline-large.png"));
        BitmapImage iconChatAvailableSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatavailable-small.png"));
        BitmapImage iconChatAwaySmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chataway-small.png"));
        BitmapImage iconChatDndSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatdnd-small.png"));
        BitmapImage iconChatOfflineSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/chatoffline-small.png"));

        BitmapImage iconVMSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/vm-small.png"));
        BitmapImage iconVM = new BitmapImage(new Uri("pack://application:,,,/Images/Status/vm-large.png"));

        BitmapImage iconNotesSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/editnotes-small.png"));
        BitmapImage iconNotes = new BitmapImage(new Uri("pack://application:,,,/Images/Status/editnotes-large.png"));

        /// <summary>
        /// Small images for lookup types, returned only by getLOIcon.
        /// </summary>
        BitmapImage iconLOcellphone = new BitmapImage(new Uri("pack://application:,,,/Images/Status/locellphone-small.png"));
        BitmapImage iconLOconf = new BitmapImage(new Uri("pack://application:,,,/Images/Status/loconf-small.png"));
        BitmapImage iconLOmeetme = new BitmapImage(new Uri("pack://application:,,,/Images/Status/lomeetme-small.png"));

        /// <summary>
        /// Holds ExtObjects, the collection bound to extensionLV; several commands read row 0 of
        /// it, so they rely on getExtsSearch having found at least one row.
        /// </summary>
        ClassCustom.extClass myExt = new ClassCustom.extClass();

        #endregion


        #region "Constructor"

        /// <summary>
        /// Stores the target before InitializeComponent; Loaded and every command handler read ext
        /// and name later, so both must be set here.
        /// </summary>
        public Sticky(string cext, string cname)
        {
            ext = cext;
            name = cname;
            InitializeComponent();
        }

        #endregion


        #region "Window Events"

        /// <summary>
        /// Order matters: collection synchronization is enabled before binding and before the
        /// timers start touching the collections from pool threads, the row is built before it is
        /// refreshed, and the scheduler height is taken only after the layout setup.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the registry value "1" makes the window topmost; any other value, or a
                // failed lookup, leaves the default.
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch {}

            try
            {
                // Lets the background refresh and calendar code change these collections while the
                // list view and scheduler are bound to them.
                BindingOperations.EnableCollectionSynchronization(myExt.ExtObjects, _extLock);
                BindingOperations.EnableCollectionSynchronization(apps, _appLock);
                BindingOperations.EnableCollectionSynchronization(tms, _tmsLock);
                extensionLV.DataContext = myExt;
                extensionLV.ItemsSource = myExt.ExtObjects;
                SchedView.AppointmentsSource = apps;
                // Builds the rows with icons sized by the global smallImages setting, then
                // updateAllExt immediately rewrites them with large icons, combined notes and call
                // times.
                getExtsSearch();
                updateAllExt();
            }
            catch {}

            // Runs outside the try above, so the header, calendar and timers are still set up if
            // binding or the first refresh fails.
            setupHeader();
            setupCal();
            setupTimers();

            try
            {
                // Records how much of the window is not scheduler, then fixes the scheduler at
                // 300; Window_SizeChanged uses the recorded difference afterwards.
                this.diffheight = this.Height - SchedView.Height;
                SchedView.Height = 300;
            }
            catch {}
        }

        /// <summary>
        /// Stops and disposes both timers so no new refresh or calendar load is scheduled for a
        /// closed window; a handler already dispatched to the thread pool can still finish.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                CalTimer.Stop();
                CallTimer.Stop();
                CalTimer.Dispose();
                CallTimer.Dispose();
            }
            catch {}
        }

        /// <summary>
        /// Applies the theme brush and the font settings from the registry, then the photo, heading
        /// text and title.
        /// </summary>
        private void setupHeader()
        {
            try
            {
                // The three settings share one try, so a font size that fails to convert also
                // skips the font family.
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch {}

            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // The cached image is cast to ImageSource for the header ellipse brush; a failure
                // here skips the heading text and title as well.
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);

                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // Removes empty brackets when there is no extension: name Ann with ext empty gives
                // "Ann ()" and then "Ann ".
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
                this.Title = (name + " (" + ext + ")").Replace("()", "");
            }
            catch {}
        }

        /// <summary>
        /// Hooks the visible-range handler, switches to the second view definition (the day view in
        /// the XAML, the week view being index 0) and fills the time markers.
        /// </summary>
        private void setupCal()
        {
            //setup date changed event handler
            try
            {
                SchedView.VisibleRangeChanged += new EventHandler(SchedView_VisibleRangeChanged);
                SchedView.ActiveViewDefinition = SchedView.ViewDefinitions[1];
            }
            catch {}

            //Change Nonworking time
            var slots = new ObservableCollection<Slot>();
            try
            {
                DateTime morning = new DateTime(2013, 1, 1, 7, 0, 0);
                DateTime night = new DateTime(2013, 1, 1, 18, 0, 0);
                slots.Add(new Slot(night, morning.AddDays(1))
                {
                    RecurrencePattern = new RecurrencePattern(null,
                                                              RecurrenceDays.Monday | RecurrenceDays.Tuesday | RecurrenceDays.Wednesday | RecurrenceDays.Thursday,
                                                              RecurrenceFrequency.Weekly,
                                                              1,
                                                              null,
                                                              null)
                });
                slots.Add(new Slot(night, morning.AddDays(3))
                {
                    RecurrencePattern = new RecurrencePattern(null,
                                                              RecurrenceDays.Friday,
                                                              RecurrenceFrequency.Weekly,
                                                              1,
                                                              null,
                                                              null)
                });
                slots[0].IsReadOnly = true;
                slots[1].IsReadOnly = true;
            }
            catch {}

            var toHide = new ObservableCollection<Slot>();
            try
            {
                toHide.Add(
                    new Slot()
                    {
                        Start = DateTime.MinValue,
                        End = DateTime.MaxValue,
                        IsReadOnly = true
                    });
            }
            catch {}

            try
            {
                // The source is assigned before the markers are added; the add order fixes the
                // indexes loadCalendar relies on.
                this.SchedView.TimeMarkersSource = tms;

                tms.Add(new TimeMarker("Busy", Brushes.Orange));
                tms.Add(new TimeMarker("Free", Brushes.Yellow));
                tms.Add(new TimeMarker("OOF", Brushes.Red));
                tms.Add(new TimeMarker("Tentative", Brushes.Purple));
            }
            catch {}
        }

        /// <summary>
        /// System.Timers elapsed events run on thread-pool threads, so both handlers must not touch
        /// UI elements directly.
        /// </summary>
        private void setupTimers()
        {
            //update calendar
            CalTimer.Interval = 100;
            // The short first interval makes the first calendar load happen about 100 ms after the
            // window loads; CalTimer_Elapsed then stretches it to a minute.
            CalTimer.Elapsed += new System.Timers.ElapsedEventHandler(CalTimer_Elapsed);
            CalTimer.Start();
            //update call statuses
            CallTimer.Interval = 1000;
            CallTimer.Elapsed += new System.Timers.ElapsedEventHandler(CallTimer_Elapsed);
            CallTimer.Start();
        }

        /// <summary>
        /// Hands the refresh to a task so the timer thread returns at once; nothing here stops a
        /// new tick from starting while an earlier refresh is still waiting or running.
        /// </summary>
        private void CallTimer_Elapsed(object sender, EventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.updateAllExt();
                }
                catch {}
            });
        }

        /// <summary>
        /// Refreshes every row in place from the global caches: call state, caller ID text and
        /// duration, photo and name, hunt, voicemail, notes, presence, chat, server-side forwarding
        /// and offline detection; bound properties on the row push the changes to the list view.
        /// </summary>
        private void updateAllExt()
        {
            bool mytimer = false;
            // True only during seconds 0 and 1 of each minute; with one-second ticks the name
            // lookup below runs about once or twice a minute, for example at 10:15:00 and 10:15:01
            // but not at 10:15:02.
            if (DateTime.Now.Second < 2)
            {
                mytimer = true;
            }
            string stroncall = "";
            string strcalltime = "";
            string strnotes = "";

            try
            {
                // Spins in 10 ms steps while the global call list is being rebuilt, so the rows
                // are not read from a half-updated call list; it waits without a time limit.
                while (ClassGlobals.Globals.CallsRunning)
                {
                    Thread.Sleep(10);
                }
            }
            catch {}

            try
            {
                // If the collection is changed during this loop, for example cleared by
                // getExtsSearch, the enumeration throws and the outer catch ends this refresh.
                foreach (ClassCustom.extData line in myExt.ExtObjects)
                {
                    strnotes = "";
                    try
                    {
                        // Stops the whole refresh as soon as the application starts closing.
                        if (ClassGlobals.Globals.IsClosing)
                            return;

                        stroncall = "";
                        strcalltime = "";

                        ClassGlobals.Globals.UserStatus myuser = ClassGlobals.Globals.getUserStatus(line.Ext);

                        //~~> Main phone
                        ClassGlobals.Globals.CallsClass mainCall = ClassGlobals.Globals.getExtensionMainCall(line.Ext);
                        // Idle calls keep empty text and time; otherwise the text shows state, the
                        // line in brackets when it differs from the extension, caller ID and, on a
                        // new line, caller name, for example "TALK [201]  : 305" then "Ann".
                        if (mainCall.State != "IDLE")
                        {
                            if (mainCall.Line != mainCall.Extension)
                            {
                                stroncall = mainCall.State + " [" + mainCall.Line + "]  : " + mainCall.Callerid + Environment.NewLine + mainCall.Calleridname;
                            }
                            else
                            {
                                stroncall = mainCall.State + " : " + mainCall.Callerid + Environment.NewLine + mainCall.Calleridname;
                            }

                            try
                            {
                                // Either the registry switch or the global flag hides caller ID,
                                // leaving only the state; the single | evaluates both sides.
                                if (ClassGlobals.BReg.GetKey("DisableCIDVisibility") == "1" | ClassGlobals.Globals.DisableCID)
                                {
                                    stroncall = mainCall.State;
                                }
                            }
                            catch
                            {
                            }

                            // Puts a line break after each "-> " in the caller text so chained
                            // numbers show on separate lines of the tooltip.
                            stroncall = stroncall.Replace("-> ", ("-> " + Environment.NewLine));
                            // Elapsed seconds for the call's channel, converted to int and
                            // formatted by timestringconv.
                            strcalltime = ClassGlobals.Globals.timestringconv(Convert.ToInt32(ClassGlobals.Globals.getCallTimeSeconds(mainCall.Channel)));
                        }

                        //~~> Update rapiduser photo
                        if (mytimer)
                        {
                            // Extensions in dups keep the name they already have, and only the
                            // photo is refreshed; others also take the current name from the
                            // extension cache.
                            if (!ClassGlobals.Globals.dups.Contains(line.Ext))
                            {
                                line.Name = (ClassGlobals.Globals.getCachedExt(line.Ext).Name);
                                line.Photo = ClassGlobals.Globals.getCachedImageExtended(line.Ext, line.Name, false);
                            }
                            else
                            {
                                line.Photo = ClassGlobals.Globals.getCachedImageExtended(line.Ext, line.Name, false);
                            }
                        }
                        else
                        {
                            line.Photo = ClassGlobals.Globals.getCachedImageExtended(line.Ext, line.Name, false);
                        }

                        line.Huntdesc = getHuntStatus(line.Ext);
                        line.Hunticon = getHuntIcon(line.Ext, false);

                        line.Vmdesc = getVMDesc(line.Ext);
                        line.Vmicon = getVMIcon(line.Ext, false);
                        // Row background follows the call state; the offline check below can
                        // replace it with OFFLINE.
                        line.Ibackground = mainCall.State;
                        try
                        {
                            // Joins general and personal notes with a line break, then strips a
                            // leading CR run and LF run; general "" and personal "Lunch" give
                            // "\r\nLunch", then "\nLunch", then "Lunch".
                            if (!string.IsNullOrEmpty(getNotes(line.Ext)) | !string.IsNullOrEmpty(getPNotes(line.Ext)))
                            {
                                strnotes = getNotes(line.Ext) + "\r\n" + getPNotes(line.Ext);
                                //Replace Cr, Ln on Front
                                strnotes = strnotes.TrimStart('\r');
                                strnotes = strnotes.TrimStart('\n');

                                //replace double CRLN with single
                                strnotes = strnotes.Replace("\r\n\r\n", "\r\n");
                            }
                        }
                        catch { }

                        // Overwrites the notes text set by getExtsSearch, including its
                        // right-click hint, on the first refresh.
                        line.Notes = strnotes;
                        line.Notesicon = getNotesIcon(line.Ext, false);

                        // The status tooltip is built from the user-status cache; a cached
                        // server-side forward below replaces both this text and the icon.
                        line.Statusdesc = "Status: " + myuser.Status + "\r\nNotes: " + myuser.Notes + "\r\nReturn: " + myuser.ReturnDate;
                        line.Statusicon = getStatusIcon(myuser.Status, false);

                        line.Xmppicon = getChatIcon(line.Ext, line.Email, line.Upn, false);
                        line.Xmppdesc = getChatDesc(line.Ext, line.Email, line.Upn);

                        //~~> BOC server forwarding
                        try
                        {
                            // A non-empty target extension in the forwarding cache marks the
                            // extension as forwarded on the server, showing target and end date.
                            if (!string.IsNullOrEmpty(ClassGlobals.Globals.getCachedFWD(line.Ext).Toext))
                            {
                                ClassGlobals.Globals.cacheFWD CacheFWD = ClassGlobals.Globals.getCachedFWD(line.Ext);
                                line.Statusdesc = "BOC Server Forwarded to " + CacheFWD.Toext + " until " + CacheFWD.Enddate;
                                line.Statusicon = iconStatusBocFwd;
                            }
                        }
                        catch
                        {
                        }

                        // The time goes on its own line; for an idle phone both parts are empty,
                        // so the tooltip is a bare line break.
                        line.Phonedesc = stroncall + ("\r\n" + strcalltime);
                        line.Phoneicon = getPhoneIcon(mainCall.State, false);

                        // Only when the registry switch is "1", an extension missing from
                        // arrayOnline is shown as offline, overriding the call text, icon and
                        // background set above.
                        if (ClassGlobals.BReg.GetKey("TAPIDetectOffline") == "1" && !ClassGlobals.Globals.arrayOnline.Contains(line.Ext))
                        {
                            line.Phonedesc = Properties.Resources.lblPhoneOffline;
                            // getPhoneIcon maps OFFLINE to the idle phone image.
                            line.Phoneicon = getPhoneIcon("OFFLINE", false);
                            line.Ibackground = "OFFLINE";

                        }

                        // Shown in the Time column; stays empty while the phone is idle.
                        line.Time = strcalltime;
                    }
                    catch
                    {
                    }
                }
            }
            catch {}

        }

        /// <summary>
        /// Maps a call state string to the large or small phone image. IDLE and any unlisted or
        /// differently cased state give no image; with a null image Freeze throws, the catch
        /// swallows it, and null is returned.
        /// </summary>
        private BitmapImage getPhoneIcon(string status, bool small)
        {
            BitmapImage myBitmapImage = null;
            try
            {
                switch (status)
                {
                    case "IDLE":
                        myBitmapImage = null;
                        break;
                    case "RING":
                        if (small)
                        {
                            myBitmapImage = iconPhoneRingSmall;
                        }
                        else
                        {
                            myBitmapImage = iconPhoneRing;
                        }
                        break;
                    case "TALK":
                        if (small)
                        {
                            myBitmapImage = iconPhoneTalkSmall;
                        }
                        else
                        {
                            myBitmapImage = iconPhoneTalk;
                        }
                        break;
                    case "OFFLINE":
                        if (small)
                        {
                            myBitmapImage = iconPhoneIdleSmall;
                        }
                        else
                        {
                            myBitmapImage = iconPhoneIdle;
                        }
                        break;
                    case "HOLD":
                        if (small)
                        {
                            myBitmapImage = iconPhoneHoldSmall;
                        }
                        else
                        {
                            myBitmapImage = iconPhoneHold;
                        }
                        break;
                }
                // Freeze is inside the try, so if it throws, the image already chosen is still
                // returned.
                myBitmapImage.Freeze();
            }
            catch {}
            return myBitmapImage;
        }

        /// <summary>
        /// Maps a user-status code to an image. EXCDND and BOCDND share the general do-not-disturb
        /// image, DND uses the phone one, and the CUPS codes borrow the chat images; any other
        /// code, including an empty one, gives null.
        /// </summary>
        private BitmapImage getStatusIcon(string status, bool small)
        {
            BitmapImage myBitmapImage = null;
            try
            {
                switch (status)
                {
                    case "AWAY":
                        if (small)
                        {
                            myBitmapImage = iconStatusAwaySmall;
                        }
                        else
                        {
                            myBitmapImage = iconStatusAway;
                        }
                        break;
                    case "CUPSAWAY":
                        if (small)
                        {
                            myBitmapImage = iconChatAwaySmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatAway;
                        }
                        break;
                    case "OUT":
                        if (small)
                        {
                            myBitmapImage = iconStatusOutSmall;
                        }
                        else
                        {
                            myBitmapImage = iconStatusOut;
                        }
                        break;
                    case "DND":
                        if (small)
                        {
                            myBitmapImage = iconStatusPhoneDndSmall;
                        }
                        else
                        {
                            myBitmapImage = iconStatusPhoneDnd;
                        }
                        break;
                    case "EXCDND":
                        if (small)
                        {
                            myBitmapImage = iconStatusDndSmall;
                        }
                        else
                        {
                            myBitmapImage = iconStatusDnd;
                        }
                        break;
                    case "BOCDND":
                        if (small)
                        {
                            myBitmapImage = iconStatusDndSmall;
                        }
                        else
                        {
                            myBitmapImage = iconStatusDnd;
                        }
                        break;
                    case "CUPSDND":
                        if (small)
                        {
                            myBitmapImage = iconChatDndSmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatDnd;
                        }
                        break;
                    case "PHONE FWD":
                        if (small)
                        {
                            myBitmapImage = iconStatusPhoneFwdSmall;
                        }
                        else
                        {
                            myBitmapImage = iconStatusPhoneFwd;
                        }
                        break;
                    case "ONCALL":
                        if (small)
                        {
                            myBitmapImage = iconStatusOnCallSmall;
                        }
                        else
                        {
                            myBitmapImage = iconStatusOnCall;
                        }
                        break;
                }
                myBitmapImage.Freeze();
            }
            catch {}
            return myBitmapImage;
        }

        /// <summary>
        /// Chooses the hunt-group image from membership in hlogin and hlogout; neither list gives
        /// null. The three checks run in sequence, so being in both lists overrides the first two
        /// results.
        /// </summary>
        private BitmapImage getHuntIcon(string ext, bool small)
        {
            BitmapImage myBitmapImage = null;
            try
            {
                if (ClassGlobals.Globals.hlogin.Contains(ext))
                {
                    if (small)
                    {
                        myBitmapImage = iconHuntInSmall;
                    }
                    else
                    {
                        myBitmapImage = iconHuntIn;
                    }
                }

                if (ClassGlobals.Globals.hlogout.Contains(ext))
                {
                    if (small)
                    {
                        myBitmapImage = iconHuntOutSmall;
                    }
                    else
                    {
                        myBitmapImage = iconHuntOut;
                    }
                }

                // In both lists, the operator's own extension shows in or out according to
                // MyHGLOGActive; any other extension shows the combined image.
                if (ClassGlobals.Globals.hlogin.Contains(ext) && ClassGlobals.Globals.hlogout.Contains(ext))
                {
                    if (ext == ClassGlobals.BReg.GetKey("Extension"))
                    {
                        if (ClassGlobals.Globals.MyHGLOGActive)
                        {
                            if (small)
                            {
                                myBitmapImage = iconHuntInSmall;
                            }
                            else
                            {
                                myBitmapImage = iconHuntIn;
                            }
                        }
                        else if (small)
                        {
                            myBitmapImage = iconHuntOutSmall;
                        }
                        else
                        {
                            myBitmapImage = iconHuntOut;
                        }
                    }
                    else if (small)
                    {
                        myBitmapImage = iconHuntBothSmall;
                    }
                    else
                    {
                        myBitmapImage = iconHuntBoth;
                    }
                }
            }
            catch {}
            return myBitmapImage;
        }

        /// <summary>
        /// Returns the notes image when the extension has a non-empty general note, or, when it has
        /// no general record at all, a non-empty personal note. A general record with empty text
        /// stops the personal fallback.
        /// </summary>
        private BitmapImage getNotesIcon(string ext, bool small)
        {
            BitmapImage myBitmapImage = null;
            ClassGlobals.Globals.UserNotes myNotes = null;
            try
            {
                myNotes = ClassGlobals.Globals.arrayNotes.FirstOrDefault(r => r.Ext == ext);
                try
                {
                    if (myNotes == null)
                    {
                        myNotes = ClassGlobals.Globals.arrayPNotes.FirstOrDefault(r => r.Ext == ext);
                    }
                }
                catch {}

                if (myNotes != null && !string.IsNullOrEmpty(myNotes.Notes))
                {
                    if (small)
                    {
                        myBitmapImage = iconNotesSmall;
                    }
                    else
                    {
                        myBitmapImage = iconNotes;
                    }
                }
            }
            catch
            {
                myBitmapImage = null;
            }
            return myBitmapImage;
        }

        /// <summary>
        /// Voicemail image only for extensions listed in arrayVm; otherwise null.
        /// </summary>
        private BitmapImage getVMIcon(string ext, bool small)
        {
            BitmapImage myBitmapImage = null;
            try
            {
                if (ClassGlobals.Globals.arrayVm.Contains(ext))
                {
                    if (small)
                    {
                        myBitmapImage = iconVMSmall;
                    }
                    else
                    {
                        myBitmapImage = iconVM;
                    }
                }
            }
            catch {}
            return myBitmapImage;
        }

        /// <summary>
        /// Maps a lookup type to a small image; the values are distinct, so at most one branch sets
        /// it, and an unknown type gives null. A failure falls back to a generic image loaded fresh
        /// from the package.
        /// </summary>
        private BitmapImage getLOIcon(string lo)
        {
            BitmapImage myBitmapImage = null;
            try
            {
                if ((lo == "CELLPHONE" | lo == "PHONE" | lo == "SPEEDDIAL"))
                {
                    myBitmapImage = iconLOcellphone;
                }
                if (lo == "HUNTGROUP")
                {
                    myBitmapImage = iconHuntInSmall;
                }
                if ((lo == "RINGGROUP" | lo == "QUEUE"))
                {
                    myBitmapImage = iconHuntOutSmall;
                }
                if (lo == "DTMF")
                {
                    myBitmapImage = iconPhoneIdleSmall;
                }
                if (lo == "DIRECTED PARK")
                {
                    myBitmapImage = iconStatusOnCallSmall;
                }
                if (lo == "MEET-ME")
                {
                    myBitmapImage = iconLOmeetme;
                }
                if (lo == "CONFERENCE")
                {
                    myBitmapImage = iconLOconf;
                }
            }
            catch
            {
                myBitmapImage = new BitmapImage(new Uri("pack://application:,,,/Images/Status/global-small.png"));
            }
            return myBitmapImage;
        }

        /// <summary>
        /// Picks a chat-presence image according to the configured chat type. BOC only tells online
        /// (extension in arrayHB) from nothing; LYNC maps the cached status by e-mail; XMPP and
        /// GOOGLE map the cached presence by extension, e-mail and UPN. Unmatched states give null.
        /// </summary>
        private BitmapImage getChatIcon(string ext, string email, string upn, bool small)
        {
            BitmapImage myBitmapImage = null;
            try
            {
                //chat
                if (ClassGlobals.Globals.ChatType == "BOC")
                {
                    if (ClassGlobals.Globals.arrayHB.Contains(ext))
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatAvailableSmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatAvailable;
                        }
                    }
                }

                if (ClassGlobals.Globals.ChatType == "LYNC")
                {
                    ClassGlobals.Globals.cacheLync CacheLync = ClassGlobals.Globals.getLync(email);
                    if (CacheLync.Status == "Online")
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatAvailableSmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatAvailable;
                        }
                    }
                    if (CacheLync.Status == "Busy" | CacheLync.Status == "DoNotDisturb")
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatDndSmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatDnd;
                        }
                    }
                    if (CacheLync.Status == "Away" | CacheLync.Status == "BeRightBack" | CacheLync.Status == "IdleOnline")
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatAwaySmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatAway;
                        }
                    }
                    if (CacheLync.Status == "Offline")
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatOfflineSmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatOffline;
                        }
                    }
                }

                if (ClassGlobals.Globals.ChatType == "XMPP" | ClassGlobals.Globals.ChatType == "GOOGLE")
                {
                    ClassGlobals.Globals.cacheXMPP CacheJab = ClassGlobals.Globals.getXMPP(ext, email, upn);
                    // A presence of NONE counts as available along with AVAILABLE; the comparison
                    // is upper-cased, so any casing matches. A null presence throws, and the catch
                    // returns whatever was already chosen.
                    if (CacheJab.Presence.ToUpper() == "NONE" | CacheJab.Presence.ToUpper() == "AVAILABLE")
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatAvailableSmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatAvailable;
                        }
                    }
                    if (CacheJab.Presence.ToUpper() == "AWAY")
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatAwaySmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatAway;
                        }
                    }
                    if (CacheJab.Presence.ToUpper() == "DND")
                    {
                        if (small)
                        {
                            myBitmapImage = iconChatDndSmall;
                        }
                        else
                        {
                            myBitmapImage = iconChatDnd;
                        }
                    }
                }
            }
            catch
            {
            }
            return myBitmapImage;
        }

        /// <summary>
        /// Tooltip text for the chat column: a fixed message for BOC when online, otherwise status
        /// and note, or presence and status, on two lines; an unknown chat type gives an empty
        /// string.
        /// </summary>
        private string getChatDesc(string ext, string email, string upn)
        {
            string stext = "";
            try
            {
                if (ClassGlobals.Globals.ChatType == "BOC")
                {
                    if (ClassGlobals.Globals.arrayHB.Contains(ext))
                    {
                        stext = Properties.Resources.msgBOCChat;
                    }
                }

                if (ClassGlobals.Globals.ChatType == "LYNC")
                {
                    ClassGlobals.Globals.cacheLync CacheLync = ClassGlobals.Globals.getLync(email);
                    stext = CacheLync.Status + "\r\n" + CacheLync.Note;
                }

                if (ClassGlobals.Globals.ChatType == "XMPP")
                {
                    ClassGlobals.Globals.cacheXMPP CacheJab = ClassGlobals.Globals.getXMPP(ext, email, upn);
                    stext = CacheJab.Presence + "\r\n" + CacheJab.Status;
                }

                if (ClassGlobals.Globals.ChatType == "GOOGLE")
                {
                    ClassGlobals.Globals.cacheXMPP CacheJab = ClassGlobals.Globals.getXMPP(ext, email, upn);
                    stext = CacheJab.Presence + "\r\n" + CacheJab.Status;
                }
            }
            catch {}
            return stext;
        }

        /// <summary>
        /// Returns the voicemail-waiting label for extensions in arrayVm, otherwise an empty
        /// string.
        /// </summary>
        private string getVMDesc(string ext)
        {
            string stext = "";
            try
            {
                if (ClassGlobals.Globals.arrayVm.Contains(ext))
                {
                    stext = Properties.Resources.lblVMWaiting;
                }
            }
            catch {}
            return stext;
        }

        /// <summary>
        /// Returns the text of the first general-notes record for the extension, empty when there
        /// is none; a record with null text returns null, which the callers treat as empty.
        /// </summary>
        private string getNotes(string ext)
        {
            string sNotes = "";
            ClassGlobals.Globals.UserNotes myNotes = null;
            try
            {
                myNotes = ClassGlobals.Globals.arrayNotes.FirstOrDefault(r => r.Ext == ext);
                if (myNotes != null)
                {
                    sNotes = myNotes.Notes;
                }
            }
            catch
            {
                sNotes = "";
            }
            return sNotes;
        }

        /// <summary>
        /// Same lookup as getNotes, but over the personal notes list.
        /// </summary>
        private string getPNotes(string ext)
        {
            string sNotes = "";
            ClassGlobals.Globals.UserNotes myNotes = null;
            try
            {
                myNotes = ClassGlobals.Globals.arrayPNotes.FirstOrDefault(r => r.Ext == ext);
                if (myNotes != null)
                {
                    sNotes = myNotes.Notes;
                }
            }
            catch
            {
                sNotes = "";
            }
            return sNotes;
        }

        /// <summary>
        /// Tooltip text that matches getHuntIcon's lists; membership in both gives the out and in
        /// lines, with no special case for the operator's own extension.
        /// </summary>
        private string getHuntStatus(string ext)
        {
            string stext = "";
            try
            {
                if (ClassGlobals.Globals.hlogin.Contains(ext))
                {
                    stext = Properties.Resources.msgHLogIsIn;
                }
                if (ClassGlobals.Globals.hlogout.Contains(ext))
                {
                    stext = Properties.Resources.msgHLogIsOut;
                }
                if (ClassGlobals.Globals.hlogout.Contains(ext) && ClassGlobals.Globals.hlogin.Contains(ext))
                {
                    stext = Properties.Resources.msgHLogIsOut + "\r\n" + Properties.Resources.msgHLogIsIn;
                }
            }
            catch {}
            return stext;
        }

        /// <summary>
        /// On the first tick only, the interval becomes one minute and the scheduler jumps to
        /// today; every tick then reloads the calendar and scrolls to now.
        /// </summary>
        private void CalTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The interval doubles as a first-run flag: anything other than 60000 means this
                // is the first tick.
                if (CalTimer.Interval != 60000)
                {
                    CalTimer.Interval = 60000;
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        try
                        {
                            SchedView.CurrentDate = DateTime.Now;
                        }
                        catch {}
                    }));
                }
            }
            catch {}

            try
            {
                // loadCalendar, including its database query, runs on the task's pool thread and
                // changes apps under _appLock; only the scrolling is marshalled to the UI thread.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        this.loadCalendar(ext);
                    }
                    catch {}

                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        try
                        {
                            SchedView.CurrentDate = DateTime.Now;
                            // Scrolls so that the next five hours from now are in view after the
                            // reload.
                            SchedView.ScrollIntoView(new Slot(DateTime.Now, DateTime.Now.AddHours(5)));
                        }
                        catch {}
                    }
                    ));
                });
            }
            catch {}
        }

        /// <summary>
        /// Any change of the visible range, including the user moving to another day, scrolls back
        /// to the five hours from now.
        /// </summary>
        private void SchedView_VisibleRangeChanged(object sender, EventArgs e)
        {
            try
            {
                SchedView.ScrollIntoView(new Slot(DateTime.Now, DateTime.Now.AddHours(5)));
            }
            catch {}
        }

        /// <summary>
        /// Replaces all appointments with the extension's calendar rows from SQL Server. Columns
        /// are read by position: 2 subject, 3 location, 4 and 5 start and end text, 6 to 9 flag
        /// text, 10 free/busy, 11 body. A row that fails to read or convert is logged and skipped,
        /// and the rest still load.
        /// </summary>
        private void loadCalendar(string ext)
        {
            SqlConnection conData = new SqlConnection(ClassData.BData.DBConnString);

            string bodyText = "";

            try
            {
                //remove appts
                lock (_appLock) { apps.Clear(); }

                conData.Open();
                SqlCommand cmd2 = new SqlCommand();
                cmd2.Connection = conData;
                // With SQL Server datetime arithmetic, getdate()+60 is sixty days from now, so
                // every past row and the next sixty days come back.
                cmd2.CommandText = "select * from calendar_table where ext=@ext and startdate < getdate()+60";
                // A null extension is sent as DBNull, which matches no row under ext = @ext.
                cmd2.Parameters.AddWithValue("@ext", (object)ext ?? DBNull.Value);
                SqlDataReader reader = null;

                reader = cmd2.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        try
                        {
                            Appointment appointment = new Appointment();
                            // Start and end are parsed as invariant-culture text and shifted by
                            // the TimeZoneOffset registry hours; with an offset of -5, a stored
                            // 14:00 shows as 09:00.
                            appointment.Start = DateTime.Parse(reader.GetString(4).ToString(), CultureInfo.InvariantCulture).AddHours(Convert.ToDouble(ClassGlobals.BReg.GetKey("TimeZoneOffset")));
                            appointment.End = DateTime.Parse(reader.GetString(5).ToString(), CultureInfo.InvariantCulture).AddHours(Convert.ToDouble(ClassGlobals.BReg.GetKey("TimeZoneOffset")));
                            // The MSEXC: prefix is removed from subjects before display.
                            appointment.Subject = reader.GetString(2).ToString().Replace("MSEXC:", "");
                            appointment.Location = reader.GetString(3).ToString();
                            // Column 7 must be text that Convert.ToBoolean accepts, such as True
                            // or False; anything else throws and the row is skipped by the outer
                            // catch.
                            appointment.IsAllDayEvent = Convert.ToBoolean(reader.GetString(7).ToString());
                            try
                            {
                                // A free/busy value outside the four names leaves the appointment
                                // without a marker; an error here is logged, but the appointment
                                // is still added.
                                if (reader.GetString(10).ToString() == "Busy")
                                {
                                    appointment.TimeMarker = tms[0];
                                }
                                if (reader.GetString(10).ToString() == "Free")
                                {
                                    appointment.TimeMarker = tms[1];
                                }
                                if (reader.GetString(10).ToString() == "OOF")
                                {
                                    appointment.TimeMarker = tms[2];
                                }
                                if (reader.GetString(10).ToString() == "Tentative")
                                {
                                    appointment.TimeMarker = tms[3];
                                }
                            }
                            catch (Exception ex)
                            {
                                var st = new StackTrace(ex, true);
                                // Builds the error report from the exception source, the top stack
                                // frame's method, the message, and the line and column, which read
                                // as 0 when no symbol file is found.
                                string strError = "Add Appointment: An Error was trapped in IxteRex Operator Console."
                                  + "\r\n" + ex.Source.ToString() + "\r\n";
                                strError = strError + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                                strError = strError + "Line: " + st.GetFrame(0).GetFileLineNumber();
                                strError = strError + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                                ClassGlobals.BError.report_error(strError);
                            }

                            // A stored body is used as it is, or, if it contains '<', HTML-decoded
                            // and then stripped of tags; without a body, one is built from the
                            // subject.
                            if (!string.IsNullOrEmpty(reader.GetString(11).ToString()))
                            {
                                if (reader.GetString(11).ToString().Contains("<"))
                                {
                                    // Decoding runs before tag removal, so encoded tags are
                                    // removed too; the lazy pattern removes each tag separately,
                                    // so "<p>Hi</p>" becomes "Hi".
                                    string StrippedString = Regex.Replace(WebUtility.HtmlDecode(reader.GetString(11).ToString()), "<(.|\\n)*?>", "");
                                    try
                                    {
                                        //Replace Cr, Ln on Front
                                        StrippedString = StrippedString.TrimStart('\r', '\n');
                                    }
                                    catch {}

                                    appointment.Body = StrippedString;
                                }
                                else
                                {
                                    appointment.Body = reader.GetString(11).ToString();
                                }
                            }
                            else
                            {
                                // The built body starts with the subject; for subjects containing
                                // the event marker tested below, location, the four flags and
                                // free/busy follow on separate lines.
                                bodyText = reader.GetString(2).ToString().Replace("MSEXC:", "") + "\r\n";

                                if (reader.GetString(2).ToString().Contains("MS Exchange Event"))
                                {
                                    bodyText = bodyText + "Location: " + reader.GetString(3).ToString() + "\r\n";
                                    bodyText = bodyText + "Is Meeting: " + reader.GetString(6).ToString() + "\r\n";
                                    bodyText = bodyText + "Is All Day Event: " + reader.GetString(7).ToString() + "\r\n";
                                    bodyText = bodyText + "Is Recurring: " + reader.GetString(8).ToString() + "\r\n";
                                    bodyText = bodyText + "Is Online Meeting: " + reader.GetString(9).ToString() + "\r\n";
                                    bodyText = bodyText + "Free/Busy: " + reader.GetString(10).ToString() + "\r\n";
                                }
                                appointment.Body = bodyText.Replace("MSEXC:", "");
                                // Reset so the next row without a body does not inherit this text.
                                bodyText = "";
                            }

                            lock (_appLock)
                            {
                                if (!apps.Contains(appointment))
                                {
                                    apps.Add(appointment);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            var st = new StackTrace(ex, true);
                            string strError = "Add Appointment: An Error was trapped in IxteRex Operator Console."
                              + "\r\n" + ex.Source.ToString() + "\r\n";
                            strError = strError + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                            strError = strError + "Line: " + st.GetFrame(0).GetFileLineNumber();
                            strError = strError + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                            ClassGlobals.BError.report_error(strError);
                        }

                    }
                }
                else
                {
                    // An empty result is logged as information with the person's name, not as an
                    // error.
                    ClassGlobals.BError.report_info("No Calendar Info Found for - " + name);
                }

                // The reader is closed here, on the success path only; the finally block disposes
                // the connection on every path.
                cmd2.Dispose();
                reader.Dispose();

                conData.Close();
                conData.Dispose();

            }
            catch (Exception ex)
            {
                // Any failure opening the connection or running the query lands here, is logged,
                // and leaves apps holding whatever rows were added before it.
                var st = new StackTrace(ex, true);
                string strError = "Add Appointment: An Error was trapped in IxteRex Operator Console."
                  + "\r\n" + ex.Source.ToString() + "\r\n";
                strError = strError + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                strError = strError + "Line: " + st.GetFrame(0).GetFileLineNumber();
                strError = strError + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                ClassGlobals.BError.report_error(strError);
            }
            finally
            {
                if (conData != null)
                {
                    conData.Dispose();
                }
            }
        }

        #endregion

        #region "Main Element Events"

        private void dialButton_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Keeps the scheduler filling the window: its height is the window height minus the
        /// recorded difference and 20 more, so a window of 700 with a difference of 300 gives 380.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (!this.IsLoaded)
                    return;
                SchedView.Height = this.Height - diffheight - 20;
            }
            catch {}
        }

        /// <summary>
        /// Rebuilds the rows from the global extension directory, keeping entries whose name
        /// contains the window's name, ignoring case, and whose extension equals ext, ordered by
        /// Order; row 0 is the lowest Order.
        /// </summary>
        private void getExtsSearch()
        {
            string username;
            string department;
            string strcalltime = "";
            string stroncall = "";

            // Cleared outside the try, so a failed search leaves the list empty rather than stale.
            myExt.ExtObjects.Clear();
            try
            {
                // The filter runs during enumeration, outside the per-row try; an entry with a
                // null name throws there and the outer catch stops the whole search.
                foreach (var l in
                from p in ClassGlobals.Globals.cdExt
                where (p.Name.ToUpper().Contains(name.ToUpper()) && p.Ext == ext) orderby p.Order ascending
                select p)

                    try
                    {
                        stroncall = "";
                        strcalltime = "";

                        ClassGlobals.Globals.UserStatus myuser = ClassGlobals.Globals.getUserStatus(l.Ext);

                        //~~> Main phone
                        ClassGlobals.Globals.CallsClass mainCall = ClassGlobals.Globals.getExtensionMainCall(l.Ext);
                        // Same call text as updateAllExt; here caller ID is shown without the hide
                        // switch, and the time goes into Time but not into the tooltip.
                        if (mainCall.State != "IDLE")
                        {
                            if (mainCall.Line != mainCall.Extension)
                            {
                                stroncall = mainCall.State + " [" + mainCall.Line + "]  : " + mainCall.Callerid + Environment.NewLine + mainCall.Calleridname;
                            }
                            else
                            {
                                stroncall = mainCall.State + " : " + mainCall.Callerid + Environment.NewLine + mainCall.Calleridname;
                            }
                            stroncall = stroncall.Replace("-> ", ("-> " + Environment.NewLine));
                            strcalltime = ClassGlobals.Globals.timestringconv(Convert.ToInt32(ClassGlobals.Globals.getCallTimeSeconds(mainCall.Channel)));
                        }

                        try
                        {
                            // Title and department fall back to empty if reading them throws.
                            username = l.Title;
                        }
                        catch
                        {
                            username = "";
                        }
                        try
                        {
                            department = l.Department;
                        }
                        catch
                        {
                            department = "";
                        }

                        // Entries with no extension, or listed in ExcludedExts, are left out of
                        // the list.
                        if (!string.IsNullOrEmpty(l.Ext) && !ClassGlobals.Globals.ExcludedExts.Contains(l.Ext))
                        {
                            // Icons here follow the global smallImages setting; notes carry a
                            // right-click hint that the first updateAllExt replaces.
                            myExt.ExtObjects.Add(new ClassCustom.extData
                            {
                                Ext = l.Ext,
                                Name = l.Name,
                                Title = username,
                                Department = department,
                                Photo = ClassGlobals.Globals.getCachedImageExtended(l.Ext, l.Name, ClassGlobals.Globals.smallImages),
                                //~~> Contact cache
                                Email = l.Email,
                                Upn = l.Upn,
                                Notes = getNotes(l.Ext) + "\r\n(" + Properties.Resources.lblRightClickToEdit + ")",
                                Notesicon = getNotesIcon(l.Ext, ClassGlobals.Globals.smallImages),
                                //~~> Ext Status Cache
                                Statusdesc = "Status: " + myuser.Status + "\r\nNotes: " + myuser.Notes + "\r\nReturn: " + myuser.ReturnDate,
                                Statusicon = getStatusIcon(myuser.Status, ClassGlobals.Globals.smallImages),
                                //~~> Hunt
                                Huntdesc = getHuntStatus(l.Ext),
                                Hunticon = getHuntIcon(l.Ext, ClassGlobals.Globals.smallImages),
                                //~~> Voicemail
                                Vmdesc = getVMDesc(l.Ext),
                                Vmicon = getVMIcon(l.Ext, ClassGlobals.Globals.smallImages),
                                Ibackground = (mainCall.State),
                                //chat, IM
                                Xmppacct = "",
                                Xmppdesc = getChatDesc(l.Ext, l.Email, l.Upn),
                                Xmppicon = getChatIcon(l.Ext, l.Email, l.Upn, ClassGlobals.Globals.smallImages),
                                //calls, phone
                                Phonedesc = (stroncall),
                                Phoneicon = getPhoneIcon(mainCall.State, ClassGlobals.Globals.smallImages),
                                Time = strcalltime
                            });
                        }

                    }
                    catch (Exception ex)
                    {
                        var st = new StackTrace(ex, true);
                        string strError = "getExtSearch:" + l.Ext + " An Error was trapped in IxteRex Operator Console."
                          + "\r\n" + ex.Source.ToString() + "\r\n";
                        strError = strError + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                        strError = strError + "Line: " + st.GetFrame(0).GetFileLineNumber();
                        strError = strError + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                        ClassGlobals.BError.report_error(strError);
                    }
            }
            catch (Exception ex)
            {
                var st = new StackTrace(ex, true);
                string strError = "getExtSearch: An Error was trapped in IxteRex Operator Console."
                  + "\r\n" + ex.Source.ToString() + "\r\n";
                strError = strError + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                strError = strError + "Line: " + st.GetFrame(0).GetFileLineNumber();
                strError = strError + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                ClassGlobals.BError.report_error(strError);
            }
        }

        #endregion


        #region "Call"

        /// <summary>
        /// Dials this window's extension through TAPI when ConnectionType is "TAPI", or through the
        /// socket connection for any other value; failures are swallowed.
        /// </summary>
        private void MakeCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        ClassGlobals.Globals.makecall(ext);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        ClassGlobals.Globals.SocketmakeCall(ext);
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Calling is always allowed, even for an empty extension.
        /// </summary>
        private void MakeCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Moves the operator's selected call to this extension: a ringing or held call is
        /// redirected, a call in talk state is blind-transferred from the operator's phone. The
        /// socket branch does the same with its redirect and transfer calls.
        /// </summary>
        private void TransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING" | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.redirectcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, ext);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.blindtransfer(ClassGlobals.Globals.selectedCall.Channel, ext, ClassGlobals.Globals.selectedCall.Extension, (ClassGlobals.BReg.GetKey("MyPhone")));
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING" | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketredirectCall(ext, ClassGlobals.Globals.selectedCall.Channel);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall(ext, ClassGlobals.Globals.selectedCall.Channel);
                    }

                }

                try
                {
                    // With ShowTransferFollow set to "1", a window follows the transferred channel
                    // afterwards, whichever branch ran.
                    if (ClassGlobals.BReg.GetKey("ShowTransferFollow") == "1")
                    {
                        TransferFollow TransferFollow = new TransferFollow(ClassGlobals.Globals.selectedCall.Channel);
                        TransferFollow.Show();
                    }
                }
                catch
                {
                }
            }
            catch {}
        }

        /// <summary>
        /// CanExecute starts false, so this only switches it on: a selected call must be talking,
        /// held or ringing, and the target must be a non-empty extension other than the operator's
        /// own. No selected call throws, and it stays false.
        /// </summary>
        private void TransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((ClassGlobals.Globals.selectedCall.State == "TALK"
                    | ClassGlobals.Globals.selectedCall.State == "HOLD"
                    | ClassGlobals.Globals.selectedCall.State == "RING") && (!string.IsNullOrEmpty(ext) && ext != ClassGlobals.BReg.GetKey("Extension")))
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Runs a consultation transfer with a modal Yes/No prompt: Yes completes the transfer to
        /// ext, No hangs up the consultation leg and takes the original call off hold. A held call
        /// is taken off hold first.
        /// </summary>
        private void SupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.beginattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ext, ClassGlobals.Globals.selectedCall.Extension, (ClassGlobals.BReg.GetKey("MyPhone")));
                        var answer = System.Windows.MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo);
                        if ((answer == MessageBoxResult.Yes))
                        {
                            ClassGlobals.Globals.endattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ext, ClassGlobals.Globals.selectedCall.Extension, (ClassGlobals.BReg.GetKey("MyPhone")));
                        }
                        else
                        {
                            // The TAPI branch reads AttendedTransferChannel without setting it
                            // here; the socket branch below stores it from the start call's return
                            // value.
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, (ClassGlobals.BReg.GetKey("MyPhone")));
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, (ClassGlobals.BReg.GetKey("MyPhone")));
                        // Polls up to 100 times at 20 ms, about two seconds, for the call to reach
                        // talk state, then starts the transfer whether or not it has; this wait
                        // blocks the UI thread.
                        for (int i = 0; ((ClassGlobals.Globals.selectedCall.State != "TALK") && i < 100); i++)
                        {
                            Thread.Sleep(20);
                        }
                        ClassGlobals.Globals.beginattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ext, ClassGlobals.Globals.selectedCall.Extension, (ClassGlobals.BReg.GetKey("MyPhone")));
                        var answer = System.Windows.MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo);
                        if ((answer == MessageBoxResult.Yes))
                        {
                            ClassGlobals.Globals.endattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ext, ClassGlobals.Globals.selectedCall.Extension, (ClassGlobals.BReg.GetKey("MyPhone")));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, (ClassGlobals.BReg.GetKey("MyPhone")));
                        }
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.AttendedTransferChannel = ClassGlobals.Globals.SocketstartsupervisedtransferCall(ext, ClassGlobals.Globals.selectedCall.Channel);
                        var answer = System.Windows.MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo);
                        if ((answer == MessageBoxResult.Yes))
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(ext, ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        for (int i = 0; ((ClassGlobals.Globals.selectedCall.State != "TALK") && i < 100); i++)
                        {
                            Thread.Sleep(20);
                        }
                        ClassGlobals.Globals.AttendedTransferChannel = ClassGlobals.Globals.SocketstartsupervisedtransferCall(ext, ClassGlobals.Globals.selectedCall.Channel);
                        var answer = System.Windows.MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo);
                        if ((answer == MessageBoxResult.Yes))
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(ext, ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch {}
        }

        /// <summary>
        /// Same conditions as Transfer, except that a ringing call does not qualify.
        /// </summary>
        private void SupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((ClassGlobals.Globals.selectedCall.State == "TALK"
                    | ClassGlobals.Globals.selectedCall.State == "HOLD") && (!string.IsNullOrEmpty(ext) && ext != ClassGlobals.BReg.GetKey("Extension")))
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Records the parked call for this person (caller ID and name, operator extension, target
        /// name and extension, channel) before parking it, so the park-for entry exists before the
        /// park happens.
        /// </summary>
        private void ParkForCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.ConnectionType == "TAPI")
            {
                try
                {
                    ClassGlobals.Globals.AddParkFor(ClassGlobals.Globals.selectedCall.Callerid, ClassGlobals.Globals.selectedCall.Calleridname, (ClassGlobals.BReg.GetKey("Extension")), name, ext, ClassGlobals.Globals.selectedCall.Channel);

                    ClassGlobals.Globals.parkcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Extension, (ClassGlobals.BReg.GetKey("MyPhone")));
                }
                catch {}
            }
            else
            {
                try
                {
                    ClassGlobals.Globals.AddParkFor(ClassGlobals.Globals.selectedCall.Callerid, ClassGlobals.Globals.selectedCall.Calleridname, (ClassGlobals.BReg.GetKey("Extension")), name, ext, ClassGlobals.Globals.selectedCall.Channel);
                    ClassGlobals.Globals.SocketparkCall(ClassGlobals.Globals.selectedCall.Channel);
                }
                catch {}
            }
        }

        /// <summary>
        /// Needs only a talking call and a working database connection, since AddParkFor stores the
        /// entry; the target extension is not checked.
        /// </summary>
        private void ParkForCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.selectedCall.State == "TALK" && !ClassGlobals.Globals.SQLBroken)
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }


        /// <summary>
        /// Same routing as Transfer, but the destination is the VMPrepend registry prefix followed
        /// by ext, so a prefix P and extension 200 dial P200.
        /// </summary>
        private void VMTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING" | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.redirectcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, (ClassGlobals.BReg.GetKey("VMPrepend") + ext));
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.blindtransfer(ClassGlobals.Globals.selectedCall.Channel, (ClassGlobals.BReg.GetKey("VMPrepend") + ext), ClassGlobals.Globals.selectedCall.Extension, (ClassGlobals.BReg.GetKey("MyPhone")));
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING" | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketredirectCall((ClassGlobals.BReg.GetKey("VMPrepend") + ext), ClassGlobals.Globals.selectedCall.Channel);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall((ClassGlobals.BReg.GetKey("VMPrepend") + ext), ClassGlobals.Globals.selectedCall.Channel);
                    }
                }
            }
            catch { }
        }

        private void VMTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((ClassGlobals.Globals.selectedCall.State == "TALK"
                    | ClassGlobals.Globals.selectedCall.State == "HOLD"
                    | ClassGlobals.Globals.selectedCall.State == "RING") && (!string.IsNullOrEmpty(ext) && ext != ClassGlobals.BReg.GetKey("Extension")))
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }


        #endregion


        #region "Message & Page"

        /// <summary>
        /// Opens a message window addressed to this extension, passing the operator's own extension
        /// and the name cached for it as the sender.
        /// </summary>
        private void MessageToPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string myExt = ClassGlobals.BReg.GetKey("Extension");
                MessageToPhone MessageToPhone = new MessageToPhone(ext, name, myExt, ClassGlobals.Globals.getCachedExt(myExt).Name, "", false, new List<string>());
                MessageToPhone.Show();
            }
            catch {}
        }

        /// <summary>
        /// Messaging must not be disabled, the extension must be in MessagingExt, and the database
        /// must be reachable.
        /// </summary>
        private void MessageToPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!ClassGlobals.Globals.DisableMessaging && ClassGlobals.Globals.MessagingExt.Contains(ext) && !ClassGlobals.Globals.SQLBroken)
                {
                    e.CanExecute = true;
                }
            }
            catch {}
        }

        /// <summary>
        /// Starts a voice page to the target phone by IP, keeps it open while the modal progress
        /// window is shown, then sends the stop message; ShowDialog blocks, so the stop follows the
        /// dialog closing.
        /// </summary>
        private void PageToPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string myIP = ClassGlobals.Globals.GetMyPhonesIP();
                string sendToIP = ClassGlobals.Globals.GetAnotherPhonesIP(ext);

                ClassGlobals.Globals.PMInsertMessage(sendToIP, "", myIP, "", "", "", "", "", "", "", "", "PAGE1");

                PagingInProgress PagingInProgress = new PagingInProgress(ext, name);
                PagingInProgress.ShowDialog();

                ClassGlobals.Globals.PMInsertMessage(sendToIP, "", myIP, "", "", "", "", "", "", "", "", "PAGE1STOP");

                try
                {
                    // The log entry is written on a pool thread so the UI does not wait for it.
                    ThreadPool.QueueUserWorkItem(new WaitCallback((unused) => { ClassGlobals.Globals.logAction("Voice Paged " + ext, "PAGETOPHONE"); }));
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Same checks as messaging, but against the paging switch.
        /// </summary>
        private void PageToPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!ClassGlobals.Globals.DisablePaging && ClassGlobals.Globals.MessagingExt.Contains(ext) && !ClassGlobals.Globals.SQLBroken)
                {
                    e.CanExecute = true;
                }
            }
            catch {}
        }

        #endregion


        #region "Redirect Incoming Ring"

        /// <summary>
        /// Pulls the extension's ringing main call to the operator's own extension, through TAPI
        /// redirect or the socket connection.
        /// </summary>
        private void RedirectCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    ClassGlobals.Globals.redirectcall(ClassGlobals.Globals.getExtensionMainCall(ext).Channel, ClassGlobals.Globals.getExtensionMainCall(ext).Line, (ClassGlobals.BReg.GetKey("Extension")));
                }
                else
                {
                    ClassGlobals.Globals.SocketredirectCall((ClassGlobals.BReg.GetKey("Extension")), ClassGlobals.Globals.getExtensionMainCall(ext).Channel);
                }
            }
            catch {}
        }

        /// <summary>
        /// Allowed only when the first row's tooltip text contains RING, which updateAllExt writes
        /// from the call state; an offline row or an empty list leaves it disabled.
        /// </summary>
        private void RedirectCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (myExt.ExtObjects[0].Phonedesc.Contains("RING"))
                {
                    e.CanExecute = true;
                }
            }
            catch {}
        }

        #endregion


        #region "Menu Actions"

        /// <summary>
        /// Opens chat by chat type: the in-app chat window for BOC, the xmpp: link for the cached
        /// JID for XMPP, or the im: link with the first row's e-mail for LYNC, both through the
        /// shell.
        /// </summary>
        private void ChatExtCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ChatType == "BOC")
                {
                    Chat Chat = new Chat(ext);
                    Chat.Show();
                }

                if (ClassGlobals.Globals.ChatType == "XMPP")
                {
                    try
                    {
                        Process.Start("xmpp:" + ClassGlobals.Globals.getXMPP(ext, myExt.ExtObjects[0].Email, myExt.ExtObjects[0].Upn).Jid);
                    }
                    catch {}

                }

                if (ClassGlobals.Globals.ChatType == "LYNC")
                {
                    try
                    {
                        Process.Start("im:<sip:" + myExt.ExtObjects[0].Email + ">");
                    }
                    catch {}
                }
            }
            catch {}
        }

        /// <summary>
        /// Chat is allowed whenever it is not disabled and the database is reachable, regardless of
        /// the person's presence.
        /// </summary>
        private void ChatExtCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!ClassGlobals.Globals.DisableChat && !ClassGlobals.Globals.SQLBroken)
                {
                    e.CanExecute = true;
                }
            }
            catch {}
        }

        /// <summary>
        /// Opens the directory window with this person's name.
        /// </summary>
        private void ADTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ADPhonebook ADPhonebook = new ADPhonebook(name);
                ADPhonebook.Show();
            }
            catch {}
        }

        private void ADTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// The ClassGlobals.Globals.Asterisk flag chooses the server-side forwarding window;
        /// otherwise the phone forwarding window opens.
        /// </summary>
        private void PhoneFWDCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (!ClassGlobals.Globals.Asterisk)
                {
                    ForwardPhone ForwardPhone = new ForwardPhone(ext, name);
                    ForwardPhone.Show();
                }
                else
                {
                    //~~> switch to Asterisk Forwarding Control
                    try
                    {
                        ForwardServer ForwardServer = new ForwardServer(ext, name);
                        ForwardServer.Show();
                    }
                    catch {}
                }
            }
            catch {}
        }

        private void PhoneFWDCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!ClassGlobals.Globals.DisableFWD)
                {
                    e.CanExecute = true;
                }
            }
            catch {}
        }

        /// <summary>
        /// Opens the properties window for this extension; it is enabled only when a name is known.
        /// </summary>
        private void ExtPropCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ExtensionProperties ExtensionProperties = new ExtensionProperties(ext, name);
                ExtensionProperties.Show();
            }
            catch {}
        }

        private void ExtPropCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(name))
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Edits notes in a modal window, then reloads both notes caches on pool threads; the next
        /// updateAllExt tick shows the new notes.
        /// </summary>
        private void EditExtNotesCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                EditNotes EditNotes = new EditNotes(ext, name);
                EditNotes.ShowDialog();

                ThreadPool.QueueUserWorkItem(new WaitCallback((unused) => { ClassGlobals.Globals.loadUserNotes(); }));
                ThreadPool.QueueUserWorkItem(new WaitCallback((unused) => { ClassGlobals.Globals.loadUserPNotes(); }));
            }
            catch {}
        }

        private void EditExtNotesCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!ClassGlobals.Globals.SQLBroken)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Opens the default mail handler for the first row's e-mail; the command is enabled only
        /// when that address is non-empty.
        /// </summary>
        private void EmailExtCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Process.Start("mailto:"+myExt.ExtObjects[0].Email);
            }
            catch {}
        }

        private void EmailExtCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(myExt.ExtObjects[0].Email))
                {
                    e.CanExecute = true;
                }
            }
            catch {}
        }

        /// <summary>
        /// Adds this extension to the selected call's conference; CanExecute allows it only on TAPI
        /// connections with a talking call.
        /// </summary>
        private void ConferenceCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ClassGlobals.Globals.addtoconference(ClassGlobals.Globals.selectedCall.Channel, ext);
            }
            catch {}
        }

        private void ConferenceCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI" && ClassGlobals.Globals.selectedCall.State == "TALK")
                {
                    e.CanExecute = true;
                }
            }
            catch {}
        }

        #endregion


    }
}
