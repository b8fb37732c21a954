/*
 * Runs the main window's startup checks, restores and saves its layout, and fills the group and
 * location lists from SQL. checkForErrors tests the database connection, falling back to a backup
 * server, then checks the license end date and seat count, and returns a user message that is
 * empty when nothing needs reporting. It also sets Globals.SQLBroken, which loadEG and loadLO read
 * before they query. goToLastLocation and saveLastLocation round-trip window bounds and column
 * widths through BReg keys. setDataContext binds the list views to the collections that loadEG and
 * loadLO later clear and refill.
 */
using SydaTix.ClassCustom;
using SydaTix.ClassData;
using SydaTix.ClassGlobals;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Builds one user-facing message; the SQL step appends, but the license and seat steps
        /// assign report, so a later message replaces an earlier one (a full-seats message hides an
        /// SQL error).
        /// </summary>
        private string checkForErrors()
        {
           string report = "";

            try
            {
                // Points the connection string at the primary server address from the ServerIP key
                // before testing it.
                ClassGlobals.BReg.buildSQLConnectionString(ClassGlobals.BReg.GetKey("ServerIP"));

                if (!ClassData.BData.SQLTest())
                {
                    report += "\r\nError with SQL Connection, Check your Server and Credentials in Settings";

                    if(ClassGlobals.BReg.GetKey("BackupServerIP") != "0.0.0.0" && !String.IsNullOrEmpty(ClassGlobals.BReg.GetKey("BackupServerIP")))
                    {
                        ClassGlobals.BReg.buildSQLConnectionString(ClassGlobals.BReg.GetKey("BackupServerIP"));

                        if (ClassData.BData.SQLTest())
                        {
                            // The connection string now targets the backup server, so failover is
                            // flagged and the SQL error text is cleared.
                            Globals.HAFailover = true;
                            report = "";
                        } else
                        {
                            Globals.SQLBroken = true;
                        }
                    } else
                    {
                        Globals.SQLBroken = true;
                    }


                }
            }
            catch
            {
                // An exception during the test only adds this shorter message; SQLBroken stays
                // unchanged on this path.
                report += "\r\nError with SQL Connection";
            }

            try
            {
                // Placeholder only; the parse below or the catch block replaces it before it is
                // compared.
                DateTime cenddate = System.DateTime.Now;

                try
                {
                    // The end date is stored base64-encoded in deployment info and parsed with the
                    // invariant culture.
                    string strtest = Globals.base64Decode(Globals.getDeploymentInfo("CEndDate"));

                    cenddate = DateTime.Parse(strtest, System.Globalization.CultureInfo.InvariantCulture);

                    try
                    {
                        // The license refresh runs on a background task so startup is not held up
                        // by the page fetches; the surrounding catch only covers starting the
                        // task, not failures inside it.
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            string pkey = "";
                            string mycompany = "";
                            string cend = "";
                            string thin = "";
                            string thick = "";

                            pkey = BReg.GetKey("ProductKey");

                            // Runs only with a product key and when the known end date is less
                            // than 30 days away or already past: 20 days away triggers a check, 45
                            // days away does not.
                            if (!String.IsNullOrEmpty(pkey))
                            {
                                if (cenddate < DateTime.Now.AddDays(30.0))
                                {
                                    ClassGlobals.BError.report_info("Checking for License Update.");


                                    // Four page fetches, each passed through ParsePage, give the
                                    // new end date, company name and the two counts.
                                    cend = Globals.ParsePage(Globals.GetPageContent("https://vendor.example/boc8675/ContractEndsFromProduct.aspx?id=" + pkey));
                                    mycompany = Globals.ParsePage(Globals.GetPageContent("https://vendor.example/boc8675/MyCompanyFromProduct.aspx?id=" + pkey));
                                    thin = Globals.ParsePage(Globals.GetPageContent("https://vendor.example/boc8675/thincount.aspx?pk=" + pkey));
                                    thick = Globals.ParsePage(Globals.GetPageContent("https://vendor.example/boc8675/thickcount.aspx?pk=" + pkey));

                                    ClassGlobals.BError.report_info("Found License End Date." + cend);


                                    DateTime newc = DateTime.Now.AddDays(-2.0);
                                    // The first value is overwritten at once; if this en-US parse
                                    // throws, the task ends before any table is updated.
                                    newc = DateTime.Parse(cend, new System.Globalization.CultureInfo("en-US"));

                                    // The fetched date is re-encoded to base64 for storage in
                                    // deployment info.
                                    cend = DR.Dlib.base64Encode(newc.ToString());



                                    // Only a later end date causes writes, so an equal or earlier
                                    // fetched date leaves both tables untouched.
                                    if (newc > cenddate)
                                    {
                                        ClassGlobals.BError.report_info("Updating License.");

                                        Globals.RunSQLScript("update deploymentinfo_table set cenddate = '" + cend + "'", true);
                                        // Single quotes in the company name are doubled so the SQL
                                        // string literal stays intact; the thick count goes to
                                        // clc, which the seat check below decodes.
                                        Globals.RunSQLScript("update deploymentinfo_table set mycompany = '" + (mycompany ?? "").Replace("'", "''") + "'", true);
                                        Globals.RunSQLScript("update deploymentinfo_table set clc = '" + DR.Dlib.base64Encode(thick) + "'", true);
                                        Globals.RunSQLScript("update pforsettings_table set licensecount = '" + DR.Dlib.base64Encode(thin) + "'", true);

                                    }
                                }
                            }


                        });

                    } catch
                    {
                        
                    }
                    



                }
                catch(Exception ex1)
                {
                    // Reached when deployment info is missing or will not parse: the error is
                    // shown, then the copy cached in BReg under CEndDate is tried.
                    try
                    {
                        System.Windows.MessageBox.Show(this, ex1.Message);

                        // Preset to two days ago so that, if the cached value fails to parse, the
                        // date counts as expired.
                        cenddate = System.DateTime.Now.AddDays(-2.0);

                        cenddate = DateTime.Parse(Globals.base64Decode(BReg.GetKey("CEndDate")), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        System.Windows.MessageBox.Show(this, "Your server does not contain a valid BOC license, please fix that and try again.");
                        cenddate = System.DateTime.Now.AddDays(-2.0);
                    }
                    
                }

                // A future date is cached in BReg, which is what the fallback above reads on a
                // later start.
                if (cenddate > System.DateTime.Now)
                {
                    BReg.SetKey("CEndDate", Globals.base64Encode(cenddate.ToString()));

                    // Within 14 days the warning replaces the report; for example, a date 10 days
                    // away gives the warning and 20 days away gives none.
                    if (cenddate < DateTime.Now.AddDays(14.0))
                    {
                        report = "Your subscription is set to end at " + cenddate.ToString() + ".  The program will cease to function at that time if the subscription is not renewed.";
                    }

                }
                else
                {
                    // A past or current date replaces the report with the expiry message.
                    report = "The license usage period for your key expired on " + cenddate.ToString() + ".  Please renew your subscription to continue.";
                }
            }
            catch
            {

            }

            try
            {
                int pcount = 0;

                // clc holds the seat count base64-encoded; if it is missing or not a number,
                // Convert throws and the seat check is skipped silently.
                pcount = Convert.ToInt32(Globals.base64Decode(Globals.getDeploymentInfo("clc")));

                // With pcount 5 and getUsageCount returning 5, the seats are full and this message
                // replaces the report.
                if (Globals.getUsageCount(false) >= pcount)
                {
                    report = "All " + pcount.ToString() + " BOC Licenses are Currently In Use.  Please Exit Another Session or Purchase Additional Licenses.";
                }

            }
            catch
            {

            }

            return report;
        }

        /// <summary>
        /// The single-instance check is skipped in remote sessions, so several users on one
        /// terminal server can each run a copy.
        /// </summary>
        private void checkRegAndLayout()
        {
            if (!SystemParameters.IsRemoteSession)
            {
                // Matches processes by the entry assembly's file name; the count includes this
                // process, so more than one means another copy is open and this one is killed
                // after the message.
                if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count() > 1)
                {
                    MessageBox.Show(this, SydaTix.Properties.Resources.lblAlreadyRunning);
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            }

            // A failed registry check only shows a message; startup continues.
            if (!ClassGlobals.BReg.CheckAllRegistry())
            {
                MessageBox.Show(this, SydaTix.Properties.Resources.lblErrorReg1);
            }
        }

        /// <summary>
        /// The bounds share one try block, so a bad LastX stops the remaining three bounds, while
        /// the column restore below still runs.
        /// </summary>
        private void goToLastLocation()
        {
            try
            {
                Application.Current.MainWindow.Left = Convert.ToDouble(ClassGlobals.BReg.GetKey("LastX"));
                Application.Current.MainWindow.Top = Convert.ToDouble(ClassGlobals.BReg.GetKey("LastY"));
                Application.Current.MainWindow.Height = Convert.ToDouble(ClassGlobals.BReg.GetKey("LastHeight"));
                Application.Current.MainWindow.Width = Convert.ToDouble(ClassGlobals.BReg.GetKey("LastWidth"));
            }
            catch
            {

            }

            try
            {
                // ExtColumnWidths is the comma list saveLastLocation writes in invariant culture;
                // each entry is parsed on its own, and entries beyond the column count throw and
                // are skipped.
                var columns = ClassGlobals.BReg.GetKey("ExtColumnWidths").Split(',');

                for (var i = 0; i < columns.Length; i++)
                {
                    try
                    {
                        extensionGV.Columns[i].Width = Convert.ToDouble(columns[i], CultureInfo.InvariantCulture);
                    } catch
                    {

                    }
                }


                // Runs after the loop, so it overrides any saved width for column 14: 0 hides it
                // when HideExtToolbar is "1", otherwise it is 28 wide.
                if (ClassGlobals.BReg.GetKey("HideExtToolbar") == "1")
                {
                    extensionGV.Columns[14].Width = 0;
                }
                else
                {
                    extensionGV.Columns[14].Width = Convert.ToDouble(28);
                }
                
            }
            catch
            {

            }
        }

        /// <summary>
        /// Bounds are saved only in the normal state, so a maximized or minimized window does not
        /// overwrite the last normal size and position.
        /// </summary>
        private void saveLastLocation()
        {
            try
            {
                if (Application.Current.MainWindow.WindowState != WindowState.Maximized && Application.Current.MainWindow.WindowState != WindowState.Minimized)
                {
                    ClassGlobals.BReg.SetKey("LastX", Application.Current.MainWindow.Left.ToString());
                    ClassGlobals.BReg.SetKey("LastY", Application.Current.MainWindow.Top.ToString());
                    ClassGlobals.BReg.SetKey("LastHeight", Application.Current.MainWindow.Height.ToString());
                    ClassGlobals.BReg.SetKey("LastWidth", Application.Current.MainWindow.Width.ToString());
                }
            }
            catch
            {

            }

            try
            {
                var columns = "";

                // Extension column widths are saved only while the extension list has items.
                if (this.myExt.ExtObjects.Count > 0)
                {
                    foreach (GridViewColumn column in extensionGV.Columns)
                    {
                        // Auto-sized columns report a NaN width, which becomes 50 below so the
                        // restore gets a number: "120,NaN,80" is stored as "120,50,80".
                        columns += column.Width.ToString(CultureInfo.InvariantCulture) + ",";
                    }

                    columns = columns.TrimEnd(',');
                    columns = columns.Replace("NaN", "50");

                    ClassGlobals.BReg.SetKey("ExtColumnWidths", columns);
                }

            }
            catch
            {

            }

            try
            {
                var columns = "";

                // Same width serialization for the parking lot columns, under ParkColumnWidths.
                foreach (GridViewColumn column in parkingLotGV.Columns)
                {
                    columns += column.Width.ToString(CultureInfo.InvariantCulture) + ",";
                }

                columns = columns.TrimEnd(',');
                columns = columns.Replace("NaN", "50");

                ClassGlobals.BReg.SetKey("ParkColumnWidths", columns);


            }
            catch
            {

            }

            try
            {
                var columns = "";

                // Same width serialization for the global columns, under GABColWidth.
                foreach (GridViewColumn column in globalGV.Columns)
                {
                    columns += column.Width.ToString(CultureInfo.InvariantCulture) + ",";
                }

                columns = columns.TrimEnd(',');
                columns = columns.Replace("NaN", "50");

                ClassGlobals.BReg.SetKey("GABColWidth", columns);


            }
            catch
            {

            }
        }


        /// <summary>
        /// Creates a WebBrowser that is never added to the window and navigates it to a fixed page;
        /// nothing from the page is read here.
        /// </summary>
        private void analyticsRunningClient()
        {
            try
            {


                // The exception handler here only covers queuing the work, not the navigation
                // inside it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    System.Windows.Controls.WebBrowser wb = new System.Windows.Controls.WebBrowser();

                    wb.Navigated += (a, b) =>
                    {
                        // Script error dialogs are suppressed again after each navigation.
                        HideScriptErrors(wb, true);
                    };


                    wb.Navigate("https://vendor.example/boc8675/version.aspx");

                }));


            }
            catch
            {

            }
        }
   
        /// <summary>
        /// Reaches the COM browser behind WPF's WebBrowser through its private _axIWebBrowser2
        /// field and sets its Silent property; it returns quietly if the field does not exist.
        /// </summary>
        public void HideScriptErrors(WebBrowser wb, bool hide)
        {
            try
            {
                var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (fiComWebBrowser == null)
                    return;


                var objComWebBrowser = fiComWebBrowser.GetValue(wb);

                if (objComWebBrowser == null)
                {
                    wb.Loaded += (o, s) => HideScriptErrors(wb, hide); //In case we are to early
                    return;
                }

                // Silent is set late-bound, so no COM interop type is needed at compile time.
                objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Each list is bound to collection instances that loadEG and loadLO clear and refill in
        /// place; replacing those collection objects would leave the views showing the old ones.
        /// VcardPanel and extensionLV share myExt.ExtObjects.
        /// </summary>
        private void setDataContext()
        {

            this.extensionGroupsLV.DataContext = myExtGroups;
            this.extensionGroupsLV.ItemsSource = myExtGroups.ExtGroups;

            this.locationObjectsLV.DataContext = myLO;
            this.locationObjectsLV.ItemsSource = myLO.LObjects;

            this.myPanel.DataContext = myInfo;
            this.myInfoPanel.DataContext = myInfo;

            this.extensionLV.DataContext = myExt;
            this.extensionLV.ItemsSource = myExt.ExtObjects;

            this.VcardPanel.DataContext = myExt;
            this.VcardPanel.ItemsSource = myExt.ExtObjects;

            this.myCallsLV.DataContext = myCalls;
            this.myCallsLV.ItemsSource = myCalls.MyCallObjects;


            this.parkingLotLV.DataContext = myPark;
            this.parkingLotLV.ItemsSource = myPark.ParkObjects;



        }

        private void loadEG()
        {
            // The SQL setting HideAllGroup counts only when it is "True"; the BReg key of the same
            // name is checked separately for each row.
            bool hideallgroup = false;

            if (Globals.SQLBroken == false)
            {

                try
                {
                    if (Globals.getSetting("HideAllGroup") == "True")
                    {
                        hideallgroup = true;
                    }
                }
                catch
                {

                }

                System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(BData.DBConnString);

                // Cleared before the query, so a failed query leaves the list empty.
                this.myExtGroups.ExtGroups.Clear();

                // Both icons are frozen so one instance can be shared by every group item.
                BitmapImage globalIcon = new BitmapImage(new Uri("pack://application:,,,/Images/Status/global-small.png", UriKind.RelativeOrAbsolute));
                globalIcon.Freeze();

                BitmapImage biLocal = new BitmapImage(new Uri("pack://application:,,,/Images/Status/local-small.png", UriKind.RelativeOrAbsolute));
                biLocal.Freeze();

                try
                {

                    conn.Open();



                    System.Data.SqlClient.SqlCommand oCommand = new System.Data.SqlClient.SqlCommand();

                    oCommand.Connection = conn;

                    // Without Asterisk, TAPI locations are listed; with it, server names are
                    // listed, and the globals switch to socket mode and MyPhone is cleared on
                    // every load.
                    if (BData.IsAsterisk() == false)
                    {
                        oCommand.CommandText = "select location from tapilocations_table union select location from customphonebook_table where locationtype='GLOBAL' union select location from customphonebook_table where localuser=@extension group by location order by location";
                    }
                    else
                    {
                        oCommand.CommandText = "select name as location from servers_table union select location from customphonebook_table where locationtype='GLOBAL' union select location from customphonebook_table where localuser=@extension group by location order by location";
                        Globals.Asterisk = true;
                        Globals.ConnectionType = "SOCKET";
                        ClassGlobals.BReg.SetKey("MyPhone", "");

                    }

                    // The ?? "" keeps the parameter supplied, since a null value would make the
                    // command fail at execution.
                    oCommand.Parameters.AddWithValue("@extension", BReg.GetKey("Extension") ?? "");

                    System.Data.SqlClient.SqlDataReader sqlRead = null;

                    sqlRead = oCommand.ExecuteReader();


                    while (sqlRead.Read())
                    {
                        try
                        {
                            // Empty names and ExcludedGroups are skipped; a row whose GetString
                            // throws, such as a NULL location, is dropped by the inner catch.
                            if (!String.IsNullOrEmpty(sqlRead.GetString(0)) && !ClassGlobals.Globals.ExcludedGroups.Contains(sqlRead.GetString(0)))
                            {

                                // Local locations are checked first, so a local group named All is
                                // kept even when All is hidden.
                                if (ClassData.BData.IsCustomLocalMine(sqlRead.GetString(0)))
                                {

                                    this.myExtGroups.ExtGroups.Add(new egData
                                    {
                                        Description = sqlRead.GetString(0),
                                        Etype = "LOCAL",
                                        Photo = biLocal
                                    });

                                }
                                else if (BReg.GetKey("HideAllGroup") == "1" | (hideallgroup) && sqlRead.GetString(0).ToString().ToUpper() == "ALL")
                                {

                                    // The | binds tighter than &&, so this needs either
                                    // HideAllGroup flag and a name of ALL in any case; with the
                                    // flag on, a group named Sales still goes to the GLOBAL
                                    // branch.
                                    ClassGlobals.BError.report_info("Skipping Group All");

                                }
                                else
                                {
                                    this.myExtGroups.ExtGroups.Add(new egData
                                    {
                                        Description = sqlRead.GetString(0).ToString(),
                                        Etype = "GLOBAL",
                                        Photo = globalIcon
                                    });
                                }
                            }
                        }
                        catch
                        {
                        }
                    }


                    // The command is disposed and the connection closed only on success; the
                    // finally block disposes the connection on every path.
                    oCommand.Dispose();

                    conn.Close();
                }
                catch (Exception ex)
                {

                    // The report uses the first frame of the exception's stack trace; line and
                    // column are 0 when no debug symbols are available.
                    StackTrace st2 = new StackTrace(ex, true);
                    string edrpt = "loadEG: An Error was trapped in Contoso Attendant Desk.\r\n" + ex.Source.ToString() + "\r\n" + ex.Source.ToString() + "\r\n";
                    edrpt = edrpt + st2.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                    edrpt = edrpt + "Line: " + st2.GetFrame(0).GetFileLineNumber().ToString();
                    edrpt = edrpt + "Column: " + st2.GetFrame(0).GetFileColumnNumber().ToString();
                    ClassGlobals.BError.report_error(edrpt);

                }
                finally
                {
                    if (conn != null)
                    {
                        conn.Dispose();
                    }
                }

                try
                {
                    // With UseCustom "1", the named custom group is loaded and selected after the
                    // list is built, even if the query failed.
                    if (BReg.GetKey("UseCustom") == "1")
                    {
                        getExtsGroup(BReg.GetKey("UseCustomName"));
                        SelectedEG = BReg.GetKey("UseCustomName");
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// An empty search lists every custom object; otherwise number or name is matched with
        /// LIKE, so "12" becomes "%12%" and matches 1200 or 5123. Only the unfiltered Asterisk
        /// query also adds non-PHONE devices from devices_table.
        /// </summary>
        private void loadLO(string tosearch)
        {
            if (Globals.SQLBroken)
                return;

            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(BData.DBConnString);

            this.myLO.LObjects.Clear();

            try
            {
                conn.Open();



                System.Data.SqlClient.SqlCommand oCommand = new System.Data.SqlClient.SqlCommand();

                oCommand.Connection = conn;

                if (String.IsNullOrEmpty(tosearch))
                {
                    if (BData.IsAsterisk() == false)
                    {
                        oCommand.CommandText = "select number,name,devicetype from customobjects_table order by devicetype,name";
                    }
                    else
                    {
                        oCommand.CommandText = "select number,name,devicetype from customobjects_table union select number,name,devicetype from devices_table where devicetype<>'PHONE' order by devicetype,name";
                    }
                }
                else
                {
                    oCommand.CommandText = "select number,name,devicetype from customobjects_table where number like @search or name like @search order by devicetype,name";
                    oCommand.Parameters.AddWithValue("@search", "%" + tosearch + "%");
                }

                System.Data.SqlClient.SqlDataReader sqlRead = null;

                sqlRead = oCommand.ExecuteReader();


                while (sqlRead.Read())
                {
                    try
                    {
                        // Rows with an empty number, or whose number is in ExcludedExts or
                        // ExcludedObjects, are skipped.
                        if (!String.IsNullOrEmpty(sqlRead.GetString(0)) && !Globals.ExcludedExts.Contains(sqlRead.GetString(0).ToString()) && !Globals.ExcludedObjects.Contains(sqlRead.GetString(0)))
                        {

                            BitmapImage loIcon = null;

                            // The icon is chosen from the devicetype column.
                            loIcon = getLOIcon(sqlRead.GetString(2).ToString());

                            this.myLO.LObjects.Add(new loData
                            {
                                Number = sqlRead.GetString(0).ToString(),
                                Name = sqlRead.GetString(1).ToString(),
                                Ltype = sqlRead.GetString(2).ToString(),
                                Photo = loIcon

                            });

                        }
                    }
                    catch
                    {
                    }
                }


                oCommand.Dispose();

                conn.Close();

            }
            catch (Exception ex)
            {
                StackTrace st2 = new StackTrace(ex, true);
                string edrpt = "loadLO: An Error was trapped in Contoso Attendant Desk.\r\n" + ex.Source.ToString() + "\r\n";
                edrpt = edrpt + st2.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                edrpt = edrpt + "Line: " + st2.GetFrame(0).GetFileLineNumber().ToString();
                edrpt = edrpt + "Column: " + st2.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(edrpt);


            }
            finally
            {
                if (conn != null)
                {
                    conn.Dispose();
                }
            }
            try
            {
                // Setting the widths to NaN makes columns 1 and 2 auto-size to the new rows; this
                // runs even when the load failed.
                loGV.Columns[1].Width = System.Double.NaN;
                loGV.Columns[2].Width = System.Double.NaN;

            }
            catch
            {

            }
        }

        /// <summary>
        /// Checks run in order and later matches win, so a pending transfer on the call's channel
        /// turns any state PURPLE; an unknown state, or a null mySelectedCall caught below, stays
        /// BLACK.
        /// </summary>
        private string getBKColor()
        {
            string br = "BLACK";

            try
            {
                if (mySelectedCall.State == "IDLE")
                    br = "BLACK";

                if (mySelectedCall.State == "RING")
                    br = "MAGENTA";

                if (mySelectedCall.State == "TALK")
                    br = "FORESTGREEN";

                if (mySelectedCall.State == "HOLD")
                    br = "NAVY";

                if (Globals.isPendingTransfer(mySelectedCall.Channel))
                    br = "PURPLE";

            }
            catch
            {

            }

            return br;
        }

        /// <summary>
        /// Only a RING call gets a brush from the window resources; any other state, a missing
        /// resource or one that is not a LinearGradientBrush gives null.
        /// </summary>
        private LinearGradientBrush getBKColorBrush()
        {
            LinearGradientBrush br = null;

            try
            {
                if (mySelectedCall.State == "RING")
                    br = this.Resources["RingGradientBrush"] as LinearGradientBrush;
            }
            catch
            {

            }

            return br;
        }



    }
}
