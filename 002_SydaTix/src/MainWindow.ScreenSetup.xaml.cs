/*
 * Sets up the main window at startup from two sources: values from Globals.getSetting and keys
 * read and written through BReg. These feed flags on Globals, enable or hide ribbon and menu
 * controls, restore saved column widths, heights and fonts, and start background work such as the
 * internet check and the analytics thread. setScreenObjects runs as a long chain of separate
 * try/catch blocks that swallow their exceptions, so a bad or missing value only skips its own
 * block. Order matters because later blocks read flags set earlier: HasGroupMessaging decides at
 * the end whether loadGPGroups runs. loadGPGroups fills the voice and text paging-group combos
 * from SQL and preselects the saved defaults.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using SydaTix.ClassData;
using SydaTix.ClassGlobals;
using DradeRix;
using DR;
using Telerik.Windows.Controls;
using System.Globalization;



namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
#pragma warning disable CS1591

    public partial class MainWindow : Window
    {
        #region Global Screen Calls
        /// <summary>
        /// Applies every startup setting in a fixed order; each step is wrapped so that one failure
        /// never stops the later steps, and flags are mostly only raised here, never cleared.
        /// </summary>
        private void setScreenObjects()
        {
            // Set Various Settings
            #region "Set various initial screen settings"
            try
            {
                try
                {
                    // Fills the font-size list only when it is empty, so calling this method again
                    // does not add duplicate entries.
                    if (this.fontSizeComboBox.Items.Count == 0)
                    {
                        // Adds the values 8 through 18 inclusive, 11 entries, as strings such as
                        // "8" and "18", because the saved size is matched against these strings.
                        for (double a = 8; a < 19; a++)
                        {
                            this.fontSizeComboBox.Items.Add(a.ToString());
                        }
                        
                    }
                }
                catch
                {
                }
                // SelectedItem is matched against the string list built above, so a saved size
                // such as "12" matches the entry "12".
                this.fontSizeComboBox.SelectedItem = BReg.GetKey("CustomFontSize");
                this.fontsComboBox.SelectedItem = BReg.GetKey("CustomFontFamily");
            }
            catch
            {
            }
            #endregion
            try
            {
                setColorTheme();
            }
            catch
            {
            }
      
            try
            {
                // Group messaging is on only when the setting equals this exact string; in every
                // other case, including a missing setting, five messaging and paging controls are
                // disabled.
                if (Globals.getSetting("DIPaging") == "UGFnaW5n")
                {
                    // HasGroupMessaging is read again near the end of this method to decide
                    // whether the paging ribbon is shown and the paging groups are loaded.
                    Globals.HasGroupMessaging = true;
                }
                else
                {
                    this.EGmenuMsgGroup.IsEnabled = false;
                    this.EGmenuPageGroup.IsEnabled = false;
                    this.EGmenuParkGroup.IsEnabled = false;
                    this.MsgButton.IsEnabled = false;
                    this.PageButton.IsEnabled = false;
                }
            }
            catch
            {
            }
            try
            {
                // The shared setting decides first; only the exact value "1" turns caller ID
                // hiding on.
                if (Globals.getSetting("DisableCIDVisibility") == "1")
                {
                    Globals.DisableCID = true;
                }
                else
                {
                    Globals.DisableCID = false;
                }
                // Overwrite with local settings
                if (BReg.GetKey("DisableCIDVisibility") == "1")
                {
                    // The BReg key can only turn hiding on. It cannot turn hiding off when the
                    // shared setting already enabled it.
                    Globals.DisableCID = true;
                }
            }
            catch
            {
            }
            try
            {
                // Only sets the flag to true, so a value other than "1" leaves whatever value the
                // flag already had.
                if (BReg.GetKey("ShowNonPrimaryLineDetails") == "1")
                {
                    Globals.ShowNonPrimaryLineDetails = true;
                }
            }
            catch
            {
            }
            try
            {
                // Save key for tgtt
                BReg.SetKey("ProductKey", Globals.getSetting("PK"));
                // Copies the shared product key and company values into BReg keys so they are
                // available locally.
                BReg.SetKey("MyCompany", Globals.getSetting("Company"));
            }
            catch
            {
            }
            try
            {
                // Disable Forwarding if Needed
                if (BReg.GetKey("DisableForwarding") == "1")
                {
                    // Three checks in this block can disable forwarding, and none of them sets
                    // DisableFWD back to false, so any one of them is enough.
                    Globals.DisableFWD = true;
                    this.ribForwardServerButton.IsEnabled = false;
                    
                }
                try
                {
                    // A case-sensitive comparison: only the exact string "False" disables
                    // forwarding.
                    if (Globals.getSetting("AllowFWD") == "False")
                    {
                        Globals.DisableFWD = true;
                        this.ribForwardServerButton.IsEnabled = false;
                    }
                }
                catch
                {
                    
                }
                if (BReg.GetKey("DisableMenuForwardwithServer") == "1")
                {
                    // Only the ribbon button is disabled here; DisableFWD is left unchanged.
                    this.ribForwardServerButton.IsEnabled = false;
                    
                }
                if (BReg.GetKey("DisableMenuForwardPhone") == "1")
                {
                    // Sets the flag but leaves the ribbon button enabled, unlike the check above.
                    Globals.DisableFWD = true;
                }
            }
            catch
            {
            }
            try // go to last location sort
            {
                // The last location is restored before the column widths are applied.
                goToLastLocation();
                // The saved widths are one comma-separated string, where position i holds the
                // width of column i of extensionGV; for example "60,120,0" gives column 0 a width
                // of 60, column 1 a width of 120 and column 2 auto size.
                string[] colWidths = BReg.GetKey("ExtColumnWidths").Split(new[] { ',' });


                // The single "|" evaluates all fifteen keys. If any one column is excluded, every
                // column is handled one by one below; otherwise only zero widths are reset in the
                // else branch.
                if (BReg.GetKey("ExclColExtPhoto") == "1" | BReg.GetKey("ExclColExtName") == "1" | BReg.GetKey("ExclColExtCallStatusPic") == "1" | BReg.GetKey("ExclColExtOtherStatus") == "1" | BReg.GetKey("ExclColExtHuntGroupStatus") == "1" | BReg.GetKey("ExclColExtChatStatus") == "1" | BReg.GetKey("ExclColExtExtension") == "1" | BReg.GetKey("ExclColExtCallStatus") == "1" | BReg.GetKey("ExclColExtTime") == "1" | BReg.GetKey("ExclColExtTitle") == "1" | BReg.GetKey("ExclColExtDepartment") == "1" | BReg.GetKey("ExclColExtNotes") == "1" | BReg.GetKey("ExclColExtVM") == "1" | BReg.GetKey("ExclColTextNotes") == "1" | BReg.GetKey("ExclColOffice") == "1")
                {
                    // The same rule is used for each column: an excluded column gets width 0 and
                    // is hidden, a saved "0" becomes NaN (auto size), and any other saved value is
                    // parsed with the invariant culture, so "85.5" becomes 85.5.
                    if (BReg.GetKey("ExclColExtPhoto") == "1")
                    {
                        this.extensionGV.Columns[0].Width = 0;
                    }
                    else
                    {
                        if (colWidths[0] == "0")
                        {
                            this.extensionGV.Columns[0].Width = Double.NaN;
                        }
                        else
                        {
                            // Any parse error or a missing position in colWidths jumps to the
                            // outer catch. That skips every later column and the global address
                            // book widths.
                            this.extensionGV.Columns[0].Width = Convert.ToDouble(colWidths[0].ToString(), CultureInfo.InvariantCulture);
                            // Ignore previous column widths that may not apply to small pictures.
                            if (Convert.ToInt32(colWidths[0].ToString()) < 50 && Globals.smallImages == false)
                            {
                                this.extensionGV.Columns[0].Width = Double.NaN;
                            }

                        }

                    }
                    if (BReg.GetKey("ExclColExtName") == "1")
                    {
                        this.extensionGV.Columns[1].Width = 0;
                    }
                    else
                    {
                        if (colWidths[1] == "0")
                        {
                            this.extensionGV.Columns[1].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[1].Width = Convert.ToDouble(colWidths[1].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtCallStatusPic") == "1")
                    {
                        this.extensionGV.Columns[2].Width = 0;
                    }
                    else
                    {
                        if (colWidths[2] == "0")
                        {
                            this.extensionGV.Columns[2].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[2].Width = Convert.ToDouble(colWidths[2].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtOtherStatus") == "1")
                    {
                        this.extensionGV.Columns[3].Width = 0;
                    }
                    else
                    {
                        if (colWidths[3] == "0")
                        {
                            this.extensionGV.Columns[3].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[3].Width = Convert.ToDouble(colWidths[3].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtHuntGroupStatus") == "1")
                    {
                        this.extensionGV.Columns[4].Width = 0;
                    }
                    else
                    {
                        if (colWidths[4] == "0")
                        {
                            this.extensionGV.Columns[4].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[4].Width = Convert.ToDouble(colWidths[4].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtChatStatus") == "1")
                    {
                        this.extensionGV.Columns[5].Width = 0;
                    }
                    else
                    {
                        if (colWidths[5] == "0")
                        {
                            this.extensionGV.Columns[5].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[5].Width = Convert.ToDouble(colWidths[5].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtExtension") == "1")
                    {
                        this.extensionGV.Columns[6].Width = 0;
                    }
                    else
                    {
                        if (colWidths[6] == "0")
                        {
                            this.extensionGV.Columns[6].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[6].Width = Convert.ToDouble(colWidths[6].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtCallStatus") == "1")
                    {
                        this.extensionGV.Columns[7].Width = 0;
                    }
                    else
                    {
                        if (colWidths[7] == "0")
                        {
                            this.extensionGV.Columns[7].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[7].Width = Convert.ToDouble(colWidths[7].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtTime") == "1")
                    {
                        this.extensionGV.Columns[8].Width = 0;
                    }
                    else
                    {
                        if (colWidths[8] == "0")
                        {
                            this.extensionGV.Columns[8].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[8].Width = Convert.ToDouble(colWidths[8].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtTitle") == "1")
                    {
                        this.extensionGV.Columns[9].Width = 0;
                    }
                    else
                    {
                        if (colWidths[9] == "0")
                        {
                            this.extensionGV.Columns[9].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[9].Width = Convert.ToDouble(colWidths[9].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtDepartment") == "1")
                    {
                        this.extensionGV.Columns[10].Width = 0;
                    }
                    else
                    {
                        if (colWidths[10] == "0")
                        {
                            this.extensionGV.Columns[10].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[10].Width = Convert.ToDouble(colWidths[10].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    // Column 11 uses the office key and column 14 the text-notes key, so the index
                    // order is not the order of the keys in the condition above.
                    if (BReg.GetKey("ExclColOffice") == "1")
                    {
                        this.extensionGV.Columns[11].Width = 0;
                    }
                    else
                    {
                        if (colWidths[11] == "0")
                        {
                            this.extensionGV.Columns[11].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[11].Width = Convert.ToDouble(colWidths[11].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtNotes") == "1")
                    {
                        this.extensionGV.Columns[12].Width = 0;
                    }
                    else
                    {
                        if (colWidths[12] == "0")
                        {
                            this.extensionGV.Columns[12].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[12].Width = Convert.ToDouble(colWidths[12].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColExtVM") == "1")
                    {
                        this.extensionGV.Columns[13].Width = 0;
                    }
                    else
                    {
                        if (colWidths[13] == "0")
                        {
                            this.extensionGV.Columns[13].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[13].Width = Convert.ToDouble(colWidths[13].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                    if (BReg.GetKey("ExclColTextNotes") == "1")
                    {
                        this.extensionGV.Columns[14].Width = 0;
                    }
                    else
                    {
                        if (colWidths[14] == "0")
                        {
                            this.extensionGV.Columns[14].Width = Double.NaN;
                        }
                        else
                        {
                            this.extensionGV.Columns[14].Width = Convert.ToDouble(colWidths[14].ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                }
                else
                {
                    // When no column is excluded, the saved widths are not applied; only columns
                    // that currently have width 0 get auto size again. The loop runs once for each
                    // saved entry.
                    for (int i = 0; i < colWidths.Length; i++)
                    {
                        if (extensionGV.Columns[i].Width == 0)
                        {
                            extensionGV.Columns[i].Width = Double.NaN;
                        }
                    }
                }
                // Global address book
                try
                {
                    // The global address book widths use their own key and their own try, so a
                    // failure here does not skip the later parking lot step.
                    string[] colWidths1 = BReg.GetKey("GABColWidth").Split(new[] {','});
                    for (int j = 0; j < colWidths1.Length; j++)
                    {
                        // The test is on the column's current width, not on the saved value. A
                        // hidden column becomes auto size, and every other column gets its saved
                        // width.
                        if (globalGV.Columns[j].Width == 0)
                            globalGV.Columns[j].Width = Double.NaN;
                        else
                        {
                            globalGV.Columns[j].Width = Convert.ToDouble(colWidths1[j].ToString(), CultureInfo.InvariantCulture);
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
            // Parking lot size
            try
            {
                // The parking lot columns use the same rule as the global address book: width 0
                // becomes auto size, and any other column gets its saved width.
                string[] parkColWidths = BReg.GetKey("ParkColumnWidths").Split(new[] { ',' });
                for (int i = 0; i < parkColWidths.Length; i++)
                {
                    if (parkingLotGV.Columns[i].Width == 0)
                        parkingLotGV.Columns[i].Width = Double.NaN;
                    else
                    {
                        parkingLotGV.Columns[i].Width = Convert.ToDouble(parkColWidths[i].ToString(), CultureInfo.InvariantCulture);
                    }
                }

            }
            catch
            {

            }
            try
            {
                // Chat is disabled when the shared setting is exactly "False" or the local menu
                // key is "1"; the flag is never reset to false here.
                if (Globals.getSetting("AllowChat") == "False" | BReg.GetKey("DisableMenuChat") == "1")
                {
                    Globals.DisableChat = true;
                }
            }
            catch
            {
            }
            try
            {
                if (BReg.GetKey("DisableMenuForwardPhone") == "1")
                {
                    Globals.DisableFWD = true;
                }
            }
            catch
            {
            }
            try
            {
                if (BReg.GetKey("DisableMenuPageToPhone") == "1")
                {
                    // Paging to phones is only ever disabled here, never enabled.
                    Globals.DisablePaging = true;
                }
            }
            catch
            {
            }
            try
            {
                if (BReg.GetKey("DisableMenuMessageToPhone") == "1")
                {
                    // Messaging to phones is only ever disabled here, never enabled.
                    Globals.DisableMessaging = true;
                }
            }
            catch
            {
            }
            try
            {
                if (BReg.GetKey("DisableCIDVisibility") == "1")
                {
                    Globals.DisableCID = true;
                }
            }
            catch
            {
            }
            try
            {
                BReg.SetKey("BackupServer", Globals.getSetting("BackupServerIP"));
                // The same shared backup server value is stored under two BReg key names.
                BReg.SetKey("BackupServerIP", Globals.getSetting("BackupServerIP"));
            }
            catch
            {
            }
            // Socket Settings
            try
            {
                // The socket address and port are kept as strings, exactly as they are read from
                // the settings.
                Globals.SocketIP = Globals.getSetting("SocketIP");
                Globals.SocketPort = Globals.getSetting("SocketPort");
            }
            catch
            {
            }

            try
            {
                // Only the exact string "True" enables the secure socket; the flag is not reset to
                // false otherwise.
                if (Globals.getSetting("SecureSocket") == "True")
                {
                    Globals.SocketSecure = true;
                }
            }
            catch
            {
            }

            // Security Settings
            try
            {
                if (Globals.getSetting("Security") == "True")
                {
                    Globals.HasSecurity = true;
                    // ShowDialog is modal, so startup waits here until the login window closes;
                    // only after that is security applied for the stored extension.
                    SecureLogin a = new SecureLogin();
                    a.ShowDialog();
                    Globals.SetSecurity(BReg.GetKey("Extension"));
                }
            }
            catch
            {
            }
            // Get who has proper permissions
            try
            {
                // The result is stored once at startup, so the later UI reads this cached value.
                Globals.HasGlobalEditPermission = Globals.IsGlobalABChangeAllowed();
            }
            catch
            {
            }
            // Get who has proper permissions To Change Images
            try
            {
                Globals.ImageUpdateAllowed = Globals.IsPictureChangeAllowed();
            }
            catch
            {
            }
            // Check for Internet
            try
            {
                // Runs the internet check on the thread pool without waiting for it. HasInternet
                // keeps its previous value until the task finishes, so code that runs just after
                // this line may still see the old value.
                System.Threading.Tasks.Task t = System.Threading.Tasks.Task.Factory.StartNew(() => Globals.HasInternet = Globals.CheckForInternet());
            }
            catch
            {
                
            }
            // Update Settings
            try
            {
                // IntPtr.Size is 8 in a 64-bit process, so the 64-bit installer path is picked
                // there and the 32-bit path otherwise.
                if (System.IntPtr.Size == 8)
                {
                    // 64 Bit
                    Globals.UpdateFileLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\BOC\\BOC3Setup-x64.exe";

                }
                else
                {
                    Globals.UpdateFileLocation = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\BOC\\BOC3Setup-x86.exe";
                }
            }
            catch
            {

            }
            // Image sizes
            try
            {
                if (BReg.GetKey("SmallImages") == "1")
                {
                    // From this point on, smallImages reflects the BReg key. Only "1" sets it to
                    // true.
                    Globals.smallImages = true;
                }
            }
            catch
            {
            }
            // Call Reason Visibility
            try
            {
                if (BReg.GetKey("ShowCallReason") == "0")
                {
                    // The call reason is hidden only when the key is exactly "0". Any other value
                    // leaves ShowCallReason as it was.
                    Globals.ShowCallReason = false;
                }
            }
            catch
            {
            }

            // Assign which type to use GPCHAT or DialogBoxChat
            try
            {
                // The raw key value is stored as is; it chooses which chat window type is used.
                Globals.ChatType = BReg.GetKey("ChatType");
            }
            catch
            {
            }
            try
            {
                loadMyInfo();
            }
            catch
            {
            }

            try
            {
                // Set fontt size
                App.Current.MainWindow.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.extensionLV.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.VcardPanel.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.myabLV.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.globalLV.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.searchTB.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.searchBox.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));

                
                
                
                
                // new row size
                try
                {
                    // The key is removed first because ResourceDictionary.Add throws when the key
                    // already exists, which would happen when this method runs a second time.
                    this.Resources.Remove("myRowHeight");
                    // Max Row Height
                    if (BReg.GetKey("MaxRowHeight") == "0"
                        )
                    {
                        // The row height is derived from the font size: a size of 12 gives 12 * 3
                        // - 3 = 33.
                        this.Resources.Add("myRowHeight", (App.Current.MainWindow.FontSize * 3) - 3);
                    }
                    else
                    {
                        // Added in case the variable is able to be assigned other than an integer issue with trying to convert "1"
                        try
                        {
                            this.Resources.Add("myRowHeight", Convert.ToDouble(BReg.GetKey("MaxRowHeight")));
                        }
                        catch
                        {
                            // If the saved maximum cannot be converted, the row height falls back
                            // to the same font-based value.
                            this.Resources.Add("myRowHeight", (App.Current.MainWindow.FontSize * 3) - 3);
                        }

                    }
                }
                catch
                {

                }
                // Analytics
                Thread startanalytics = new Thread(analyticsRunningClient);
                // A new Thread is a foreground thread by default, and it starts only when every
                // font-size line above succeeded.
                startanalytics.Start();
            }
            catch
            {
            }
            // font face
            try
            {
                fontsComboBox.SelectedItem = BReg.GetKey("CustomFontFamily");
                // If the saved family is missing or cannot be used, the catch leaves the current
                // font family in place.
                App.Current.MainWindow.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch
            {
            }
            // MinimizeRibbon
            try
            {
                if (BReg.GetKey("MinimizeRibbon") == "1")
                {
                    tRibbon.IsMinimized = true;
                }
            }
            catch
            {

            }
            // Get where I am
            try
            {
                // Stores the folder that holds the running executable.
                Globals.FolderApp = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            }
            catch
            {

            }

            #region "Expanders Resizing"
            // Resize Expanders to Last Known Size of program

            // My Calls
            try
            {
                // Each saved height gets its own try, so a missing or invalid height keeps the
                // list's current height without affecting the other two lists.
                double dTemp = Convert.ToDouble(BReg.GetKey("MyCallsHeight"));
                myCallsLV.Height = dTemp;
            }
            catch
            {

            }
            // Parking Lot
            try
            {
                double dTemp = Convert.ToDouble(BReg.GetKey("ParkingLotHeight"));
                parkingLotLV.Height = dTemp;
            }
            catch
            {

            }
            // Location Objects
            try
            {
                double dTemp = Convert.ToDouble(BReg.GetKey("LOHeight"));
                locationObjectsLV.Height = dTemp;
            }
            catch
            {
            }
            #endregion
            // Disable Paging Ribbon Buttons for Insufficient Permission

            // Disables Group Paging See Below
            try
            {
                // Uses the flag set earlier from the paging setting. Without group messaging the
                // paging ribbon is disabled and given width 0, so it takes no space.
                if (Globals.HasGroupMessaging == false)
                {
                    this.ribPaging.IsEnabled = false;
                    this.ribPaging.Width = 0;
                }
                else
                {
                    // The paging groups are loaded only when group messaging is available.
                    loadGPGroups();
                }
            }
            catch
            {
            }
            try
            {
                // Set Default Values
                OutTimePicker.Value = DateTime.Now.AddHours(1.0);
                // The time picker defaults to one hour from now and the date picker to the current
                // time.
                OutDatePicker.SelectedDate = DateTime.Now;
            }
            catch
            {
            }
            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    // Only the value "1" makes the window stay on top; the window is not set back
                    // to normal here.
                    this.winMainScreenWindow.Topmost = true;
                }
            }
            catch
            {
            }
            // CID Redirection Is Allowed
            try
            {
                // The check uses the extension stored in BReg and can only raise the flag.
                if (Globals.RedirectAllowed(BReg.GetKey("Extension")) == true)
                {
                    Globals.CIDRedirectAllowed = true;
                }
            }
            catch
            {
            }

            // Fill My address book Dept.

            #region "Address Book initialize"
            try
            {
                // The address book loads in this order: personal categories, then global
                // categories, then all global entries. A failure in one skips the ones after it.
                loadMyABCategories();
                loadGABCat();
                getGlobalAll();

            }
            catch
            {

            }
            #endregion
            try
            {
                if (BReg.GetKey("HideParkingLot") == "1")
                {
                    // Collapsed removes the parking lot from the layout entirely instead of
                    // leaving an empty space.
                    this.expPark.Visibility = Visibility.Collapsed;

                }
            }
            catch
            {

            }
            try
            {
                //To Use DEVICE:XX
                if (Globals.getSetting("DIMC") == "True")
                {
                    // The flag is only set when the setting is exactly "True".
                    Globals.HasMultiCluster = true;
                }
            }
            catch
            {

            }

            try
            {
                if (BReg.GetKey("NameOnlySearch") == "1")
                {
                    // Restores the name-only search toggle; the toggle is not unchecked here.
                    this.tgNameOnly.IsChecked = true;
                }
            }
            catch
            {

            }
            #region "Search Box Timeout"
            try
            {
                try
                {
                    // A missing or invalid saved delay falls back to 450.
                    searchSleep = Convert.ToInt32(BReg.GetKey("SearchSleep"));
                }
                catch
                {
                    searchSleep = 450;
                }

                // The wait is always 10 more than the delay, so the default 450 gives 460.
                searchSleepwait = searchSleep + 10;
            }
            catch
            {
                
            }
            try
            {
                if (BReg.GetKey("CRMEnabled") == "1")
                {
                    ribShareCRM.Visibility = Visibility.Visible;
                    // CRM is set up only when the share button is shown; otherwise the button is
                    // collapsed and setup is skipped.
                    Globals.InitCRM();
                }
                else
                {
                    ribShareCRM.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                
            }
            try
            {
                if (BReg.GetKey("ShowSelectedUser") == "1")
                {
                    // The selected-user display is shown only for the value "1" and collapsed for
                    // any other value.
                    selUser.Visibility = Visibility.Visible;
                }
                else
                {
                    selUser.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                
            }
            #endregion
        }
        #endregion

        #region "Paging GP Groups"

        /// <summary>
        /// Fills the voice and text paging-group combos from paginggroups_table and preselects the
        /// saved default for each. It does nothing when Globals.SQLBroken is set.
        /// </summary>
        private void loadGPGroups()
        {
            // Returns before opening a connection, so both combos keep their current items.
            if (Globals.SQLBroken)
                return;

            SqlConnection conn = new SqlConnection(BData.DBConnString);
            try
            {
                conn.Open();
                // GROUP BY name returns each voice group name once, in sorted order.
                SqlDataAdapter objAdapter = new SqlDataAdapter(new SqlCommand() { Connection = conn, CommandText = "select name from paginggroups_table where type='VOICE' group by name order by name" });

                DataTable dt = new DataTable("Voice");
                objAdapter.Fill(dt);
                // The combo is bound to the DataView, so each item is a DataRowView, which is why
                // the loop below casts it.
                GroupPageGalleryCombo.ItemsSource = dt.DefaultView;
                // Set Use Default Selection
                try
                {
                    // The loop does not stop at a match, but the names are distinct, so at most
                    // one item is selected; with no match the selection is left unchanged.
                    for (int i = 0; i < this.GroupPageGalleryCombo.Items.Count; i++)
                    {
                        if (((DataRowView)this.GroupPageGalleryCombo.Items[i]).Row["name"].ToString() == BReg.GetKey("DefaultPagingGroup"))
                        {
                            this.GroupPageGalleryCombo.SelectedItem = this.GroupPageGalleryCombo.Items[i];
                        }
                    }
                }
                catch
                {
                    
                }
                // Fill Combo Box For Phones
                conn.Close();
                // The connection is closed and opened again between the two queries.
                conn.Open();
                // The same query for text groups fills the second combo.
                SqlDataAdapter objAdapter2 = new SqlDataAdapter(new SqlCommand() { Connection = conn, CommandText = "select name from paginggroups_table where type='TEXT' group by name order by name" });
                DataTable dt2 = new DataTable("Text");
                objAdapter2.Fill(dt2);
                GroupTextGalleryCombo.ItemsSource = dt2.DefaultView;

                // Set Use Default Selection
                try
                {
                    for (int i = 0; i < this.GroupTextGalleryCombo.Items.Count; i++)
                    {
                        // The text combo is matched against its own saved default key.
                        if (((DataRowView)this.GroupTextGalleryCombo.Items[i]).Row["name"].ToString() == BReg.GetKey("DefaultTextGroup"))
                        {
                            this.GroupTextGalleryCombo.SelectedItem = this.GroupTextGalleryCombo.Items[i];
                        }
                    }
                }
                catch
                {
                    
                }


                conn.Close();
                // The connection is disposed here on success; the finally block disposes it again
                // on every path, including when an exception is thrown before this line.
                conn.Dispose();

            }
            catch (Exception err)
            {
                // Passing true captures file information. Frame 0 is the method where the
                // exception was thrown, and its line and column are 0 when no symbol file is
                // available.
                StackTrace trace = new StackTrace(err, true);

                // The report contains the method name, the exception message, and the line and
                // column of the throwing frame; the combos keep whatever was bound before the
                // failure.
                BError.report_error("loadGPGroups: An Error was trapped in Zentrivo Operator Console." + "\r\n" + trace.GetFrame(0).GetMethod().Name + "\r\n" + err.Message.ToString() + "Line: " + trace.GetFrame(0).GetFileLineNumber().ToString() + "Column: " + trace.GetFrame(0).GetFileColumnNumber().ToString());

            }
            finally
            {
                if (conn != null)
                {
                    // Runs on success and on failure, so the connection is always disposed.
                    conn.Dispose();
                }
            }
        }
        #endregion


    }

#pragma warning restore CS1591
}
