/*
 * Keeps the main window's park list, hunt-queue status bar and extension tiles in step with the
 * SQL tables and the in-memory call lists in Globals. updateOnNewPark reads the parked calls and
 * adds, refreshes or drops entries in myPark.ParkObjects. It pops up a window once for each call
 * parked for this user's extension. updateQCalls turns hunt queue counts into status bar text.
 * updateAllExtNotWOrking hands each extension tile to updateExt on the thread pool. These routines
 * wait while Globals.CallsRunning is set, and repeated SQL errors can switch the connection string
 * to a backup server.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using System.Threading;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Data.SqlClient;
using System.Diagnostics;
using Telerik.Windows;
using System.Windows.Controls;
using SydaTix.ClassGlobals;
using SydaTix.ClassData;
using System.Windows.Controls.Ribbon;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using SydaTix.ClassCustom;

namespace SydaTix {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        #region updaters

        /// <summary>
        /// Refreshes myPark.ParkObjects from parked_table in three steps: wait for the call
        /// updater, read and merge each database row, then drop entries that no longer exist.
        /// Globals.ParkRunning lets only one pass run at a time. The flag is cleared at the very
        /// end, after the outer catch.
        /// </summary>
        void updateOnNewPark() {
            try {
                // Holds the channel of every row this pass reads. The removal step keeps only park
                // entries whose channel is in this list, so if the query fails before any row, the
                // list stays empty and every entry is dropped.
                List<string> lookingFor = new List<string>();

                // Polls every 10 ms until the call updater clears Globals.CallsRunning. There is
                // no timeout, so a flag that stays set blocks this thread.
                while (Globals.CallsRunning) { Thread.Sleep(10); }


                    // If another pass has set the flag, the whole refresh is skipped. Execution
                    // still reaches the line that sets ParkRunning back to false.
                    if (!Globals.ParkRunning) {
                        Globals.ParkRunning = true;

                        using (SqlConnection sqlConn = new SqlConnection(BData.DBConnString)) {
                            string myslot = "";
                            string mytimeout = "";
                            string mycallerid = "";
                            string mychannel = "";

                            string mycalleridname = "";
                            String myparkedby = "";
                            String myparkedforname = "";
                            String myparkedforext = "";

                            String calllogtime = "";

                            // These are declared once outside the row loop. Each row reassigns
                            // them, but an image lookup whose catch is empty keeps the value from
                            // the previous row (or this empty BitmapImage on the first row).
                            BitmapImage mycalleridpic = new BitmapImage();
                            BitmapImage myparkedbypic = new BitmapImage();
                            BitmapImage myparkedforpic = new BitmapImage();
                  



                            try { //Park
                                sqlConn.Open();
                             
                                SqlCommand sqlCmd = new SqlCommand();
                                sqlCmd.Connection = sqlConn;
                                // The full join returns parked calls with their parked-for
                                // details. Rows that only exist in parkedfor_table have a null
                                // a.rowguid, and the filter drops them. Extensions in
                                // excluded_table for this user are left out. Because of select *,
                                // the columns are read by position: parked_table's columns come
                                // first, then parkedfor_table's.
                                sqlCmd.CommandText = "select * from parked_table  as a full join  parkedfor_table as b on b.channel = a.channel where a.exten not in (select exttoexclude from excluded_table where ext=@ext) and a.rowguid is not null order by a.exten";
                                // Uses the Extension registry value of this console, or an empty
                                // string if it is missing, so the exclusion subquery gets a
                                // non-null parameter.
                                sqlCmd.Parameters.AddWithValue("@ext", BReg.GetKey("Extension") ?? "");

                                SqlDataReader dataReader = null;

                                dataReader = sqlCmd.ExecuteReader();

                                // Each row is wrapped in its own try, so a bad row is logged and
                                // skipped while the remaining rows are still read.
                                while (dataReader.Read()) {

                                    try {

                                        #region myslot, mychannel, mytimeout
                                        // GetString throws on a DBNull column, so each read sits
                                        // in its own try and falls back to a default instead of
                                        // giving up on the row.
                                        try {
                                            myslot = dataReader.GetString(2);
                                        } catch { myslot = ""; }

                                        // A channel is added to lookingFor only when it can be
                                        // read. A park with an unreadable channel is not protected
                                        // from removal below.
                                        try {
                                            mychannel = dataReader.GetString(3);
                                            lookingFor.Add(mychannel);
                                        } catch { mychannel = ""; }

                                        try {
                                            mytimeout = dataReader.GetString(4);
                                        } catch { mytimeout = ""; }
                                        #endregion myslot, mychannel, mytimeout

                                        #region mycallerid, mycalleridname
                                        // The caller ID comes from the parked row first and from
                                        // the parkedfor columns second. The fallback reads are not
                                        // guarded, so if both are null the row goes to the
                                        // row-level catch and is skipped.
                                        try {
                                            mycallerid = dataReader.GetString(5);
                                        } catch {
                                            mycallerid = dataReader.GetString(9);
                                        }
                                        try {
                                            mycalleridname = dataReader.GetString(6);
                                        } catch {
                                            mycalleridname = dataReader.GetString(10);
                                        }

                                        // When the caller ID read as empty, the name is reloaded
                                        // from column 10, and the caller ID becomes "NA". For
                                        // example, an empty column 5 with a readable column 10
                                        // leaves the name from column 10 and the caller ID "NA".
                                        try {
                                            if (string.IsNullOrEmpty(mycallerid)) {
                                                try {
                                                    mycalleridname = dataReader.GetString(10);
                                                } catch {
                                                    mycallerid = "NA";
                                                }
                                                if (string.IsNullOrEmpty(mycallerid)) {
                                                    mycallerid = "NA";
                                                }
                                            } 
                                        } catch { }


                                        #endregion mycallerid, mycalleridname

                                        #region myparkedby
                                        // Missing parked-by and parked-for fields get the
                                        // placeholders "NA" and "Not Specified". The BOCParkOnly
                                        // filter and the popup match below compare against these
                                        // strings.
                                        try {
                                            myparkedby = dataReader.GetString(11);
                                        } catch { myparkedby = "NA"; }
                                        #endregion myparkedby

                                        #region myparkedforname
                                        try {
                                            myparkedforname = dataReader.GetString(13);
                                        } catch { myparkedforname = "Not Specified"; }
                                        #endregion myparkedforname

                                        #region myparkedforext
                                        try {
                                            myparkedforext = dataReader.GetString(14);
                                        } catch { myparkedforext = "NA"; }
                                        #endregion myparkedforext

                                        #region calllogtime
                                        // The call's elapsed seconds are read by channel, as a
                                        // string. "0" is used when the lookup throws, so the
                                        // Convert.ToInt32 calls below still get a number.
                                        try {
                                            calllogtime = Globals.getCallTimeSeconds(mychannel);
                                        } catch { calllogtime = "0"; }
                                        #endregion calllogtime

                                        #region mycalleridpic, myparkedforpic
                                        // Pictures are looked up by extension or caller ID plus
                                        // name. The parked-by name comes from the extension cache,
                                        // and a failed lookup leaves the previous value in place.
                                        try {
                                            myparkedforpic = Globals.getCachedImageExtended(myparkedforext, myparkedforname, true);
                                        } catch { }
                                        try {
                                            mycalleridpic = Globals.getCachedImageExtended(mycallerid, mycalleridname, true);
                                        } catch { }
                                        #endregion mycalleridpic, myparkedforpic

                                        #region myparkedbypic
                                        try {
                                            myparkedbypic = Globals.getCachedImageExtended(myparkedby, Globals.getCachedExt(myparkedby).Name, true);
                                        } catch { }
                                        #endregion myparkedbypic

                                        // Waits again before touching ParkObjects, because the
                                        // reads above can take time while the call updater starts.
                                        while (Globals.CallsRunning) { Thread.Sleep(10); }

                                        // A channel not yet listed gets a new entry with a white
                                        // background, the raw seconds string as Time and the raw
                                        // timeout. When BOCParkOnly is anything other than "0", a
                                        // row whose parked-by is "NA" is not added.
                                        if (!isParkActive(mychannel)) { //New park
                                            //Not already in park
                                            #region park object

                                            if (BReg.GetKey("BOCParkOnly") == "0") {

                                                myPark.ParkObjects.Add(new parkData {
                                                    Channel = mychannel,
                                                    Backcolor = "White",
                                                    Callerid = mycallerid,
                                                    Calleridname = mycalleridname,
                                                    Calleridpic = mycalleridpic,
                                                    Parkedby = myparkedby,
                                                    Parkedbypic = myparkedbypic,
                                                    Parkedforext = myparkedforext,
                                                    Parkedforname = myparkedforname,
                                                    Parkedforpic = myparkedforpic,
                                                    Slot = myslot,
                                                    Time = calllogtime,
                                                    Timeout = mytimeout
                                                });

                                            } else {
                                                // In the BOCParkOnly mode, a park with no known
                                                // parked-by extension is never added, so it never
                                                // shows in the list.
                                                if (myparkedby != "NA") {
                                                    myPark.ParkObjects.Add(new parkData {
                                                        Channel = mychannel,
                                                        Backcolor = "White",
                                                        Callerid = mycallerid,
                                                        Calleridname = mycalleridname,
                                                        Calleridpic = mycalleridpic,
                                                        Parkedby = myparkedby,
                                                        Parkedbypic = myparkedbypic,
                                                        Parkedforext = myparkedforext,
                                                        Parkedforname = myparkedforname,
                                                        Parkedforpic = myparkedforpic,
                                                        Slot = myslot,
                                                        Time = calllogtime,
                                                        Timeout = mytimeout
                                                    });
                                                }
                                            }
                                            #endregion park object
                                        } else {
                                            // already in park
                                            foreach(parkData pd in myPark.ParkObjects) {
                                                // Every entry with a matching channel is refreshed
                                                // in place, so later passes replace the raw seconds
                                                // that were set on add.
                                                if (pd.Channel == mychannel) {

                                                    pd.Callerid = mycallerid;
                                                    pd.Calleridname = mycalleridname;
                                                    pd.Calleridpic = mycalleridpic;
                                                    pd.Parkedby = myparkedby;
                                                    pd.Parkedbypic = myparkedbypic;
                                                    pd.Parkedforext = myparkedforext;
                                                    pd.Parkedforname = myparkedforname;
                                                    pd.Parkedforpic = myparkedforpic;
                                                    pd.Slot = myslot;

                                                    #region set backcolor
                                                    // The thresholds are checked from lowest to highest,
                                                    // so the last one exceeded wins. With ParkYellow 60,
                                                    // ParkOrange 120 and ParkRed 180, a call at 150
                                                    // seconds passes the first two checks and ends up
                                                    // "Orange". At or below 60 it stays "", not "White".
                                                    // A non-numeric registry value throws and skips the
                                                    // row.
                                                    String backcolor = "";
                                                    if (Convert.ToInt32(calllogtime) > Convert.ToInt32(BReg.GetKey("ParkYellow"))) {
                                                        backcolor = "Yellow";
                                                    }

                                                    if (Convert.ToInt32(calllogtime) > Convert.ToInt32(BReg.GetKey("ParkOrange"))) {
                                                        backcolor = "Orange";
                                                    }

                                                    if (Convert.ToInt32(calllogtime) > Convert.ToInt32(BReg.GetKey("ParkRed"))) {
                                                        backcolor = "Red";
                                                    }
                                                    #endregion set backcolor
                                                    // Time and Timeout are turned into display strings
                                                    // here. A non-numeric timeout from column 4 throws
                                                    // at this point, after the fields above have already
                                                    // been changed.
                                                    pd.Time = Globals.timestringconv(Convert.ToInt32(calllogtime));
                                                    pd.Timeout = Globals.timestringconv(Convert.ToInt32(mytimeout));
                                                    pd.Backcolor = backcolor;
                                                }
                                            }

                                        }
                                        // Any row that finishes without error resets the SQL
                                        // failure count. This means only unbroken runs of SQL
                                        // errors move toward failover.
                                        Globals.SQLBroken = false;
                                        Globals.SQLBrokencount = 0;
                                    } catch (Exception ex) {

                                        StackTrace st = new StackTrace(ex, true);
                                        // The log text is built from the exception source, the
                                        // method of the deepest stack frame, the message, and the
                                        // line and column of that frame.
                                        String msg = "updateOnNewPark: An Error was trapped in IxteRex Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n" + ex.Source.ToString() + "\r\n";
                                        msg = msg + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                                        msg = msg + "Line: " + st.GetFrame(0).GetFileLineNumber();
                                        msg = msg + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                                        // A case-sensitive "SQL" anywhere in the built text marks
                                        // the error as a database failure.
                                        if (msg.Contains("SQL")) {
                                            BError.report_info("Setting SQL Server Connection Warning = True " + Globals.SQLBrokencount.ToString());

                                            Globals.SQLBroken = true;
                                            Globals.SQLBrokencount = Globals.SQLBrokencount + 1;
                                            if (Globals.SQLBrokencount > 3 && BReg.GetKey("BackupServerIP") != "0.0.0.0" && !string.IsNullOrEmpty(BReg.GetKey("BackupServerIP"))) {
                                                BError.report_info("Rolling to HA DB Server");
                                                Globals.HAFailover = true;
                                                BReg.buildSQLConnectionString(BReg.GetKey("BackupServerIP"));
                                                Globals.SQLBroken = false;

                                                try {
                                                    Globals.SocketIP = Globals.getSetting("SocketIP");
                                                    Globals.SocketPort = Globals.getSetting("SocketPort");
                                                } catch {
                                                }
                                            }
                                        }

                                        BError.report_error(msg);

                                    }
                                }
                            } catch (Exception ex) {

                                // Same handling as the row-level catch, for failures while opening
                                // the connection or running the query. Here the whole read step is
                                // skipped.
                                StackTrace st = new StackTrace(ex, true);
                                String msg = "updateOnNewPark: An Error was trapped in IxteRex Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n" + ex.Source.ToString() + "\r\n";
                                msg = msg + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                                msg = msg + "Line: " + st.GetFrame(0).GetFileLineNumber();
                                msg = msg + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                                if (msg.Contains("SQL")) {
                                    BError.report_info("Setting SQL Server Connection Warning = True " + Globals.SQLBrokencount.ToString());

                                    Globals.SQLBroken = true;
                                    Globals.SQLBrokencount = Globals.SQLBrokencount + 1;
                                    if (Globals.SQLBrokencount > 3 && BReg.GetKey("BackupServerIP") != "0.0.0.0" && !string.IsNullOrEmpty(BReg.GetKey("BackupServerIP"))) {
                                        BError.report_info("Rolling to HA DB Server");
                                        Globals.HAFailover = true;
                                        BReg.buildSQLConnectionString(BReg.GetKey("BackupServerIP"));
                                        Globals.SQLBroken = false;
                                        try {
                                            Globals.SocketIP = Globals.getSetting("SocketIP");
                                            Globals.SocketPort = Globals.getSetting("SocketPort");
                                        } catch {
                                        }
                                    }
                                }

                                BError.report_error(msg);
                            }
                        }
                        #region remove from parkobjects
                        // This pass runs even when the read step failed, so an empty lookingFor
                        // list removes every entry.
                        try {
                            while (Globals.CallsRunning) { Thread.Sleep(10); }

                            foreach (parkData myp in myPark.ParkObjects) {
                                try {
                                    // An entry is dropped when its channel is no longer in
                                    // Globals.allCalls or did not appear in this pass's rows. The
                                    // non-short-circuit | evaluates both checks.
                                    if (isParkMissing(myp.Channel) | !lookingFor.Contains(myp.Channel)) {
                                        if (myPark.ParkObjects.Contains(myp)) {
                                            myPark.ParkObjects.Remove(myp);
                                        }
                                    } else {

                                        // A park counts as addressed to this user only when both
                                        // the extension and the extension name match the registry
                                        // values.
                                        if (myp.Parkedforext == BReg.GetKey("Extension") && myp.Parkedforname == BReg.GetKey("ExtensionName")) {
                                            // Globals.MyParkFor records the channels that already
                                            // raised a popup, so each parked call shows the popup
                                            // once.
                                            if (!Globals.MyParkFor.Contains(myp.Channel)) {
                                                Globals.MyParkFor.Add(myp.Channel);
                                                // The popup window is created through the
                                                // dispatcher, so it is built on that dispatcher's
                                                // thread and does not hold up this loop.
                                                dispatcher.BeginInvoke(new ThreadStart(delegate { ParkForPopup popup = new ParkForPopup(myp); popup.Show(); }));
                                            }
                                        }
                                    }
                                } catch { }
                            }
                        } catch {
                        }

                        #endregion remove from parkobjects

                  
                }
            } catch (Exception ex) {

                // This outermost catch covers the wait loop and anything thrown outside the inner
                // handlers. It uses the same SQL-count and failover rules.
                StackTrace st = new StackTrace(ex, true);
                String msg = "updateOnNewPark: An Error was trapped in IxteRex Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n" + ex.Source.ToString() + "\r\n";
                msg = msg + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                msg = msg + "Line: " + st.GetFrame(0).GetFileLineNumber();
                msg = msg + "Column: " + st.GetFrame(0).GetFileColumnNumber();

                if (msg.Contains("SQL")) {
                    BError.report_info("Setting SQL Server Connection Warning = True " + Globals.SQLBrokencount.ToString());

                    Globals.SQLBroken = true;
                    Globals.SQLBrokencount = Globals.SQLBrokencount + 1;
                    if (Globals.SQLBrokencount > 3 && BReg.GetKey("BackupServerIP") != "0.0.0.0" && !string.IsNullOrEmpty(BReg.GetKey("BackupServerIP"))) {
                        BError.report_info("Rolling to HA DB Server");
                        Globals.HAFailover = true;
                        BReg.buildSQLConnectionString(BReg.GetKey("BackupServerIP"));
                        Globals.SQLBroken = false;
                        try {
                            Globals.SocketIP = Globals.getSetting("SocketIP");
                            Globals.SocketPort = Globals.getSetting("SocketPort");
                        } catch {
                        }
                    }
                }

                BError.report_error(msg);
            }
            // Always runs after the try/catch, so the park guard is released after both a failed
            // pass and a skipped one.
            Globals.ParkRunning = false;
        }

        /// <summary>
        /// Rebuilds the hunt queue status bar text, but only when HuntGetLiveInfo is "1". Any
        /// failure is swallowed, and the bar keeps or falls back to its text.
        /// </summary>
        void updateQCalls() {
            if (BReg.GetKey("HuntGetLiveInfo") == "1") {
                try {

                    using (SqlConnection sqlConn = new SqlConnection(BData.DBConnString)) {
                        String huntstatus = "";
                        String huntbar = "";
                        try {
                            sqlConn.Open();
                            SqlCommand sqlCmd = new SqlCommand();
                            sqlCmd.Connection = sqlConn;
                            // Orders by name so the bar text lists the queues in a stable order
                            // from pass to pass.
                            sqlCmd.CommandText = "select name, callsqueued from huntstatus_table order by name ";


                            SqlDataReader dataReader = null;

                            dataReader = sqlCmd.ExecuteReader();
                            while (dataReader.Read()) {
                                // Queues with no waiting calls are skipped. The count is compared
                                // as the string "0". For example, Sales=2 and Support=0 give the
                                // tooltip "Sales - [2]" plus a newline, and the bar "Sales[2] ".
                                if (dataReader.GetString(1) != "0") {
                                    huntstatus = huntstatus + dataReader.GetString(0) + " - [" + dataReader.GetString(1) + "]" + "\r\n";
                                    huntbar = huntbar + dataReader.GetString(0) + "[" + dataReader.GetString(1) + "]" + " ";
                                }
                            }
                        } catch { }

                        // When no queue has calls, or the query failed before any row was read,
                        // the bar shows "No Calls".
                        if (string.IsNullOrEmpty(huntbar)) {
                            huntbar = "No Calls";
                        }

                        try {
                            // A sound plays whenever the bar text changes, including a change back
                            // to "No Calls".
                            if (sbDataLive.Qbar != huntbar) {
                                Globals.playSound();
                            }
                        } catch { }
                        sbDataLive.Qtip = huntstatus;
                        sbDataLive.Qbar = huntbar;

                    }
                } catch {
                }
            }
        
        }

        /// <summary>
        /// Returns true if any park entry has this channel. The Console.Write only touches each
        /// match, and an exception during the scan leads to false.
        /// </summary>
        Boolean isParkActive(String channel) {
            Boolean found = false;

            try {
                foreach (parkData myp in myPark.ParkObjects.Where(x => x.Channel == channel)) {
                    Console.Write(myp.Slot.ToString());
                    found = true;
                }
            } catch { }

            return found;

        }

        /// <summary>
        /// Reports a park as missing unless Globals.allCalls still has a call on this channel.
        /// Because an exception leaves the result true, a failed scan makes updateOnNewPark drop
        /// the park.
        /// </summary>
        bool isParkMissing(String channel) {
            Boolean missing = true;

            try {


                foreach (Globals.CallsClass myc in Globals.allCalls.Where(x => x.Channel == channel)) {
                    Console.Write(myc.Channel.ToString());
                    missing = false;
                }
            } catch { }

            return missing;
        }

        /// <summary>
        /// Looks for a matching channel and line in the global Globals.myCalls list. Both values
        /// must match, and an exception gives false.
        /// </summary>
        Boolean isCallActive(String channel, String line) {

            Boolean found = false;

            try {

                foreach (Globals.CallsClass myc in Globals.myCalls.Where(x => x.Channel == channel && x.Line == line)) {
                    Console.Write(myc.Channel.ToString());
                    found = true;
                }
            } catch { }

            return found;
        }

        /// <summary>
        /// Unlike isCallActive, this checks the displayed myCalls.MyCallObjects collection. The
        /// result is true unless an entry with both this channel and this line is present.
        /// </summary>
        Boolean isCallMissing(String channel, String line) {
            Boolean missing = true;

            try {


                foreach (mycallData myc in myCalls.MyCallObjects.Where(x => x.Channel == channel && x.Line == line)) {
                    Console.Write(myc.Channel.ToString());
                    missing = false;
                }
            } catch { }

            return missing;
        }

        /// <summary>
        /// Returns the last Globals.myCalls entry that matches both channel and line, or null when
        /// none matches or the scan throws.
        /// </summary>
        Globals.CallsClass getMyCallItem(String channel, String line) {
            Globals.CallsClass myCl = null;
            try {


                foreach (Globals.CallsClass myc in Globals.myCalls.Where(x => x.Channel == channel && x.Line == line)) {
                    myCl = myc; 
                }
            } catch { }
            return myCl;
        }

        /// <summary>
        /// Scans the whole extension cache and returns the last entry whose extension or name
        /// matches, or null. Either field alone is enough, so a name shared by two entries returns
        /// the later one.
        /// </summary>
        Globals.cacheExt getSelectedExt(string ext, string name) {

            Globals.cacheExt found = null;

            try {
                foreach (Globals.cacheExt entry in Globals.cdExt) {

                    if (entry.Ext == ext | entry.Name == name) {
                        found = entry;
                    }
                }
            } catch {
            }
            return found;
        }

        /// <summary>
        /// Waits for the call updater, then queues one thread-pool work item per extension tile. It
        /// returns without waiting for them, so tiles update in no fixed order.
        /// </summary>
        void updateAllExtNotWOrking() {
            #region updateStuff
            try {
                while (Globals.CallsRunning) { Thread.Sleep(10); }

            } catch {
            }
            try {
                if (myExt.ExtObjects.Count > 0) {
                    int i = 0;

                    for (i = 0; i < myExt.ExtObjects.Count; i++) {

                        try {
                            // Copies the loop index so each lambda captures its own value.
                            // Capturing i directly would let the work items see later values of
                            // the loop variable.
                            int v = i;

                            ThreadPool.QueueUserWorkItem(o => {
                                updateExt(v);
                            });
                        } catch {
                        }

                    };
                }
            } catch {
            }
            #endregion updateStuff
        }
        /// <summary>
        /// Fills the tile at index i with phone state, call time, hunt, voicemail, notes and status
        /// data. An exception stops the update wherever it happens, so fields set before that point
        /// stay changed. If no main call is found, nothing is changed.
        /// </summary>
        void updateExt(int i) {
            string phonedesc = "";
            string timedesc = "";
            try {
                phonedesc = "";
                timedesc = "";
                Globals.UserStatus myStatus = Globals.getUserStatus(myExt.ExtObjects[i].Ext);

                Globals.CallsClass myCallClass = Globals.getExtensionMainCall(myExt.ExtObjects[i].Ext);

                // An IDLE extension keeps both phone and time text empty, so its tile shows no
                // call details.
                if (myCallClass.State != "IDLE") {
                    // The line is shown in brackets only when the call is on a line that differs
                    // from the extension itself.
                    if (myCallClass.Line != myCallClass.Extension) {
                        phonedesc = myCallClass.State + " [" + myCallClass.Line + "]  : " + myCallClass.Callerid + Environment.NewLine + myCallClass.Calleridname;
                    } else {
                        phonedesc = myCallClass.State + " : " + myCallClass.Callerid + Environment.NewLine + myCallClass.Calleridname;
                    }
                    // The elapsed time comes from the main call's channel and is formatted by
                    // Globals.timestringconv. A non-numeric value throws and ends the update.
                    timedesc = Globals.timestringconv(Convert.ToInt32(Globals.getCallTimeSeconds(myCallClass.Channel)));
                }

                myExt.ExtObjects[i].Huntdesc = getHuntStatus(myExt.ExtObjects[i].Ext);
                myExt.ExtObjects[i].Hunticon = getHuntIcon(myExt.ExtObjects[i].Ext, Globals.smallImages);
                myExt.ExtObjects[i].Vmdesc = getVMDesc(myExt.ExtObjects[i].Ext);
                myExt.ExtObjects[i].Vmicon = getVMIcon(myExt.ExtObjects[i].Ext, Globals.smallImages);

                // The call state string itself is used as the tile background value, the same way
                // the park list uses colour names.
                myExt.ExtObjects[i].Ibackground = myCallClass.State;

                // When HideRightClickNotes is "0", an edit hint from the resources is added to the
                // notes. Any other value shows only the notes.
                if (BReg.GetKey("HideRightClickNotes") == "0") {
                    myExt.ExtObjects[i].Notes = getNotes(myExt.ExtObjects[i].Ext) + "\r\n(" + Properties.Resources.lblRightClickToEdit + ")";
                } else {
                    myExt.ExtObjects[i].Notes = getNotes(myExt.ExtObjects[i].Ext);
                }

                // The status tooltip always lists status, notes and return date, one per line,
                // even when they are empty.
                myExt.ExtObjects[i].Statusdesc  = "Status: " + myStatus.Status + "\r\nNotes: " + myStatus.Notes + "\r\nReturn: " + myStatus.ReturnDate;
                myExt.ExtObjects[i].Statusicon = getStatusIcon(myStatus.Status, Globals.smallImages);


                myExt.ExtObjects[i].Phonedesc = phonedesc;
                myExt.ExtObjects[i].Phoneicon = getPhoneIcon(myCallClass.State, Globals.smallImages);
                myExt.ExtObjects[i].Time = timedesc;

            } catch {
            }

        }
        #endregion
    }
}
