using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.DirectoryServices.Protocols;
using System.DirectoryServices;
using System.Threading.Tasks;
using System.ServiceModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using System.ComponentModel;
using Telerik.Windows.Controls;
using System.Windows.Automation;
using System.Security.Principal;
using System.Windows.Media.Animation;

using JulMar.Atapi;

using SydaTix.ClassGlobals;
using SydaTix.ClassData;
using SydaTix.ClassCustom;

using Blynclight;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    ///
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds the extension list for one group on a background task. "All" lists every cached
        /// extension by name; custom global, custom local and range groups list their members by
        /// their Order value. EGloading is true while the rebuild runs.
        /// </summary>
        private void getExtsGroup(string tofind)
        {
            // Runs off the UI thread, so the label updates at the end have to be marshalled back
            // through the dispatcher.
            Task.Factory.StartNew(() =>
            {
                EGloading = true;

                String vtitle = "";
                String vdept = "";
                string tempcalls = "";
                string scalltime = "";
                string soffice = "";




                List<string> devs = new List<string>();

                try
                {
                    // BLFEG is refilled with the extensions of this group as the rows are walked,
                    // so it is emptied first; a failure to clear is ignored and the rebuild goes
                    // on.
                    Globals.BLFEG.Clear();
                }
                catch { }

                // ExtObjects is cleared before the query runs, so any view bound to it shows an
                // empty list until the rows are added back.
                myExt.ExtObjects.Clear();


                try
                {




                    

                    // Starts from a filter no directory entry is expected to match, so a group
                    // name that reaches no branch still yields a valid ordered query; every branch
                    // below replaces it.
                    var devset = Globals.cdExt
                        .Where(p => p.Ext == "99999999999")
                        .OrderBy(p => p.Name);

                    

                    if (tofind == "All")
                    {
                        devset = Globals.cdExt.Where(p => SearchGlobal || p.Name.ToUpper().Contains(SearchString.ToUpper()) || p.Ext.Contains(SearchString))
                        .OrderBy(p => p.Name);


                    }
                    else if (Globals.IsCustomGlobal(tofind))
                    {

                        // With SearchGlobal set, the search text is ignored and every member of
                        // the group is listed; otherwise only members whose name holds
                        // SearchString, compared upper-cased so case does not matter.
                        if (SearchGlobal)
                        {
                            devs = Globals.GetCachedGlobal(tofind);

                            // The query is deferred, so devs is read when the foreach below
                            // enumerates it, not here.
                            devset = Globals.cdExt.Where(p => devs.Contains(p.Ext))
                                .OrderBy(p => p.Order);
                        }
                        else
                        {
                            devs = Globals.GetCachedGlobal(tofind);

                            // SearchString is upper-cased for every row, so a null SearchString
                            // throws on the first row and the outer catch reports the error with
                            // the list left empty.
                            devset = Globals.cdExt.Where(p => p.Name.ToUpper().Contains(SearchString.ToUpper()) && devs.Contains(p.Ext))
                                .OrderBy(p => p.Order);
                        }


                    }
                    else if (Globals.IsCustomLocalMine(tofind))
                    {

                        if (SearchGlobal)
                        {
                            devs = Globals.GetCachedLocal(tofind);

                            devset = Globals.cdExt.Where(p => devs.Contains(p.Ext))
                                .OrderBy(p => p.Order);
                        }
                        else
                        {
                            devs = Globals.GetCachedLocal(tofind);

                            devset = Globals.cdExt.Where(p => p.Name.ToUpper().Contains(SearchString.ToUpper()) && devs.Contains(p.Ext))
                                .OrderBy(p => p.Order);
                        }

                    }
                    else
                    {
                        // Any name that is neither "All" nor a custom group is treated as a range
                        // group and resolved through the cached ranges.
                        devs = Globals.GetCachedGlobalRange(tofind);

                        devset = Globals.cdExt.Where(p => devs.Contains(p.Ext))
                            .OrderBy(p => p.Order);

                    }

                   

                    // Each row has its own try, so one bad row is reported and skipped while the
                    // rest of the group still loads.
                    foreach (var row in devset)
                    {
                        try
                        {


                            try
                            {
                                Globals.BLFEG.Add(row.Ext);
                            }
                            catch { }

                            // These are reset for each row because they are only set when the
                            // phone is busy; without the reset an idle extension would show the
                            // previous row's call.
                            tempcalls = "";
                            scalltime = "";
                            soffice = "";


                            // The status and main call are fetched once per row and shared by the
                            // description, icon and background fields below.
                            ClassGlobals.Globals.UserStatus r;

                            r = ClassGlobals.Globals.getUserStatus(row.Ext);

                            Globals.CallsClass mainCall = ClassGlobals.Globals.getExtensionMainCall(row.Ext);

                            if (mainCall.State != "IDLE")
                            {
                                // The line is shown in brackets only when the call is on a line
                                // other than the extension's own, e.g. "TALK [2001]  : 5551234"
                                // with the caller name on the next line.
                                if (mainCall.Line != mainCall.Extension)
                                {
                                    tempcalls = mainCall.State + " [" + mainCall.Line + "]  : " + mainCall.Callerid + Environment.NewLine + mainCall.Calleridname;
                                }
                                else
                                {
                                    tempcalls = mainCall.State + " : " + mainCall.Callerid + Environment.NewLine + mainCall.Calleridname;
                                }

                                // The call time in seconds is converted to Int32 before
                                // formatting, so a value that cannot be converted throws and the
                                // whole row is skipped.
                                scalltime = Globals.timestringconv(Convert.ToInt32(Globals.getCallTimeSeconds(mainCall.Channel)));

                            }

                            // A failed read of the title, department or office gives an empty
                            // string, so a missing field does not drop the row.
                            try
                            {
                                vtitle = row.Title;
                            }
                            catch
                            {
                                vtitle = "";
                            }

                            try
                            {
                                vdept = row.Department;
                            }
                            catch
                            {
                                vdept = "";
                            }

                            try
                            {
                                soffice = row.Office;
                            }
                            catch
                            {
                                soffice = "";
                            }


                            // Rows with no extension, or an extension in ExcludedExts, are left
                            // out of the view; they were still added to BLFEG above.
                            if (!String.IsNullOrEmpty(row.Ext) && !Globals.ExcludedExts.Contains(row.Ext))
                            {

                                myExt.ExtObjects.Add(new ClassCustom.extData()
                                {
                                    Ext = row.Ext,
                                    Name = row.Name,
                                    Title = vtitle,
                                    Department = vdept,
                                    Photo = ClassGlobals.Globals.getCachedImageExtended(row.Ext, row.Name, ClassGlobals.Globals.smallImages),
                                    Email = row.Email,
                                    Upn = row.Upn,
                                    Notes = getNotes(row.Ext),
                                    Notesicon = getNotesIcon(row.Ext, ClassGlobals.Globals.smallImages),
                                    Statusdesc = "Status: " + r.Status + "\r\nNotes: " + r.Notes + "\r\nReturn: " + r.ReturnDate,
                                    Statusicon = getStatusIcon(r.Status, ClassGlobals.Globals.smallImages),
                                    Huntdesc = getHuntStatus(row.Ext),
                                    Hunticon = getHuntIcon(row.Ext, ClassGlobals.Globals.smallImages),
                                    Vmdesc = getVMDesc(row.Ext),
                                    Vmicon = getVMIcon(row.Ext, ClassGlobals.Globals.smallImages),
                                    Ibackground = mainCall.State,
                                    Xmppacct = "",
                                    Xmppdesc = getChatDesc(row.Ext, row.Email, row.Upn),
                                    Xmppicon = getChatIcon(row.Ext, row.Email, row.Upn, ClassGlobals.Globals.smallImages),
                                    Phonedesc = tempcalls,
                                    Phoneicon = getPhoneIcon(mainCall.State, ClassGlobals.Globals.smallImages),
                                    Time = scalltime,
                                    Office = soffice,
                                    Statusbackground = ClassGlobals.Globals.lightBrush
                                });
                            }
                            
                        }
                        catch (Exception f) { StackTrace t = new StackTrace(f, true); string s = "getExtGroup:" + row.Ext + " An Error was trapped in IxteRex Operator Console.\r\n" + f.Source.ToString() + "\r\n"; s = s + t.GetFrame(0).GetMethod().Name + "\r\n" + f.Message.ToString() + "\r\n"; s = s + "Line: " + t.GetFrame(0).GetFileLineNumber().ToString(); s = s + "Column: " + t.GetFrame(0).GetFileColumnNumber().ToString(); BError.report_error(s); }

                    }



                }
                catch (Exception e) { StackTrace t = new StackTrace(e, true); string s = "getExtGroup: An Error was trapped in IxteRex Operator Console.\r\n" + e.Source.ToString() + "\r\n"; s = s + t.GetFrame(0).GetMethod().Name + "\r\n" + e.Message.ToString() + "\r\n"; s = s + "Line: " + t.GetFrame(0).GetFileLineNumber().ToString(); s = s + "Column: " + t.GetFrame(0).GetFileColumnNumber().ToString(); BError.report_error(s); }


                // Updates both tab labels with the row count on the UI thread; it is queued, so
                // EGloading is set false before the labels change.
                try
                {
                  

                        dispatcher.BeginInvoke(new ThreadStart(() =>
                        {

                            try
                            {
                                tabExtLbl.Text = Properties.Resources.lblExtensions + " (" + myExt.ExtObjects.Count.ToString() + ")";
                                vcardExtLbl.Text = "Vcards (" + myExt.ExtObjects.Count.ToString() + ")";

                            }
                            catch { }

                        }));

                    
                }
                catch { }

                // Set false on every path, since both the per-row and the outer errors are caught
                // above.
                EGloading = false;

            });

        }

        /// <summary>
        /// Fills the personal address book view with entries whose category holds tofind, ignoring
        /// case, ordered by name. Any failure leaves the view as it was set at that point.
        /// </summary>
        private void getMyABCategory(string tofind)
        {
            try
            {
                // The source is detached first so the view does not show the previous category
                // while the new list is built.
                myabLV.ItemsSource = null;


                List<SydaTix.ClassGlobals.Globals.cacheAB> tList = new List<ClassGlobals.Globals.cacheAB>();

                // A null Category or tofind throws here and ends the whole fill.
                foreach (ClassGlobals.Globals.cacheAB row in Globals.cdMyAB.Where(p => p.Category.ToUpper().Contains(tofind.ToUpper())).OrderBy(p => p.Name))
                {
                    try
                    {

                        // Notes are trimmed of trailing carriage returns and of newlines at either
                        // end; an entry whose copy fails is skipped.
                        tList.Add(new ClassGlobals.Globals.cacheAB(row.Number, row.Name, row.Category, row.Email, row.Notes.TrimEnd('\r').Trim('\n'), row.Rowguid, Globals.getCachedImageExtended(row.Number, row.Name, Globals.smallImages)));

                    }
                    catch { }
                }

                // The source is set directly and again through the dispatcher, so the list is in
                // place both when called on the UI thread and once queued work has run.
                myabLV.ItemsSource = tList;


                dispatcher.BeginInvoke(new ThreadStart(delegate
                {
                    myabLV.ItemsSource = tList;
                }));
            }
            catch { }
        }



        

        /// <summary>
        /// When a new chat message is flagged, opens a chat popup with a sound for each sender with
        /// unread messages to this extension who is not already in MyChattingWith.
        /// </summary>
        private void checkForChat()
        {
            try
            {
                

                    if (Globals.hasNewChatMessage())
                    {
                        using (SqlConnection sqlCon = new SqlConnection(BData.DBConnString))
                        {
                            try
                            {
                                sqlCon.Open();

                                SqlCommand cmd = new SqlCommand();

                                cmd.Connection = sqlCon;

                                // Grouped by sender so each sender gives one row and one popup,
                                // however many messages are unread.
                                cmd.CommandText = "select fromext from chat_table where msgread=0 and toext=@toext group by fromext";

                                // With no extension saved, an empty string is matched, so no rows
                                // come back.
                                cmd.Parameters.AddWithValue("@toext", BReg.GetKey("Extension") ?? "");


                                SqlDataReader reader = null;

                                reader = cmd.ExecuteReader();

                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        // Senders already in MyChattingWith get no sound and no
                                        // new window.
                                        if (!Globals.MyChattingWith.Contains(reader.GetString(0).ToString()))
                                        {
                                            string myext = reader.GetString(0).ToString();

                                            try
                                            {
                                                // The sound file is looked up next to the running
                                                // program; a missing file or a failed play is
                                                // ignored and the popup still opens.
                                                Globals.playSound(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), @"Sounds\chat.wav"));
                                            }
                                            catch { }


                                            // myext is declared inside the loop, so each queued
                                            // popup keeps its own sender.
                                            dispatcher.BeginInvoke(new ThreadStart(() =>
                                            {
                                                try
                                                {
                                                    Chat popMsg = new Chat(myext);

                                                    popMsg.Show();
                                                }
                                                catch { }
                                            }));
                                        }
                                    }

                                }


                            }
                            catch (Exception e) { StackTrace t = new StackTrace(e, true); BError.report_error("checkForChat: An Error was trapped in IxteRex Operator Console." + "\r\n" + t.GetFrame(0).GetMethod().Name + "\r\n" + e.Message.ToString() + "Line: " + t.GetFrame(0).GetFileLineNumber().ToString() + "Column: " + t.GetFrame(0).GetFileColumnNumber().ToString()); }
                        }
                    }
                

                
            }
            catch { }
        }

        /// <summary>
        /// Writes each cached table to its own file under FolderBase, one record per line with
        /// fields split by "^". Each table is in its own try, so a failure in one does not stop the
        /// others.
        /// </summary>
        private void exportToCSV()
        {
            try
            {
                string tout = "";
                string cextlist = "";


                foreach (Globals.cacheExt row in Globals.cdExt)
                {
                    // Field order here must match the index order in importFromCSV: ext, name,
                    // title, department, order, email, upn, office.
                    cextlist = row.Ext + "^" + row.Name + "^" + row.Title + "^" + row.Department + "^" + row.Order.ToString() + "^" + row.Email + "^" + row.Upn + "^" + row.Office;

                    // A field holding "^" or a line break would shift the columns or split the
                    // record when read back.
                    tout = tout + cextlist + "\r\n";
                }

                Globals.SaveTextToFile(tout, Globals.FolderBase + @"cdExt.csv");

            } catch { }

            try
            {
                string tout = "";
                string cextlist = "";


                foreach (Globals.cacheGroup row in Globals.cdGroup)
                {
                    cextlist = row.Ext + "^" + row.Location + "^" + row.LocationType;

                    tout = tout + cextlist + "\r\n";
                }

                Globals.SaveTextToFile(tout, Globals.FolderBase + @"cdGroup.csv");

            }
            catch { }


            try
            {
                string tout = "";
                string cextlist = "";


                foreach (Globals.cacheGroupRange row in Globals.cdGroupRange)
                {
                    // Written as location, start, end; the import parses start and end as Int64.
                    cextlist = row.Location + "^" + row.StartNum .ToString()+ "^" + row.EndNum.ToString() ;

                    tout = tout + cextlist + "\r\n";
                }

                Globals.SaveTextToFile(tout, Globals.FolderBase + @"cdGroupRange.csv");

            }
            catch { }

            try
            {
                string tout = "";
                string cextlist = "";


                foreach (Globals.cacheAB row in Globals.cdMyAB)
                {
                                    // Notes are written as they are, so notes with line breaks
                                    // split into lines that fail to import.
                                    cextlist = row.Number + "^" + row.Name + "^" + row.Category + "^" + row.Email + "^" + row.Notes + "^" + row.Rowguid ;

                                    tout = tout + cextlist + "\r\n";
                }

                Globals.SaveTextToFile(tout, Globals.FolderBase + @"cdMyAB.csv");

            }
            catch { }

            try
            {
                string tout = "";
                string cextlist = "";


                // Entries whose category holds "DYNAMICS" are left out of the file, so they are
                // not cached on disk.
                foreach (Globals.cachGlobalAB row in Globals.cdGlobalAB)
                {
                    if (!row.Category.ToUpper().Contains("DYNAMICS"))
                    {
                        //not exporting anything that is a dynamics record

                        cextlist = row.Rowguid + "^" + row.Primayphone + "^" + row.Name + "^" + row.Category + "^" + row.Company + "^" + row.Email + "^" + row.Email2 + "^" + row.Address1 + "^" + row.Address2 + "^" + row.City + "^" + row.State + "^" + row.Zip + "^" + row.Country + "^" + row.Firstname + "^" + row.Lastname + "^" + row.Title + "^" + row.Department + "^" + row.Ipphone + "^" + row.Mobile + "^" + row.Home + "^" + row.Pager + "^" + row.Fax + "^" + row.Manager + "^" + row.Office + "^" + row.Location + "^" + row.Notes + "^" + row.Custom1 + "^" + row.Custom2 + "^" + row.Custom3 + "^" + row.Custom4 + "^" + row.Custom5 + "^" + row.Custom6 + "^" + row.Custom7 + "^" + row.Custom8 + "^" + row.Custom9 + "^" + row.Custom10;

                        tout = tout + cextlist + "\r\n";
                    }
                }

                Globals.SaveTextToFile(tout, Globals.FolderBase + @"cdGlobalAB.csv");

            }
            catch { }

        }


        /// <summary>
        /// Reloads the cached tables from the files written by exportToCSV. Rows are appended to
        /// the lists as they stand, so loading twice without clearing them gives duplicates. A
        /// missing file is skipped.
        /// </summary>
        private void importFromCSV()
        {
            try
            {
                if (System.IO.File.Exists(Globals.FolderBase + @"cdExt.csv"))
                {
                    String[] lines = System.IO.File.ReadAllLines(Globals.FolderBase + @"cdExt.csv");

                    string[] cArray;

                    foreach (string line in lines)
                    {
                        try
                        {
                            // A line with too few fields or a bad number throws in its own try and
                            // only that line is dropped; an empty line is dropped the same way.
                            cArray = line.Split('^');


                            // The fifth field is the Order value used to sort custom and range
                            // groups in getExtsGroupOld.
                            Globals.cdExt.Add(new Globals.cacheExt(cArray[0], cArray[1], cArray[2], cArray[3], Convert.ToInt32(cArray[4]), cArray[5],cArray[6],cArray[7]));

                        }
                        catch { }
                    }
                }
            }
            catch { }


            try
            {
                if (System.IO.File.Exists(Globals.FolderBase + @"cdGroup.csv"))
                {
                    String[] lines = System.IO.File.ReadAllLines(Globals.FolderBase + @"cdGroup.csv");

                    string[] cArray;

                    foreach (string line in lines)
                    {
                        try
                        {
                            cArray = line.Split('^');

                            Globals.cdGroup.Add(new Globals.cacheGroup(cArray[0], cArray[1], cArray[2]));

                        }
                        catch { }
                    }
                }
            }
            catch { }


            try
            {
                if (System.IO.File.Exists(Globals.FolderBase + @"cdGroupRange.csv"))
                {
                    String[] lines = System.IO.File.ReadAllLines(Globals.FolderBase + @"cdGroupRange.csv");

                    string[] cArray;

                    foreach (string line in lines)
                    {
                        try
                        {
                            cArray = line.Split('^');

                            Globals.cdGroupRange.Add(new Globals.cacheGroupRange(cArray[0], Convert.ToInt64(cArray[1]), Convert.ToInt64(cArray[2])));

                        }
                        catch { }
                    }
                }
            }
            catch { }


            try
            {
                if (System.IO.File.Exists(Globals.FolderBase + @"cdMyAB.csv"))
                {
                    String[] lines = System.IO.File.ReadAllLines(Globals.FolderBase + @"cdMyAB.csv");

                    string[] cArray;

                    foreach (string line in lines)
                    {
                        try
                        {
                            cArray = line.Split('^');


                            // No photo is kept in the file, so the image is passed as null.
                            Globals.cdMyAB.Add(new Globals.cacheAB(cArray[0], cArray[1], cArray[2], cArray[3], cArray[4], cArray[5],null));

                        }
                        catch { }
                    }
                }
            }
            catch { }


            try
            {
                if (System.IO.File.Exists(Globals.FolderBase + @"cdGlobalAB.csv"))
                {
                    String[] lines = System.IO.File.ReadAllLines(Globals.FolderBase + @"cdGlobalAB.csv");

                    string[] cArray;

                    foreach (string line in lines)
                    {
                        try
                        {
                            cArray = line.Split('^');

                            // Fields 0 to 35 follow the order written by exportToCSV, starting
                            // with the rowguid and ending with Custom10; the image is passed as
                            // null.
                            Globals.cdGlobalAB.Add(new Globals.cachGlobalAB(cArray[0], cArray[1], cArray[2], cArray[3], cArray[4], cArray[5], cArray[6], cArray[7], cArray[8], cArray[9], cArray[10], cArray[11], cArray[12], cArray[13], cArray[14], cArray[15], cArray[16], cArray[17], cArray[18], cArray[19], cArray[20], cArray[21], cArray[22], cArray[23], cArray[24], cArray[25], cArray[26], cArray[27], cArray[28], cArray[29], cArray[30], cArray[31], cArray[32], cArray[33], cArray[34], cArray[35],null));
                        }
                        catch { }
                    }
                }
            }
            catch { }


        }


        #region "Status Icons"



        /// <summary>
        /// Returns the phone icon for a call state, small or large. IDLE and any unknown state give
        /// null; Freeze then throws on null and the catch returns null.
        /// </summary>
        private BitmapImage getPhoneIcon(string status,Boolean small)
        {
            BitmapImage tempIcon = null;


          try
            {
                switch (status)
                {
                    case "IDLE":
                        tempIcon = null;
                        break;
                    case "RING":
                        if (small)
                        {
                            tempIcon = iconPhoneRingSmall;
                        }
                        else
                        {
                            tempIcon = iconPhoneRing;
                        }
                        break;
                    case "TALK":
                        if (small)
                        {
                            tempIcon = iconPhoneTalkSmall;
                        }
                        else
                        {
                            tempIcon = iconPhoneTalk;
                        }
                        break;
                    case "OFFLINE":

                        if (small)
                        {
                            tempIcon = iconPhoneIdleSmall;
                        }
                        else
                        {
                            tempIcon = iconPhoneIdle;
                        }
                        break;
                    case "HOLD":
                        if (small)
                        {
                            tempIcon = iconPhoneHoldSmall;
                        }
                        else
                        {
                            tempIcon = iconPhoneHold;

                        }
                        break;

                }

                // Freezing lets the image be used on threads other than the one that built it,
                // which getExtsGroupOld needs since it runs on a background task.
                tempIcon.Freeze();
            }
            catch { }

            return tempIcon;

        }

        /// <summary>
        /// Returns the presence icon for a status; any status not listed gives null. EXCDND and
        /// BOCDND share the same DND icon, while DND uses the phone DND icon.
        /// </summary>
        private BitmapImage getStatusIcon(string status, Boolean small)
        {
            BitmapImage tempIcon = null;

            try
            {
                switch (status)
                {
                    case "AWAY":
                        if (small)
                        {
                            tempIcon = iconStatusAwaySmall;
                        }
                        else
                        {
                            tempIcon = iconStatusAway;
                        }
                        break;
                    case "CUPSAWAY":
                        if (small)
                        {
                            tempIcon = iconChatAwaySmall;
                        }
                        else
                        {
                            tempIcon = iconChatAway;
                        }
                        break;
                    case "OUT":
                        if (small)
                        {
                            tempIcon = iconStatusOutSmall;
                        }
                        else
                        {
                            tempIcon = iconStatusOut;
                        }
                        break;
                    case "DND":
                        if (small)
                        {
                            tempIcon = iconStatusPhoneDndSmall;
                        }
                        else
                        {
                            tempIcon = iconStatusPhoneDnd;
                        }
                        break;
                    case "EXCDND":
                        if (small)
                        {
                            tempIcon = iconStatusDndSmall;
                        }
                        else
                        {
                            tempIcon = iconStatusDnd;
                        }
                        break;
                    case "BOCDND":
                        if (small)
                        {
                            tempIcon = iconStatusDndSmall;
                        }
                        else
                        {
                            tempIcon = iconStatusDnd;
                        }
                        break;
                    case "CUPSDND":
                        if (small)
                        {
                            tempIcon = iconChatDndSmall;
                        }
                        else
                        {
                            tempIcon = iconChatDnd;
                        }
                        break;
                    case "PHONE FWD":
                        if (small)
                        {
                            tempIcon = iconStatusPhoneFwdSmall;
                        }
                        else
                        {
                            tempIcon = iconStatusPhoneFwd;
                        }
                        break;
                    case "ONCALL":
                        if (small)
                        {
                            tempIcon = iconStatusOnCallSmall;
                        }
                        else
                        {
                            tempIcon = iconStatusOnCall;
                        }
                        break;
                    case "ALERT":
                        if (small)
                        {
                            tempIcon = iconStatusAlertSmall;
                        }
                        else
                        {
                            tempIcon = iconStatusAlert;
                        }
                        break;

                }

                tempIcon.Freeze();
            }
            catch { }

            return tempIcon;

        }

        /// <summary>
        /// Returns the hunt group icon for an extension: in when only in hlogin, out when only in
        /// hlogout, and null when in neither.
        /// </summary>
        private BitmapImage getHuntIcon(string ext, Boolean small)
        {
            BitmapImage tempIcon = null;

            try
            {
                if (Globals.hlogin.Contains(ext))
                {
                    if (small)
                    {
                        tempIcon = iconHuntInSmall;
                    }
                    else
                    {
                        tempIcon = iconHuntIn;
                    }
                }


                // Checked after hlogin, so an extension in both lists ends with the out icon until
                // the combined check below replaces it.
                if (Globals.hlogout.Contains(ext))
                {
                    if (small)
                    {
                        tempIcon = iconHuntOutSmall;
                    }
                    else
                    {
                        tempIcon = iconHuntOut;
                    }
                }

                // For an extension in both lists, this operator's own extension follows
                // MyHGLOGActive, and any other extension shows the both icon.
                if (Globals.hlogin.Contains(ext) && Globals.hlogout.Contains(ext))
                {

                    if (ext == BReg.GetKey("Extension"))
                    {
                        //my hunt group phone, not all


                        if (Globals.MyHGLOGActive)
                        {
                            if (small)
                            {
                                tempIcon = iconHuntInSmall;
                            }
                            else
                            {
                                tempIcon = iconHuntIn;
                            }
                        }
                        else
                        {
                            if (small)
                            {
                                tempIcon = iconHuntOutSmall;
                            }
                            else
                            {
                                tempIcon = iconHuntOut;
                            }
                        }


                    }
                    else
                    {
                        //not my hunt group phone, all

                        if (small)
                        {
                            tempIcon = iconHuntBothSmall;
                        }
                        else
                        {
                            tempIcon = iconHuntBoth;
                        }
                    }


                }
            }
            catch { }


            return tempIcon;


        }



        #endregion
    }


}
