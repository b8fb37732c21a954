/*
 * Refreshes the main window's extension list and status bar, and applies the colour theme.
 * updateAllExt locks out overlapping runs with Globals.ExtUpdateRunning and waits until
 * Globals.CallsRunning is false. It then fills each extension object's display fields in parallel,
 * from Globals lookups and the window's icon and description helpers. updateStatusBar writes CPU,
 * memory and version into sbDataLive on every call. With fullupdate it also sets icons and device,
 * licence and usage counts, and can switch Globals.ConnectionType between TAPI and SOCKET using
 * tapicount. setColorTheme builds brushes and Telerik palette colours from the DefaultColorTheme
 * and Theme values that BReg returns.
 */
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using DradeRix;
using Xceed.Wpf.Toolkit;
using System.Threading;
using TT.Win.SDK;
using SydaTix.ClassGlobals;
using System.Collections.Concurrent;
using System.Linq;
using SydaTix.ClassCustom;
using JulMar.Atapi;
using BusylightSDK;
using System.Threading.Tasks;
using System.Net.Sockets;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.TabControl;


namespace SydaTix
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Rebuilds the display fields of every object in myExt.ExtObjects from the current call,
        /// user status, notes, chat presence and forwarding data. It returns at once if a run is
        /// already active or EGloading is set. Every step is wrapped in try/catch, so control
        /// always reaches the final reset of Globals.ExtUpdateRunning.
        /// </summary>
        private void updateAllExt()
        {

            // Re-entry guard: a second caller returns here instead of running a parallel pass over
            // the same objects; the flag is cleared only at the end of the method.
            if (Globals.ExtUpdateRunning)
                return;

            if (EGloading)
                return;

            Globals.ExtUpdateRunning = true;

            bool refreshNames = false;

            // Names are reloaded only during seconds 0 and 1 of a minute, so a call at hh:mm:01
            // refreshes names while one at hh:mm:02 does not. Refreshes therefore happen about
            // once a minute, provided the method runs inside that two-second window.
            if (DateTime.Now.Second < 2)
            {
                refreshNames = true;
            }

            try
            {
                // Busy-waits in 10 ms steps while call processing runs, with no timeout, so the
                // calling thread stays blocked for as long as Globals.CallsRunning remains true.
                while (Globals.CallsRunning)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
            }

            try
            {
                // Processes up to 8 extensions at once. Each iteration writes only its own object
                // but reads shared Globals state. An exception inside one iteration is caught
                // there and leaves that object's later fields at their values from the previous
                // pass.
                Parallel.ForEach(myExt.ExtObjects.AsEnumerable(), new ParallelOptions { MaxDegreeOfParallelism = 8 }, e =>
                {
                    string phoneDesc = "";
                    string callTime = "";
                    string notes = "";

                    try
                    {
                        // The return exits only this extension's iteration; the others still run
                        // and check the flag themselves.
                        if (Globals.IsClosing)
                            return;
                        phoneDesc = "";
                        callTime = "";
                        var userStat = Globals.getUserStatus(e.Ext);
                        var objCalls = Globals.getExtensionMainCall(e.Ext);
                        // The phone text and call time stay empty while the main call is IDLE.
                        if (objCalls.State != "IDLE")
                        {
                            if (objCalls.Line != objCalls.Extension)
                            {
                                phoneDesc = objCalls.State + " [" + objCalls.Line + "]  : " + objCalls.Callerid + Environment.NewLine + objCalls.Calleridname;
                            }
                            else
                            {
                                phoneDesc = objCalls.State + " : " + objCalls.Callerid + Environment.NewLine + objCalls.Calleridname;
                            }
                            try
                            {
                                // Caller ID is reduced to the bare state when any of four
                                // conditions holds. The last strips the extension number, dashes
                                // and spaces from the caller id before matching noCIDext: for
                                // extension 101 and caller id "101 - 2002", "2002" is looked up.
                                // Because the single | operator evaluates every operand, a null
                                // Callerid throws here, and the catch keeps the full description.
                                if (BReg.GetKey("DisableCIDVisibility") == "1" | Globals.DisableCID | Globals.noCIDext.Contains(e.Ext) | Globals.noCIDext.Contains(objCalls.Callerid.Replace(e.Ext, "").Replace("-", "").Replace(" ", "")))
                                {
                                    phoneDesc = objCalls.State;
                                }
                            }
                            catch (Exception ex)
                            {
                            }

                            // Seconds for the call's channel are formatted by
                            // Globals.timestringconv; the result is stored in e.Time at the end of
                            // the iteration.
                            callTime = Globals.timestringconv(Convert.ToInt32(Globals.getCallTimeSeconds(objCalls.Channel)));
                        }

                        // On a refresh pass, extensions listed in Globals.dups keep their current
                        // Name and only the photo is reloaded. All other extensions take the name
                        // from the extension cache first, so the photo lookup receives the new
                        // name.
                        if (refreshNames)
                        {
                            if (!Globals.dups.Contains(e.Ext))
                            {
                                e.Name = Globals.getCachedExt(e.Ext).Name;
                                e.Photo = Globals.getCachedImageExtended(e.Ext, e.Name, Globals.smallImages);
                            }
                            else
                            {
                                e.Photo = Globals.getCachedImageExtended(e.Ext, e.Name, Globals.smallImages);
                            }
                        }
                        else
                        {
                            // Outside the refresh window only the photo is fetched, using whatever
                            // Name the object already holds.
                            e.Photo = Globals.getCachedImageExtended(e.Ext, e.Name, Globals.smallImages);
                        }

                        e.Huntdesc = getHuntStatus(e.Ext);
                        e.Hunticon = getHuntIcon(e.Ext, Globals.smallImages);
                        e.Vmdesc = getVMDesc(e.Ext);
                        e.Vmicon = getVMIcon(e.Ext, Globals.smallImages);

                        // Starts as the raw call state; it can later be replaced by ALERT or, with
                        // offline detection, by OFFLINE.
                        e.Ibackground = objCalls.State;

                        try
                        {
                            // Both note sources feed one tooltip text. The right-click hint is
                            // added only when HideRightClickNotes is exactly "0"; any other value,
                            // including an absent one, leaves it out.
                            if (!string.IsNullOrEmpty(getNotes(e.Ext)) | !string.IsNullOrEmpty(getPNotes(e.Ext)))
                            {
                                if (BReg.GetKey("HideRightClickNotes") == "0")
                                {
                                    notes = getNotes(e.Ext) + "\r\n" + getPNotes(e.Ext) + "\r\n(" + Properties.Resources.lblRightClickToEdit + ")";
                                }
                                else
                                {
                                    notes = getNotes(e.Ext) + "\r\n" + getPNotes(e.Ext);
                                }

                                // Cleans up the joins when one part is empty. Empty shared notes
                                // with personal notes "X" give "\r\nX", which the two TrimStart
                                // calls reduce to "X". Shared notes "A" with no personal notes and
                                // the hint give "A\r\n\r\n(hint)", which the Replace turns into
                                // "A\r\n(hint)".
                                notes = notes.TrimStart('\r');
                                notes = notes.TrimStart('\n');
                                notes = notes.Replace("\r\n\r\n", "\r\n");
                            }

                            try
                            {
                                // Snotes and Pnotes are set even when both are empty, whereas
                                // Notes stays "" in that case.
                                string snote = "";
                                string pnote = "";
                                snote = getNotes(e.Ext);
                                pnote = getPNotes(e.Ext);
                                e.Snotes = snote;
                                e.Pnotes = pnote;
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        e.Notes = notes;
                        e.Notesicon = getNotesIcon(e.Ext, Globals.smallImages);
                        // Later background choices are plain substring checks on this combined
                        // text, so a word in the status, the notes or the return date can trigger
                        // them.
                        e.Statusdesc = "Status: " + userStat.Status + "\r\nNotes: " + userStat.Notes + "\r\nReturn: " + userStat.ReturnDate;

                        // ALERT anywhere in the combined status text overrides the call-state
                        // background set above.
                        if ((e.Statusdesc.Contains("ALERT")))
                            e.Ibackground = "ALERT";

                        e.Statusicon = getStatusIcon(userStat.Status, Globals.smallImages);
                        e.Xmppicon = getChatIcon(e.Ext, e.Email, e.Upn, Globals.smallImages);
                        // Each TrimEnd removes one kind of trailing character, so the alternation
                        // strips up to three trailing CR/LF pairs: "Away\r\n\r\n" ends as "Away".
                        e.Xmppdesc = getChatDesc(e.Ext, e.Email, e.Upn).TrimEnd('\r').TrimEnd('\n').TrimEnd('\r').TrimEnd('\n').TrimEnd('\r').TrimEnd('\n');

                        try
                        {
                            // A cached forward replaces the whole status text, so the "Status:"
                            // checks below no longer see the user status. The new text contains
                            // "Forwarded", which the FORWARD check turns brown.
                            if (!string.IsNullOrEmpty(Globals.getCachedFWD(e.Ext).Toext))
                            {
                                var cfwd = Globals.getCachedFWD(e.Ext);
                                e.Statusdesc = "BOC Server Forwarded to " + cfwd.Toext + " until " + cfwd.Enddate;
                                if (Globals.smallImages)
                                {
                                    e.Statusicon = iconStatusBocFwdSmall;
                                }
                                else
                                {
                                    e.Statusicon = iconStatusBocFwd;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        try
                        {
                            // Later assignments win, in this order: light, chat-based orange,
                            // yellow or green, then status AWAY yellow, DND orange, OUT red,
                            // FORWARD brown, and finally gray for offline. When nothing matches,
                            // the brush from the previous pass is kept.
                            if (e.Statusdesc.Trim().Contains("Status: IN") | string.IsNullOrEmpty(e.Statusdesc))
                            {
                                e.Statusbackground = Globals.lightBrush;
                            }

                            if (e.Xmppdesc.ToUpper().Contains("DND") | e.Xmppdesc.ToUpper().Contains("DONOTDIS") | e.Xmppdesc.ToUpper().Contains("BUSY"))
                            {
                                e.Statusbackground = Globals.orangeBrush;
                            }
                            else if (e.Xmppdesc.ToUpper().Contains("AWAY") | e.Xmppdesc.ToUpper().Contains("BERIGHTB"))
                            {
                                e.Statusbackground = Globals.yellowBrush;
                            }
                            else if (e.Xmppdesc.ToUpper().Contains("AVAIL") | e.Xmppdesc.ToUpper().Contains("NONE") | e.Xmppdesc.ToUpper().Contains("ONLINE"))
                            {
                                e.Statusbackground = Globals.greenBrush;
                                // For the LYNC chat type a NONE presence counts as no information
                                // and falls back to the light brush instead of green.
                                if (Globals.ChatType == "LYNC" && e.Xmppdesc.ToUpper().Contains("NONE"))
                                {
                                    e.Statusbackground = Globals.lightBrush;
                                }
                            }

                            if (e.Statusdesc.Contains("AWAY"))
                            {
                                e.Statusbackground = Globals.yellowBrush;
                            }
                            if (e.Statusdesc.Contains("DND"))
                            {
                                e.Statusbackground = Globals.orangeBrush;
                            }
                            if (e.Statusdesc.Contains("OUT"))
                            {
                                e.Statusbackground = Globals.redBrush;
                            }
                            if (e.Statusdesc.ToUpper().Contains("FORWARD"))
                            {
                                e.Statusbackground = Globals.brownBrush;
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        e.Phonedesc = phoneDesc;
                        e.Phoneicon = getPhoneIcon(objCalls.State, Globals.smallImages);

                        // Offline detection applies only when TAPIDetectOffline is "1". An
                        // extension missing from Globals.arrayOnline then overrides the phone
                        // text, icon, row background and status background computed above.
                        if (BReg.GetKey("TAPIDetectOffline") == "1")
                        {
                            if (!Globals.arrayOnline.Contains(e.Ext))
                            {
                                e.Phonedesc = Properties.Resources.lblPhoneOffline;
                                e.Phoneicon = getPhoneIcon("OFFLINE", Globals.smallImages);
                                e.Ibackground = "OFFLINE";
                                e.Statusbackground = Globals.grayBrush;
                            }
                        }
                        // Idle extensions get an empty time, because callTime is filled only for
                        // non-IDLE calls.
                        e.Time = callTime;
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
            catch (Exception ex)
            {
            }

            // Reached even when the parallel loop fails, because its exceptions are caught above;
            // this lets the next call run.
            Globals.ExtUpdateRunning = false;
        }

        /// <summary>
        /// CPU, memory and version are refreshed on every call. The remaining fields, including a
        /// possible TAPI/SOCKET switch, are refreshed only when fullupdate is true. All of it sits
        /// in one outer try, so a failing performance counter skips the rest of the update.
        /// </summary>
        private void updateStatusBar(bool fullupdate)
        {

            try
            {
                float cpu = theCPUCounter.NextValue();
                double val = 0;
                // Rounds to one decimal, so 12.345 becomes 12.3. PadLeft(2) only pads
                // one-character results: 5 becomes " 5".
                val = Math.Round(Convert.ToDouble(cpu), 1);
                sbDataLive.Cpu = "CPU " + Convert.ToString(val).PadLeft(2, ' ') + "%";
                sbDataLive.Dcpu = val;
                sbDataLive.Memory = theMemCounter.NextValue().ToString() + "MB Free";
                sbDataLive.Version = "Version: " + ver.ToString();

                if (fullupdate)
                {
                    BitmapImage ii;

                    if (Globals.UpdateAvailable)
                    {
                        // Freezing makes the bitmap immutable, so WPF lets it be used from a
                        // thread other than the one that created it.
                        ii = new BitmapImage(new Uri("pack://application:,,,/Images/Status/update-small.png", UriKind.RelativeOrAbsolute));
                        ii.Freeze();
                        sbDataLive.Update = ii;
                    }
                    else
                    {
                        ii = new BitmapImage(new Uri("pack://application:,,,/Images/Status/greencheck-small.png", UriKind.RelativeOrAbsolute));
                        ii.Freeze();
                        sbDataLive.Update = ii;
                    }

                    BitmapImage hybridIcon;

                    if (Globals.ConnectionType == "TAPI")
                    {
                        hybridIcon = new BitmapImage(new Uri("pack://application:,,,/Images/Status/hybrid-small.png", UriKind.RelativeOrAbsolute));
                        hybridIcon.Freeze();
                        sbDataLive.Hybrid = hybridIcon;
                        sbDataLive.Hybridtip = Properties.Resources.lblHybridMode;
                    }
                    else
                    {
                        hybridIcon = new BitmapImage(new Uri("pack://application:,,,/Images/Status/socket-small.png", UriKind.RelativeOrAbsolute));
                        hybridIcon.Freeze();
                        sbDataLive.Hybrid = hybridIcon;
                        sbDataLive.Hybridtip = Properties.Resources.lblSocketMode;
                    }

                    // These counts are stored as text, and the mode checks below compare against
                    // exactly "0 Phones" and "0 Lines".
                    sbDataLive.Phones = tapicount("Phones").ToString() + " Phones";
                    sbDataLive.Lines = tapicount("Lines").ToString() + " Lines";

                    try
                    {
                        if (!Globals.Asterisk)
                        {
                            // With TAPI selected but no phones visible, the console drops to
                            // socket mode. The block below can switch it back to TAPI and start
                            // TAPI once phones and lines appear and neither the ForceSocketMode
                            // value "1" nor the local database file is present.
                            if (Globals.ConnectionType == "TAPI" && sbDataLive.Phones == "0 Phones")
                            {
                                // Only the mode value changes here. On a later full update the
                                // next block can set it back to TAPI once phones and lines are
                                // counted.
                                Globals.ConnectionType = "SOCKET";
                            }

                            if (BReg.GetKey("ForceSocketMode") != "1" && Globals.ConnectionType == "SOCKET" && sbDataLive.Phones != "0 Phones" && sbDataLive.Lines != "0 Lines" && !System.IO.File.Exists(@"C:\BOCDATA\BOC.mdf"))
                            {
                                // ConnectionType is set before StartTAPI, so the SOCKET count
                                // override below is skipped on this same pass and the TAPI counts
                                // stay shown.
                                Globals.ConnectionType = "TAPI";
                                Globals.StartTAPI();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                    }

                    try
                    {
                        // In socket mode both figures come from the size of Globals.cdExt, so
                        // Lines and Phones always show the same number.
                        if (Globals.ConnectionType == "SOCKET")
                        {
                            sbDataLive.Lines = Globals.cdExt.Count.ToString() + " Lines";
                            sbDataLive.Phones = Globals.cdExt.Count.ToString() + " Phones";
                        }

                    }
                    catch (Exception ex)
                    {
                    }

                    try
                    {
                        // The licence figure is the Base64-decoded "clc" deployment value; if
                        // decoding or lookup fails, both fields keep their previous text.
                        sbDataLive.Liceses = Globals.base64Decode(Globals.getDeploymentInfo("clc"));
                        sbDataLive.Used = Globals.getUsageCount(true).ToString();
                    }
                    catch (Exception ex)
                    {
                    }


                    try
                    {
                        // Each indicator below is either a fresh frozen icon or null, so a flag
                        // that has cleared also clears its icon on the next full update.
                        if (Globals.HAFailover)
                        {
                            var failoverIcon = new BitmapImage(new Uri("pack://application:,,,/Images/Menus/ha-small.png", UriKind.RelativeOrAbsolute));
                            failoverIcon.Freeze();
                            sbDataLive.Failover = failoverIcon;
                        }
                        else
                        {
                            sbDataLive.Failover = null;
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    try
                    {
                        if (Globals.SQLBroken)
                        {
                            var sqlBrokenIcon = new BitmapImage(new Uri("pack://application:,,,/Images/Menus/sqlbroken-small.png", UriKind.RelativeOrAbsolute));
                            sqlBrokenIcon.Freeze();
                            sbDataLive.Sqlbroken = sqlBrokenIcon;
                        }
                        else
                        {
                            sbDataLive.Sqlbroken = null;
                        }
                    }
                    catch (Exception ex)
                    {
                    }

                    try
                    {
                        if (Globals.SocketBroken)
                        {
                            var socketBrokenIcon = new BitmapImage(new Uri("pack://application:,,,/Images/Status/socketbroken-small.png", UriKind.RelativeOrAbsolute));
                            socketBrokenIcon.Freeze();
                            sbDataLive.Socketbroken = socketBrokenIcon;
                        }
                        else
                        {
                            sbDataLive.Socketbroken = null;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Counts TAPI lines for "Lines" and TAPI phones for "Phones", skipping devices whose
        /// provider info is NDPROXY; any other argument returns 0. A device whose capabilities
        /// cannot be read is skipped. A failure while enumerating returns the count reached so far.
        /// </summary>
        private int tapicount(string ct)
        {
            int c = 0;

            try
            {
                if (ct == "Lines")
                {
                    foreach (TapiLine l in Globals.tapiManager.Lines)
                    {
                        try
                        {
                            if (l.Capabilities.ProviderInfo != "NDPROXY")
                            {
                                c += 1;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }

                if (ct == "Phones")
                {
                    foreach (TapiPhone p in Globals.tapiManager.Phones)
                    {
                        try
                        {
                            if (p.Capabilities.ProviderInfo != "NDPROXY")
                            {
                                c += 1;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return c;
        }

        /// <summary>
        /// Applies the DefaultColorTheme colour to named controls and window resources, then sets
        /// the Telerik Office2016 palette. Each of the two parts has its own catch, so a bad colour
        /// in one does not stop the other from running.
        /// </summary>
        private void setColorTheme()
        {
            // Set back colors of app
            try
            {
                var bc = new BrushConverter();
                // The conversion comes before every assignment, so an unparsable colour value
                // changes no control or resource in this block.
                var SelectedColor = (Brush)bc.ConvertFromString(BReg.GetKey("DefaultColorTheme"));
                Globals.themeBrush = SelectedColor;
                expEG.Background = SelectedColor;
                expKey.Background = SelectedColor;
                expLO.Background = SelectedColor;
                expMyCalls.Background = SelectedColor;
                expPark.Background = SelectedColor;
                sbStatusBar.Background = SelectedColor;
                rt1.Background = SelectedColor;
                rt2.Background = SelectedColor;
                rt3.Background = SelectedColor;
                rt4.Background = SelectedColor;
                tbControlMain.BorderBrush = SelectedColor;
                // Overwrites these keys in the window's own resources with the same brush, so
                // every style that reads them picks up the theme colour.
                Resources["MainColor"] = SelectedColor;
                Resources["DefaultColor"] = SelectedColor;
                Resources["HoverColor"] = SelectedColor;
                Resources["NormalBrush"] = SelectedColor;
                Resources["NormalBorderBrush"] = SelectedColor;
                extBorder.BorderBrush = SelectedColor;
            }
            catch (Exception ex)
            {
            }

            try
            {
                try
                {
                    // Only the exact value "Office 2016 Light" selects the light palette; any
                    // other value, including an empty one, selects the dark palette. The accent
                    // colour is converted first, so an invalid DefaultColorTheme leaves the whole
                    // palette unchanged.
                    if (BReg.GetKey("Theme") == "Office 2016 Light")
                    {
                        Telerik.Windows.Controls.Office2016Palette.Palette.AccentColor = (Color)ColorConverter.ConvertFromString(BReg.GetKey("DefaultColorTheme"));
                        Telerik.Windows.Controls.Office2016Palette.Palette.MainColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
                        Telerik.Windows.Controls.Office2016Palette.Palette.MarkerColor = (Color)ColorConverter.ConvertFromString("#FF212121");
                        Telerik.Windows.Controls.Office2016Palette.Palette.MouseOverColor = (Color)ColorConverter.ConvertFromString("#FFC5C5C5");
                        Telerik.Windows.Controls.Office2016Palette.Palette.PrimaryColor = (Color)ColorConverter.ConvertFromString("#FFE6E6E6");
                        Telerik.Windows.Controls.Office2016Palette.Palette.AlternativeColor = (Color)ColorConverter.ConvertFromString("#FFF1F1F1");
                        Telerik.Windows.Controls.Office2016Palette.Palette.SelectedColor = (Color)ColorConverter.ConvertFromString("#FFEBEBEB");
                        Telerik.Windows.Controls.Office2016Palette.Palette.AccentMouseOverColor = (Color)ColorConverter.ConvertFromString("#553E6DB6");
                        Telerik.Windows.Controls.Office2016Palette.Palette.AccentPressedColor = (Color)ColorConverter.ConvertFromString("#5519478A");
                        Telerik.Windows.Controls.Office2016Palette.Palette.BasicColor = (Color)ColorConverter.ConvertFromString("#FFABABAB");
                        Telerik.Windows.Controls.Office2016Palette.Palette.IconColor = (Color)ColorConverter.ConvertFromString("#FF212121");
                        this.Background = (Brush)Brushes.White;
                        this.Foreground = (Brush)Brushes.Black;
                    }
                    else
                    {
                        Telerik.Windows.Controls.Office2016Palette.Palette.AccentColor = (Color)ColorConverter.ConvertFromString(BReg.GetKey("DefaultColorTheme"));
                        Telerik.Windows.Controls.Office2016Palette.Palette.MainColor = (Color)ColorConverter.ConvertFromString("#262626");
                        Telerik.Windows.Controls.Office2016Palette.Palette.MarkerColor = (Color)ColorConverter.ConvertFromString("#FFFFFF");
                        Telerik.Windows.Controls.Office2016Palette.Palette.MouseOverColor = (Color)ColorConverter.ConvertFromString("#262626");
                        Telerik.Windows.Controls.Office2016Palette.Palette.PrimaryColor = (Color)ColorConverter.ConvertFromString("#363636");
                        Telerik.Windows.Controls.Office2016Palette.Palette.AlternativeColor = (Color)ColorConverter.ConvertFromString("#363636");
                        Telerik.Windows.Controls.Office2016Palette.Palette.SelectedColor = (Color)ColorConverter.ConvertFromString("#FFAEAEAE");
                        Telerik.Windows.Controls.Office2016Palette.Palette.AccentMouseOverColor = (Color)ColorConverter.ConvertFromString("#FF3E6DB6");
                        Telerik.Windows.Controls.Office2016Palette.Palette.AccentPressedColor = (Color)ColorConverter.ConvertFromString("#FF19478A");
                        Telerik.Windows.Controls.Office2016Palette.Palette.BasicColor = (Color)ColorConverter.ConvertFromString("#FF212121");
                        Telerik.Windows.Controls.Office2016Palette.Palette.IconColor = (Color)ColorConverter.ConvertFromString("#FFFFFF");
                        this.Background = (Brush)Brushes.Black;
                        this.Foreground = (Brush)Brushes.White;
                        // Only the dark branch sets the list background and turns off alternating
                        // rows; the light branch leaves both as they are.
                        extensionLV.Background = (Brush)new BrushConverter().ConvertFromString("#262626");
                        extensionLV.AlternationCount = 0;
                    }
                }
                catch (Exception ex)
                {
                }

            }
            catch
            {
            }

        }

    }

}
