using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DradeRix;
using JulMar.Atapi;
using SydaTix.ClassData;

namespace SydaTix.ClassGlobals
{
    /// <summary>
    /// The program's shared state and logic: settings and data through BData/BReg, the caches of extensions and
    /// address books, and call control, which sends the phone server's protocol messages over Sockets' address.
    /// </summary>
    public static partial class Globals
    {
        #region State shared across windows
        public static CallsClass selectedCall = new CallsClass("", "", "", "", "", "IDLE", "", "", "", "", "", "", "");
        public static string ConnectionType = "SOCKET", ChatType = "BOC", LastPopUpAction = "", AttendedTransferChannel = "", FFTransferDst = "";
        public static string STOption = "", LastRecordingChannel = "", OnPageField = "", BlyncColor = "", popChannel = "", popScript = "";
        public static string FolderApp = "", UpdateFileLocation = "";
        public static string FolderBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\BOC\\", FolderPictureCache = FolderBase + "PictureCache\\", SharedFolderSettingsFile = FolderBase + "Settings.csv";
        public static string XMLcdBATags = FolderBase + "cdBATags.xml", TaskDelete = "/delete /tn \"SydaTix\" /f";
        public static bool Asterisk, CIDRedirectAllowed, CallsRunning, MyCallsRunning, ParkRunning, ExtUpdateRunning, IsClosing, NewMyCall;
        public static bool DisableAllUpdates, DisableCID, DisableChat, DisableFWD, DisableMessaging, DisablePaging;
        public static bool FirstClickPictureNoCache = true, FirstClickPictureNoCacheGlobal = true, FirstRun = true, PictureRecache;
        public static bool HAFailover, HasGlobalEditPermission, HasGroupMessaging, HasInternet, HasMultiCluster, HasSecurity, ImageUpdateAllowed;
        public static bool MyHGLOGActive, SocketBroken, SocketSecure, ShowCallReason = true, ShowNonPrimaryLineDetails, UpdateAvailable;
        public static bool hasOnPage, isGABCache, settingPWGood, smallImages = true;
        public static int SQLBrokencount, searchlimit = 100;
        public static bool SQLBroken { get { return BData.SQLBroken; } set { BData.SQLBroken = value; } }
        public static string SocketIP { get { return Sockets.SocketIP; } set { Sockets.SocketIP = value; } }
        public static string SocketPort { get { return Sockets.SocketPort; } set { Sockets.SocketPort = value; } }

        public static List<CallsClass> allCalls = new List<CallsClass>(), myCalls = new List<CallsClass>();
        public static List<string> BLFEG = new List<string>(), ExcludedExts = new List<string>(), ExcludedGroups = new List<string>(), ExcludedObjects = new List<string>();
        public static List<string> MessagingExt = new List<string>(), MyChattingWith = new List<string>(), MyParkFor = new List<string>(), OnPageExts = new List<string>();
        public static List<string> arrayHB = new List<string>(), arrayHuntName = new List<string>(), arrayOnline = new List<string>(), arrayVm = new List<string>();
        public static List<string> cdBATags = new List<string>(), dups = new List<string>(), hlogin = new List<string>(), hlogout = new List<string>();
        public static List<string> noCIDext = new List<string>(), openBAUsers = new List<string>(), reportedScripts = new List<string>();
        public static List<cacheExt> cdExt = new List<cacheExt>();
        public static List<cachGlobalAB> cdGlobalAB = new List<cachGlobalAB>();
        public static List<cacheAB> cdMyAB = new List<cacheAB>();
        public static List<cacheGroup> cdGroup = new List<cacheGroup>();
        public static List<cacheGroupOrder> cdGroupOrder = new List<cacheGroupOrder>();
        public static List<cacheGroupRange> cdGroupRange = new List<cacheGroupRange>();
        public static Dictionary<string, BitmapImage> cdPics = new Dictionary<string, BitmapImage>();
        public static List<UserNotes> arrayNotes = new List<UserNotes>(), arrayPNotes = new List<UserNotes>();
        public static List<UserStatus> arrayUserStatus = new List<UserStatus>();
        public static List<PendingClass> pendingTransfer = new List<PendingClass>();
        public static List<cacheXMPP> cdXMPP = new List<cacheXMPP>();
        public static List<cacheLync> cdLync = new List<cacheLync>();
        public static List<cacheFWD> cdFWD = new List<cacheFWD>();
        public static List<cacheAD> cdAD = new List<cacheAD>();
        public static Dictionary<string, string> baRights = new Dictionary<string, string>(), baIPs = new Dictionary<string, string>();

