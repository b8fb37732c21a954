/*
 * Runs the main window's startup, shutdown and focus handling. Loaded first prepares brushes,
 * binding locks and settings, then loops through the settings dialog until checkForErrors reports
 * nothing, with at most five passes. After that it sets the data context, starts the timers and
 * hands the device, picture, chat, voicemail and rule loading to thread-pool work items and tasks.
 * Closing stops the phone connection and disposes the four timers that initialTimers started. It
 * then saves the tag list and settings, removes this client's usage row and, unless Windows is
 * shutting down, decides whether and how to run the updater.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using SydaTix.ClassCustom;
using SydaTix.ClassData;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

    /// <summary>
    /// Only a few blocks here ask for order. The collection locks are enabled before any worker
    /// fills those collections, and the error loop finishes before setDataContext and the cache
    /// window run. initialTimers starts before the background loaders, and several independent
    /// try/catch blocks keep one failed step from stopping the rest of the startup.
    /// </summary>
    private void winMainScreenWindow_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // Each control's foreground is set to black in code, and any failure is swallowed so
            // the rest of startup still runs.
            this.Foreground = Brushes.Black;
            extensionGroupsLV.Foreground = Brushes.Black;
            locationObjectsLV.Foreground = Brushes.Black;
            searchBox.Foreground = Brushes.Black;
            parkingLotLV.Foreground = Brushes.Black;
            myCallsLV.Foreground = Brushes.Black;
        }
        catch { }

        // stopwatch starts at load and is stopped in winMainScreenWindow_Closing.
        stopwatch.Start();

        try
        {
            // The shared Globals brushes are parsed once from hex strings so that other code can
            // reuse them instead of converting colours again.
            BrushConverter converter = new BrushConverter();
            Globals.grayBrush = (Brush)converter.ConvertFromString("#424242");
            Globals.lightBrush = (Brush)converter.ConvertFromString("#A7ACB0");
            Globals.yellowBrush = (Brush)converter.ConvertFromString("#FDD835");
            Globals.greenBrush = (Brush)converter.ConvertFromString("#2E7D32");
            Globals.redBrush = (Brush)converter.ConvertFromString("#d50000");
            Globals.brownBrush = (Brush)converter.ConvertFromString("#4E342E");
            Globals.orangeBrush = (Brush)converter.ConvertFromString("#EF6C00");
        }
        catch { }

        try
        {
            foreach (Process cmdProcess in Process.GetProcessesByName("cmd"))
            {
                cmdProcess.Kill();
            }
        }
        catch { }

        // Both objects come from the window's resources, so the bindings and this code share the
        // same instances that later status and user updates write to.
        sbDataLive = (ClassCustom.statusBarData)this.FindResource("sbDL");
        selUD = (ClassCustom.selectedUserData)this.FindResource("suD");

        // Each bound collection gets its own lock object. WPF's binding engine then takes that
        // lock when it reads the collection, so loadEG, loadLO and the other pool threads can
        // change them without marshalling to the UI thread.
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(myExtGroups.ExtGroups, _egLock);
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(myLO.LObjects, _loLock);
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(myExt.ExtObjects, _extLock);
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(myCalls.MyCallObjects, _mycallLock);
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(myPark.ParkObjects, _parkLock);

        // The dispatcher of the UI thread running Loaded is captured for later cross-thread calls.
        dispatcher = Dispatcher.CurrentDispatcher;

        checkRegAndLayout();

        try
        {
            // On a first run the settings command runs before any connection check, so the checks
            // below test the values just entered.
            if (Globals.FirstRun)
            {
                SettingsCommandBinding_Executed(null, null);
            }
        }
        catch { }

        // itryCount caps the repair loop at five passes. Past that, startup continues even if
        // errors remain.
        int itryCount = 0;

        string errorMessage = checkForErrors();

        // try to correct preferences if we have isses
        while (!string.IsNullOrEmpty(errorMessage) && itryCount<5)
        {
            // Each pass shows the error, opens Settings, and then rebuilds the SQL connection
            // string from ServerIP, retests SQL, resets the data context and rechecks the registry
            // before running checkForErrors again.
            MessageBox.Show(this, errorMessage);
            Settings winSettings = new Settings();
            winSettings.ShowDialog();

            BReg.buildSQLConnectionString(BReg.GetKey("ServerIP"));
            BData.SQLTest();
            setDataContext();
            BReg.CheckAllRegistry();

            errorMessage = checkForErrors();
            // For an expired key or for licences already in use, the loop calls Close. The loop
            // condition still decides whether another pass follows.
            if (errorMessage.Contains("for your key expired on"))
            {
                Close();
            }

            if (errorMessage.Contains("BOC Licenses are Currently In Use"))
            {
                Close();
            }

            itryCount++;

            // On a SQL failure the user may choose CSV import instead. Answering Yes imports and
            // leaves the loop with the error text still set, which later skips the cache window.
            if (errorMessage.Contains("Error with SQL Connection"))
            {
                if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSQLFail, "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    importFromCSV();
                    break;
                }
            }
            try
            {
                // A subscription-end notice is only a warning, so the loop stops and startup goes
                // on.
                if (errorMessage.Contains("Your subscription is set to end at")) break;
            } catch { }


            {
                // Any other remaining error runs the settings command once more before the next
                // check.
                try { SettingsCommandBinding_Executed(null, null); } catch { }
            }

        }

        // PromptForPhone set to "1" shows its message and the Settings dialog on every launch for
        // as long as the key stays "1".
        if (BReg.GetKey("PromptForPhone") == "1")
        {
            MessageBox.Show(this, SydaTix.Properties.Resources.lblPhonePrompt);
            Settings winSettings = new Settings();
            winSettings.ShowDialog();
        }


        //now we set the data context
        setDataContext();

        // The cache window only opens when the last check did not report a SQL connection error,
        // because it has to load data from the server.
        if (!errorMessage.Contains("Error with SQL Connection"))
        {
            // Call Cache
            CachData winCach = new CachData();
            winCach.ShowDialog();
        }

        // Timers start here, after the data context exists, because their handlers run on timer
        // threads from the first tick.
        initialTimers();


        // Device loading and picture fetching run off the UI thread. A failed device load is
        // swallowed, so picture handling still runs.
        Task.Factory.StartNew(() =>
        {
            //set up for all the other loops goes here
            try
            {
                Globals.loadDevices();

            } catch { }
            try {
                // Pictures are skipped unless NoPictures is "0". LAN users always refetch every
                // picture, while WAN users refetch only when the last grab is more than seven days
                // old.
                if (BReg.GetKey("NoPictures") == "0")
                {
                    if (BReg.GetKey("WANUser") == "1")
                    {
                        // LastPictureGrab is parsed with the invariant culture. If the key is
                        // missing or cannot be parsed, the exception falls to the catch below.
                        DateTime lastGrab = System.DateTime.Parse(BReg.GetKey("LastPictureGrab"), System.Globalization.CultureInfo.InvariantCulture);

                        // Example: a grab ten days ago is older than now minus seven days, so all
                        // pictures are fetched again. A grab three days ago loads the local cache
                        // instead.
                        if (lastGrab < DateTime.Now.AddDays(-7))
                        {
                            ThreadPool.QueueUserWorkItem(unused =>
                            {
                                Globals.getAllPictures();
                            });
                        }
                        else
                        {
                            // pull from memory
                            ThreadPool.QueueUserWorkItem(unused =>
                            {
                                Globals.loadImagestoCache();
                            });
                        }
                    }
                    else // LAN USER
                    {
                        // fetch everyone and store local cache
                        ThreadPool.QueueUserWorkItem(unused =>
                        {
                            Globals.getAllPictures();
                        });
                    }

                }
            }
            catch { 
                // When the picture step fails, LastPictureGrab is reset to one day ago. The next
                // WAN launch then sees a grab inside the seven-day window and loads from cache.
                BReg.SetKey("LastPictureGrab", DateTime.Now.AddDays(-1).ToString());
            }
        });

        // These loaders are queued independently with no ordering between them, so none of them
        // may depend on another having finished.
        ThreadPool.QueueUserWorkItem(unused => { Globals.loadHlogStatus(); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.loadUserNotes(); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.loadUserStatus(); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.loadHunttoArray(); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.loadPrimaryLines(); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.loadMessagingPhones(); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.StartTAPI(); });
        ThreadPool.QueueUserWorkItem(unused => { loadEG(); });
        ThreadPool.QueueUserWorkItem(unused => { loadLO(""); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.getimageFromSQL(BReg.GetKey("Extension")); });

        // load the No CID List
        Task.Factory.StartNew(() =>
        {
            // The list is passed by ref, so loadListFromSQL fills Globals.noCIDext directly from
            // the query.
            Globals.loadListFromSQL(ref Globals.noCIDext, "select ext from cidblockvisible_table");
        });

        // Prompt for Message Phone but not in Asterisk mode

        try
        {
            // A phone for messages is only asked for outside BData.IsAsterisk mode, and only when
            // MyPhone is still empty.
            if (!BData.IsAsterisk())
            {
                if (string.IsNullOrEmpty(BReg.GetKey("MyPhone")))
                {
                    Settings winSettings = new Settings();
                    winSettings.ShowDialog();
                }
            }
        }
        catch { }

        
        // A worker sends the version report, carrying the product key, machine name and ver, and a
        // heartbeat with the same version, so neither network call holds up the UI thread.
        ThreadPool.QueueUserWorkItem(unused => { SendURLVersion("https://lanlevel.com/boc8675/DetectVersion.aspx?key=8675&platform=bocwindowsclient&pk=" + BReg.GetKey("ProductKey") + "&cname=" + Environment.MachineName.ToString() + "&ver=" + ver.ToString()); });
        ThreadPool.QueueUserWorkItem(unused => { Globals.SendHeartBeat(ver.ToString()); });

        // Each ChatType value below reveals its own menu item, apart from "BOC", and queues its
        // own loader. The values are compared exactly, so at most one of these branches runs.
        setScreenObjects();

        if (Globals.ChatType == "BOC")
        {
            ThreadPool.QueueUserWorkItem(unused => { Globals.loadHB(); });
        }

        if (Globals.ChatType == "LYNC" )
        {
            menuChatLync.Visibility = System.Windows.Visibility.Visible;
            ThreadPool.QueueUserWorkItem(unused => { Globals.loadLync(); });
        }

        if (Globals.ChatType == "XMPP")
        {
            menuChatXMPP.Visibility = System.Windows.Visibility.Visible;
            ThreadPool.QueueUserWorkItem(unused => { Globals.loadXMPP(); });
        }

        if (Globals.ChatType == "GOOGLE")
        {
            menuChatGOOGLE.Visibility = System.Windows.Visibility.Visible;
            ThreadPool.QueueUserWorkItem(unused => { Globals.loadGoogleXMPP(); });
        }
        ThreadPool.QueueUserWorkItem(unused => { Globals.loadVM(); });





        try
        {
            // The optional BLF window opens before ShutdownMode is set to OnMainWindowClose, so
            // closing the main window still ends the application while BLF is open.
            if (BReg.GetKey("LaunchBLF") == "1")
            {
                BLF winBLF = new BLF();
                winBLF.Show();
            }

            App.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
        }
        catch { }



        try
        {
            // When HasInternet is false, checkForNewVersion runs on a worker. Otherwise the server
            // version is only compared, and a newer one just sets UpdateAvailable for the Closing
            // handler.
            if (Globals.HasInternet == false)
            {
                ThreadPool.QueueUserWorkItem(unused => { checkForNewVersion(); });
            }
            else
            {
                try
                {
                    // flag an update if the server version is newer, but don't upgrade
                    string qFileName;
                    // IntPtr.Size is 8 in a 64-bit process, so the x64 setup file name is queried
                    // there and the x86 one otherwise.
                    if (IntPtr.Size == 8) // 64bit
                        qFileName = "BOC3Setup-x64.exe";
                    else
                        qFileName = "BOC3Setup-x86.exe";

                    // Version compares field by field. For example, a running 3.1.0 against a
                    // server 3.2.0 gives ver < serverVersion, which flags the update.
                    Version serverVersion = new Version(Globals.getUpdateVersion(qFileName));
                    if (ver < serverVersion)
                    {
                        Globals.UpdateAvailable = true;
                    }
                    else
                    {
                        BError.report_info("BOC Now running version " + ver.ToString());
                    }

                }
                catch { }
            }
        }
        catch { } 

        try
        {
            // DisableAllUpdates can be turned on by either the registry key or the server setting,
            // and nothing here turns it back off.
            if (BReg.GetKey("DisableAllUpdates") == "1")
            {
                Globals.DisableAllUpdates = true;
            }
        }
        catch { } 

        try
        {
            if (Globals.getSetting("DisableAllUpdates") == "1")
            {
                Globals.DisableAllUpdates = true;
            }
        }
        catch { } 


        try
        {
            // With OnPage set to "True", the field name is stored, three ribbon and menu items are
            // shown, and extension loading moves to a task.
            if (Globals.getSetting("OnPage") == "True")
            {
                Globals.hasOnPage = true;
                Globals.OnPageField = Globals.getSetting("OnPageField");
                ribOnPageGroup.Visibility = Visibility.Visible;
                OnPageMenu.Visibility = Visibility.Visible;
                OnPageMenu2.Visibility = Visibility.Visible;
                Task.Factory.StartNew(() =>
                {
                    Globals.loadOnPageExt();
                });
            }
        } catch
        { }


        Task.Factory.StartNew(() =>
        {
            Globals.loadScripts();
        });

        // Load the address book category after the list view is rendered on screen. About 5 seconds
        try
        {
            // The address-book category loads on a task that sleeps five seconds. It then posts to
            // the dispatcher at ApplicationIdle priority, so the list view has already rendered.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(5000);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (string.IsNullOrEmpty(searchBox.Text))
                    {
                        // FirstClickPictureNoCache makes this a one-time load. It is skipped
                        // whenever the user has already typed in the search box.
                        if (Globals.FirstClickPictureNoCache) {
                            getMyABCategory(myabCat.SelectedItem.ToString());
                            Globals.FirstClickPictureNoCache = false;
                        }

                    }
                }), DispatcherPriority.ApplicationIdle, null);
            });
        } catch { }


        try
        { 
            // The server's PK setting overwrites the ProductKey registry key. If it cannot be
            // read, the catch leaves the old key in place.
            BReg.SetKey("ProductKey", Globals.getSetting("PK"));
        }
        catch { }

        // Prompt to enable PT via the registry
        try
        {
            // The predictive-transfer prompt only shows while PTPrompt is "1" and
            // PredictiveTransfer is still "0".
            if (BReg.GetKey("PTPrompt") == "1" && BReg.GetKey("PredictiveTransfer") == "0")
            {
                EnablePT enablePT = new EnablePT();
                enablePT.ShowDialog();
            }
        }
        catch { }


        // Tiger Text
        {
            try
            {
                // When TigerTextShowIncoming is "1", the client logs in to the TT.Win.SDK service
                // with the stored user and base64-decoded password, subscribes
                // Events_MessageReceivedEvent and starts listening, in that order.
                if (BReg.GetKey("TigerTextShowIncoming")=="1")
                {
                    TT.Win.SDK.Global.API_Base_Url = BReg.GetKey("TigerTextURL");
                    loginReplyData = TT.Win.SDK.Api.Authentication.Login(BReg.GetKey("TigerTextUser"), Globals.base64Decode(BReg.GetKey("TigerTextPassword")), "1.0", BReg.GetKey("ExtensionName") + " Bot");
                    TT.Win.SDK.Api.Events.MessageReceivedEvent += Events_MessageReceivedEvent;
                    TT.Win.SDK.Api.Events.StartListening();
                }
            }
            catch (Exception ex)
            {
                // The error report takes its method name, line and column from the top stack
                // frame. Line and column read as 0 when the build has no debug symbols.
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(ex, true);
                string goodReport = "load Tiger Text: An Error was trapped in Contoso Systems Operator Console." +
                        "\r\n" + ex.Source.ToString() + "\r\n";
                goodReport = goodReport + trace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                goodReport = goodReport + "Line: " + trace.GetFrame(0).GetFileLineNumber();
                goodReport = goodReport + "Column: " + trace.GetFrame(0).GetFileColumnNumber();
                BError.report_error(goodReport);
            }



            try
            {
                // A task loads the rule and user lists and then the cdBATags list from its XML
                // file. If the file does not exist, cdBATags is left as it was.
                Task.Factory.StartNew(() =>
                {
                    Globals.loadBARules();
                    Globals.loadBAUsers();

                    // load cd business tags
                    try
                    {
                        try
                        {
                            // A file holding the nil marker goes to FixXMLFile first. The contents
                            // are then read again, because the fix may have changed them.
                            if (File.Exists(Globals.XMLcdBATags))
                            {
                                // clean up the bad file 
                                if (DR.Dlib.GetFileContents(Globals.XMLcdBATags).Trim().Contains("xsi:nil=\"true\""))
                                {
                                    Globals.FixXMLFile(Globals.XMLcdBATags, "xsi:nil=\"true\"");
                                }
                                // An empty file, or any read or deserialization error, gives an
                                // empty list rather than null, so later code can use cdBATags
                                // directly.
                                if (!string.IsNullOrEmpty(DR.Dlib.GetFileContents(Globals.XMLcdBATags).Trim()))
                                {
                                    Globals.cdBATags = DR.XML.DeSerializeObject<List<string>>(Globals.XMLcdBATags);
                                }
                                else
                                {
                                    Globals.cdBATags = new List<string>();
                                }
                            }
                        }
                        catch { Globals.cdBATags = new List<string>(); }

                    } catch { }
                });
            } catch { }

            try
            {
                // DisplayMode comes straight from the registry, and a failure leaves the current
                // display unchanged.
                setDisplayMode(BReg.GetKey("DisplayMode"));
            } catch { }


            try
            {
                // The GoogleApi launch tracking runs on a task so the three calls do not hold up
                // startup.
                Task.Factory.StartNew(() =>
                {
                    GoogleApi.TrackPageview("BOC", "Load", "BOC Client Launch");
                    GoogleApi.TrackEvent("BOC", "Load", "BOC Client Launch");
                    GoogleApi.TrackScreen("Main", "BOC", sbDataLive.Version);
                });
            } catch { }

        }
    }

    /// <summary>
    /// IsClosing is set before TAPI stops and the timers are disposed, so work still running can
    /// see that shutdown has begun. Later steps each have their own catch, so one failure does not
    /// skip the rest.
    /// </summary>
    private void winMainScreenWindow_Closing(object sender, CancelEventArgs e)
    {
        // Export all settings to file

        try
        {
            // This first block is wrapped as a whole. If saveLastLocation or StopTAPI throws, the
            // timers after it are not disabled here.
            stopwatch.Stop();
            Globals.IsClosing = true;
            saveLastLocation();

            //Disconnect from the phone system
            Globals.StopTAPI();

            //Kill all the timers

            OneSecondTimer.Enabled = false;
            // Each timer is disabled before Dispose so no new Elapsed event is raised while it is
            // being released.
            OneSecondTimer.Dispose();
            MyCallsTimer.Enabled = false;
            MyCallsTimer.Dispose();
            ThirtySecondTimer.Enabled = false;
            ThirtySecondTimer.Dispose();
            VariableTimer.Enabled = false;
            VariableTimer.Dispose();

        }
        catch { }

        // The business-tag list loaded at startup is written back to the same XML file that Loaded
        // reads on the next launch.
        try { DR.XML.SerializeObject<List<string>>(Globals.cdBATags, Globals.XMLcdBATags); } catch { }

        try
        {
            Globals.RunSQLScript("delete from usage_table where ext='" + ("" + BReg.GetKey("Extension")).Replace("'", "''") + "' and pcname like '%" + (Environment.MachineName.ToString() + Environment.UserName.ToString() + ver.ToString()).Replace("'", "''") + "'");
        } catch { }

        try
        {
            // The settings are exported to SharedFolderSettingsFile on every close, including
            // during a Windows shutdown.
            BReg.exportReg(Globals.SharedFolderSettingsFile);
        } catch { }


        // The CSV backup and all update handling are skipped when Windows itself is shutting down.
        if (!Environment.HasShutdownStarted)
        {

            // backup the registry before each client update
            try
            {
                exportToCSV();
            }
            catch { }

            // kill updator if open onclosing

            try
            {
                // Any updater process already running is ended before the update steps below can
                // start a new one.
                foreach (var process in Process.GetProcessesByName("updater"))
                {
                    process.Kill();
                }
            }
            catch { }


            try
            {
                // With updates allowed, ForceInternetUpdate "0" plus a flagged update asks the
                // user whether to install from the local copy. In every other case, the silent
                // internet path is tried instead.
                if (!Globals.DisableAllUpdates)
                {
                if (BReg.GetKey("ForceInternetUpdate") == "0" && Globals.UpdateAvailable)
                {
                    {
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblUpdateAsk, SydaTix.Properties.Resources.ribHelpCheckUpdate, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            installUpdateFromLocal();
                        }
                    }
                }
                else
                {

                    // if user does not have a domain account then we need to run the silent update under their current account
                    // in that situation it would be the mac address account


                    //if updates set for interent, then once we get near the closing window, then the updator will prompt
                    if (Globals.HasInternet == true)
                    {
                        // only install udates on friday
                        if (DateTime.Now.DayOfWeek == DayOfWeek.Friday)
                        {
                                // The silent updater only runs on Fridays while HasInternet is
                                // true. RequireElevated "1" starts it with the stored domain
                                // account, whose base64-decoded password is copied into a
                                // SecureString one character at a time.
                                if (BReg.GetKey("RequireElevated") == "1")
                                {
                                    string UserName = "";
                                    SecureString Password = new SecureString();
                                    string Domain = "";
                                    try
                                    {
                                        UserName = BReg.GetKey("DomainUser");

                                        Domain = BReg.GetKey("DomainName");

                                        char[] eapwChars = Globals.base64Decode(BReg.GetKey("DomainPassword")).ToCharArray();
                                        foreach (char c in eapwChars)
                                        {
                                            Password.AppendChar(c);
                                        }
                                    }
                                    catch { }

                                    // A domain of "NONE", or no domain at all, is passed to
                                    // Process.Start as null.
                                    if (Domain == "NONE" | string.IsNullOrEmpty(Domain))
                                    {
                                        Domain = null;
                                    }

                                    // double check we don't have shutdown starts.
                                    if (!Environment.HasShutdownStarted && !Globals.DisableAllUpdates)
                                    {
                                        // UpdateService "1" hands the updater to
                                        // Globals.RunAsService instead of starting it as a process
                                        // under the given account.
                                        if (BReg.GetKey("UpdateService") == "1")
                                        {
                                            Globals.RunAsService(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck");
                                        }
                                        else
                                        {
                                            Process.Start(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck", UserName, Password, Domain);
                                        }
                                    }


                                }
                                else // we'll run under the current process credentials
                                {
                                    // we have to check to see if we are in a 2012R2 remote system without admin access
                                    // if we are, we have to skip the update.
                                    WindowsPrincipal windowsprincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                                    // A remote session without administrator rights skips the
                                    // update and logs the skip. Otherwise the updater only runs if
                                    // updater.exe exists next to the executable.
                                    bool isElevated = windowsprincipal.IsInRole(WindowsBuiltInRole.Administrator);
                                    if (SystemParameters.IsRemoteSession && !isElevated)
                                    {
                                        BError.report_info("Skipping update check for Remote Session and non Admin Account");
                                    }
                                    // run the updater if it is installed
                                    else if (File.Exists(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe") && !Globals.DisableAllUpdates)
                                    {
                                        // UpdateService "1" again routes the updater through
                                        // RunAsService. Otherwise it starts under the current
                                        // user.
                                        if (BReg.GetKey("UpdateService") == "1")
                                        {
                                            Globals.RunAsService(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck");
                                        }
                                        else
                                        {
                                            Process.Start(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\updater.exe", "/silentall -nofreqcheck");
                                        }
                                    }
                                }
                        }
                    }


                }
                }
            }
            catch { }

            try
            {
                // The Updating dialog opens whenever an update is flagged and updates are allowed.
                // This is independent of the branch above, so it can also follow a local install.
                if (Globals.UpdateAvailable && !Globals.DisableAllUpdates)
                {
                    {
                        Updating winUpdate = new Updating();
                        winUpdate.ShowDialog();
                    }
                }
            }
            catch { }

        }
    }

    /// <summary>
    /// The title and application name are set again on each activation, so a MyPhone value changed
    /// in Settings shows up the next time the window gets focus.
    /// </summary>
    private void winMainScreenWindow_Activated(object sender, EventArgs e)
    {
        // Set the title when the window gets focus
        try
        {
            tRibbon.Title = "SydaTix";
            tRibbon.ApplicationName = BReg.GetKey("MyPhone");
        }
        catch { }
    }


    private void initialTimers()
    {
        // Intervals are in milliseconds: 1000 gives one tick per second, 250 gives four per second
        // for the calls list, 2000 gives one every two seconds and 30000 gives one every thirty
        // seconds.
        OneSecondTimer.Interval = 1000;
        OneSecondTimer.Elapsed += new System.Timers.ElapsedEventHandler(OneSecondTimer_Elapsed);
        OneSecondTimer.Enabled = true;


        // Handlers are added with += each time this runs. Loaded calls initialTimers once, so each
        // timer ends up with a single handler.
        MyCallsTimer.Interval = 250;
        MyCallsTimer.Elapsed += new System.Timers.ElapsedEventHandler(MyCallsTimer_Elapsed);
        MyCallsTimer.Enabled = true;

        VariableTimer.Interval = 2000;
        VariableTimer.Elapsed += new System.Timers.ElapsedEventHandler(VariableTimer_Elapsed);
        VariableTimer.Enabled = true;

        ThirtySecondTimer.Interval = 30000;
        ThirtySecondTimer.Elapsed += new System.Timers.ElapsedEventHandler(ThirtySecondTimer_Elapsed);
        ThirtySecondTimer.Enabled = true;
    }

}
}
