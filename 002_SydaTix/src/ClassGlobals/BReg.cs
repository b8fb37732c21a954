/*
 * Keeps the console's per-user settings as string values under one registry key in HKCU, held open
 * in MyRegKey. CheckAllRegistry runs the startup sequence. It treats an empty ServerIP as a first
 * run and imports a shared settings file in that case. Then it fills each listed value that is
 * missing with a default, builds the SQL connection string from the stored values, and creates the
 * working folders. GetKey, SetKey and CheckKey read and write single values and report failures
 * through BError. exportReg and importReg move values to and from a name,value text file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace SydaTix.ClassGlobals {
	class BReg {
		/// <summary>
		/// CreateSubKey opens the key for writing and creates it if absent; this happens once, when
		/// the class is first used, and every method below shares this handle.
		/// </summary>
		public static RegistryKey MyRegKey = Registry.CurrentUser.CreateSubKey(@"Software\Northwind Telecom\Northwind Operator Console 3");

		public static void exportReg(string fname) {
			// Each value becomes one CRLF-terminated line such as LastX,0. If reading fails
			// partway, the lines collected so far are still saved.
			string buf = "";
			try {
				foreach (string keyname in MyRegKey.GetValueNames()) {
					buf += keyname + "," + MyRegKey.GetValue(keyname).ToString() + "\r\n";
				}
			} catch {
			}
		   
			try {
				// When there are no values, no file is written, so an existing file at fname stays
				// as it was.
				if(!string.IsNullOrEmpty(buf)) {
					Globals.SaveTextToFile(buf, fname);
				}
				
			} catch {
			}

		   
		}

		/// <summary>
		/// Replays a file in the exportReg format. CheckKey creates each value if it is missing,
		/// then SetKey overwrites it, so each imported value replaces the local one.
		/// </summary>
		public static void importReg(string fn) {
			try {
				if (File.Exists(fn)) {
					using (StringReader reader = new StringReader(Globals.GetFileContents(fn))) {
						string line;

						try {
							while ((line = reader.ReadLine()) != null) {
								try {
									// The split stops at the first comma: "SQLPort,1433" gives
									// SQLPort and 1433, and "GABColWidth,48,100" gives GABColWidth
									// and "48,100". A line with no comma yields one element, so
									// index 1 throws and only that line is skipped.
									string[] allkeyvalues = line.Split(new char[] { ',' }, 2);
									// CustomFontSize and ExtColumnWidths are never imported, so
									// those two stay per machine.
									if (allkeyvalues[0].ToString() != "CustomFontSize") {
										if (allkeyvalues[0].ToString() != "ExtColumnWidths") {
											try {
												CheckKey(allkeyvalues[0].ToString(), allkeyvalues[1].ToString());
												SetKey(allkeyvalues[0].ToString(), allkeyvalues[1].ToString());
											} catch {
											}
										}
										
									}

								} catch {
								}



							}
						} catch {
						}
					}
				}
			} catch {
			}
		}
		
		/// <summary>
		/// Failures never throw to the caller. A report is built from the exception's first stack
		/// frame (method, message, line, column) and logged as an error.
		/// </summary>
		public static void SetKey(string keyname, string keyvalue) {
			try {
				MyRegKey.SetValue(keyname, keyvalue);
			} catch (Exception ex) {
				StackTrace stackTrace = new StackTrace(ex, true);
				var buf = "BReg.SetKey: An Error was trapped in Northwind Telecom Operator Console.\r\n" + ex.Source.ToString() + "\r\n";
				buf += stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
				buf += "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
				buf += "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
				BError.report_error(buf);
			}
		}

		/// <summary>
		/// Returns the value as text, or "" when it cannot be read. A missing value makes GetValue
		/// return null, and ToString then throws into the catch. So on a first run,
		/// GetKey("ServerIP") logs an error and returns "".
		/// </summary>
		public static string GetKey(string keyname) {
			string retval = "";
			try {
				retval = MyRegKey.GetValue(keyname).ToString();
			} catch (Exception ex) {
				retval = "";
				StackTrace stackTrace = new StackTrace(ex, true);
				var buf = "BReg.GetKey: (" + keyname + ") An Error was trapped in Northwind Telecom Operator Console.\r\n" + ex.Source.ToString() + "\r\n";
				buf += stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
				buf += "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
				buf += "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
				// Failed lookups for names containing OV-LANG are not reported, so these can be
				// probed quietly.
				if (!keyname.Contains("OV-LANG")) {
					BError.report_error(buf);
				}
				
			}
			return retval;
		}
		public static void CheckKey(string keyname, string defaultkeyvalue) {
			try {
				// The default is written only when the value does not exist, so existing settings
				// are never overwritten; a stored empty string counts as existing.
				if (MyRegKey.GetValue(keyname) == null) {
					try {
						MyRegKey.SetValue(keyname, defaultkeyvalue);
					} catch (Exception Ex) {
						StackTrace stackTrace = new StackTrace(Ex, true);
						var buf = "BReg.CheckKey: An Error was trapped in Northwind Telecom Operator Console.\r\n" + Ex.Source.ToString() + "\r\n";
						buf += stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + Ex.Message.ToString() + "\r\n";
						buf += "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
						buf += "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
						BError.report_error(buf);
					}
				}
			} catch {
			}
		}
		public static bool CheckAllRegistry() {
			// This becomes true only when every step up to folder creation finishes. An exception
			// outside the inner try blocks is logged, and the remaining steps, including the
			// connection string and the folders, are skipped.
			bool retval = false;
			try {

				try {
					// FirstRun is only ever set here, never cleared.
					if(string.IsNullOrEmpty(GetKey("ServerIP"))) {
						Globals.FirstRun = true;
					}
				} catch {
					Globals.FirstRun = true;
				}

				try {
					// The import runs before the defaults so that shared values win; CheckKey then
					// only fills the names the file lacked.
					if(Globals.FirstRun && File.Exists(Globals.SharedFolderSettingsFile)) {
						//import registry settings from the shared settings file if it exists 
						importReg(Globals.SharedFolderSettingsFile);
					}
				} catch {
				}

				// Every default must exist before buildSQLConnectionString below, which reads
				// ServerIP, SQLPort, SQLIntegratedSecurity, ServerUser and ServerPassword.
				CheckKey("BLFFilter", "0");
				CheckKey("ServerIP", "127.0.0.1");
				CheckKey("ServerUser", "sa");
				// Password values are stored through Globals.base64Encode, and ServerPassword is
				// read back with base64Decode when the connection string is built.
				CheckKey("ServerPassword", Globals.base64Encode("DEFAULT_PASSWORD_PLACEHOLDER"));
				CheckKey("Extension", "");
				CheckKey("ExtensionName", "");
				CheckKey("LastX", "0");
				CheckKey("LastY", "0");
				CheckKey("LastHeight", "750");
				CheckKey("LastWidth", "1200");
				CheckKey("CustomLogo", "");
				CheckKey("AlwaysOnTop", "0");
				// The CEndDate default is two months from now, formatted by DateTime.ToString in
				// the current culture and then base64-encoded.
				CheckKey("CEndDate", Globals.base64Encode(DateTime.Now.AddMonths(2).ToString()));
				CheckKey("MyCompany", "Not Entered");
				CheckKey("ProductKey", "Not Entered");
				CheckKey("PopCall", "0");
				CheckKey("WANUser", "0");
				CheckKey("WANTime", "2");
				CheckKey("XMPPUser", "");
				CheckKey("XMPPPassword", Globals.base64Encode("DEFAULT_PASSWORD_PLACEHOLDER"));
				CheckKey("XMPPServer", "");
				CheckKey("XMPPEnabled", "0");
				CheckKey("AutoUpdate", "1");
				CheckKey("UpdateFromInternet", "0");
				CheckKey("TAPIHybrid", "1");
				CheckKey("DialForOutside", "9");
				CheckKey("DialForInside", "");
				CheckKey("MyPhone", "");
				CheckKey("VMPrepend", "*");
				CheckKey("DomainUser", "Administrator");
				CheckKey("DomainPassword", Globals.base64Encode("Password"));
				CheckKey("DomainName", "");
				CheckKey("RequireElevated", "0");
				CheckKey("ParkYellow", "60");
				CheckKey("ParkOrange", "120");
				CheckKey("ParkRed", "180");
				CheckKey("DialViaXMLToPhone", "0");
				CheckKey("FFTransferType", "0");
				CheckKey("LastUpdateCheck", DateTime.Now.ToString());
				CheckKey("PhoneSoftKeys", "4");
				CheckKey("PhoneMeetMeKey", "2");
				CheckKey("DefaultPagingGroup", "None");
				CheckKey("DefaultTextGroup", "None");
				CheckKey("DisableCIDVisibility", "0");
				CheckKey("DisableForwarding", "0");
				CheckKey("DisableHangupNotification", "0");
				CheckKey("InternationalDialCode", "");
				CheckKey("InternationalIgnore", "+1");
				CheckKey("AutoSelectTalkingCall", "0");
				CheckKey("ADSearching", "0");
				CheckKey("TimeZoneOffset", "0");
				// importReg skips this value and ExtColumnWidths, so these defaults apply on each
				// machine even after an import.
				CheckKey("CustomFontSize", "11");
				CheckKey("CustomFontFamily", "Segoe UI");
				CheckKey("BackupServerIP", "0.0.0.0");
				CheckKey("ADCellstoMyAB", "0");
				CheckKey("ADPrimarytoMyAB", "0");
				CheckKey("ADExtToExt", "0");
				CheckKey("PromptForPhone", "0");
				CheckKey("DisableMenuChat", "0");
				CheckKey("DisableMenuMessageToPhone", "0");
				CheckKey("DisableMenuPageToPhone", "0");
				CheckKey("DisableMenuCallWith", "0");
				CheckKey("DisableMenuForwardPhone", "0");
				CheckKey("DisableMenuForwardwithServer", "0");
				CheckKey("SendToEXEorURL", "https://www.google.com/?#q=||THENUMBER||");
				CheckKey("SendToEXEorURLParams", " ");
				CheckKey("NegotiateTSP", "0");
				CheckKey("LaunchBLF", "0");
				CheckKey("LeaveSearch", "0");
				CheckKey("ADExtAsInternal", "1");
				CheckKey("ShowTransferFollow", "1");
				CheckKey("HideAllGroup", "0");
				CheckKey("SQLPort", "1433");
				CheckKey("SQLIntegratedSecurity", "0");
				CheckKey("NoPictures", "0");
				CheckKey("MinimizeRibbon", "0");
				CheckKey("ShowParkObjects", "0");
				CheckKey("SmallImages", "0");
				CheckKey("UseCustom", "1");
				CheckKey("UseCustomName", "All");
				CheckKey("MyCallsHeight", "100");
				CheckKey("LOHeight", "100");
				CheckKey("ParkingLotHeight", "100");
				CheckKey("DefaultActionExtDD", "PROMPT");
				CheckKey("DefaultActionExtDC", "PROMPT");
				CheckKey("DefaultActionLODD", "PROMPT");
				CheckKey("DefaultActionLODC", "PROMPT");
				CheckKey("DefaultActionGlobalDC", "PROMPT");
				CheckKey("DefaultActionGlobalDD", "PROMPT");
				CheckKey("DefaultActionMYABDC", "PROMPT");
				CheckKey("DefaultActionMYABDD", "PROMPT");
				CheckKey("IgnorePlusOnDial", "0");
				CheckKey("ExtColumnWidths", "50,100,46,46,46,46,75,155,55,110,80,80,46,46,0,10");
				CheckKey("DefaultColorTheme", "#FF212121");
				CheckKey("Theme", "Office 2016 Light");
				// Set eight days in the past, so the stored time is already a week and a day old
				// on a first run.
				CheckKey("LastPictureGrab", DateTime.Now.AddDays(-8).ToString());
				CheckKey("ChatType", "BOC");
				CheckKey("ExclColExtPhoto", "0");
				CheckKey("ExclColExtName", "0");
				CheckKey("ExclColExtCallStatusPic", "0");
				CheckKey("ExclColExtOtherStatus", "0");
				CheckKey("ExclColExtHuntGroupStatus", "0");
				CheckKey("ExclColExtChatStatus", "0");
				CheckKey("ExclColExtExtension", "0");
				CheckKey("ExclColExtCallStatus", "0");
				CheckKey("ExclColExtTime", "0");
				CheckKey("ExclColExtTitle", "0");
				CheckKey("ExclColExtDepartment", "0");
				CheckKey("ExclColExtNotes", "0");
				CheckKey("ExclColExtVM", "0");
				CheckKey("ExclColTextNotes", "1");
				CheckKey("ExclColOffice", "1");
				CheckKey("CalHourStart", "6");
				CheckKey("CalHourEnd", "20");
				CheckKey("ShowCallReason", "1");
				CheckKey("SearchLO", "0");
				CheckKey("ShowNonPrimaryLineDetails", "0");
				CheckKey("DisableParkDecline", "0");
				CheckKey("HideQuickBar", "0");
				CheckKey("FindCIDinAB", "0");
				CheckKey("UpdateService", "1");
				CheckKey("HideParkingLot", "0");
				CheckKey("HideExtToolbar", "0");
				CheckKey("DisableAllUpdates", "0");
				CheckKey("SearchGABExtened", "0");
				CheckKey("SettingsLocked", "0");
				CheckKey("MaxRowHeight", "0");
				CheckKey("SettingsPassword", Globals.base64Encode("DEFAULT_PASSWORD_PLACEHOLDER"));
				CheckKey("HideRightClickNotes", "0");
				CheckKey("ADOnly", "0");
				CheckKey("NameOnlySearch", "0");
				CheckKey("DisableRedirect", "0");
				CheckKey("HuntGetLiveInfo", "1");
				CheckKey("ForceInternetUpdate", "0");
				CheckKey("DisableSearchFocus", "0");
				CheckKey("SearchSleep", "450");
				CheckKey("Redial", "411");
				CheckKey("HideHGNum", "0");
				CheckKey("OnPageUser", "User");
				CheckKey("OnPageFrom", "User@domain");
				CheckKey("ForceGABUpdate", "0");
				CheckKey("BOCParkOnly", "0");
				CheckKey("GABColWidth", "48,100,48,100,100,100,100,100,150,100,50");
				CheckKey("OnPagePassword", Globals.base64Encode("DEFAULT_PASSWORD_PLACEHOLDER"));
				CheckKey("PredictiveTransfer", "1");
				CheckKey("PTPrompt", "1");
				CheckKey("TigerTextUser", "User");
				CheckKey("TigerTextPassword", Globals.base64Encode("Password"));
				CheckKey("TigerTextShowIncoming", "0");
				CheckKey("TigerTextURL", TT.Win.SDK.Global.API_Base_Url);
				CheckKey("SearchLimit", "199");
				CheckKey("CRMEnabled", "0");
				CheckKey("CRMServer", "https://crm.dynamics.com");
				CheckKey("CRMOrg", "YourOrgName");
				CheckKey("CRMAuth", "ActiveDirectory");
				CheckKey("CRMUser", "user");
				CheckKey("CRMPassword", Globals.base64Encode("password"));
				CheckKey("CRMDomain", "domain");
				CheckKey("CRMRegion", "US");
				CheckKey("CRMCleanNumbers", "0");
				CheckKey("ShowSelectedUser", "1");
				CheckKey("DisplayMode", "Advanced");
				CheckKey("EnableBlynclight", "0");
				CheckKey("EnableBusylight", "0");
				CheckKey("BlyncFlash", "0");
				CheckKey("ShowDesktopNotifications", "1");
				

				try {
					// A non-numeric or empty SearchLimit makes Convert.ToInt32 throw, so the limit
					// falls back to 199, the same as the default.
					Globals.searchlimit = Convert.ToInt32(GetKey("SearchLimit"));
				} catch {
					Globals.searchlimit = 199;
				}

				try {
					DateTime DateToday = System.DateTime.Now;
					// On the first day of every month, PTPrompt is forced back to 1 even if the
					// user turned it off.
					if (DateToday.Day == 1) {
						SetKey("PTPrompt", "1");
					}
				} catch {
				}
				// ForceSocketMode defaults to 1 in a remote desktop session and 0 otherwise, but
				// only when no value is stored yet.
				if (SystemParameters.IsRemoteSession == false) {
					CheckKey("ForceSocketMode", "0");
				} else {
					CheckKey("ForceSocketMode", "1");
				}
				CheckKey("TAPIDetectOffline", "0");

				// The default prefers the Program Files (x86) path, then Program Files, then
				// placeholder text.
				if (File.Exists(@"C:\Program Files (x86)\Northwind Telecom\BOCARISetup\BOC-ARI.exe")) {
					CheckKey("VMDoubleClick", @"C:\Program Files (x86)\Northwind Telecom\BOCARISetup\BOC-ARI.exe");
				} else if (File.Exists(@"C:\Program Files\Northwind Telecom\BOCARISetup\BOC-ARI.exe")) {
					CheckKey("VMDoubleClick", @"C:\Program Files\Northwind Telecom\BOCARISetup\BOC-ARI.exe");
				} else {
					CheckKey("VMDoubleClick", "Exe or URL Path Here");
				}

				// This runs after all defaults, so every key read while building the string
				// exists.
				buildSQLConnectionString(GetKey("ServerIP"));

				// Only this exact stored value is rewritten; any other theme value is left alone.
				if (GetKey("DefaultColorTheme") == "FF548ED5") {
					SetKey("DefaultColorTheme", "FF212121");
				}

				if (!Directory.Exists(Globals.FolderBase)) {
					Directory.CreateDirectory(Globals.FolderBase);
				}

				// The cache folder is created after FolderBase.
				if (!Directory.Exists(Globals.FolderPictureCache)) {
					Directory.CreateDirectory(Globals.FolderPictureCache);
				}

				retval = true;
			} catch (Exception Ex) {
				StackTrace stackTrace = new StackTrace(Ex, true);
				var buf = "BReg.CheckAllRegistry: An Error was trapped in Northwind Telecom Operator Console.\r\n" + Ex.Source.ToString() + "\r\n";
				buf += stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + Ex.Message.ToString() + "\r\n";
				buf += "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
				buf += "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
				BError.report_error(buf);
			}
			return retval;
		}

		/// <summary>
		/// Sets BData.DBConnString for the BOC database, with Timeout=7 and a pool size of 10000.
		/// SQLIntegratedSecurity "1" selects SSPI; any other value selects SQL login with the user
		/// and decoded password. ",port" is appended only when SQLPort is not "1433". For example,
		/// ip db1 with SQLPort 1500 and SQL login gives SERVER=tcp:db1,1500.
		/// </summary>
		public static void buildSQLConnectionString(string ip) {
			string serverip = ip;
			if (GetKey("SQLIntegratedSecurity") == "1") {

				if (GetKey("SQLPort") != "1433") {

					ClassData.BData.DBConnString = "DATABASE=BOC;MAX POOL SIZE=10000;SERVER=tcp:" + serverip +
						"," + GetKey("SQLPort") + ";Integrated Security=sspi;Timeout=7";
				} else {
					ClassData.BData.DBConnString = "DATABASE=BOC;MAX POOL SIZE=10000;SERVER=tcp:" + serverip +
						";Integrated Security=sspi;Timeout=7";

				}
			} else {

				if (GetKey("SQLPort") != "1433") {

					ClassData.BData.DBConnString = "DATABASE=BOC;MAX POOL SIZE=10000;SERVER=tcp:" + serverip +
						"," + GetKey("SQLPort") + ";Timeout=7;user id=" + quoteConnValue(GetKey("ServerUser")) +
						";password=" + quoteConnValue(Globals.base64Decode(GetKey("ServerPassword")));

				} else {
					ClassData.BData.DBConnString = "DATABASE=BOC;MAX POOL SIZE=10000;SERVER=tcp:" + serverip +
						";Timeout=7;user id=" + quoteConnValue(GetKey("ServerUser")) + ";password=" +
						quoteConnValue(Globals.base64Decode(GetKey("ServerPassword")));
				}
			}
		}

		/// <summary>
		/// Wraps the value in double quotes and doubles any inner quote, so ; or = in a user or
		/// password stays inside the value. For example, ab"c becomes "ab""c".
		/// </summary>
		private static string quoteConnValue(string v) {
			return "\"" + v.Replace("\"", "\"\"") + "\"";
		}


	}
}
