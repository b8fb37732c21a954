/*
 * Maps an extension's state to icons and tooltip text, pulls installer files and address book rows
 * out of SQL Server, runs the self-update check and install, and handles the Settings, Answer and
 * Hangup commands. The state comes from shared static lists in Globals (notes, voicemail, hunt
 * login, chat presence) and from registry values read through BReg. Nearly every method catches
 * its own exceptions and falls back to null, an empty string or doing nothing. For updates,
 * checkForNewVersion compares versions and, after a random delay, calls downloadUpdateFromServer.
 * That method deletes the old installer and has getSQLFile write the new one.
 * installUpdateFromLocal downloads again, launches the installer and then closes the window. The
 * three address book loaders clear and refill Globals.cdGlobalAB only when its size differs from
 * the table's row count.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ScheduleView;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Automation.Peers;
using System.Data.SqlClient;
using System.Data;

using DradeRix;
using System.ServiceModel;
using System.ServiceModel.Description;

using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Metadata;
using Microsoft.Xrm.Sdk.Metadata.Query;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.WebServiceClient;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using SydaTix.ClassGlobals;
using System.Windows.Markup;
using System.DirectoryServices.AccountManagement;
using System.Diagnostics;
using System.Text;
using WMPLib;
using System.Windows.Input.StylusPlugIns;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IComponentConnector
    {

        /// <summary>
        /// Returns the large or small notes icon when ext has a notes record with non-empty text,
        /// and null otherwise. The lookup tries arrayNotes first and falls back to arrayPNotes only
        /// when arrayNotes has no record for ext. If arrayNotes holds a record for ext whose Notes
        /// is empty, cC is already non-null, so arrayPNotes is never checked and the result is
        /// null. Only the first matching record in each list is looked at.
        /// </summary>
        private BitmapImage getNotesIcon(string ext, bool small)
        {
            BitmapImage rImage = null;
            Globals.UserNotes cC = null;

            try
            {
                cC = Globals.arrayNotes.FirstOrDefault(r => r.Ext == ext);

                // An exception while searching arrayPNotes is caught here and leaves cC null, so
                // the method returns null without reaching the outer catch.
                try
                {
                    if (cC == null)
                    {
                        cC = Globals.arrayPNotes.FirstOrDefault(r => r.Ext == ext);
                    }
                }
                catch { }

                if (cC != null)
                {
                    // A record that exists but has null or empty text gets no icon, so an icon is
                    // shown only when there is text to read.
                    if (!string.IsNullOrEmpty(cC.Notes) )
                    {
                        if (small)
                        {
                            rImage = iconNotesSmall;
                        }
                        else
                        {
                            rImage = iconNotes;
                        }
                    }
                }
            }
            catch
            {
                rImage = null;
            }

            return rImage;
        }

        /// <summary>
        /// Returns the voicemail icon, large or small, when ext appears in Globals.arrayVm. An
        /// extension not in the list, or any exception while reading it, gives null.
        /// </summary>
        private BitmapImage getVMIcon(string ext, bool small)
        {
            BitmapImage rImage = null;

            try
            {
                if (Globals.arrayVm.Contains(ext))
                {
                    if (small)
                    {
                        rImage = iconVMSmall;
                    }
                    else
                    {
                        rImage = iconVM;
                    }
                }
            }
            catch { }

            return rImage;
        }

        /// <summary>
        /// Maps a type string to its icon by exact, case-sensitive comparison. Values not listed,
        /// such as lower-case "queue", leave the result null. The tests are separate ifs on
        /// distinct strings, so at most one of them assigns. The single | evaluates every
        /// comparison, which only costs extra string compares here.
        /// </summary>
        private BitmapImage getLOIcon(string lo)
        {
            BitmapImage rImage = null;

            try
            {
                if (lo == "CELLPHONE" | lo == "PHONE" | lo == "SPEEDDIAL")
                {
                    rImage = iconLOcellphone;
                }

                if (lo == "HUNTGROUP")
                {
                    rImage = iconHuntInSmall;
                }
                if (lo == "RINGGROUP" | lo == "QUEUE")
                {
                    rImage = iconHuntOutSmall;
                }
                if (lo == "DTMF")
                {
                    rImage = iconPhoneIdleSmall;
                }
                if (lo == "DIRECTED PARK")
                {
                    rImage = iconStatusOnCallSmall;
                }
                if (lo == "MEET-ME")
                {
                    rImage = iconLOmeetme;
                }
                if (lo == "CONFERENCE")
                {
                    rImage = iconLOconf;
                }
            }
            catch
            {
                // The global icon built from the pack URI is returned only when an exception is
                // thrown. Unknown type strings do not reach this path; they return null.
                rImage = new BitmapImage(new Uri("pack://application:,,,/Images/Status/global-small.png", UriKind.RelativeOrAbsolute));
            }

            return rImage;
        }

        /// <summary>
        /// Picks a presence icon based on Globals.ChatType. With BOC, an extension in arrayHB gets
        /// the available icon and any other extension gets null. With LYNC, the status cached for
        /// the email address decides the icon. With XMPP or GOOGLE, the cached presence decides it.
        /// ChatType holds one value, so only one branch can assign. A status that matches none of
        /// the listed values, an unknown ChatType, or an exception such as a null cache entry
        /// leaves the result null.
        /// </summary>
        private BitmapImage getChatIcon(string ext, string email, string upn, bool small)
        {
            BitmapImage rImage = null;

            try
            {
                if (Globals.ChatType == "BOC" && Globals.arrayHB.Contains(ext))
                {
                    if (small)
                    {
                        rImage = iconChatAvailableSmall;
                    }
                    else
                    {
                        rImage = iconChatAvailable;
                    }
                }

                if (Globals.ChatType == "LYNC")
                {
                    // Lync presence is looked up by email alone; ext and upn play no part in this
                    // branch.
                    Globals.cacheLync cl = Globals.getLync(email);

                    if (cl.Status == "Online")
                    {
                        if (small)
                        {
                            rImage = iconChatAvailableSmall;
                        }
                        else
                        {
                            rImage = iconChatAvailable;
                        }
                    }
                    // "Busy" and "DoNotDisturb" both show the do-not-disturb icon. The tests use
                    // exact case here, unlike the XMPP branch below.
                    if (cl.Status == "Busy" | cl.Status == "DoNotDisturb")
                    {
                        if (small)
                        {
                            rImage = iconChatDndSmall;
                        }
                        else
                        {
                            rImage = iconChatDnd;
                        }
                    }
                    // "Away", "BeRightBack" and "IdleOnline" all share the away icon.
                    if (cl.Status == "Away" | cl.Status == "BeRightBack" | cl.Status == "IdleOnline")
                    {
                        if (small)
                        {
                            rImage = iconChatAwaySmall;
                        }
                        else
                        {
                            rImage = iconChatAway;
                        }
                    }
                    // "Offline" and "None" both show as offline. This differs from XMPP, where
                    // NONE means available.
                    if (cl.Status == "Offline" | cl.Status == "None")
                    {
                        if (small)
                        {
                            rImage = iconChatOfflineSmall;
                        }
                        else
                        {
                            rImage = iconChatOffline;
                        }
                    }
                }

                // XMPP and GOOGLE share one cache lookup keyed by extension, email and UPN.
                if (Globals.ChatType == "XMPP" | Globals.ChatType == "GOOGLE")
                {
                    Globals.cacheXMPP cl = Globals.getXMPP(ext, email, upn);

                    // Presence is upper-cased before each comparison, so "dnd", "Dnd" and "DND"
                    // all match the DND case. An XMPP presence of NONE is treated as available and
                    // gets the available icon.
                    if (cl.Presence.ToUpper() == "NONE" | cl.Presence.ToUpper() == "AVAILABLE")
                    {
                        if (small)
                        {
                            rImage = iconChatAvailableSmall;
                        }
                        else
                        {
                            rImage = iconChatAvailable;
                        }
                    }
                    if (cl.Presence.ToUpper() == "AWAY")
                    {
                        if (small)
                        {
                            rImage = iconChatAwaySmall;
                        }
                        else
                        {
                            rImage = iconChatAway;
                        }
                    }
                    if (cl.Presence.ToUpper() == "DND")
                    {
                        if (small)
                        {
                            rImage = iconChatDndSmall;
                        }
                        else
                        {
                            rImage = iconChatDnd;
                        }
                    }
                    if (cl.Presence.ToUpper() == "OFFLINE")
                    {
                        if (small)
                        {
                            rImage = iconChatOfflineSmall;
                        }
                        else
                        {
                            rImage = iconChatOffline;
                        }
                    }
                }
            }
            catch { }
            return rImage;
        }

        /// <summary>
        /// Builds the chat tooltip text for the same ChatType values that getChatIcon handles. BOC
        /// gives a fixed resource message when ext is in arrayHB. LYNC gives the status and the
        /// note on two lines. XMPP and GOOGLE give the presence and the status text on two lines.
        /// For example, presence "Away" with status "In a meeting" gives "Away\r\nIn a meeting".
        /// Any other type, or an exception, gives an empty string.
        /// </summary>
        private string getChatDesc(string ext, string email, string upn)
        {
            string rString = "";

            try
            {
                if (Globals.ChatType == "BOC" && Globals.arrayHB.Contains(ext))
                {
                    rString = Properties.Resources.msgBOCChat;
                }

                if (Globals.ChatType == "LYNC")
                {
                    Globals.cacheLync cl = Globals.getLync(email);
                    rString = cl.Status + "\r\n" + cl.Note;
                }

                if (Globals.ChatType == "XMPP")
                {
                    Globals.cacheXMPP cl = Globals.getXMPP(ext, email, upn);
                    rString = cl.Presence + "\r\n" + cl.Status;
                }

                if (Globals.ChatType == "GOOGLE")
                {
                    Globals.cacheXMPP cl = Globals.getXMPP(ext, email, upn);
                    rString = cl.Presence + "\r\n" + cl.Status;
                }
            }
            catch { }
            return rString;
        }

        /// <summary>
        /// Returns the voicemail-waiting resource text when ext is in arrayVm, and an empty string
        /// otherwise or on error.
        /// </summary>
        private string getVMDesc(string ext)
        {
            string rString = "";

            try
            {
                if (Globals.arrayVm.Contains(ext))
                {
                    rString = Properties.Resources.lblVMWaiting;
                }
            }
            catch { }
            return rString;
        }

        /// <summary>
        /// Returns the notes from arrayNotes only, with no arrayPNotes fallback; getPNotes reads
        /// that list. A record whose Notes is null is returned as null, not as an empty string.
        /// </summary>
        private string getNotes(string ext)
        {
            string rString = "";
            Globals.UserNotes cC = null;

            try
            {
                cC = Globals.arrayNotes.FirstOrDefault(r => r.Ext == ext);

                if (cC != null)
                {
                    rString = cC.Notes;
                }
            }
            catch
            {
                rString = "";
            }

            return rString;
        }

        /// <summary>
        /// Works like getNotes but reads arrayPNotes. The first record matching ext wins, and a
        /// missing record gives an empty string.
        /// </summary>
        private string getPNotes(string ext)
        {
            string rString = "";
            Globals.UserNotes cC = null;

            try
            {
                cC = Globals.arrayPNotes.FirstOrDefault(r => r.Ext == ext);

                if (cC != null)
                {
                    rString = cC.Notes;
                }
            }
            catch
            {
                rString = "";
            }

            return rString;
        }

        /// <summary>
        /// Reports an extension's hunt login state from the Globals.hlogin and Globals.hlogout
        /// lists. The third test must stay last: when ext is in both lists it replaces the
        /// single-line text with the logged-out line followed by the logged-in line. An extension
        /// in neither list gives an empty string.
        /// </summary>
        private string getHuntStatus(string ext)
        {
            string rString = "";

            try
            {
                if (Globals.hlogin.Contains(ext))
                {
                    rString = Properties.Resources.msgHLogIsIn;
                }
                if (Globals.hlogout.Contains(ext))
                {
                    rString = Properties.Resources.msgHLogIsOut;
                }
                if (Globals.hlogout.Contains(ext) && Globals.hlogin.Contains(ext))
                {
                    rString = Properties.Resources.msgHLogIsOut + "\r\n" + Properties.Resources.msgHLogIsIn;
                }
            }
            catch { }
            return rString;
        }

        /// <summary>
        /// Sends a GET request to url and writes the response body to the console. Nothing is
        /// returned and any failure is ignored, so the caller gets only the side effect of the
        /// request.
        /// </summary>
        private void SendURLVersion(string url)
        {
            try
            {
                WebRequest req = WebRequest.Create(url);
                WebResponse resp = req.GetResponse();
                StreamReader sr = new StreamReader(resp.GetResponseStream());
                Console.Write(sr.ReadToEnd());
                sr.Close();
            }
            catch { }
        }

        /// <summary>
        /// Chooses the installer for this process's bitness: IntPtr.Size is 8 in a 64-bit process
        /// and 4 in a 32-bit one. It then replaces the local file at Globals.UpdateFileLocation
        /// with that installer pulled from the database.
        /// </summary>
        private void downloadUpdateFromServer()
        {
            try
            {
                string dl = "";
                if (IntPtr.Size == 8)
                {
                    dl = "BOC3Setup-x64.exe";
                }
                else
                {
                    dl = "BOC3Setup-x86.exe";
                }

                // The existing file is deleted first because getSQLFile writes with
                // File.OpenWrite, which does not truncate. A shorter new file would otherwise keep
                // the old file's trailing bytes. If the delete fails, the download goes ahead
                // anyway.
                try
                {
                    if (System.IO.File.Exists(Globals.UpdateFileLocation))
                    {
                        System.IO.File.Delete(Globals.UpdateFileLocation);
                    }
                }
                catch { }

                getSQLFile(Globals.UpdateFileLocation, dl);
            }
            catch { }
        }

        /// <summary>
        /// Reads the rows whose filename equals dl from deployment_table and writes the filedata of
        /// the last row to the path fname. When no row matches, no file is written or changed. A
        /// null dl is sent as an empty string. Errors are logged through BError.report_error with
        /// the source, the method, the message and the line and column of the first stack frame.
        /// </summary>
        private void getSQLFile(string fname, string dl)
        {

            SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                conn.Open();

                string sql = @"select filename, filedata from deployment_table where filename=@filename";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@filename", dl ?? "");

                var adapter = new SqlDataAdapter(cmd);
                DataSet oDataSet = new DataSet();
                adapter.Fill(oDataSet, "deployment_table");
                // Rows[i - 1] takes the last row returned. For example, with two matching rows, i
                // is 2 and index 1 is written. The query has no ORDER BY, so which row comes last
                // is up to the server.
                int i = oDataSet.Tables["deployment_table"].Rows.Count;

                if (i > 0)
                {
                    // filedata is cast straight to byte[]. A NULL value there makes the cast
                    // throw, which is caught below and logged, and no file is written.
                    byte[] photo = ((byte[])oDataSet.Tables["deployment_table"].Rows[i - 1]["filedata"]);
                    var fs = new MemoryStream(photo);

                    // File.OpenWrite creates the file or opens it at offset 0 without truncating
                    // it. This is why downloadUpdateFromServer deletes the old file first.
                    FileStream oF = File.OpenWrite(fname);
                    fs.WriteTo(oF);
                    oF.Close();

                }

                conn.Close();
                conn.Dispose();

            }
            catch (Exception e)
            {
                // The true argument asks for file and line information. Line and column read 0
                // when no symbol information is available for that frame.
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(e, true);

                string sTmp = "getSQLFile: An Error was trapped in Northwind Telecom Operator Console." + "\r\n" + e.Source.ToString() + "\r\n";
                sTmp = sTmp + trace.GetFrame(0).GetMethod().Name + "\r\n" + e.Message.ToString() + "\r\n";
                sTmp = sTmp + "Line: " + trace.GetFrame(0).GetFileLineNumber().ToString();
                sTmp = sTmp + "Column: " + trace.GetFrame(0).GetFileColumnNumber().ToString();
                BError.report_error(sTmp);
            }
            finally
            {
                // Disposing again after the success path is harmless, because SqlConnection allows
                // Dispose to be called more than once.
                if (conn != null)
                {
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Downloads a fresh installer, then runs it with the argument string "/exenoui /qn" unless
        /// Globals.DisableAllUpdates is set. It runs through Globals.RunAsService when the
        /// UpdateService registry key is "1". Otherwise Process.Start runs it, using the stored
        /// domain credentials when RequireElevated is "1". The window closes at the end whatever
        /// happened, including a failed download, a missing file or disabled updates, because the
        /// Close call sits in its own try after the main block.
        /// </summary>
        private void installUpdateFromLocal()
        {
            try
            {
                downloadUpdateFromServer();

                if (System.IO.File.Exists(Globals.UpdateFileLocation))
                {
                    // In this branch UpdateService has just been read as "0", so the test at 525
                    // takes the Process.Start path unless the registry value changes between the
                    // two reads.
                    if (BReg.GetKey("RequireElevated") == "1" && BReg.GetKey("UpdateService") == "0")
                    {
                        string duser = "";
                        SecureString mypw = new SecureString();
                        string dm = "";

                        try
                        {
                            duser = BReg.GetKey("DomainUser");
                            dm = BReg.GetKey("DomainName");

                            // The stored password is passed through Globals.base64Decode and
                            // copied one character at a time into a SecureString, which is the
                            // type the Process.Start credential overload takes. If any registry
                            // read throws, the values read so far are kept and the launch is still
                            // attempted.
                            string tmpString = Globals.base64Decode(BReg.GetKey("DomainPassword"));

                            for (int i = 0; i < tmpString.Length; i++)
                            {
                                mypw.AppendChar(tmpString[i]);
                            }
                        }
                        catch { }

                        // "NONE" or an empty domain becomes null, so no domain name is passed to
                        // Process.Start.
                        if (dm == "NONE" | string.IsNullOrEmpty(dm))
                        {
                            dm = null;
                        }

                        // When updates are disabled, nothing is launched but the window still
                        // closes below.
                        if (Globals.DisableAllUpdates == false)
                        {
                            if (BReg.GetKey("UpdateService") == "1")
                            {
                                Globals.RunAsService(Globals.UpdateFileLocation, ("/exenoui /qn"));
                            }
                            else
                            {
                                System.Diagnostics.Process.Start(Globals.UpdateFileLocation, ("/exenoui /qn"), duser, mypw, dm);
                            }
                        }
                    }
                    else
                    {
                        if (Globals.DisableAllUpdates == false)
                        {
                            if (BReg.GetKey("UpdateService") == "1")
                            {
                                Globals.RunAsService(Globals.UpdateFileLocation, ("/exenoui /qn"));
                            }
                            else
                            {
                                System.Diagnostics.Process.Start(Globals.UpdateFileLocation, ("/exenoui /qn"));
                            }
                        }
                    }
                }
            }
            catch { }
            try
            {
                this.Close();
            }
            catch { }
        }

        private void checkForNewVersion()
        {
            try
            {
                bool CheckForUpdate = true;

                string dl = "";
                if (IntPtr.Size == 8)
                {
                    dl = "BOC3Setup-x64.exe";
                }
                else
                {
                    dl = "BOC3Setup-x86.exe";
                }


                try
                {
                    BError.report_info("Checking for new version, " + ver.ToString() + " is running, " + Globals.getUpdateVersion(dl) + " is available");

                    // If either version string cannot be parsed, the exception is caught,
                    // CheckForUpdate stays true and a download still follows. UpdateAvailable is
                    // set only when the server version is strictly newer.
                    if (new Version(ver.ToString()) >= new Version(Globals.getUpdateVersion(dl)))
                    {
                        CheckForUpdate = false;
                    }
                    else
                    {
                        Globals.UpdateAvailable = true;
                    }

                }
                catch { }


                try
                {
                    if (System.IO.File.Exists(Globals.UpdateFileLocation))
                    {
                        // This is an equality test, so an installer on disk with any other
                        // version, older or newer, still triggers a fresh download.
                        if (new Version(Globals.getFileVer(Globals.UpdateFileLocation)) == new Version(Globals.getUpdateVersion(dl)))
                        {
                            CheckForUpdate = false;
                        }
                    }
                }
                catch { }

                if (CheckForUpdate == true)
                {
                    // Blocks the calling thread for the random delay before downloading.
                    // Random.Next excludes its upper bound, so the wait runs from 60000 to 179999
                    // ms.
                    System.Threading.Thread.Sleep(RandomNumber(60000, 180000));
                    downloadUpdateFromServer();
                }

            }
            catch
            { }
        }

        /// <summary>
        /// Returns a value from min up to but not including max, taken from a new Random seeded
        /// from the system clock on each call.
        /// </summary>
        private int RandomNumber(int min, int max)
        {
            Random r = new Random();
            return r.Next(min, max);
        }

        /// <summary>
        /// Loads the full global address book into Globals.cdGlobalAB. It returns at once when SQL
        /// is flagged broken or the cache is turned off. Otherwise it counts the table rows and
        /// clears and refills the cache only when its size differs from that count or
        /// ForceGABUpdate is "1". For example, a cache of 0 and a table of 500 rows triggers a full
        /// load, while 500 against 500 leaves the cache as it is.
        /// </summary>
        private void getGlobalAB()
        {
            if (Globals.SQLBroken)
            {
                return;
            }

            if (Globals.isGABCache == false)
            {
                return;
            }

            SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString);

            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = @"select count(*) from globalab_table";
                int i = Convert.ToInt32(cmd.ExecuteScalar());

                if (Convert.ToInt32(Globals.cdGlobalAB.Count) != i || BReg.GetKey("ForceGABUpdate") == "1")
                {
                    Globals.cdGlobalAB.Clear();
                    // The connection is closed and reopened before the same SqlCommand is reused
                    // with new text.
                    conn.Close();
                    conn.Open();
                    // select * depends on the table's column order. Column 0 must be a GUID and
                    // columns 1 to 35 strings, which the constructor below reads by position.
                    cmd.CommandText = @"select * from globalab_table";

                    SqlDataReader dr = null;
                    dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        // GetString throws on a NULL column, and this catch drops only that row.
                        // The cache can then end up smaller than the table count, so the next call
                        // sees a mismatch and reloads everything.
                        try
                        {
                            Globals.cdGlobalAB.Add(new Globals.cachGlobalAB(
                                dr.GetGuid(0).ToString(),
                                dr.GetString(1).ToString(),
                                dr.GetString(2).ToString(),
                                dr.GetString(3).ToString(),
                                dr.GetString(4).ToString(),
                                dr.GetString(5).ToString(),
                                dr.GetString(6).ToString(),
                                dr.GetString(7).ToString(),
                                dr.GetString(8).ToString(),
                                dr.GetString(9).ToString(),
                                dr.GetString(10).ToString(),
                                dr.GetString(11).ToString(),
                                dr.GetString(12).ToString(),
                                dr.GetString(13).ToString(),
                                dr.GetString(14).ToString(),
                                dr.GetString(15).ToString(),
                                dr.GetString(16).ToString(),
                                dr.GetString(17).ToString(),
                                dr.GetString(18).ToString(),
                                dr.GetString(19).ToString(),
                                dr.GetString(20).ToString(),
                                dr.GetString(21).ToString(),
                                dr.GetString(22).ToString(),
                                dr.GetString(23).ToString(),
                                dr.GetString(24).ToString(),
                                dr.GetString(25).ToString(),
                                dr.GetString(26).ToString(),
                                dr.GetString(27).ToString(),
                                dr.GetString(28).ToString(),
                                dr.GetString(29).ToString(),
                                dr.GetString(30).ToString(),
                                dr.GetString(31).ToString(),
                                dr.GetString(32).ToString(),
                                dr.GetString(33).ToString(),
                                dr.GetString(34).ToString(),
                                dr.GetString(35).ToString(),
                                null
                                ));
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(ex, true);

                string sTmp = "CacheData..GetGlobalAB: An Error was trapped in Northwind Telecom Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n";
                sTmp = sTmp + trace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                sTmp = sTmp + "Line: " + trace.GetFrame(0).GetFileLineNumber().ToString();
                sTmp = sTmp + "Column: " + trace.GetFrame(0).GetFileColumnNumber().ToString();
                BError.report_error(sTmp);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }


        /// <summary>
        /// A search variant that, when the cache size differs from the table row count, clears the
        /// cache and fills it with up to 200 rows whose primaryphone equals search or whose name
        /// contains it. The cache then usually holds fewer rows than the table, so later calls run
        /// the search again. If the counts happen to match, the search is skipped and the current
        /// cache stays. Unlike getGlobalAB, it does not check SQLBroken or the cache setting.
        /// </summary>
        private void getGlobalABSQL(string search)
        {
            SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString);

            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = @"select count(*) from globalab_table";
                int i = Convert.ToInt32(cmd.ExecuteScalar());

                if (Convert.ToInt32(Globals.cdGlobalAB.Count) != i)
                {
                    Globals.cdGlobalAB.Clear();
                    conn.Close();
                    conn.Open();
                    // search is sent as a parameter, and the % wildcards are joined to it on the
                    // server. Any % or _ inside search still acts as a wildcard. A null search
                    // becomes "" and the LIKE '%%' test matches every name, which returns the
                    // first 200 rows.
                    cmd.CommandText = @"select top 200 * from globalab_table where primaryphone=@search or name like '%' + @search + '%' ";
                    cmd.Parameters.AddWithValue("@search", search ?? "");

                    SqlDataReader dr = null;
                    dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        try
                        {
                            Globals.cdGlobalAB.Add(new Globals.cachGlobalAB(
                                dr.GetGuid(0).ToString(),
                                dr.GetString(1).ToString(),
                                dr.GetString(2).ToString(),
                                dr.GetString(3).ToString(),
                                dr.GetString(4).ToString(),
                                dr.GetString(5).ToString(),
                                dr.GetString(6).ToString(),
                                dr.GetString(7).ToString(),
                                dr.GetString(8).ToString(),
                                dr.GetString(9).ToString(),
                                dr.GetString(10).ToString(),
                                dr.GetString(11).ToString(),
                                dr.GetString(12).ToString(),
                                dr.GetString(13).ToString(),
                                dr.GetString(14).ToString(),
                                dr.GetString(15).ToString(),
                                dr.GetString(16).ToString(),
                                dr.GetString(17).ToString(),
                                dr.GetString(18).ToString(),
                                dr.GetString(19).ToString(),
                                dr.GetString(20).ToString(),
                                dr.GetString(21).ToString(),
                                dr.GetString(22).ToString(),
                                dr.GetString(23).ToString(),
                                dr.GetString(24).ToString(),
                                dr.GetString(25).ToString(),
                                dr.GetString(26).ToString(),
                                dr.GetString(27).ToString(),
                                dr.GetString(28).ToString(),
                                dr.GetString(29).ToString(),
                                dr.GetString(30).ToString(),
                                dr.GetString(31).ToString(),
                                dr.GetString(32).ToString(),
                                dr.GetString(33).ToString(),
                                dr.GetString(34).ToString(),
                                dr.GetString(35).ToString(),
                                null
                                ));
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(ex, true);

                string sTmp = "CacheData..GetGlobalAB: An Error was trapped in Northwind Telecom Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n";
                sTmp = sTmp + trace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                sTmp = sTmp + "Line: " + trace.GetFrame(0).GetFileLineNumber().ToString();
                sTmp = sTmp + "Column: " + trace.GetFrame(0).GetFileColumnNumber().ToString();
                BError.report_error(sTmp);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Works like getGlobalABSQL, but selects up to 200 rows whose category exactly equals
        /// search. It uses the same row-count test and row mapping, and the same reload behavior.
        /// </summary>
        private void getGlobalABSQLCat(string search)
        {
            SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString);

            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = @"select count(*) from globalab_table";
                int i = Convert.ToInt32(cmd.ExecuteScalar());

                if (Convert.ToInt32(Globals.cdGlobalAB.Count) != i)
                {
                    Globals.cdGlobalAB.Clear();
                    conn.Close();
                    conn.Open();
                    // The parameter is named @category and still takes the search argument. A null
                    // argument becomes "" and matches only rows with an empty category.
                    cmd.CommandText = @"select top 200 * from globalab_table where category=@category";
                    cmd.Parameters.AddWithValue("@category", search ?? "");

                    SqlDataReader dr = null;
                    dr = cmd.ExecuteReader();

                    while (dr.Read())
                    {
                        try
                        {
                            Globals.cdGlobalAB.Add(new Globals.cachGlobalAB(
                                dr.GetGuid(0).ToString(),
                                dr.GetString(1).ToString(),
                                dr.GetString(2).ToString(),
                                dr.GetString(3).ToString(),
                                dr.GetString(4).ToString(),
                                dr.GetString(5).ToString(),
                                dr.GetString(6).ToString(),
                                dr.GetString(7).ToString(),
                                dr.GetString(8).ToString(),
                                dr.GetString(9).ToString(),
                                dr.GetString(10).ToString(),
                                dr.GetString(11).ToString(),
                                dr.GetString(12).ToString(),
                                dr.GetString(13).ToString(),
                                dr.GetString(14).ToString(),
                                dr.GetString(15).ToString(),
                                dr.GetString(16).ToString(),
                                dr.GetString(17).ToString(),
                                dr.GetString(18).ToString(),
                                dr.GetString(19).ToString(),
                                dr.GetString(20).ToString(),
                                dr.GetString(21).ToString(),
                                dr.GetString(22).ToString(),
                                dr.GetString(23).ToString(),
                                dr.GetString(24).ToString(),
                                dr.GetString(25).ToString(),
                                dr.GetString(26).ToString(),
                                dr.GetString(27).ToString(),
                                dr.GetString(28).ToString(),
                                dr.GetString(29).ToString(),
                                dr.GetString(30).ToString(),
                                dr.GetString(31).ToString(),
                                dr.GetString(32).ToString(),
                                dr.GetString(33).ToString(),
                                dr.GetString(34).ToString(),
                                dr.GetString(35).ToString(),
                                null
                                ));
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(ex, true);

                string sTmp = "CacheData..GetGlobalAB: An Error was trapped in Northwind Telecom Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n";
                sTmp = sTmp + trace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                sTmp = sTmp + "Line: " + trace.GetFrame(0).GetFileLineNumber().ToString();
                sTmp = sTmp + "Column: " + trace.GetFrame(0).GetFileColumnNumber().ToString();
                BError.report_error(sTmp);
            }
            finally
            {
                conn.Close();
                conn.Dispose();
            }
        }

        #region command bindings

        /// <summary>
        /// Opens the settings dialogs. When SettingsLocked is "1", the SettingsLogin dialog must
        /// first set Globals.settingPWGood. The flag is reset to false before the dialog so an
        /// earlier successful login cannot let this call through. After Settings closes, the screen
        /// is refreshed, the CachData dialog runs, and then loadEG and loadLO("") reload their
        /// data, in that order, all modal and on the UI thread.
        /// </summary>
        private void SettingsCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (BReg.GetKey("SettingsLocked") == "1")
                {
                    Globals.settingPWGood = false;
                    SettingsLogin settingsLogin = new SettingsLogin();
                    settingsLogin.ShowDialog();

                    if (Globals.settingPWGood)
                    {
                        Settings settingsWindow = new Settings();
                        settingsWindow.ShowDialog();
                        this.setScreenObjects();
                        CachData cacheWindow = new CachData();
                        cacheWindow.ShowDialog();
                        this.loadEG();
                        this.loadLO("");
                    }
                }
                else
                {
                    Settings settingsWindow = new Settings();
                    settingsWindow.ShowDialog();
                    this.setScreenObjects();
                    CachData cacheWindow = new CachData();
                    cacheWindow.ShowDialog();
                    this.loadEG();
                    this.loadLO("");
                }
            }
            catch { }
        }

        /// <summary>
        /// The Settings command is always enabled; whether a password is needed is decided when it
        /// runs.
        /// </summary>
        private void SettingsCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch { }
        }

        /// <summary>
        /// Answers the selected call. A TAPI connection uses Globals.answercall with the call's
        /// channel, its extension and the MyPhone registry value. Any other connection type answers
        /// through the socket by channel. The search box gets focus only when DisableSearchFocus is
        /// exactly "0". If no call is selected, the exception is swallowed and nothing happens.
        /// </summary>
        private void AnswerCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    Globals.answercall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                }
                else
                {
                    Globals.SocketanswerCall(mySelectedCall.Channel);
                }

                if (BReg.GetKey("DisableSearchFocus") == "0")
                {
                    searchBox.Focus();
                }
            }
            catch { }
        }

        /// <summary>
        /// Enables Answer only for a call in the RING state. CanExecute starts out false, and a
        /// null mySelectedCall ends up in the catch, which keeps it false.
        /// </summary>
        private void AnswerCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try {
                if (mySelectedCall.State == "RING")
                {
                    e.CanExecute = true;
                }
            }
            catch {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Hangs up the selected call through TAPI or the socket, in the same way as Answer. A
        /// confirmation prompt showing the caller's name and number comes first, unless
        /// DisableHangupNotification is "1". The call ends only if the user answers Yes.
        /// </summary>
        private void HangupCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    if (BReg.GetKey("DisableHangupNotification") == "1")
                    {
                        Globals.hangupcall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                    }
                    else
                    {
                        string themsg = mySelectedCall.Calleridname;

                        string p1 = "";
                        // A 10-character caller ID is formatted as a phone number. For example,
                        // "5551234567" becomes "(555) 123-4567". A 10-character ID that is not
                        // numeric makes Convert.ToInt64 throw, so neither the prompt nor the
                        // hangup happens.
                        if (mySelectedCall.Callerid.Length == 10)
                        {
                            p1 = String.Format("{0:(###) ###-####}", Convert.ToInt64(mySelectedCall.Callerid));
                        }
                        else
                        {
                            p1 = mySelectedCall.Callerid;
                        }

                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblCurrentCall + themsg + " - " + p1 + "\r\n" + SydaTix.Properties.Resources.lblHangUpQuestion, SydaTix.Properties.Resources.lblConfirmHangup, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Globals.hangupcall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {                    
                    // The socket branch follows the same confirm-then-hang-up flow but needs only
                    // the channel to end the call.
                    if (BReg.GetKey("DisableHangupNotification") == "1")
                    {
                        Globals.SockethangupCall(mySelectedCall.Channel);
                    }
                    else
                    {
                        string themsg = mySelectedCall.Calleridname;

                        string p1 = "";
                        if (mySelectedCall.Callerid.Length == 10)
                        {
                            p1 = String.Format("{0:(###) ###-####}", Convert.ToInt64(mySelectedCall.Callerid));
                        }
                        else
                        {
                            p1 = mySelectedCall.Callerid;
                        }

                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblCurrentCall + themsg + " - " + p1 + "\r\n" + SydaTix.Properties.Resources.lblHangUpQuestion, SydaTix.Properties.Resources.lblConfirmHangup, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Globals.SockethangupCall(mySelectedCall.Channel);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Enables Hangup for calls in the HOLD, TALK or RING state. A null selected call is caught
        /// and leaves the command disabled.
        /// </summary>
        private void HangupCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try {
                if (mySelectedCall.State == "HOLD" | mySelectedCall.State == "TALK" | mySelectedCall.State == "RING")
                {
                    e.CanExecute = true;
                }
            }
            catch {
                e.CanExecute = false;
            }
        }

        #endregion

    }
}