        public static Brush themeBrush = Brushes.SteelBlue, lightBrush = Brushes.WhiteSmoke, brownBrush = Brushes.Brown, grayBrush = Brushes.Gray;
        public static Brush greenBrush = Brushes.Green, orangeBrush = Brushes.Orange, redBrush = Brushes.Red, yellowBrush = Brushes.Yellow;
        public static TapiManager tapiManager = new TapiManager("SydaTix");
        public static DradeRixClass crm;
        #endregion

        #region Strings, files and time
        public static string base64Encode(string text) { return DR.Dlib.base64Encode(text); }

        public static string base64Decode(string data) { return Encoding.UTF8.GetString(Convert.FromBase64String(data)); }

        public static string timestringconv(int seconds) { return DR.Dlib.timestringconv(seconds); }

        public static string GetFileContents(string path) { return DR.Dlib.GetFileContents(path); }

        public static string GetPageContent(string url) { return DR.Dlib.GetPageContent(url); }

        public static void SaveTextToFile(string text, string path) { File.WriteAllText(path, text); }

        /// <summary>Drops every occurrence of bad from the file.</summary>
        public static void FixXMLFile(string path, string bad) { File.WriteAllText(path, File.ReadAllText(path).Replace(bad, "")); }

        /// <summary>Every text between start and end in source; with the flags, the start and end marks are kept.</summary>
        public static string[] GetStringInBetween(string start, string end, string source, bool includeStart, bool includeEnd)
        {
            return DR.Dlib.GetStringInBetween(start, end, source).Select(s => (includeStart ? start : "") + s + (includeEnd ? end : "")).ToArray();
        }

        /// <summary>The text of a page without its markup.</summary>
        public static string ParsePage(string page) { return System.Text.RegularExpressions.Regex.Replace(page ?? "", "<[^>]*>", "").Trim(); }

        /// <summary>A dialable number: digits, with a leading + kept.</summary>
        public static string fixphone(string phone)
        {
            string p = (phone ?? "").Trim();
            return (p.StartsWith("+") ? "+" : "") + new string(p.Where(char.IsDigit).ToArray());
        }

        public static string getFileVer(string path) { return FileVersionInfo.GetVersionInfo(path).FileVersion; }

        public static void RunAsService(string exe, string arguments) { Process.Start(new ProcessStartInfo(exe, arguments) { Verb = "runas", UseShellExecute = true }); }
        #endregion

        #region Settings and data
        private static List<object[]> Rows(string sql, params object[] nameValues)
        {
            List<object[]> rows = new List<object[]>();
            try
            {
                using (SqlConnection con = new SqlConnection(BData.DBConnString))
                using (SqlCommand cmd = Command(sql, con, nameValues))
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        object[] row = new object[r.FieldCount];
                        r.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
            }
            catch (Exception ex)
            {
                BError.report_error("Globals: " + ex.Message);
            }
            return rows;
        }

