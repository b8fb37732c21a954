/*
 * Loads the console's shared lookup caches from SQL Server on a worker thread while this window
 * shows two progress bars, then closes itself and reports the resulting counts. Window_Loaded
 * captures the UI dispatcher and starts loadCachedData, which clears the ClassGlobals.Globals
 * collections and runs each loader in a fixed sequence, ticking the task bar once per finished
 * step. Most loaders run a count query to size the current-step bar, then stream rows into a
 * collection and tick once per row, dropping any row that fails to convert. Every UI change goes
 * through BeginInvoke on the captured dispatcher, and closeMe queues Close last, which fires
 * Window_Closing to log the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security.Cryptography;
using System.DirectoryServices.AccountManagement;
using System.Threading;
using System.Globalization;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for CachData.xaml
    /// </summary>
    public partial class CachData : Window
    {
        /// <summary>
        /// UI-thread dispatcher that every set* helper queues its update through, because the
        /// worker thread cannot touch the progress bars or task text directly; it must be assigned
        /// before loadCachedData runs, or the first helper call would hit a null field.
        /// </summary>
        Dispatcher dispatcher;
        
        public CachData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the UI thread, so Dispatcher.CurrentDispatcher here is the window's own
        /// dispatcher; the field is set before the thread starts, so loadCachedData can use it from
        /// its first call while the window stays responsive during the queries.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only a value of exactly "1" keeps the window above others; any exception while
            // reading the key is ignored and the window keeps its default stacking.
            try { if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1") { Topmost = true; } }
            catch { ;}
            dispatcher = Dispatcher.CurrentDispatcher;
            Thread rb = new Thread(loadCachedData);
            rb.Start();
        }

        /// <summary>
        /// Fills cdGroupRange with location number ranges. When BData.IsAsterisk() is false the
        /// ranges come from tapilocations_table, one entry per row with the location name and start
        /// and end read as 64-bit integers; otherwise a single catch-all range is added without
        /// touching the database.
        /// </summary>
        private void getExtGroupServer()
        {
            if (!ClassData.BData.IsAsterisk())
            {
                // Each loader opens its own connection and releases it in its finally block, so no
                // connection is shared between steps.
                SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
                try
                {
                    dbConn.Open();
                    SqlCommand cMD = new SqlCommand();
                    cMD.Connection = dbConn;
                    cMD.CommandText = "select count(*) from tapilocations_table";
                    // The row count sizes the current-step bar so each row read below advances it
                    // by one; for example 4 rows set the maximum to 4 and four ticks fill it.
                    int rc = Convert.ToInt32(cMD.ExecuteScalar());
                    setCProgValMax(rc);
                    // The connection is closed and reopened between the count and the row query;
                    // the reader opened below is not closed on its own and ends when the finally
                    // block closes the connection.
                    dbConn.Close();
                    dbConn.Open();
                    cMD.CommandText = "select location, startnum, endnum from tapilocations_table";
                    SqlDataReader cRD = null;
                    cRD = cMD.ExecuteReader();
                    while (cRD.Read())
                    {
                        try { setCProgTick(); }
                        catch { ;}
                        // Each row is wrapped on its own, so a row with a NULL column (GetString
                        // and GetInt64 throw on NULL) is skipped while the rest still load.
                        try { ClassGlobals.Globals.cdGroupRange.Add(new ClassGlobals.Globals.cacheGroupRange(cRD.GetString(0).ToString(), cRD.GetInt64(1), cRD.GetInt64(2))); }
                        catch { ;}
                    }
                }
                catch (Exception eR)
                {
                    // Builds a report from the exception's source, the method and file position of
                    // its top stack frame, and its message; without debug symbols the line and
                    // column come back as 0.
                    StackTrace newST = new StackTrace(eR, true);
                    String msgM = "CacheData..GetExtGroupServer: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                    msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                    msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                    msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                    ClassGlobals.BError.report_error(msgM);
                }
                finally
                {
                    dbConn.Close();
                    dbConn.Dispose();
                }
}
            else
            {
                // The upper bound 9999999999 exceeds Int32, so the literal is a long, matching the
                // GetInt64 values used in the database branch.
                try { ClassGlobals.Globals.cdGroupRange.Add(new ClassGlobals.Globals.cacheGroupRange("All", 1, 9999999999)); }
                catch { ;}
            }
}

        /// <summary>
        /// Adds to cdGroup the custom phonebook entries of type LOCAL that belong to the extension
        /// stored under the Extension key, each as ext, location and locationtype strings.
        /// </summary>
        private void getExtGroupLocal()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                // A missing Extension key becomes an empty string, so the query matches rows whose
                // localuser is empty instead of receiving a null parameter value.
                cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                cMD.CommandText = "select count(*) from customphonebook_table where localuser=@ext and locationtype='LOCAL'";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                cMD.CommandText = "select ext, location, locationtype from customphonebook_table where localuser=@ext and locationtype='LOCAL'";
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try { setCProgTick(); }
                    catch { ;}
                    // cdGroup is shared with getExtGroupGlobal, which runs in the next step and
                    // appends its GLOBAL rows after these.
                    try { ClassGlobals.Globals.cdGroup.Add(new ClassGlobals.Globals.cacheGroup(cRD.GetString(0).ToString(), cRD.GetString(1).ToString(), cRD.GetString(2).ToString())); }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetExtGroupLocal: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
            }
            finally
            {
                dbConn.Close();
                dbConn.Dispose();
            }
        }

        /// <summary>
        /// Same row shape as getExtGroupLocal but with no user filter, so every GLOBAL entry is
        /// appended to cdGroup whatever the current extension is.
        /// </summary>
        private void getExtGroupGlobal()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.CommandText = "select count(*) from customphonebook_table where locationtype='GLOBAL'";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                cMD.CommandText = "select ext, location, locationtype from customphonebook_table where locationtype='GLOBAL'";
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try { setCProgTick(); }
                    catch { ;}
                    try { ClassGlobals.Globals.cdGroup.Add(new ClassGlobals.Globals.cacheGroup(cRD.GetString(0).ToString(), cRD.GetString(1).ToString(), cRD.GetString(2).ToString())); }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetExtGroupGlobal: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
}
finally
{
dbConn.Close();
dbConn.Dispose();
}
            
        }

        /// <summary>
        /// Builds the main extension list in cdExt from devices_table and ad_table, choosing the
        /// query from the ADSearching and ADOnly keys, and records repeated numbers in
        /// Globals.dups. dups is replaced with a new list on every call, while cdExt relies on the
        /// earlier Clear in loadCachedData.
        /// </summary>
        private void getExts()
        {
            List<String> exts = new List<string>();
            ClassGlobals.Globals.dups = new List<string>();
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            // Position stored in each cacheExt; it advances only when an entry is actually added,
            // so added entries get consecutive indices in the query's sort order.
            int counter = 0;
            // These detail fields live outside the loop and are overwritten on every row, with a
            // NULL column falling back to an empty string.
            String dTitle = "";
            String dDept = "";
            String dEmail = "";
            String dUPN = "";
            String dOffice = "";
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                // The @ext parameter selects this user's saved order from customorder_table in the
                // row queries below; with no Extension key it is an empty string.
                cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
               // The count query branches on the same ADSearching key as the row query below.
               if (ClassGlobals.BReg.GetKey("ADSearching") == "1")
                {
                    cMD.CommandText = "select count(*) from ad_table where ext in (select number from devices_table where devicetype='PHONE')";
                }else{
                    cMD.CommandText = "select count(*) from devices_table where devicetype='PHONE'";
                }
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                if (ClassGlobals.BReg.GetKey("ADSearching") == "1")
                {
                    // With ADSearching on: AD entries with a numeric ext, unioned with PHONE
                    // devices whose number has no AD row, the device half filling the AD-only
                    // columns with empty strings. The result is ordered by saved sorder then name;
                    // rows with no saved order have a NULL sorder, which SQL Server sorts first.
                    cMD.CommandText = "select distinct ad_table.ext as number, ad_table.name, customorder_table.sorder, AD_table.title, AD_table.department, AD_table.email, AD_table.upn, AD_table.office from ad_table left outer join customorder_table on customorder_table.exten=ad_table.ext  and customorder_table.myext=@ext where ISNUMERIC(ad_table.ext)=1 union select devices_table.number, devices_table.name, customorder_table.sorder,'' as title, '' as department, '' as email, '' as upn, '' as office from devices_table left outer join customorder_table on customorder_table.exten=devices_table.number and customorder_table.myext=@ext where devices_table.devicetype='PHONE' and devices_table.number not in (select ext from AD_table) and ISNUMERIC(devices_table.number)=1  order by sorder, name";
                    // ADOnly matters only when ADSearching is on; it replaces the union with the
                    // AD half alone, so devices without an AD row are left out.
                    if (ClassGlobals.BReg.GetKey("ADOnly") == "1")
                    {
                        cMD.CommandText = "select distinct ad_table.ext as number, ad_table.name, customorder_table.sorder, AD_table.title, AD_table.department, AD_table.email, AD_table.upn, AD_table.office from ad_table left outer join customorder_table on customorder_table.exten=ad_table.ext  and customorder_table.myext=@ext where ISNUMERIC(ad_table.ext)=1  order by sorder, name";
                    }
                }else{
                    // Without ADSearching: every PHONE device with a numeric number, with AD
                    // details joined in where the ext matches, so a device without an AD row gets
                    // NULL details that become empty strings below.
                    cMD.CommandText = "select distinct devices_table.number, devices_table.name, customorder_table.sorder, AD_table.title, AD_table.department, AD_table.email, AD_table.upn, AD_table.office from devices_table left outer join customorder_table on customorder_table.exten=devices_table.number  and customorder_table.myext=@ext left outer join AD_table on AD_table.ext = devices_table.number where devices_table.devicetype='PHONE' and ISNUMERIC(devices_table.number)=1  order by sorder, name";
                }
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try
                    {
                        setCProgTick();
                        // GetString throws on a NULL column and the catch turns that into an empty
                        // string; for example a device with no AD row ends up with empty title,
                        // department, email, UPN and office.
                        try { dTitle = cRD.GetString(3).ToString(); } catch { dTitle = ""; }
                        try { dDept = cRD.GetString(4).ToString(); } catch { dDept = ""; }
                        try { dEmail = cRD.GetString(5).ToString(); } catch { dEmail = ""; }
                        try { dUPN = cRD.GetString(6).ToString(); } catch { dUPN = ""; }
                        try { dOffice = cRD.GetString(7).ToString(); } catch { dOffice = ""; }
                    }
                    catch { ;}

                    try
                    {
                        // exts tracks numbers already seen in this pass: the first occurrence goes
                        // into exts, each later one into dups, and both still reach cdExt below.
                        // For example number 201 returned twice leaves one 201 in exts, one in
                        // dups and two cdExt entries.
                        if (!exts.Contains(cRD.GetString(0).ToString())) { exts.Add(cRD.GetString(0).ToString()); }
                        else { ClassGlobals.Globals.dups.Add(cRD.GetString(0).ToString()); }
                    }
                    catch { ;}
                    // Number and name are trimmed before caching; if either is NULL the row is
                    // skipped and counter does not advance.
                    try { ClassGlobals.Globals.cdExt.Add(new ClassGlobals.Globals.cacheExt(cRD.GetString(0).ToString().Trim(), cRD.GetString(1).ToString().Trim(), dTitle, dDept, counter, dEmail, dUPN, dOffice)); counter++; }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetExts: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
            }
            finally
            {
                dbConn.Close();
                dbConn.Dispose();
            }
        }

        /// <summary>
        /// Loads cdGroupOrder with this extension's saved location orders from
        /// customorderloc_table, each as exten, location and an integer sort order; a NULL or
        /// non-integer sorder makes GetInt32 throw and skips that row.
        /// </summary>
        private void getExtOrder()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                cMD.CommandText = "select count(*) from customorderloc_table where myext=@ext";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                cMD.CommandText = "select exten, location, sorder from customorderloc_table where myext=@ext";
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try { setCProgTick(); }
                    catch { ;}
                    try { ClassGlobals.Globals.cdGroupOrder.Add(new ClassGlobals.Globals.cacheGroupOrder(cRD.GetString(0).ToString(), cRD.GetString(1).ToString(), cRD.GetInt32(2))); }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetExtOrder: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
}
finally
{
dbConn.Close();
dbConn.Dispose();
}
        }

        /// <summary>
        /// Loads this extension's speed dial entries into cdMyAB: number, name, category, email,
        /// notes and rowguid as text, with null passed as the last constructor argument.
        /// </summary>
        private void getMyAB()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                cMD.CommandText = "select count(*) from speeddial_table where exten=@ext";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                cMD.CommandText = "select number,name,category,email,notes,rowguid from speeddial_table where exten=@ext";
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try { setCProgTick(); }
                    catch { ;}
                    // Category is title-cased with the current culture, so "sales team" becomes
                    // "Sales Team"; a NULL in any of the six columns skips the row.
                    try { ClassGlobals.Globals.cdMyAB.Add(new ClassGlobals.Globals.cacheAB(cRD.GetString(0).ToString(), cRD.GetString(1).ToString(), System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cRD.GetString(2).ToString()), cRD.GetString(3).ToString(), cRD.GetString(4).ToString(), cRD.GetGuid(5).ToString(),null)); }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetMyAB: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
            }
            finally
            {
                dbConn.Close();
                dbConn.Dispose();
            }
        }

        /// <summary>
        /// Loads globalab_table into cdGlobalAB only when it has at most 10000 rows. Above that
        /// limit no rows are cached: a category index script is run through RunSQLScript and
        /// isGABCache is set to false.
        /// </summary>
        private void getGlobalAB()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.CommandText = "select count(*) from globalab_table";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                // The connection is closed here because the large-table branch does not use it
                // again; only the caching branch reopens it.
                dbConn.Close();
                // Boundary example: exactly 10000 rows are still cached, while 10001 rows take the
                // index branch, where the current-step bar receives no ticks.
                if (rc > 10000) 
                {
                    ClassGlobals.Globals.RunSQLScript("CREATE NONCLUSTERED INDEX [CatIdx] ON [dbo].[globalab_table] ([category] ASC ) WITH(PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON[PRIMARY]", false);
                    ClassGlobals.Globals.isGABCache = false;
                }
                else
                {
                    dbConn.Open();
                    // select * is read by position, column 0 as a Guid and columns 1 through 35 as
                    // strings, so the table must keep that column order and those types; a NULL in
                    // any of those 36 columns skips the row.
                    cMD.CommandText = "select * from globalab_table";
                    SqlDataReader cRD = null;
                    cRD = cMD.ExecuteReader();
                    while (cRD.Read())
                    {
                        try { setCProgTick(); }
                        catch { ;}
                        try { ClassGlobals.Globals.cdGlobalAB.Add(new ClassGlobals.Globals.cachGlobalAB(cRD.GetGuid(0).ToString(), cRD.GetString(1).ToString(), cRD.GetString(2).ToString(), cRD.GetString(3).ToString(), cRD.GetString(4).ToString(), cRD.GetString(5).ToString(), cRD.GetString(6).ToString(), cRD.GetString(7).ToString(), cRD.GetString(8).ToString(), cRD.GetString(9).ToString(), cRD.GetString(10).ToString(), cRD.GetString(11).ToString(), cRD.GetString(12).ToString(), cRD.GetString(13).ToString(), cRD.GetString(14).ToString(), cRD.GetString(15).ToString(), cRD.GetString(16).ToString(), cRD.GetString(17).ToString(), cRD.GetString(18).ToString(), cRD.GetString(19).ToString(), cRD.GetString(20).ToString(), cRD.GetString(21).ToString(), cRD.GetString(22).ToString(), cRD.GetString(23).ToString(), cRD.GetString(24).ToString(), cRD.GetString(25).ToString(), cRD.GetString(26).ToString(), cRD.GetString(27).ToString(), cRD.GetString(28).ToString(), cRD.GetString(29).ToString(), cRD.GetString(30).ToString(), cRD.GetString(31).ToString(), cRD.GetString(32).ToString(), cRD.GetString(33).ToString(), cRD.GetString(34).ToString(), cRD.GetString(35).ToString(),null)); }
                        catch { ;}
                    }
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetGlobalAB: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
}
finally
{
   dbConn.Close();
dbConn.Dispose();
}
        }

        /// <summary>
        /// Adds to cdExt the AD entries whose numeric ext does not appear in devices_table, using
        /// the same NULL-to-empty handling as getExts for the detail fields. Number and name are
        /// stored untrimmed, no duplicate tracking is done, and counter restarts at 0, so these
        /// indices overlap the ones getExts assigned.
        /// </summary>
        private void GetExtAD()
        {
            int counter = 0;
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            String dTitle = "";
            String dDept = "";
            String dEmail = "";
            String dUPN = "";
            String dOffice = "";
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                cMD.CommandText = "select count(*) from ad_table where ISNUMERIC(ad_table.ext)=1 and ad_table.ext not in (select number from devices_table)";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                // The count above and this query share the same where clause; there is no order
                // by, so positions follow whatever order SQL Server returns the rows in.
                cMD.CommandText = "select distinct ad_table.ext as number, ad_table.name, customorder_table.sorder, AD_table.title, AD_table.department, AD_table.email, AD_table.upn, AD_table.office from ad_table left outer join customorder_table on customorder_table.exten=ad_table.ext  and customorder_table.myext=@ext where ISNUMERIC(ad_table.ext)=1 and ad_table.ext not in (select number from devices_table)";
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try { setCProgTick(); } catch { ;}
                    try { dTitle = cRD.GetString(3).ToString(); } catch { dTitle = ""; }
                    try { dDept = cRD.GetString(4).ToString(); } catch { dDept = ""; }
                    try { dEmail = cRD.GetString(5).ToString(); } catch { dEmail = ""; }
                    try { dUPN = cRD.GetString(6).ToString(); } catch { dUPN = ""; }
                    try { dOffice = cRD.GetString(7).ToString(); } catch { dOffice = ""; }
                    try { ClassGlobals.Globals.cdExt.Add(new ClassGlobals.Globals.cacheExt(cRD.GetString(0).ToString(), cRD.GetString(1).ToString(), dTitle, dDept, counter, dEmail, dUPN, dOffice)); counter++; }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetExtAD: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
            }
            finally
            {
                dbConn.Close();
                dbConn.Dispose();
            }
        }

        /// <summary>
        /// Turns every AD row with a non-empty mobile into two cache entries: an address book entry
        /// in cdMyAB under the fixed category Company Cell Phones with empty notes, and an
        /// extension entry in cdExt whose name gets the suffix (Mobile), so Front Desk becomes
        /// Front Desk(Mobile).
        /// </summary>
        private void addADMobilesToMyAB()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.CommandText = "select count(*) from ad_table where len(mobile) > 0";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                // The literal columns give every row the same category and an empty notes value at
                // the positions getMyAB reads its own columns from, so cacheAB receives them in
                // the same order.
                cMD.CommandText = "select mobile,name,'Company Cell Phones',email,'',rowguid,title,department,upn,office from AD_table where LEN(mobile) > 0";
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try { setCProgTick(); }
                    catch { ;}
                    try
                    {
                        // Both adds share one try, so if building the cdExt entry throws after
                        // this add, the address book entry stays without its extension
                        // counterpart.
                        ClassGlobals.Globals.cdMyAB.Add(new ClassGlobals.Globals.cacheAB(cRD.GetString(0).ToString(), cRD.GetString(1).ToString(), cRD.GetString(2).ToString(), cRD.GetString(3).ToString(), cRD.GetString(4).ToString(), cRD.GetGuid(5).ToString(),null));
                        // Every entry added here gets position 0 rather than a running counter,
                        // and the AD email at column 3 is reused for the extension entry.
                        ClassGlobals.Globals.cdExt.Add(new ClassGlobals.Globals.cacheExt(cRD.GetString(0).ToString(), cRD.GetString(1).ToString() + "(Mobile)", cRD.GetString(6).ToString(), cRD.GetString(7).ToString(), 0, cRD.GetString(3).ToString(), cRD.GetString(8).ToString(), cRD.GetString(9).ToString()));
                    }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetMyAB2: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
}
finally
{
dbConn.Close();
dbConn.Dispose();
}
        }

        /// <summary>
        /// Same two-entry pattern as addADMobilesToMyAB but driven by the telephone column, using
        /// the category Company Primary Phones and the suffix (Primary); it runs only when
        /// ADPrimarytoMyAB is "1".
        /// </summary>
        private void addADPrimaryPhonesToMyAB()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.CommandText = "select count(*) from ad_table where len(telephone) > 0";
                int rc = Convert.ToInt32(cMD.ExecuteScalar());
                setCProgValMax(rc);
                dbConn.Close();
                dbConn.Open();
                cMD.CommandText = "select telephone,name,'Company Primary Phones',email,'',rowguid,title,department,upn,office from AD_table where LEN(telephone) > 0";
                SqlDataReader cRD = null;
                cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    try { setCProgTick(); }
                    catch { ;}
                    try
                    {
                        ClassGlobals.Globals.cdMyAB.Add(new ClassGlobals.Globals.cacheAB(cRD.GetString(0).ToString(), cRD.GetString(1).ToString(), cRD.GetString(2).ToString(), cRD.GetString(3).ToString(), cRD.GetString(4).ToString(), cRD.GetGuid(5).ToString(), null));
                        ClassGlobals.Globals.cdExt.Add(new ClassGlobals.Globals.cacheExt(cRD.GetString(0).ToString(), cRD.GetString(1).ToString() + "(Primary)", cRD.GetString(6).ToString(), cRD.GetString(7).ToString(), 0, cRD.GetString(3).ToString(), cRD.GetString(8).ToString(), cRD.GetString(9).ToString()));
                    }
                    catch { ;}
                }
            }
            catch (Exception eR)
            {
                StackTrace newST = new StackTrace(eR, true);
                String msgM = "CacheData..GetMyAB2: An Error was trapped in Sample Telecom Operator Console.\r\n" + eR.Source.ToString() + "\r\n";
                msgM = msgM + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString() + "\r\n";
                msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(msgM);
            }
            finally
            {
                dbConn.Close();
                dbConn.Dispose();
            }
        }

        /// <summary>
        /// Reads this extension's excluded extensions into ExcludedExts. There is no count query,
        /// no per-row tick and no per-row try here, so a NULL value ends the loop in the outer
        /// catch while keeping the values read before it.
        /// </summary>
        private void loadExcludedExts()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);

                try
                {
                    dbConn.Open();
                    SqlCommand cMD = new SqlCommand();
                    cMD.Connection = dbConn;
                    cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                    cMD.CommandText = "select exttoexclude from excluded_table where ext=@ext";
                    SqlDataReader cRD = null;
                    cRD = cMD.ExecuteReader();
                    while (cRD.Read())
                    {
                        ClassGlobals.Globals.ExcludedExts.Add(cRD.GetString(0).ToString());
                    }

                }
                catch (Exception eR)
                {
                    StackTrace newST = new StackTrace(eR, true);
                    String msgM = "loadexcluded: An Error was trapped in Sample Telecom Operator Console.\r\n" + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString();
                    msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                    msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                    ClassGlobals.BError.report_error(msgM);
                }
                finally
                {
                    // Disposing the connection also closes it, which ends the reader that was left
                    // open.
                    if (dbConn != null)
                        dbConn.Dispose();
                }

        }

        /// <summary>
        /// Same pattern as loadExcludedExts, reading the exttoexclude column of excludedlco_table
        /// into ExcludedObjects for the current extension.
        /// </summary>
        private void loadExcludedObjects()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);

                try
                {
                    dbConn.Open();
                    SqlCommand cMD = new SqlCommand();
                    cMD.Connection = dbConn;
                    cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                    cMD.CommandText = "select exttoexclude from excludedlco_table where ext=@ext";
                    SqlDataReader cRD = null;
                    cRD = cMD.ExecuteReader();
                    while (cRD.Read())
                    {
                        ClassGlobals.Globals.ExcludedObjects.Add(cRD.GetString(0).ToString());
                    }

                }
                catch (Exception eR)
                {
                    StackTrace newST = new StackTrace(eR, true);
                    String msgM = "loadexcluded2: An Error was trapped in Sample Telecom Operator Console.\r\n" + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString();
                    msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                    msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                    ClassGlobals.BError.report_error(msgM);
                }
                finally
                {
                    if (dbConn != null)
                        dbConn.Dispose();
                }

        }

        /// <summary>
        /// Same pattern again, reading the location column of excludedeg_table into ExcludedGroups
        /// for the current extension.
        /// </summary>
        private void loadExcludedGroups()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);

                try
                {
                    dbConn.Open();
                    SqlCommand cMD = new SqlCommand();
                    cMD.Connection = dbConn;
                    cMD.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                    cMD.CommandText = "select location from excludedeg_table where ext=@ext";
                    SqlDataReader cRD = null;
                    cRD = cMD.ExecuteReader();
                    while (cRD.Read())
                    {
                        ClassGlobals.Globals.ExcludedGroups.Add(cRD.GetString(0).ToString());
                    }

                }
                catch (Exception eR)
                {
                    StackTrace newST = new StackTrace(eR, true);
                    String msgM = "loadexcluded3: An Error was trapped in Sample Telecom Operator Console.\r\n" + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString();
                    msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                    msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                    ClassGlobals.BError.report_error(msgM);
                }
                finally
                {
                    if (dbConn != null)
                        dbConn.Dispose();
                }

        }

        /// <summary>
        /// Collects every HUNT device as one "number,name" string in arrayHuntName, for example
        /// "500,Sales". It runs before loadCachedData clears the caches, that clearing does not
        /// include arrayHuntName, and this method does not clear it either, so entries are appended
        /// to whatever the list already holds; neither progress bar moves.
        /// </summary>
        private void loadhuntNames()
        {
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);

                try
                {
                    dbConn.Open();
                    SqlCommand cMD = new SqlCommand();
                    cMD.Connection = dbConn;
                    cMD.CommandText = "select number,name from devices_table where devicetype='HUNT'";
                    SqlDataReader cRD = null;
                    cRD = cMD.ExecuteReader();
                    while (cRD.Read())
                    {
                        ClassGlobals.Globals.arrayHuntName.Add(cRD.GetString(0).ToString() + "," + cRD.GetString(1).ToString());
                    }

                }
                catch (Exception eR)
                {
                    StackTrace newST = new StackTrace(eR, true);
                    String msgM = "loadhuntNames: An Error was trapped in Sample Telecom Operator Console.\r\n" + newST.GetFrame(0).GetMethod().Name.ToString() + "\r\n" + eR.Message.ToString();
                    msgM = msgM + "Line: " + newST.GetFrame(0).GetFileLineNumber().ToString();
                    msgM = msgM + "Column: " + newST.GetFrame(0).GetFileColumnNumber().ToString();
                    ClassGlobals.BError.report_error(msgM);
                }
                finally
                {
                    if (dbConn != null)
                        dbConn.Dispose();
                }
            
        }

        private void Window_Activated(object sender, EventArgs e)
        {

            


        }

        /// <summary>
        /// Queues Close on the UI thread; BeginInvoke calls at the same priority run in order, so
        /// the window closes only after all progress updates queued before it have run.
        /// </summary>
        private void closeMe()
        {
            ThreadStart ts = delegate()
            {
                Close();
            };
        dispatcher.BeginInvoke(ts);

        }

        /// <summary>
        /// Each set* helper wraps one UI assignment in a delegate and queues it with BeginInvoke,
        /// returning at once without waiting for it to run.
        /// </summary>
        private void setTaskText(String text)
        {
            ThreadStart ts = delegate()
            {
                ptxtCurrentTask.Text = text;
            };
        dispatcher.BeginInvoke(ts);
        }

        private void setTProgToMax()
        {
            ThreadStart ts = delegate()
            {
                ptProgBar.Value = ptProgBar.Maximum;
            };
        dispatcher.BeginInvoke(ts);
        }

        private void setCProgVal(double val)
        {
            ThreadStart ts = delegate()
            {
                pcProgBar.Value = val;
            };
        dispatcher.BeginInvoke(ts);
        }

        private void setTProgVal(double val)
        {
            ThreadStart ts = delegate()
            {
                ptProgBar.Value = val;
            };
        dispatcher.BeginInvoke(ts);
        }

        private void setCProgToMax()
        {
            ThreadStart ts = delegate()
            {
                pcProgBar.Value = pcProgBar.Maximum;
            };
        dispatcher.BeginInvoke(ts);
        }

        /// <summary>
        /// Called right after setCProgVal(0) in each step, so the reset and the new maximum reach
        /// the bar before that step's row ticks.
        /// </summary>
        private void setCProgValMax(double val)
        {
            ThreadStart ts = delegate()
            {
                pcProgBar.Maximum = val;
            };
        dispatcher.BeginInvoke(ts);
        }

        private void setTProgValMax(double val)
        {
            ThreadStart ts = delegate()
            {
                ptProgBar.Maximum = val;
            };
        dispatcher.BeginInvoke(ts);
        }

        private void setTProgTick()
        {
            ThreadStart ts = delegate()
            {
                ptProgBar.Value = (ptProgBar.Value + 1);
            };
        dispatcher.BeginInvoke(ts);
        }

        /// <summary>
        /// The increment reads Value when the delegate runs on the UI thread, so ticks from the
        /// worker are applied one after another; ProgressBar keeps Value within Maximum, so ticks
        /// past the maximum leave the bar full.
        /// </summary>
        private void setCProgTick()
        {
            ThreadStart ts = delegate()
            {
                pcProgBar.Value = (pcProgBar.Value + 1);
            };
        dispatcher.BeginInvoke(ts);
        }

        /// <summary>
        /// Worker-thread body that clears the shared caches, sizes the task bar and runs the steps
        /// in a fixed order. The order decides how entries are appended: getExtGroupLocal fills
        /// cdGroup before getExtGroupGlobal, and getExts fills cdExt before GetExtAD and the
        /// optional AD phone steps add to it.
        /// </summary>
        private void loadCachedData()
        {
            loadhuntNames();
            try
            {
                // Ten steps always run (steps 1 to 8, 10 and 11) and each enabled AD key adds one
                // for the optional steps 9, 12 and 13; for example with only ADCellstoMyAB set to
                // "1" the maximum is 11 and eleven ticks fill the bar.
                double total = 10;
                // Clearing first drops entries from any earlier load, since every loader below
                // only appends.
                ClassGlobals.Globals.cdExt.Clear();
                ClassGlobals.Globals.cdGroup.Clear();
                ClassGlobals.Globals.cdGroupRange.Clear();
                ClassGlobals.Globals.cdGroupOrder.Clear();
                ClassGlobals.Globals.cdMyAB.Clear();
                ClassGlobals.Globals.cdGlobalAB.Clear();
                ClassGlobals.Globals.ExcludedExts.Clear();
                ClassGlobals.Globals.ExcludedGroups.Clear();
                ClassGlobals.Globals.ExcludedObjects.Clear();
                if (ClassGlobals.BReg.GetKey("ADCellstoMyAB") == "1") { total++; }
                if (ClassGlobals.BReg.GetKey("ADPrimarytoMyAB") == "1") { total++; }
                if (ClassGlobals.BReg.GetKey("ADExtToExt") == "1") { total++; }
                setTProgValMax(total);

                // Start Step 1
                try
                {
                    // Each step resets the current-step bar to 0, names the task, runs one loader
                    // and then ticks the task bar; the tick sits inside the step's try, so a step
                    // that throws skips its tick and the bar is filled at the end by
                    // setTProgToMax.
                    setCProgVal(0);
                    setTaskText("Getting Excluded Extensions");
                    loadExcludedExts();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 2
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Excluded EG");
                    loadExcludedObjects();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 3
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Excluded LO");
                    loadExcludedGroups();
                    setTProgTick();
                }
                catch { ;}
                // Start Step 4
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Extension Groups (Server)");
                    getExtGroupServer();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 5
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Extension Groups (Local)");
                    getExtGroupLocal();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 6
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Extension Groups (Global)");
                    getExtGroupGlobal();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 7
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Extension Saved Orders");
                    getExtOrder();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 8
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Extensions");
                    getExts();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 9
                try
                {
                    // The key is read again here rather than reused from the total calculation, so
                    // both reads have to agree for the tick count to match the maximum.
                    if (ClassGlobals.BReg.GetKey("ADExtToExt") == "1")
                    {
                        setCProgVal(0);
                        setTaskText("Getting Extensions from AD");
                        GetExtAD();
                        setTProgTick();
                    }
                }
                catch { ;}

                // Start Step 10
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting My Address Book");
                    // getMostUsed runs inside the same step, immediately before getMyAB.
                    ClassGlobals.Globals.getMostUsed();
                    getMyAB();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 11
                try
                {
                    setCProgVal(0);
                    setTaskText("Getting Global Address Book");
                    getGlobalAB();
                    setTProgTick();
                }
                catch { ;}

                // Start Step 12 Optional
                if (ClassGlobals.BReg.GetKey("ADCellstoMyAB") == "1")
                {
                    try
                    {
                        setCProgVal(0);
                        setTaskText("Add AD Mobiles to My Address Book");
                        addADMobilesToMyAB();
                        setTProgTick();
                    }
                    catch { ;}
                }

                // Start Step 13 Optional
                if (ClassGlobals.BReg.GetKey("ADPrimarytoMyAB") == "1")
                {
                    try
                    {
                        setCProgVal(0);
                        setTaskText("Add AD Primary to My Address Book");
                        addADPrimaryPhonesToMyAB();
                        setTProgTick();
                    }
                    catch { ;}
                }

                

                // Fills both bars whatever number of ticks actually arrived, covering skipped
                // steps and counts that differed from the rows read.
                setTProgToMax();
                setCProgToMax();
            }
            catch { ;}
            // Called outside the outer try, so an exception caught there still leads to the window
            // closing and to Window_Closing's report.
            closeMe();
        }

        /// <summary>
        /// Runs on the UI thread when the queued Close fires and does not cancel it; it builds a
        /// summary of the current collection counts and passes it to BError.report_info, and any
        /// exception while reading them is ignored, skipping the report.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            String vMsg = "Data Caching Complete:\r\n";
            try 
            {
                vMsg = vMsg + "Extensions : " + ClassGlobals.Globals.cdExt.Count.ToString() + "\r\n";
                vMsg = vMsg + "Groups : " + ClassGlobals.Globals.cdGroup.Count.ToString() + "\r\n";
                vMsg = vMsg + "Group Ranges : " + ClassGlobals.Globals.cdGroupRange.Count.ToString() + "\r\n";
                vMsg = vMsg + "My AB : " + ClassGlobals.Globals.cdMyAB.Count.ToString() + "\r\n";
                vMsg = vMsg + "Global AB : " + ClassGlobals.Globals.cdGlobalAB.Count.ToString() + "\r\n";
                vMsg = vMsg + "Excluded Ext : " + ClassGlobals.Globals.ExcludedExts.Count.ToString() + "\r\n";
                vMsg = vMsg + "Excluded EG : " + ClassGlobals.Globals.ExcludedGroups.Count.ToString() + "\r\n";
                vMsg = vMsg + "Excluded LO : " + ClassGlobals.Globals.ExcludedObjects.Count.ToString() + "\r\n";
                ClassGlobals.BError.report_info(vMsg);
            }
            catch { ;}
        }
    }
}
