/*
 * Periodic timer handlers for the main window, plus the rebuild of the operator's own call list.
 * Each handler reads configuration from ClassGlobals.BReg on every tick, so a changed setting
 * takes effect on the next tick without a restart. Most reloads and rebuilds are passed to
 * Task.Factory.StartNew so the handler returns quickly, and the static state in
 * ClassGlobals.Globals is shared by all of those tasks. Windows and focus changes are sent to the
 * UI thread through the dispatcher. updateOnNewCall is started from both MyCallsTimer and
 * OneSecondTimer, and every caller shown holds _mycallLock around it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        
        /// <summary>
        /// Housekeeping tick: hourly analytics, the daily 6:00 cache window, a weekly update check,
        /// reloads of shared lists, a heartbeat, an update-version check every five minutes and
        /// permission refreshes. The daily block requires hour 6, minute 0 and seconds 30 to 59, so
        /// a tick every thirty seconds hits it once. A shorter interval could hit it several times
        /// and a longer one could miss it.
        /// </summary>
        private void ThirtySecondTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The try only covers scheduling the task. An exception thrown inside the task
                // stays with the task and is not caught here.
                Task.Factory.StartNew(() =>
                {
                    // Every tick that falls in minute 0 of any hour sends the "running" event and
                    // screen view, with sbDataLive.Version as the screen's version value.
                    if (DateTime.Now.Minute == 0)
                    {
                        GoogleApi.TrackEvent("BOC", "Running", "BOC Client Running");
                        GoogleApi.TrackScreen("Main", "BOC", sbDataLive.Version);
                    }
                });
            }
            catch
            { }

            try
            {
                if (DateTime.Now.Hour == 6)
                {
                    if (DateTime.Now.Minute == 0)
                    {
                        if(DateTime.Now.Second > 29)
                        { 
                            //if SQL broken don't show window
                            if (!ClassGlobals.Globals.SQLBroken)
                            { 
                                // Elapsed handlers of System.Timers.Timer run on a pool thread
                                // unless a SynchronizingObject is set, so the CachData window has
                                // to be created and shown through the dispatcher on the UI thread.
                                dispatcher.BeginInvoke((ThreadStart)delegate ()
                                {
                                    try
                                    {
                                        CachData cd = new CachData();
                                        cd.Show();
                                    }
                                    catch
                                    { }
                                });
                            }

                            // The update launch runs only on Saturdays, inside the same 6:00:30 to
                            // 6:00:59 window, and only when HasInternet is set.
                            if(DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
                            {
                                try
                                {
                                    if (ClassGlobals.Globals.HasInternet)
                                    {
                                        // With RequireElevated set to "1", the updater and
                                        // schtasks are started under the domain account stored in
                                        // the registry and not under the current user.
                                        if (ClassGlobals.BReg.GetKey("RequireElevated") == "1")
                                        {
                                            string user = "";
                                            System.Security.SecureString pass = new System.Security.SecureString();
                                            string domain = "";
                                            //domain login, need that
                                            try
                                            {
                                                user = ClassGlobals.BReg.GetKey("DomainUser");
                                                domain = ClassGlobals.BReg.GetKey("DomainName");
                                                // DomainPassword is passed through base64Decode and
                                                // appended one char at a time to the SecureString.
                                                // If any lookup throws, the catch keeps whatever
                                                // user, domain and password characters were already
                                                // set.
                                                foreach (char c in ClassGlobals.Globals.base64Decode(ClassGlobals.BReg.GetKey("DomainPassword")).ToArray()) { pass.AppendChar(c); }
                                            }
                                            catch
                                            { }
                                            // "NONE" or an empty value turns into a null domain,
                                            // which Process.Start accepts for an account that has
                                            // no domain part. The non-short-circuit | evaluates
                                            // both sides, which is harmless here.
                                            if (domain == "NONE" | string.IsNullOrEmpty(domain))
                                            {
                                                domain = null;
                                            }

                                            // DisableAllUpdates blocks only the updater launch.
                                            // The schtasks call below runs either way.
                                            if (!ClassGlobals.Globals.DisableAllUpdates)
                                            {
                                                // With UpdateService set to "1", updater.exe from
                                                // the executable's own folder is handed to
                                                // RunAsService. Otherwise it is started directly
                                                // with the stored credentials. Both use "/silentall
                                                // -nofreqcheck".
                                                if (ClassGlobals.BReg.GetKey("UpdateService") == "1")
                                                { ClassGlobals.Globals.RunAsService(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck"); }
                                                else
                                                { Process.Start(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck", user, pass, domain); }
                                            }
                                            // Runs schtasks with the TaskDelete argument string
                                            // under the same credentials. A failure, such as
                                            // rejected credentials, is ignored.
                                            try
                                            { Process.Start("schtasks", ClassGlobals.Globals.TaskDelete, user, pass, domain); }
                                            catch
                                            { }
                                        }
                                        else
                                        {
                                            //Access check
                                            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                                            // Both conditions are required to skip: a remote
                                            // desktop session and a user outside the
                                            // Administrators role. Admins in remote sessions and
                                            // any local user go on to the update path.
                                            if (SystemParameters.IsRemoteSession & !principal.IsInRole(WindowsBuiltInRole.Administrator))
                                            {
                                                // A skipped check is logged through report_info on
                                                // each qualifying tick, so at most once per Saturday
                                                // window at a thirty-second interval.
                                                ClassGlobals.BError.report_info("Skipping update check for Remote Session and non Admin Account");
                                            }
                                            else
                                            {
                                                // Unlike the elevated branch, this path runs the
                                                // updater and schtasks only when updater.exe exists
                                                // beside the running executable.
                                                if (File.Exists(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe"))
                                                {
                                                    // Same UpdateService routing as the elevated branch,
                                                    // but without credentials, so the processes run as
                                                    // the current user.
                                                    if (!ClassGlobals.Globals.DisableAllUpdates)
                                                    {
                                                        if (ClassGlobals.BReg.GetKey("UpdateService") == "1")
                                                        { ClassGlobals.Globals.RunAsService(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck"); }
                                                        else
                                                        { Process.Start(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck"); }
                                                    }
                                                    // schtasks failures are ignored here too.
                                                    try
                                                    { Process.Start("schtasks", ClassGlobals.Globals.TaskDelete); }
                                                    catch
                                                    { }
                                                }
                                            }
                                        }
                                    }
                                }

                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }


            // new reload things  system
            if (ClassGlobals.BReg.GetKey("WANUser") == "1")
            {
                // WAN users: hlog status reloads on every tick, while the heavier lists are spread
                // across the hour to limit traffic.
                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadHlogStatus();
                });

                // Hunt groups and primary lines reload only during minute 4 of each hour.
                if (DateTime.Now.Minute == 4)
                {
                    Task.Factory.StartNew(() =>
                    {
                        ClassGlobals.Globals.loadHunttoArray();
                    });

                    Task.Factory.StartNew(() =>
                    {
                        ClassGlobals.Globals.loadPrimaryLines();
                    });
                }

                // Every fifth minute (0, 5, …, 55) the scripts, caller-ID block list, notes,
                // voicemail and global address book reload.
                if (DateTime.Now.Minute % 5 == 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        ClassGlobals.Globals.loadScripts();
                    });

                    Task.Factory.StartNew(() =>
                    {
                        // The SQL result goes into the static noCIDext list, which is passed by
                        // ref from inside the task.
                        ClassGlobals.Globals.loadListFromSQL(ref ClassGlobals.Globals.noCIDext, "select ext from cidblockvisible_table");
                    });

                    Task.Factory.StartNew(() =>
                    {
                        ClassGlobals.Globals.loadUserNotes();
                    });

                    Task.Factory.StartNew(() =>
                    {
                        ClassGlobals.Globals.loadUserPNotes();
                    });

                    Task.Factory.StartNew(() =>
                    {
                        ClassGlobals.Globals.loadVM();
                    });

                    Task.Factory.StartNew(() =>
                    {
                        getGlobalAB();
                    });
                }
            }
            else
            {
                // Non-WAN users reload all of these lists on every tick, with no minute gating.
                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadHunttoArray();
                });

                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadPrimaryLines();
                });

                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadHlogStatus();
                });

                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadUserNotes();
                });

                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadUserPNotes();
                });

                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadVM();
                });

                Task.Factory.StartNew(() =>
                {
                    getGlobalAB();
                });
            }

            // TAPI channel cleanup and the heartbeat run on every tick, whatever the connection or
            // WAN mode.
            Task.Factory.StartNew(() =>
            {
                ClassGlobals.Globals.cleanupTAPIChannels();
            });

            Task.Factory.StartNew(() =>
            {
                // The heartbeat carries the client version held in ver.
                ClassGlobals.Globals.SendHeartBeat(ver.ToString());
            });

            // loadHB runs only when ChatType is "BOC".
            if(ClassGlobals.Globals.ChatType == "BOC")
            {
                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadHB();
                });
            }




            // Messaging phones, devices and extension names refresh during minutes divisible by
            // five, independent of the WAN setting.
            if (DateTime.Now.Minute % 5 == 0)
            {
                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadMessagingPhones();
                });

                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadDevices();
                });

                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.getExtNames();
                });


                try
                {
                    // Compares the running version with the published one for "BOC3Setup-x64.exe".
                    // Example: ver 3.2.1 against "3.2.10" is lower, so UpdateAvailable becomes
                    // true. A null or malformed string makes new Version throw, and the catch
                    // leaves the flag unchanged. Nothing in this handler sets it back to false.
                    if (ver < new Version(ClassGlobals.Globals.getUpdateVersion("BOC3Setup-x64.exe")))
                    {
                        ClassGlobals.Globals.UpdateAvailable = true;
                    }
                }
                catch
                { }
            }

            // analyticsRunningClient runs during minute 58 on the timer's own thread, not in a
            // task, and its exceptions are swallowed.
            if(DateTime.Now.Minute == 58)
            {
                try
                {
                    analyticsRunningClient();
                }
                catch
                {
                }
            }

            try
            {
                // Offline detection applies only to TAPI connections.
                if (ClassGlobals.BReg.GetKey("TAPIDetectOffline") == "1")
                {
                    if (ClassGlobals.Globals.ConnectionType == "TAPI")
                    {
                        // The online-phone reload goes to the thread pool directly and not through
                        // a Task. The effect is the same: the handler does not wait for it.
                        ThreadPool.QueueUserWorkItem((unused) =>
                        {
                            ClassGlobals.Globals.loadOnlinePhones();
                        });
                    }
                    else
                    {
                        // On any other connection type the setting turns itself off. Writing "0"
                        // means this message is logged once, not on every tick.
                        ClassGlobals.BError.report_info("Tapi mode not detected, disabling offline visibility");
                        ClassGlobals.BReg.SetKey("TAPIDetectOffline", "0");
                    }
                }
            }
            catch
            { }

            try
            {
                try
                {
                    // Permissions are checked again on every tick. If a check throws, the previous
                    // value of the flag is kept.
                    ClassGlobals.Globals.HasGlobalEditPermission = ClassGlobals.Globals.IsGlobalABChangeAllowed();
                }
                catch
                { }


                //Check for DB Pic Change
                try
                {
                    // Picture-change permission follows the same rule: a failure leaves
                    // ImageUpdateAllowed as it was.
                    ClassGlobals.Globals.ImageUpdateAllowed = ClassGlobals.Globals.IsPictureChangeAllowed();
                }
                catch
                { }
            }
            catch
            { }
            try
            {
                // Requests the license count over the socket on every tick. A send failure is
                // ignored.
                ClassGlobals.Globals.SendSocket(@"<BOC><LISTLICENSECOUNT>");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Faster tick: user status, forwarding, chat checks and the one chat backend selected by
        /// ChatType. For WAN users the interval follows the WANTime registry value.
        /// </summary>
        private void VariableTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (ClassGlobals.BReg.GetKey("WANUser") == "1")
                {
                    if (VariableTimer.Interval != (2000 * Convert.ToDouble(ClassGlobals.BReg.GetKey("WANTime"))))
                    {
                        VariableTimer.Interval = 2000 * Convert.ToDouble(ClassGlobals.BReg.GetKey("WANTime"));
                    }
                }
            }
            catch
            { }

            // Status, forwarding and the chat check reload on every tick, whatever the WAN
            // setting.
            Task.Factory.StartNew(() =>
            {
                ClassGlobals.Globals.loadUserStatus();
            });


            Task.Factory.StartNew(() =>
            {
                ClassGlobals.Globals.loadFWD();
            });


            Task.Factory.StartNew(() =>
            {
                checkForChat();
            });

            // ChatType holds a single value, so at most one of LYNC, XMPP or GOOGLE is loaded per
            // tick. Any other value loads none.
            if(ClassGlobals.Globals.ChatType == "LYNC")
            {
                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadLync();
                });
            }

            if (ClassGlobals.Globals.ChatType == "XMPP")
            {
                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadXMPP();
                });
            }

            if (ClassGlobals.Globals.ChatType == "GOOGLE")
            {
                Task.Factory.StartNew(() =>
                {
                    ClassGlobals.Globals.loadGoogleXMPP();
                });
            }
        }

        /// <summary>
        /// Schedules the rebuild of the operator's own calls. TAPI rebuilds wait for the NewMyCall
        /// signal, while other connections rebuild on every tick at a rate set by the Asterisk
        /// flag.
        /// </summary>
        private void MyCallsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // In TAPI mode a rebuild runs only after NewMyCall is raised. Without it the tick only
            // refreshes the operator's info.
            if (ClassGlobals.Globals.ConnectionType == "TAPI")
            {
                if (ClassGlobals.Globals.NewMyCall)
                {
                    // When a rebuild is already running, NewMyCall is left set, so the next free
                    // tick picks it up and the signal is not lost.
                    if (!ClassGlobals.Globals.MyCallsRunning)
                    {
                        // The flag is cleared before the task starts, so a following tick does not
                        // schedule a second rebuild for the same signal.
                        ClassGlobals.Globals.NewMyCall = false;
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // _mycallLock keeps this rebuild from overlapping with the one
                                // started by OneSecondTimer. Exceptions are dropped inside the
                                // task.
                                lock (_mycallLock) { updateOnNewCall(); }
                            }
                            catch { }
                        });
                    }
                }
                else
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // Between new-call signals, TAPI mode still refreshes the operator's
                            // info on each tick.
                            loadMyInfo();
                        }
                        catch { }
                    });
                }
            }
            else
            {

                // Asterisk connections poll every 250 ms and the others every 500 ms. Interval is
                // written only on change, so the countdown is not restarted on every tick.
                if (ClassGlobals.Globals.Asterisk)
                {
                    if (MyCallsTimer.Interval != 250)
                    { MyCallsTimer.Interval = 250; }
                }
                else
                {
                    if (MyCallsTimer.Interval != 500)
                    { MyCallsTimer.Interval = 500; }
                }



                // Non-TAPI connections rebuild on every tick unless a rebuild is already in
                // progress.
                if (!ClassGlobals.Globals.MyCallsRunning)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            lock (_mycallLock) { updateOnNewCall(); }
                        }
                        catch { }
                    });
                }
            }
        }




        /// <summary>
        /// Per-second tick: call durations, the status bar, the full call list, extension tiles,
        /// ring pop-ups, scripted pop-ups, the operator's calls, parked and queued calls, and the
        /// selected user.
        /// </summary>
        private void OneSecondTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //set call durations

            Task.Factory.StartNew(() =>
            {
                // Call times for TAPI channels advance on every tick.
                ClassGlobals.Globals.updateTAPICallTimes();
            });

            // A full status bar refresh and a forced garbage collection happen at second 30 of
            // each minute, and on every tick during the first minute after the process started.
            // Example: a process started 40 seconds ago satisfies the second test on every tick
            // until it is 60 seconds old.
            if (DateTime.Now.Second == 30 | Process.GetCurrentProcess().StartTime > DateTime.Now.AddMinutes(-1))
            {
                updateStatusBar(true);
                GC.Collect();
            }
            else
            {
                updateStatusBar(false);
            }



            // TAPI: the call list is rebuilt only when no rebuild is running. With more than 30
            // extension tiles, updateAllExt runs on even seconds only, which halves the UI work.
            if (ClassGlobals.Globals.ConnectionType == "TAPI")
            {
                Task.Factory.StartNew(() =>
                {
                    if (!ClassGlobals.Globals.CallsRunning)
                    {
                        ClassGlobals.Globals.buildAllCallsTAPI();

                        if (myExt.ExtObjects.Count > 30)
                        {
                            if ((DateTime.Now.Second % 2) == 0)
                            {
                                updateAllExt();
                            }
                        }
                        else
                        {
                            updateAllExt();
                        }
                    }
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    // LAN socket mode uses the same more-than-30-tiles throttle as TAPI.
                    if (ClassGlobals.BReg.GetKey("WANUser") == "0")
                    {
                        ClassGlobals.Globals.buildAllCallsSocket();

                        if (myExt.ExtObjects.Count > 30)
                        {
                            if ((DateTime.Now.Second % 2) == 0)
                            {
                                //slow down window resizing 
                                updateAllExt();
                            }
                        }
                        else
                        {
                            updateAllExt();
                        }
                    }
                    else
                    {
                        // WAN socket mode rebuilds the call list only on seconds divisible by
                        // three (0, 3, …, 57), but repaints the tiles on every tick from the last
                        // data.
                        if ((DateTime.Now.Second % 3) == 0)
                        {
                            ClassGlobals.Globals.buildAllCallsSocket();
                            updateAllExt();
                        }
                        else
                        {
                            updateAllExt();
                        }
                    }

                });
            }

            try
            {
                // Handles extensions tagged in cdBATags. A ringing call on one of them opens a
                // BAUserCalls window and plays a sound, unless openBAUsers already lists that
                // extension.
                if (ClassGlobals.Globals.cdBATags.Count > 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // allCalls is enumerated on a pool thread. An exception from the
                            // enumeration itself is caught by the outer catch inside the task and
                            // ends that pass.
                            foreach (ClassGlobals.Globals.CallsClass dd in ClassGlobals.Globals.allCalls)
                            {
                                try
                                {
                                    if (ClassGlobals.Globals.cdBATags.Contains(dd.Extension) && dd.State == "RING" && !ClassGlobals.Globals.openBAUsers.Contains(dd.Extension))
                                    {
                                        // The window is created on the UI thread at
                                        // ApplicationIdle priority, so it waits until more urgent
                                        // UI work is done. The sound plays right away on the pool
                                        // thread.
                                        this.Dispatcher.BeginInvoke((ThreadStart)delegate ()
                                        {
                                            BAUserCalls bAUserCalls = new BAUserCalls(dd.Extension);
                                            bAUserCalls.Show();
                                        }, DispatcherPriority.ApplicationIdle);
                                        ClassGlobals.Globals.playSound();
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        catch
                        {
                        }
                    });

                }
            }
            catch
            { }

            try
            {
                // A non-empty popChannel marks a pending scripted pop-up. It is logged, then shown
                // once on the UI thread.
                if (!String.IsNullOrEmpty(ClassGlobals.Globals.popChannel))
                {
                    ClassGlobals.BError.report_info("Popup Script on " + ClassGlobals.Globals.popChannel);

                    Task.Factory.StartNew(() =>
                    {
                        this.Dispatcher.BeginInvoke((ThreadStart)delegate ()
                        {
                            // The window reads popChannel and popScript when the dispatched
                            // delegate runs, not when the task was scheduled.
                            PopScript ps = new PopScript(ClassGlobals.Globals.popChannel, ClassGlobals.Globals.popScript);
                            ps.Show();
                            // After showing, the channel is recorded in reportedScripts and both
                            // fields are cleared. Clearing popChannel is what keeps later ticks
                            // from opening the same pop-up again.
                            ClassGlobals.Globals.reportedScripts.Add(ClassGlobals.Globals.popChannel);
                            ClassGlobals.Globals.popScript = "";
                            ClassGlobals.Globals.popChannel = "";
                        });
                    });
                }
            }
            catch
            { }

            Task.Factory.StartNew(() =>
            {
                // The operator's calls are also rebuilt here on every tick. _mycallLock queues
                // this behind any rebuild from MyCallsTimer.
                lock (_mycallLock) { updateOnNewCall(); }
            });



            //if remote user skip update, lag wise 
            if (ClassGlobals.BReg.GetKey("WANUser") == "0")
            {
                // LAN: parked calls refresh every 5 seconds while any call exists, and every 10
                // seconds otherwise. Example: second 15 refreshes with active calls and not
                // without them. Second 20 refreshes in both cases.
                if ((ClassGlobals.Globals.allCalls.Count > 0 && (DateTime.Now.Second % 5) == 0) | (DateTime.Now.Second % 10) == 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        updateOnNewPark();
                    });
                }
            }
            else
            {
                // WAN: parked calls refresh on every tick while any call exists, and only every 10
                // seconds when there are none.
                if (ClassGlobals.Globals.allCalls.Count > 0 | (DateTime.Now.Second % 10) == 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        updateOnNewPark();
                    });
                }
            }

            try
            {
                // The global selectedCall is mirrored from mySelectedCall on every tick, so code
                // that reads the global sees the window's selection.
                ClassGlobals.Globals.selectedCall = mySelectedCall;
            }
            catch
            { }



            try
            {
                // Queued calls refresh every third second.
                if ((DateTime.Now.Second % 3) == 0)
                {
                    Task.Factory.StartNew(() =>
                    {
                        updateQCalls();
                    });
                }
            }
            catch
            { }

            try
            {
                Task.Factory.StartNew(() =>
                {
                    // The selected user panel reloads on every tick. The false argument selects
                    // that method's lighter path as its caller defines it.
                    loadSelectedUser(false);
                });
            }
            catch
            { }
        }

        /// <summary>
        /// Rebuilds the operator's own calls, drives the desk lights and picks the selected call.
        /// It then syncs the bound MyCallObjects list and refreshes the UI. Any failure stops the
        /// remaining steps but still allows the UI refresh at the end. Callers hold _mycallLock, so
        /// only one rebuild runs at a time.
        /// </summary>
        private void updateOnNewCall()
        {
            // refreshitems is set when rows are added to or removed from MyCallObjects.
            // refreshcontrols is set when an existing row is updated. Either one triggers the UI
            // refresh at the end.
            bool refreshitems = false;
            bool refreshcontrols = false;

            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    // The operator's calls are rebuilt for the extension stored under MyPhone,
                    // using the builder that matches the connection type.
                    ClassGlobals.Globals.buildMyCallsTAPI(ClassGlobals.BReg.GetKey("MyPhone"));
                }
                else
                {
                    ClassGlobals.Globals.buildMyCallsSocket(ClassGlobals.BReg.GetKey("MyPhone"));
                }
                // MyCallsRunning is the builders' busy flag. Polling every 10 ms waits until
                // myCalls has been fully filled before it is read.
                while (ClassGlobals.Globals.MyCallsRunning)
                {
                    Thread.Sleep(10);
                }

                try
                {
                    try
                    {
                        // Blynclight: green with no calls. Otherwise red, or, when BlyncFlash is
                        // "1", it alternates between red and white on BlyncColor, so the light
                        // flashes across repeated rebuilds.
                        if (ClassGlobals.BReg.GetKey("EnableBlynclight") == "1")
                        {
                            if (ClassGlobals.Globals.myCalls.Count == 0)
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    ClassGlobals.Globals.BlyncGreen();
                                });
                            }
                            else
                            {
                                Task.Factory.StartNew(() =>
                                {
                                    if (ClassGlobals.BReg.GetKey("BlyncFlash") == "1")
                                    {
                                        if (ClassGlobals.Globals.BlyncColor == "RED")
                                        {
                                            ClassGlobals.Globals.BlyncWhite();
                                        }
                                        else
                                        {
                                            ClassGlobals.Globals.BlyncRed();
                                        }
                                    }
                                    else
                                    {
                                        ClassGlobals.Globals.BlyncRed();
                                    }
                                });
                            }
                        }

                        // Busylight follows the same rule: green with no calls, and red pulsing or
                        // solid red depending on BlyncFlash.
                        if (ClassGlobals.BReg.GetKey("EnableBusylight") == "1")
                        {
                            //Check for Busy light
                            if (ClassGlobals.Globals.myCalls.Count == 0)
                            {
                                //Set Green if no calls
                                Task.Factory.StartNew(() =>
                                {
                                    ClassGlobals.Globals.BusyLightGreen();
                                });
                            }
                            else
                            {
                                Task.Factory.StartNew(() =>
                                {

                                    if (ClassGlobals.BReg.GetKey("BlyncFlash") == "1")
                                    {
                                        ClassGlobals.Globals.BusylightRedPulse();
                                    }
                                    else
                                    {
                                        ClassGlobals.Globals.BusylightRed();
                                    }

                                });
                            }
                        }
                    }
                    catch
                    {
                    }

                    // With no calls, the selection becomes an IDLE placeholder with empty fields.
                    // Later reads of Channel and Line then find strings and not a null reference.
                    if (ClassGlobals.Globals.myCalls.Count == 0)
                    {
                        mySelectedCall = new ClassGlobals.Globals.CallsClass("", "", "", "", "", "IDLE", "", "", "", "", "", "", "");
                        try
                        {
                            this.Dispatcher.BeginInvoke((ThreadStart)delegate ()
                            {
                                // clear predictive transfer info when call ends
                                if (searchBox.Text == "Predictive Transfer")
                                {
                                    // Predictive transfer text left in the search box is cleared
                                    // when the last call ends. Any other text the user typed is
                                    // kept.
                                    searchBox.Text = "";
                                }
                            }, DispatcherPriority.ContextIdle);
                        }
                        catch
                        { }
                    }
                    //check if new call
                    if (ClassGlobals.Globals.myCalls.Count == 1 && mySelectedCall != ClassGlobals.Globals.myCalls[0])
                    {
                        try
                        {
                            mySelectedCall = ClassGlobals.Globals.myCalls[0];
                        }
                        catch
                        { }
                    }
                    //check if call no longer active, do delete from observable object, then set to the first available
                    if (ClassGlobals.Globals.myCalls.Count > 1 && !isCallActive(mySelectedCall.Channel, mySelectedCall.Line))
                    {
                        mySelectedCall = ClassGlobals.Globals.myCalls[0];
                    }

                    if (ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "1")
                    {
                        // Every TALK call overwrites the selection, so the last talking call in
                        // list order wins. Example: [A TALK, B RING, C TALK] selects C.
                        foreach (ClassGlobals.Globals.CallsClass c in ClassGlobals.Globals.myCalls)
                        {
                            //check for talking call
                            if (c.State == "TALK")
                            {
                                mySelectedCall = c;
                            }
                        }
                    }
                    else
                    {
                        // Without auto-select, the selection is refreshed from the current list,
                        // so its state and caller ID are current. If it is no longer active, the
                        // first call is selected.
                        if (isCallActive(mySelectedCall.Channel, mySelectedCall.Line))
                        {
                            mySelectedCall = getMyCallItem(mySelectedCall.Channel, mySelectedCall.Line);
                        }
                        else
                        { mySelectedCall = ClassGlobals.Globals.myCalls[0]; }
                    }

                    try
                    {
                        // The follow-up actions run only when the selected channel actually
                        // changes to a non-empty one. An idle placeholder never triggers them.
                        if (ClassGlobals.Globals.selectedCall.Channel != mySelectedCall.Channel && !String.IsNullOrEmpty(mySelectedCall.Channel))
                        {
                            ClassGlobals.Globals.selectedCall = mySelectedCall;

                            dispatcher.BeginInvoke((ThreadStart)delegate ()
                            {
                               
                                try
                                {
                                    if (ClassGlobals.BReg.GetKey("PopCall") == "1")
                                    {
                                        if (WindowState == WindowState.Minimized)
                                        {
                                            WindowState = WindowState.Normal;
                                        }
                                        // Switching Topmost off and on brings the window to the
                                        // front. It is turned off again only when AlwaysOnTop is
                                        // "0".
                                        Topmost = false;
                                        Topmost = true;

                                        if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "0")
                                        {
                                            Topmost = false;
                                        }
                                    }

                                    if (ClassGlobals.BReg.GetKey("DisableSearchFocus") == "0")
                                    {
                                        // The search box receives focus on each new selection
                                        // unless DisableSearchFocus is set.
                                        searchBox.Focus();
                                    }
                                }
                                catch
                                { }
                            });

                            try
                            {
                                if (ClassGlobals.BReg.GetKey("PredictiveTransfer") == "1")
                                {
                                    // A predictive transfer is computed only while at least one
                                    // call exists.
                                    if (ClassGlobals.Globals.myCalls.Count > 0)
                                    {
                                        Task.Factory.StartNew(() =>
                                        {
                                            newPredictiveTransfer();
                                        });
                                    }
                                }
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
                catch
                {

                }
                // Waits for any builder run started meanwhile to finish before the bound list is
                // synced with myCalls.
                while (ClassGlobals.Globals.MyCallsRunning)
                {
                    Thread.Sleep(10);
                }

                try
                {
                    // A ToList copy is iterated because MyCallObjects is modified inside the loop,
                    // and removing from the collection while enumerating it would throw.
                    foreach (ClassCustom.mycallData rem in myCalls.MyCallObjects.ToList())
                    {
                        try
                        {
                            // Rows whose channel and line no longer exist among the active calls
                            // are removed.
                            if (!isCallActive(rem.Channel, rem.Line))
                            {
                                refreshitems = true;

                                if (myCalls.MyCallObjects.Contains(rem))
                                {
                                    myCalls.MyCallObjects.Remove(rem);
                                }
                            }
                            else
                            {
                                refreshcontrols = true;

                                ClassGlobals.Globals.CallsClass myCall = getMyCallItem(rem.Channel, rem.Line);
                                // Live rows are updated in place from the matching call: elapsed
                                // seconds, caller name and number, state and privilege context.
                                rem.Time = ClassGlobals.Globals.getChannelSeconds(rem.Channel);
                                rem.Name = myCall.Calleridname;
                                rem.Number = myCall.Callerid;
                                rem.State = myCall.State;
                                rem.Context = myCall.Privilege;
                                rem.StatusIcon = getPhoneIcon(rem.State, true);

                                // A pending transfer on the channel replaces the state icon with
                                // iconPending.
                                if (ClassGlobals.Globals.isPendingTransfer(rem.Channel))
                                {
                                    rem.StatusIcon = iconPending;
                                }
                            }
                        }
                        catch
                        { }
                    }

                    foreach (ClassGlobals.Globals.CallsClass add in ClassGlobals.Globals.myCalls)
                    {
                        try
                        {
                            // Calls without a row get a new mycallData built from the same fields
                            // as an updated row.
                            if (isCallMissing(add.Channel, add.Line))
                            {
                                refreshitems = true;

                                myCalls.MyCallObjects.Add(new ClassCustom.mycallData
                                {
                                    Channel = add.Channel,
                                    Line = add.Line,
                                    State = add.State,
                                    Number = add.Callerid,
                                    Context = add.Privilege,
                                    Name = add.Calleridname,
                                    StatusIcon = getPhoneIcon(add.State, true),
                                    Time = ClassGlobals.Globals.getChannelSeconds(add.Channel)
                                });
                            }
                        }
                        catch { }
                    }
                }
                catch
                { }


                // A final wait on the builder flag comes before loadMyInfo reads the operator's
                // data.
                while (ClassGlobals.Globals.MyCallsRunning)
                {
                    Thread.Sleep(10);
                }


                loadMyInfo();
            }
            catch
            {


            }


            try
            {
                // Any row change makes WPF re-evaluate the CanExecute state of its commands, so
                // call buttons match the new list.
                if (refreshitems | refreshcontrols)
                {
                    dispatcher.BeginInvoke((ThreadStart)delegate ()
                    {
                        try
                        {
                            CommandManager.InvalidateRequerySuggested();
                        }
                        catch
                        {

                        }
                    });

                }
            }
            catch
            { }


            //reset searchbox and listview focus if reload for removed items 
            try
            {
                // After rows are removed, focus moves to the list view and then back to the search
                // box, so the list drops focus on removed items. DisableSearchFocus suppresses
                // this.
                if (refreshitems)
                {
                    dispatcher.BeginInvoke((ThreadStart)delegate ()
                    {
                        try
                        {
                            if (ClassGlobals.BReg.GetKey("DisableSearchFocus") == "0")
                            {
                                myCallsLV.Focus();
                                searchBox.Focus();
                            }
                        }
                        catch { }
                    });
                }
            }
            catch
            { }
        }


    }
}