        /// <summary>The command for sql on the opened connection, with its parameters given as name, value pairs.</summary>
        private static SqlCommand Command(string sql, SqlConnection con, object[] nameValues)
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            for (int i = 0; i < nameValues.Length; i += 2)
                cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? "");
            con.Open();
            return cmd;
        }

        private static string Text(object value) { return value == null ? "" : value.ToString(); }

        private static List<string> Strings(string sql, params object[] nameValues) { return Rows(sql, nameValues).Select(r => Text(r[0])).ToList(); }

        /// <summary>One column of the first row of a table, by column name.</summary>
        private static string Column(string table, string column)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(BData.DBConnString))
                using (SqlCommand cmd = new SqlCommand("select top 1 * from " + table, con))
                {
                    con.Open();
                    using (SqlDataReader r = cmd.ExecuteReader())
                        return r.Read() ? Text(r[column]) : "";
                }
            }
            catch (Exception ex)
            {
                BError.report_error("Globals: " + ex.Message);
                return "";
            }
        }

        public static string getSetting(string name) { return Column("pforsettings_table", name); }

        public static string getDeploymentInfo(string name) { return Column("deploymentinfo_table", name); }

        public static string getOneSQLValue(string sql) { return Strings(sql).FirstOrDefault() ?? ""; }

        public static bool RunSQLScript(string script, bool logerror = true) { return BData.RunSQLScript(script, logerror); }

        public static void loadListFromSQL(ref List<string> list, string sql) { list = Strings(sql); }

        /// <summary>The consoles in use: all of them, or (mine false) those on other machines.</summary>
        public static int getUsageCount(bool mine)
        {
            return Rows("select count(*) from usage_table where @all = 1 or pcname not like @me", "@all", mine ? 1 : 0, "@me", Environment.MachineName + "%")
                .Select(r => Convert.ToInt32(r[0])).FirstOrDefault();
        }

        public static bool IsCustomLocalMine(string location) { return BData.IsCustomLocalMine(location); }

        public static bool IsCustomGlobal(string location) { return Rows("select location from customphonebook_table where location=@l and locationtype='GLOBAL'", "@l", location).Count > 0; }

        public static bool IsCustomGlobalTapi(string location) { return Rows("select location from tapilocations_table where location=@l", "@l", location).Count > 0; }

        public static bool IsVLANGroup(string name) { return Rows("select name from pagingvlan_table where name=@n", "@n", name).Count > 0; }

        public static void InsertGlobalExt(string ext, string location) { Execute("insert into customphonebook_table(ext, location, locationtype, localuser) values (@e, @l, 'GLOBAL', '')", "@e", ext, "@l", location); }

        public static bool InsertLocalExt(string ext, string location) { return Execute("insert into customphonebook_table(ext, location, locationtype, localuser) values (@e, @l, 'LOCAL', @u)", "@e", ext, "@l", location, "@u", BReg.GetKey("Extension")); }

        public static void RemoveGlobalExt(string ext, string location) { Execute("delete from customphonebook_table where ext=@e and location=@l and locationtype='GLOBAL'", "@e", ext, "@l", location); }

        public static void RemoveLocalExt(string ext, string location) { Execute("delete from customphonebook_table where ext=@e and location=@l and locationtype='LOCAL' and localuser=@u", "@e", ext, "@l", location, "@u", BReg.GetKey("Extension")); }

        public static void deleteGlobal(string location) { Execute("delete from customphonebook_table where location=@l and locationtype='GLOBAL'", "@l", location); }

        public static void deleteLocal(string location) { Execute("delete from customphonebook_table where location=@l and locationtype='LOCAL' and localuser=@u", "@l", location, "@u", BReg.GetKey("Extension")); }

        public static void InsertIntoExcluded(string myext, string ext) { Execute("insert into excluded_table(ext, exttoexclude) values (@m, @e)", "@m", myext, "@e", ext); }

        public static void RemoveFromExcluded(string myext, string ext) { Execute("delete from excluded_table where ext=@m and exttoexclude=@e", "@m", myext, "@e", ext); }

        public static bool Execute(string sql, params object[] nameValues)
        {
            try
            {
                using (SqlConnection con = new SqlConnection(BData.DBConnString))
                using (SqlCommand cmd = Command(sql, con, nameValues))
                    cmd.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                BError.report_error("Globals: " + ex.Message);
                return false;
            }
        }

        /// <summary>Writes an action of this console to the actions log.</summary>
        public static void logAction(string action, string type)
        {
            Execute("insert into actionslog_table(ext, name, actiondate, action, actiontype) values (@e, @n, @d, @a, @t)", "@e", BReg.GetKey("Extension"), "@n", BReg.GetKey("ExtensionName"),
                "@d", DateTime.Now, "@a", action, "@t", type);
        }

        /// <summary>Queues a message, key press or page for the phone server as an operation of its type: for the target (a phone's IP,
        /// an extension or a group) from the sender, with the text and the line under it.</summary>
        public static void PMInsertMessage(string target, string targetName, string from, string fromName, string company, string subject, string text,
            string fromLine, string title, string number, string email, string type, string when = null)
        {
            Execute("insert into operations_table(operation, server, exten, destination, sep) values (@o, @s, @e, @d, @p)",
                "@o", type, "@s", target, "@e", from, "@d", text, "@p", fromLine);
        }

        public static void SetMyStatus(string ext, string name, string status, string notes, string returnDate)
        {
            arrayUserStatus.RemoveAll(s => s.Ext == ext);
            arrayUserStatus.Add(new UserStatus(ext, name, status, notes, returnDate));
            Execute("delete from operations_table where operation='STATUS' and exten=@e", "@e", ext);
            Execute("insert into operations_table(operation, server, exten, destination, sep) values ('STATUS', @r, @e, @s, @b)",
                "@r", returnDate, "@e", ext, "@s", status, "@b", notes);
        }

        public static UserStatus getUserStatus(string ext)
        {
            return arrayUserStatus.FirstOrDefault(s => s.Ext == ext) ?? new UserStatus(ext, "", "IN", "", "");
        }

        public static void loadUserStatus()
        {
            arrayUserStatus = Rows("select exten, server, destination, sep from operations_table where operation='STATUS'")
                .Select(r => new UserStatus(Text(r[0]), getCachedExt(Text(r[0])).Name, Text(r[2]), Text(r[3]), Text(r[1]))).ToList();
        }

        public static void loadUserNotes() { arrayNotes = Rows("select ext, notes from notes_table").Select(r => new UserNotes(Text(r[0]), Text(r[1]))).ToList(); }

        public static void loadUserPNotes()
        {
            arrayPNotes = Rows("select ext, notes from pnotes_table where myext=@m", "@m", BReg.GetKey("Extension")).Select(r => new UserNotes(Text(r[0]), Text(r[1]))).ToList();
        }

        public static void loadDevices()
        {
            cdExt = Rows("select number, name from devices_table order by name").Select((r, i) => new cacheExt(Text(r[0]), Text(r[1]), "", "", i, "", "", "")).ToList();
        }

        public static void loadFWD()
        {
            cdFWD = Rows("select forwardfrom, forwardto, expires from forwards_table").Select(r => new cacheFWD(Text(r[0]), Text(r[1]), Text(r[2]))).ToList();
        }

        public static void loadHB() { arrayHB = Strings("select ext from registeredphones_table where reg='1'"); }
        public static void loadOnlinePhones() { arrayOnline = Strings("select ext from registeredphones_table"); }
        public static void loadMessagingPhones() { MessagingExt = Strings("select ext from registeredphones_table where httpd='1'"); }
        public static void loadVM() { arrayVm = Strings("select exten from operations_table where operation='VM'"); }
        public static void loadHunttoArray() { arrayHuntName = Rows("select number, name from devices_table where devicetype='HUNT'").Select(r => Text(r[0]) + "," + Text(r[1])).ToList(); }
        public static void loadHlogStatus() { hlogin = Strings("select exten from operations_table where operation='HLOGIN'"); hlogout = Strings("select exten from operations_table where operation='HLOGOUT'"); }
        public static void loadHlogStatusSl() { loadHlogStatus(); MyHGLOGActive = hlogin.Contains(BReg.GetKey("Extension")); }
        /// <summary>The directory column that the OnPageField setting names, as an identifier.</summary>
        private static string OnPageColumn { get { return "[" + OnPageField.Replace("]", "]]") + "]"; } }
        public static void loadOnPageExt() { OnPageExts = Strings("select ext from ad_table where " + OnPageColumn + " <> ''"); hasOnPage = OnPageExts.Count > 0; }
        public static void loadPrimaryLines() { dups = Strings("select number from devices_table group by number having count(*) > 1"); }
        public static void loadScripts() { reportedScripts.Clear(); }
        public static void loadBAUsers() { baIPs = Rows("select ext, ipaddr from registeredphones_table").GroupBy(r => Text(r[0])).ToDictionary(g => g.Key, g => Text(g.First()[1])); }
        /// <summary>Boss/assistant rights: the extensions whose calls this console may handle, each with the rights it holds (any of CALLS, PARTICIPANT, REDIRECT).</summary>
        public static void loadBARules()
        {
            baRights = Rows("select bossext, rights from barules_table where ext=@e", "@e", BReg.GetKey("Extension")).ToDictionary(r => Text(r[0]), r => Text(r[1]));
        }
        public static void loadXMPP() { cdXMPP = Rows("select ext, email, upn, jid, presence, status from ad_table").Select(r => new cacheXMPP(Text(r[0]), Text(r[1]), Text(r[2]), Text(r[3]), Text(r[4]), Text(r[5]))).ToList(); }
        public static void loadGoogleXMPP() { loadXMPP(); }
        public static void loadLync() { cdLync = Rows("select email, presence, status, note from ad_table").Select(r => new cacheLync(Text(r[0]), Text(r[1]), Text(r[2]), Text(r[3]))).ToList(); }
        public static void getExtNames() { loadDevices(); }
        public static void getMostUsed() { cdGroupOrder = Rows("select dst, count(*) from callhistory_table group by dst").Select(r => new cacheGroupOrder(Text(r[0]), getCachedExt(Text(r[0])).Name, Convert.ToInt32(r[1]))).ToList(); }
        public static void loadImagestoCache() { getAllPictures(); }

        public static bool hasBARights(string ext, string right) { string r; return baRights.TryGetValue(ext ?? "", out r) && r.ToUpper().Contains(right.ToUpper()); }
        public static string getBAIPAddress(string ext) { string ip; return baIPs.TryGetValue(ext ?? "", out ip) ? ip : ""; }
        public static bool RedirectAllowed(string ext) { return hasBARights(ext, "REDIRECT"); }
        public static bool IsGlobalABChangeAllowed() { return Allowed("GlobalABChange"); }
        public static bool IsPictureChangeAllowed() { return Allowed("PictureChange"); }
        /// <summary>A permission setting holds "True" for everyone, or the extensions it is given to, comma separated.</summary>
        private static bool Allowed(string setting) { string v = getSetting(setting); return v == "True" || v.Split(',').Select(e => e.Trim()).Contains(BReg.GetKey("Extension")); }
        public static void SetSecurity(string ext) { HasSecurity = true; HasGlobalEditPermission = IsGlobalABChangeAllowed(); ImageUpdateAllowed = IsPictureChangeAllowed(); }
        public static string getOnPageID(string ext) { return Strings("select " + OnPageColumn + " from ad_table where ext=@e", "@e", ext).FirstOrDefault() ?? ""; }
        public static string GetSEPFromExt(string ext) { return Strings("select name from devices_table where number=@e", "@e", ext).FirstOrDefault() ?? ""; }
        public static string GetMyPhonesIP() { return GetAnotherPhonesIP(BReg.GetKey("Extension")); }
        public static string GetAnotherPhonesIP(string ext) { return Strings("select ipaddr from registeredphones_table where ext=@e", "@e", ext).FirstOrDefault() ?? ""; }
        public static string getUpdateVersion(string fileName) { return getFileVer(UpdateFileLocation); }
        public static bool hasNewChatMessage() { return Rows("select top 1 toext from chat_table where toext=@e and msgread=0", "@e", BReg.GetKey("Extension")).Count > 0; }
        public static void SendHeartBeat(string version)
        {
            string ext = BReg.GetKey("Extension"), pcName = Environment.MachineName + Environment.UserName + version;
            Execute("delete from usage_table where ext=@e and pcname=@p", "@e", ext, "@p", pcName);
            Execute("insert into usage_table(ext, pcname, version, lastseen) values (@e, @p, @v, @d)", "@e", ext, "@p", pcName, "@v", version, "@d", DateTime.Now);
        }
        public static bool CheckForInternet() { try { using (var c = new System.Net.WebClient()) c.OpenRead("http://www.msftncsi.com/ncsi.txt").Dispose(); return HasInternet = true; } catch { return HasInternet = false; } }
        #endregion

        #region Caches
        public static cacheExt getCachedExt(string ext) { return cdExt.FirstOrDefault(e => e.Ext == ext) ?? new cacheExt(ext, "", "", "", 0, "", "", ""); }
        public static cacheAD getCacheADfromExt(string ext) { return cdAD.FirstOrDefault(a => a.Ext == ext) ?? new cacheAD(ext, "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", ""); }
        public static cacheAD getCacheADfromName(string name) { return cdAD.FirstOrDefault(a => a.Name == name) ?? new cacheAD("", name, "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", ""); }
        public static string getADuriFromName(string name) { return getCacheADfromName(name).Upn; }
        public static cacheFWD getCachedFWD(string ext) { return cdFWD.FirstOrDefault(f => f.Fromext == ext) ?? new cacheFWD(ext, "", ""); }
        public static cacheLync getLync(string email) { return cdLync.FirstOrDefault(l => l.Email == email); }
        public static cacheXMPP getXMPP(string ext, string email, string upn) { return cdXMPP.FirstOrDefault(x => x.Ext == ext || (!string.IsNullOrEmpty(email) && x.Email == email) || (!string.IsNullOrEmpty(upn) && x.Upn == upn)); }
        public static List<string> GetCachedLocal(string location) { return Strings("select ext from customphonebook_table where location=@l and locationtype='LOCAL' and localuser=@u", "@l", location, "@u", BReg.GetKey("Extension")); }
        public static List<string> GetCachedGlobal(string location) { return Strings("select ext from customphonebook_table where location=@l and locationtype='GLOBAL'", "@l", location); }
        public static List<string> GetCachedGlobalRange(string name)
        {
            cacheGroupRange range = cdGroupRange.FirstOrDefault(r => r.Location == name);
            long n;
            return range == null ? new List<string>() : cdExt.Where(e => long.TryParse(e.Ext, out n) && n >= range.StartNum && n <= range.EndNum).Select(e => e.Ext).ToList();
        }

        /// <summary>The picture of a number or name from the picture cache folder, or none.</summary>
        public static BitmapImage getCachedImageExtended(string number, string name, bool small = true)
        {
            string key = string.IsNullOrEmpty(number) ? name ?? "" : number;
            BitmapImage image;
            lock (cdPics)
            {
                if (cdPics.TryGetValue(key, out image)) return image;
                string file = Path.Combine(FolderPictureCache ?? "", key + ".png");
                if (!File.Exists(file)) return null;
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(Path.GetFullPath(file));
                if (small) bitmap.DecodePixelWidth = 48;
                bitmap.EndInit();
                bitmap.Freeze();
                return cdPics[key] = bitmap;
            }
        }

        public static void getAllPictures() { lock (cdPics) cdPics.Clear(); foreach (cacheExt e in cdExt.ToList()) getCachedImageExtended(e.Ext, e.Name, smallImages); }

        public static void getimageFromSQL(string ext)
        {
            foreach (object[] r in Rows("select photo from ad_table where ext=@e", "@e", ext))
                if (r[0] is byte[] && !string.IsNullOrEmpty(FolderPictureCache)) File.WriteAllBytes(Path.Combine(FolderPictureCache, ext + ".png"), (byte[])r[0]);
        }

        public static bool isExt(string number) { return cdExt.Any(e => e.Ext == number); }
        public static bool isPendingTransfer(string channel) { return pendingTransfer.Any(p => p.Channel == channel); }
        #endregion

        #region Calls
        public static CallsClass getExtensionMainCall(string ext)
        {
            return allCalls.FirstOrDefault(c => c.Extension == ext && c.State == "TALK") ?? allCalls.FirstOrDefault(c => c.Extension == ext)
                ?? new CallsClass("", ext, "", "", "", "IDLE", "", "", "", "", "", "", "");
        }

        public static CallsClass getCallForExtChannel(string ext, string channel) { return allCalls.FirstOrDefault(c => c.Extension == ext && c.Channel == channel); }

        /// <summary>The seconds the phone server reported for the call on channel, 0 when unknown.</summary>
        public static string getCallTimeSeconds(string channel)
        {
            CallsClass call = allCalls.Concat(myCalls).FirstOrDefault(c => c.Channel == channel);
            int seconds;
            return call != null && int.TryParse(call.Seconds, out seconds) ? seconds.ToString() : "0";
        }

        public static string getChannelSeconds(string channel) { return timestringconv(Convert.ToInt32(getCallTimeSeconds(channel))); }

        /// <summary>Reads the phone server's call list: one "CALL" line per call, fields separated by '|'.</summary>
        public static void buildAllCallsSocket() { allCalls = ParseCalls(SendSocket("<BOC><LISTCALLS>")); }

        public static void buildMyCallsSocket(string myPhone) { myCalls = allCalls.Where(c => c.Extension == myPhone || c.Line == myPhone).ToList(); }

        public static void buildAllCallsTAPI() { cleanupTAPIChannels(); }

        public static void buildMyCallsTAPI(string myPhone) { buildMyCallsSocket(myPhone); }

        public static void cleanupTAPIChannels() { allCalls.RemoveAll(c => c.State == "IDLE"); }

        public static void updateTAPICallTimes() { }

        private static List<CallsClass> ParseCalls(string reply)
        {
            return (reply ?? "").Split('\n').Select(l => l.Trim().Split('|')).Where(f => f.Length == 14 && f[0] == "CALL")
                .Select(f => new CallsClass(f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10], f[11], f[12], f[13])).ToList();
        }

        /// <summary>Sends one message to the phone server at SocketIP:SocketPort and answers its reply ("" when the server is down).</summary>
        public static string SendSocket(string message) { return SendTo(SocketIP, message); }

        public static string SendSocketToBA(string ip, string message) { return SendTo(ip, message); }

        private static string SendTo(string ip, string message)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(ip, Convert.ToInt32(SocketPort));
                    NetworkStream stream = client.GetStream();
                    byte[] bytes = Encoding.UTF8.GetBytes(message + "\n");
                    stream.Write(bytes, 0, bytes.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        string reply = reader.ReadToEnd();
                        SocketBroken = false;
                        return reply;
                    }
                }
            }
            catch (Exception ex)
            {
                SocketBroken = true;
                BError.report_error("SendSocket: " + ex.Message);
                return "";
            }
        }

        private static string Tag(string name, string value) { return "<" + name + ">" + value + "</" + name + ">"; }

        /// <summary>The extension, the number to dial and the extension's phone (SEP), as the transfer and redirect messages carry them.</summary>
        private static string ExtDialSep(string ext, string dial) { return Tag("EXT", ext) + Tag("DIAL", dial) + Tag("SEP", GetSEPFromExt(ext)); }

        public static string SocketmakeCall(string number) { return SendSocket("<BOC><MAKECALL>" + Tag("EXT", BReg.GetKey("Extension")) + Tag("DIAL", fixphone(number))); }
        public static string SocketanswerCall(string channel) { return SendSocket("<BOC><ANSWERCALL>" + Tag("CHANNEL", channel)); }
        public static string SockethangupCall(string channel) { return SendSocket("<BOC><HANGUPCALL>" + Tag("CHANNEL", channel)); }
        public static string SocketholdCall(string channel) { return SendSocket("<BOC><HOLDCALL>" + Tag("CHANNEL", channel)); }
        public static string SocketunholdCall(string channel) { return SendSocket("<BOC><UNHOLDCALL>" + Tag("CHANNEL", channel)); }
        public static string SocketparkCall(string channel) { return SendSocket("<BOC><PARKCALL>" + Tag("CHANNEL", channel)); }
        public static string SockettransferCall(string dial, string channel) { return SendSocket("<BOC><TRANSFERCALL>" + Tag("CHANNEL", channel) + ExtDialSep(BReg.GetKey("Extension"), dial)); }
        public static string SocketredirectCall(string dial, string channel) { return SendSocket("<BOC><REDIRECTCALL>" + Tag("CHANNEL", channel) + ExtDialSep(BReg.GetKey("Extension"), dial)); }
        public static string SocketredirectCallToMe(string ext, string channel) { return SendSocket("<BOC><REDIRECTCALL>" + Tag("CHANNEL", channel) + ExtDialSep(ext, BReg.GetKey("Extension"))); }

        /// <summary>Starts a supervised transfer; answers the channel of the new call to dial, which the server replies, and keeps it in AttendedTransferChannel.</summary>
        public static string SocketstartsupervisedtransferCall(string dial, string channel)
        {
            string reply = SendSocket("<BOC><STARTSUPERVISEDTRANSFER>" + Tag("CHANNEL", channel) + Tag("EXT", BReg.GetKey("Extension")) + Tag("DIAL", dial));
            string[] found = DR.Dlib.GetStringInBetween("<CHANNEL>", "</CHANNEL>", reply);
            return AttendedTransferChannel = found.Length > 0 ? found[0] : "";
        }

        public static string SocketendsupervisedtransferCall(string dial, string channel)
        {
            return SendSocket("<BOC><ENDSUPERVISEDTRANSFER>" + Tag("CHANNEL", channel) + Tag("ATTENDED", AttendedTransferChannel) + Tag("DIAL", dial));
        }

        public static void addtoconference(string channel, string number) { SendSocket("<BOC><ADDPARTICIPANT>" + Tag("EXT", BReg.GetKey("Extension")) + Tag("NUM", fixphone(number)) + Tag("CHANNEL", channel)); }

        public static void makecall(string number) { SocketmakeCall(number); logAction("CALL:" + number, "CALL"); }
        public static void answercall(string channel, string ext, string myPhone) { SocketanswerCall(channel); }
        public static void hangupcall(string channel, string ext, string myPhone) { SockethangupCall(channel); }
        public static void holdcall(string channel, string ext, string myPhone) { SocketholdCall(channel); }
        public static void unholdcall(string channel, string ext, string myPhone) { SocketunholdCall(channel); }
        public static void parkcall(string channel, string ext, string myPhone) { SocketparkCall(channel); }
        public static void redirectcall(string channel, string line, string dial) { SocketredirectCall(dial, channel); }
        public static void blindtransfer(string channel, string dial, string ext, string myPhone) { SockettransferCall(dial, channel); logAction("TRANSFER:" + dial, "TRANSFER"); }
        public static void beginattendedtransfer(string channel, string dial, string ext, string myPhone) { SocketstartsupervisedtransferCall(dial, channel); }
        public static void endattendedtransfer(string channel, string dial, string ext, string myPhone) { SocketendsupervisedtransferCall(dial, channel); AttendedTransferChannel = ""; }

        /// <summary>Records a call parked for someone, so the park list can show it.</summary>
        public static void AddParkFor(string callerid, string name, string forExt, string group, string groupType, string channel)
        {
            Execute("insert into parkedfor_table(callerid, calleridname, ext, groupname, grouptype, channel, parked) values (@c, @n, @e, @g, @t, @ch, @d)",
                "@c", callerid, "@n", name, "@e", forExt, "@g", group, "@t", groupType, "@ch", channel, "@d", DateTime.Now);
        }

        public static void AddParkForGroup(string callerid, string name, string myExt, string group, string groupType, string channel) { AddParkFor(callerid, name, myExt, group, groupType, channel); }

        public static void StartTAPI() { tapiManager = new TapiManager("SydaTix"); tapiManager.Initialize(); }
        public static void StopTAPI() { tapiManager.Shutdown(); }

        /// <summary>Starts CRM access when it is enabled; the organization service address follows from the server and organization settings.</summary>
        public static void InitCRM()
        {
            if (BReg.GetKey("CRMEnabled") != "1") { crm = null; return; }
            string server = BReg.GetKey("CRMServer").TrimEnd('/'), org = BReg.GetKey("CRMOrg");
            crm = new DradeRixClass(server, org, server + "/XRMServices/2011/Discovery.svc", server + "/" + org + "/XRMServices/2011/Organization.svc",
                BReg.GetKey("CRMUser"), BReg.GetKey("CRMDomain"), base64Decode(BReg.GetKey("CRMPassword")), BReg.GetKey("CRMAuth"));
        }
        #endregion

        #region Devices
        private static readonly WMPLib.WindowsMediaPlayer player = new WMPLib.WindowsMediaPlayer();
        private static readonly BusylightSDK.SDK busylight = new BusylightSDK.SDK();
        private static readonly Blynclight.BlynclightController blynclight = new Blynclight.BlynclightController();

        public static void playSound(string file = "Sounds\\ring.wav") { player.URL = Path.Combine(FolderApp ?? "", file); player.controls.play(); }
        public static void BlyncGreen() { Blync("GREEN"); }
        public static void BlyncRed() { Blync("RED"); }
        public static void BlyncWhite() { Blync("WHITE"); }
        private static void Blync(string color) { for (int i = 0; i < blynclight.InitBlyncDevices(); i++) blynclight.TurnOn(color, i); BlyncColor = color; }
        public static void BusyLightGreen() { busylight.Light(BusylightSDK.BusylightColor.Green); }
        public static void BusylightRed() { busylight.Light(BusylightSDK.BusylightColor.Red); }
        public static void BusylightRedPulse() { busylight.Pulse(BusylightSDK.BusylightColor.Red); }
        #endregion
    }
}
