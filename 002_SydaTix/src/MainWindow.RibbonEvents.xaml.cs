/*
 * Handles the operator console's main window events: ribbon buttons, context menus, combo boxes,
 * list double-clicks and drag-and-drop. Each handler turns an event into a BReg setting write, a
 * call into Globals, an SQL insert through Globals.RunSQLScript, or a new window. Some handlers
 * serve several controls and branch on the Name of e.OriginalSource. Window fields set by
 * selection handlers (the selected call, extension, group and address-book entries) are read later
 * by menu and double-click handlers, so a selection has to exist before its action runs. Nearly
 * every handler wraps its body in an empty catch, so a failure just ends the handler without a
 * message.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Data.SqlClient;
using System.Threading;
using Microsoft.VisualBasic.Devices;
using System.ServiceModel.Dispatcher;
using System.Runtime.ConstrainedExecution;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Net.Http;
using System.Net.Sockets;
using System.Windows.Threading;

using SydaTix.ClassGlobals;
using Telerik.Windows.Controls;
using System.Windows.Media.TextFormatting;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal built by
        /// concatenation. For example, it's becomes it''s. A null input returns null, which string
        /// concatenation then writes as nothing between the quotes.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Serves the whole extension-group context menu by switching on the clicked MenuItem's
        /// Name. Every branch acts on the group in SelectedEG and SelectedEGType. An event whose
        /// original source isn't a MenuItem is ignored.
        /// </summary>
        private void EGmenuParkGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = e.OriginalSource as MenuItem;
                if (mi == null)
                {
                    return;
                }
                List<string> myl;
                switch (mi.Name)
                {
                    case "EGmenuParkGroup":
                        try
                        {
                            // Parking needs a selected call that has a channel and is in TALK
                            // state. Any other state only shows the warning.
                            if (!string.IsNullOrEmpty(mySelectedCall.Channel) && mySelectedCall.State == "TALK")
                            {
                                // Both branches first record the park against the selected group
                                // with the caller's ID and name, then park. The TAPI branch passes
                                // the operator's extension and the MyPhone setting. The other
                                // branch sends only the channel over the socket path.
                                if (Globals.ConnectionType == "TAPI")
                                {
                                    string myext = BReg.GetKey("Extension");
                                    Globals.AddParkForGroup(mySelectedCall.Callerid, mySelectedCall.Calleridname, myext, SelectedEG, SelectedEGType, mySelectedCall.Channel);
                                    Globals.parkcall(mySelectedCall.Channel, myext, BReg.GetKey("MyPhone"));
                                }
                                else
                                {
                                    string myext = BReg.GetKey("Extension");
                                    Globals.AddParkForGroup(mySelectedCall.Callerid, mySelectedCall.Calleridname, myext, SelectedEG, SelectedEGType, mySelectedCall.Channel);
                                    Globals.SocketparkCall(mySelectedCall.Channel);
                                }
                            }
                            else
                            {
                                MessageBox.Show(this, SydaTix.Properties.Resources.lblParkStateWarning);
                            }
                        }
                        catch { }
                        break;

                    case "EGmenuMsgGroup":
                        // Builds one "ext,name" entry per extension held in myExt, such as
                        // "201,Reception", and hands the whole list to the message window. The
                        // window also gets the group as target and the operator's extension and
                        // cached name. With no extensions loaded, nothing opens.
                        myl = new List<string>();
                        try
                        {
                            foreach (ClassCustom.extData nn in myExt.ExtObjects)
                            {
                                myl.Add(nn.Ext + "," + nn.Name);
                            }
                            if (myl.Count > 0)
                            {
                                string myext = BReg.GetKey("Extension");
                                MessageToPhone cmw = new MessageToPhone("", SelectedEG, myext, Globals.getCachedExt(myext).Name, "", true, myl);
                                cmw.Show();
                            }
                        }
                        catch { }
                        break;

                    case "EGmenuPageGroup":
                        try
                        {
                            // The start row is written, then the modal paging window blocks here
                            // until the operator closes it. A second row with the same fields,
                            // except the final PAGEEXTGROUPSTOP marker, is then written, so
                            // closing the window is what ends the page.
                            string myIP = Globals.GetMyPhonesIP();
                            Globals.PMInsertMessage(SelectedEG, "VOICE", myIP, BReg.GetKey("Extension"), "", SelectedEG, SelectedEGType, "", "", "", "", "PAGEEXTGROUP");
                            PagingInProgress cse = new PagingInProgress("", SelectedEG);
                            cse.ShowDialog();
                            Globals.PMInsertMessage(SelectedEG, "VOICE", myIP, BReg.GetKey("Extension"), "", SelectedEG, SelectedEGType, "", "", "", "", "PAGEEXTGROUPSTOP");
                        }
                        catch { }
                        break;

                    case "EGmenuExcludeGroup":
                        try
                        {
                            // The group name is appended to the dialog caption so the operator
                            // sees which group the Yes applies to.
                            if (MessageBox.Show(this, SydaTix.Properties.Resources.lblExcludeEGQuestion, SydaTix.Properties.Resources.lblExcludeEGQuestion2 + SelectedEG, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                // The "All" group can't be excluded. Any other group is added to
                                // the in-memory list and stored as a row pairing the operator's
                                // extension with the group. loadEG then rebuilds the group list.
                                if (SelectedEG != "All")
                                {
                                    Globals.ExcludedGroups.Add(SelectedEG);
                                    Globals.RunSQLScript("insert into excludedeg_table(ext, location) values ('" + EscapeSqlLiteral(BReg.GetKey("Extension")) + "','" + EscapeSqlLiteral(SelectedEG) + "')", true);
                                    loadEG();
                                }
                                else
                                {
                                    MessageBox.Show(this, SydaTix.Properties.Resources.lblAllGroupWarning);
                                }
                            }
                        }
                        catch { }
                        break;

                    case "EGmenuDefaultGroup":
                        try
                        {
                            // Setting both keys marks the clicked group as the operator's custom
                            // default group. Nothing on screen changes here.
                            BReg.SetKey("UseCustom", "1");
                            BReg.SetKey("UseCustomName", SelectedEG);
                        }
                        catch { }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Saves the chosen maximum row height and republishes it as the myRowHeight window
        /// resource.
        /// </summary>
        private void maxHeightComboBox_SelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                System.Windows.Controls.Ribbon.RibbonGallery mi = e.OriginalSource as System.Windows.Controls.Ribbon.RibbonGallery;
                if (mi == null)
                {
                    return;
                }
                switch (mi.Name)
                {
                    case "maxHeightComboBox":
                        BReg.SetKey("MaxRowHeight", mi.SelectedItem.ToString());
                        // A stored "0" is saved but leaves the current resource as it is. A value
                        // such as "28" replaces it with 28.0. ResourceDictionary.Add rejects a key
                        // that is already present, so the old entry is removed first.
                        if (BReg.GetKey("MaxRowHeight") != "0")
                        {
                            this.Resources.Remove("myRowHeight");
                            this.Resources.Add("myRowHeight", Convert.ToDouble(BReg.GetKey("MaxRowHeight")));
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Shared by the font family, font size and color theme combo boxes, told apart by the Name
        /// of the combo box that raised the event. Each choice is saved to BReg first and then
        /// applied to the main window and, one by one, to the extension list, the vCard panel and
        /// both address-book lists.
        /// </summary>
        private void fontsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                Telerik.Windows.Controls.RadRibbonComboBox mi = e.OriginalSource as Telerik.Windows.Controls.RadRibbonComboBox;
                if (mi == null)
                {
                    return;
                }
                switch (mi.Name)
                {
                    case "fontsComboBox":
                        Application.Current.MainWindow.FontFamily = (FontFamily)mi.SelectedItem;
                        BReg.SetKey("CustomFontFamily", mi.SelectedItem.ToString());
                        extensionLV.FontFamily = (FontFamily)mi.SelectedItem;
                        VcardPanel.FontFamily = (FontFamily)mi.SelectedItem;
                        myabLV.FontFamily = (FontFamily)mi.SelectedItem;
                        globalLV.FontFamily = (FontFamily)mi.SelectedItem;
                        break;

                    case "fontSizeComboBox":
                        BReg.SetKey("CustomFontSize", mi.SelectedItem.ToString());
                        Application.Current.MainWindow.FontSize = Convert.ToDouble(mi.SelectedItem.ToString());
                        extensionLV.FontSize = Convert.ToDouble(mi.SelectedItem.ToString());
                        VcardPanel.FontSize = Convert.ToDouble(mi.SelectedItem.ToString());
                        myabLV.FontSize = Convert.ToDouble(mi.SelectedItem.ToString());
                        globalLV.FontSize = Convert.ToDouble(mi.SelectedItem.ToString());
                        break;

                    case "colorComboBox":
                        // Strips the leading type name from the item's text, so
                        // "System.Windows.Media.Color Blue" is stored as "Blue". setColorTheme
                        // then applies the stored value.
                        BReg.SetKey("DefaultColorTheme", mi.SelectedItem.ToString().Replace("System.Windows.Media.Color ", ""));
                        setColorTheme();
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Shared by the presence buttons, each matched by Name to a status code sent with the
        /// operator's extension and cached name. IN sends an empty note. AWAY, DND and OUT send a
        /// note stamped with the local time. A button with any other name does nothing.
        /// </summary>
        private void ribStatusInButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Telerik.Windows.Controls.RadRibbonButton mi = e.OriginalSource as Telerik.Windows.Controls.RadRibbonButton;
                if (mi == null)
                {
                    return;
                }
                string myext = BReg.GetKey("Extension");
                if (mi.Name == "ribStatusInButton")
                {
                    Globals.SetMyStatus(myext, Globals.getCachedExt(myext).Name, "IN", "", "");
                }
                if (mi.Name == "ribStatusAwayButton")
                {
                    Globals.SetMyStatus(myext, Globals.getCachedExt(myext).Name, "AWAY", "Status set to AWAY in BOC at " + DateTime.Now.ToString(), "");
                }
                if (mi.Name == "ribStatusDNDButton")
                {
                    Globals.SetMyStatus(myext, Globals.getCachedExt(myext).Name, "BOCDND", "Status set to DND in BOC at " + DateTime.Now.ToString(), "");
                }
                if (mi.Name == "ribStatusOutButton")
                {
                    Globals.SetMyStatus(myext, Globals.getCachedExt(myext).Name, "OUT", "Status set to OUT in BOC at " + DateTime.Now.ToString(), "");
                }
                if (mi.Name == "ribStatusOutExtButton")
                {
                    // Extended OUT takes its note from OutNotes with apostrophes removed. Its
                    // return time joins the picked date's short date with the picked time's short
                    // time. If either picker is empty, .Value throws and the status is left
                    // unchanged.
                    Globals.SetMyStatus(myext, Globals.getCachedExt(myext).Name, "OUT", OutNotes.Text.Replace("'", ""), OutDatePicker.SelectedDate.Value.ToShortDateString() + " " + OutTimePicker.Value.Value.ToShortTimeString());
                }
            }
            catch { }
        }

        private void ribForwardServerButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens forwarding for the extension in mySelectedExt. With no extension selected,
                // the dereference throws and no window opens.
                ForwardServer cfs = new ForwardServer(mySelectedExt.Ext.ToString(), mySelectedExt.Name.ToString());
                cfs.Show();
            }
            catch { }
        }

        private void GroupTextGalleryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Saves the chosen row's name column as the default text group. A blank name isn't
                // stored. With no selection, .Row fails and nothing is saved.
                DataRow dr = ((System.Data.DataRowView)GroupTextGalleryCombo.SelectedItem).Row;
                if (!string.IsNullOrEmpty(dr["name"].ToString()))
                {
                    BReg.SetKey("DefaultTextGroup", dr["name"].ToString());
                }
            }
            catch { }
        }

        private void GroupPageGalleryCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Same pattern as the text-group combo, but the name goes to DefaultPagingGroup.
                DataRow dr = ((System.Data.DataRowView)GroupPageGalleryCombo.SelectedItem).Row;
                if (!string.IsNullOrEmpty(dr["name"].ToString()))
                {
                    BReg.SetKey("DefaultPagingGroup", dr["name"].ToString());
                }
            }
            catch { }
        }

        private void ribManageExcluded_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ShowDialog blocks until the excluded-groups window closes, so the group list is
                // rebuilt only after any changes there. The extension list is then refreshed: the
                // current search is rerun if the box has text, otherwise the selected group is
                // reloaded.
                Excluded ceg = new Excluded();
                ceg.ShowDialog();
                loadEG();
                if (!string.IsNullOrEmpty(searchBox.Text))
                {
                    getExtsSearch(searchBox.Text);
                }
                else
                {
                    getExtsGroup(SelectedEG);
                }
            }
            catch { }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a double click acts. It hands the VMDoubleClick setting to the shell, which
                // opens it as a program, file or URL. An empty setting makes Process.Start throw,
                // and the throw is ignored.
                if (e.ClickCount == 2)
                {
                    Process.Start(BReg.GetKey("VMDoubleClick"));
                }
            }
            catch { }
        }

        private void ribADButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The directory window opens pre-seeded with whatever is in the main search box.
                ADPhonebook cab = new ADPhonebook(searchBox.Text);
                cab.Show();
            }
            catch { }
        }

        private void ribHuntButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike its neighbours this handler has no try block, so an exception while creating
            // or showing the window leaves the handler.
            HuntStatus hd = new HuntStatus();
            hd.Show();
        }

        private void ribHGLoginButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Queues an HLOGIN operation carrying the escaped MyPhone value in all four target
                // columns. Action logging and the hunt-status reload then run as separate
                // thread-pool work items, so the click returns at once. The two items have no set
                // order relative to each other.
                string target = EscapeSqlLiteral(BReg.GetKey("MyPhone"));
                Globals.RunSQLScript("insert into operations_table(operation, server, exten, destination, sep) values ('HLOGIN','" + target + "','" + target + "','" + target + "','" + target + "')", true);
                try
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(delegate
                    {
                        Globals.logAction("LOGGED INTO HUNT GROUPS", "HUNTIN");
                    });
                }
                catch { }
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                {
                    Globals.loadHlogStatusSl();
                });
            }
            catch { }
        }

        private void ribHGLogOutButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Mirror of the hunt-group login: HLOGOUT goes into the operations row and the
                // action is logged as HUNTOUT.
                string target = EscapeSqlLiteral(BReg.GetKey("MyPhone"));
                Globals.RunSQLScript("insert into operations_table(operation, server, exten, destination, sep) values ('HLOGOUT','" + target + "','" + target + "','" + target + "','" + target + "')", true);
                try
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(delegate
                    {
                        Globals.logAction("LOGGED OUT OF HUNT GROUPS", "HUNTOUT");
                    });
                }
                catch { }
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                {
                    Globals.loadHlogStatusSl();
                });
            }
            catch { }
        }

        private void RibbonApplicationMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CallHistory ch = new CallHistory();
                ch.Show();
            }
            catch { }
        }

        private void ribDialButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void RibbonApplicationMenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the action log for the operator's extension and name as stored in BReg.
                ActionsLog al = new ActionsLog(BReg.GetKey("Extension"), BReg.GetKey("ExtensionName"));
                al.Show();
            }
            catch { }
        }

        private void lgDataButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The picture reload starts on a thread pool thread while the modal cache window
                // is shown, so the two overlap.
                string searchText = searchBox.Text;
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                {
                    Globals.getAllPictures();
                });
                CachData cd = new CachData();
                cd.ShowDialog();
                // The search text is swapped to a different value and then back to the saved one.
                // The text changes twice, so anything reacting to text changes runs again for the
                // same search.
                searchBox.Text = "3424232342";
                searchBox.Text = searchText;
            }
            catch { }
        }

        private void RibbonApplicationMenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the BLF window non-modally; the main window stays usable.
                BLF blf = new BLF();
                blf.Show();
            }
            catch { }
        }

        private void myabLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Walks up from the clicked element to the nearest Control, so a click on text or
                // an image inside a row resolves to its ListViewItem. Clicks on headers or the
                // scrollbar resolve to other controls and are ignored. If the walk reaches null,
                // GetType throws and the click does nothing.
                DependencyObject dep = (DependencyObject)e.OriginalSource;
                while ((dep != null) && !(dep is Control))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }
                if (dep.GetType().Name.Contains("ListViewItem"))
                {
                    Globals.LastPopUpAction = "";
                    // With no active calls the action is always CALL. Otherwise PROMPT opens
                    // DropOptions modally at the mouse position, and the action is whatever that
                    // dialog leaves in LastPopUpAction. Any other setting value is used directly
                    // as the action.
                    if (myCalls.MyCallObjects.Count == 0)
                    {
                        Globals.LastPopUpAction = "CALL";
                    }
                    else if (BReg.GetKey("DefaultActionMYABDC") == "PROMPT")
                    {
                        DropOptions DO = new DropOptions(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, ((Globals.cacheAB)myabLV.SelectedItems[0]).Name, mySelectedCall.State, false, true, false, true, this.PointToScreen(System.Windows.Input.Mouse.GetPosition(null)));
                        DO.ShowDialog();
                    }
                    else
                    {
                        Globals.LastPopUpAction = BReg.GetKey("DefaultActionMYABDC");
                    }
                    // An empty action means the operator made no choice, so nothing runs. The
                    // command handlers get null sender and arguments, and the exact string compare
                    // means at most one of them runs; an unknown value is ignored.
                    if (!string.IsNullOrEmpty(Globals.LastPopUpAction))
                    {
                        if (Globals.LastPopUpAction == "TRANSFER")
                        {
                            TransferCallMYABCommandBinding_Executed(null, null);
                        }
                        if (Globals.LastPopUpAction == "SUPTRANSFER")
                        {
                            SupTransferCallMYABCommandBinding_Executed(null, null);
                        }
                        if (Globals.LastPopUpAction == "CALL")
                        {
                            MakeCallMYABCommandBinding_Executed(null, null);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void myabLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When a change only removes items, AddedItems is empty and indexing throws, so
                // myselectedAB keeps the previously selected entry.
                myselectedAB = (Globals.cacheAB)e.AddedItems[0];
            }
            catch
            {
            }
        }

        private void myabCat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Remembers the category for the next start before loading its entries into the
                // list.
                BReg.SetKey("LastCategory", e.AddedItems[0].ToString());
                getMyABCategory(myabCat.SelectedItem.ToString());
            }
            catch
            {
            }
        }

        private void ribMyABButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The address-book window opens pre-seeded with the current search text.
                MyAB mab = new MyAB(searchBox.Text);
                mab.Show();
            }
            catch { }
        }

        private void lgPictureButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The search box holds a fixed value while the caches are cleared and rebuilt on a
                // task. Only creating the cache window and resetting the text are marshalled back
                // with Dispatcher.Invoke, since WPF objects belong to the UI thread.
                searchBox.Text = "209283750298409238423";
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Globals.cdPics.Clear();
                    myExt.ExtObjects.Clear();
                    Globals.cdMyAB.Clear();
                    Globals.cdGlobalAB.Clear();
                    Globals.getAllPictures();
                    this.Dispatcher.Invoke(() =>
                    {
                        CachData cd = new CachData();
                        cd.Show();
                        searchBox.Text = "";
                    });
                });
                // Shown immediately on the UI thread while the task is still running.
                MessageBox.Show(this, SydaTix.Properties.Resources.lblPictureCacheBegin);
            }
            catch { }
        }

        private void tabMyAB_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loads the selected category only the first time the tab gets focus with an empty
                // search box. GotFocus bubbles up from every focused child, and the flag keeps it
                // to one load. The task only posts the work; ContextIdle priority delays it until
                // pending input and layout work are done.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (string.IsNullOrEmpty(searchBox.Text))
                        {
                            if (Globals.FirstClickPictureNoCache == true)
                            {
                                getMyABCategory(myabCat.SelectedItem.ToString());
                                Globals.FirstClickPictureNoCache = false;
                            }
                        }
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
                });
            }
            catch
            {
            }
        }

        private void globalTab_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same first-focus load for the global directory, run directly on the UI thread
                // and guarded by its own flag.
                if (string.IsNullOrEmpty(searchBox.Text))
                {
                    if (Globals.FirstClickPictureNoCacheGlobal == true)
                    {
                        getGlobalAll();
                        Globals.FirstClickPictureNoCacheGlobal = false;
                    }
                }
            }
            catch
            {
            }
        }

        private void globalLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // As with the address book, a change that only removes items leaves
                // myselectedGlobal at its previous entry.
                myselectedGlobal = (Globals.cachGlobalAB)e.AddedItems[0];
            }
            catch
            {
            }
        }

        private void globalLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same row detection and action choice as the address-book double-click. Here the
                // entry's primary phone, the DefaultActionGlobalDC setting and the
                // global-directory command handlers are used.
                DependencyObject dep = (DependencyObject)e.OriginalSource;
                while ((dep != null) && !(dep is Control))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }
                if (dep.GetType().Name.Contains("ListViewItem"))
                {
                    Globals.LastPopUpAction = "";
                    if (myCalls.MyCallObjects.Count == 0)
                    {
                        Globals.LastPopUpAction = "CALL";
                    }
                    else if (BReg.GetKey("DefaultActionGlobalDC") == "PROMPT")
                    {
                        DropOptions DO = new DropOptions(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, ((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Name, mySelectedCall.State, false, false, true, true, this.PointToScreen(System.Windows.Input.Mouse.GetPosition(null)));
                        DO.ShowDialog();
                    }
                    else
                    {
                        Globals.LastPopUpAction = BReg.GetKey("DefaultActionGlobalDC");
                    }
                    if (!string.IsNullOrEmpty(Globals.LastPopUpAction))
                    {
                        if (Globals.LastPopUpAction == "TRANSFER")
                        {
                            TransferCallGlobalPrimaryCommandBinding_Executed(null, null);
                        }
                        if (Globals.LastPopUpAction == "SUPTRANSFER")
                        {
                            SupTransferCallGlobalPrimaryCommandBinding_Executed(null, null);
                        }
                        if (Globals.LastPopUpAction == "CALL")
                        {
                            CallGlobalPrimaryCommandBinding_Executed(null, null);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void globalLV_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Refuses a drag that lacks "myFormat" data or originates from this list. Any
                // other drag keeps the effects WPF already set.
                if (!e.Data.GetDataPresent("myFormat") || sender == e.Source)
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            catch
            { }
        }

        private void globalLV_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // While dragging, selects the row under the pointer by mapping the hit element's
                // DataContext to its container. Over empty space ContainerFromItem returns null,
                // the property set throws, and the selection stays cleared.
                globalLV.SelectedItems.Clear();
                FrameworkElement OriginalSource = (FrameworkElement)e.OriginalSource;
                ((ListViewItem)globalLV.ItemContainerGenerator.ContainerFromItem(OriginalSource.DataContext)).IsSelected = true;
            }
            catch
            { }
        }

        private void globalLV_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Selecting the drop target first makes SelectedItems[0] that row. Unlike the
                // double-click path, having no calls does not force CALL. The setting read is
                // DefaultActionGlobalDD, and the last DropOptions flag is false where double-click
                // passes true.
                FrameworkElement OriginalSource = (FrameworkElement)e.OriginalSource;
                ((ListViewItem)globalLV.ItemContainerGenerator.ContainerFromItem(OriginalSource.DataContext)).IsSelected = true;
                Globals.LastPopUpAction = "";
                if (BReg.GetKey("DefaultActionGlobalDD") == "PROMPT")
                {
                    DropOptions DO = new DropOptions(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, ((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Name, mySelectedCall.State, false, false, true, false, this.PointToScreen(System.Windows.Input.Mouse.GetPosition(null)));
                    DO.ShowDialog();
                }
                else
                {
                    Globals.LastPopUpAction = BReg.GetKey("DefaultActionGlobalDD");
                }
                if (!string.IsNullOrEmpty(Globals.LastPopUpAction))
                {
                    if (Globals.LastPopUpAction == "TRANSFER")
                    {
                        TransferCallGlobalPrimaryCommandBinding_Executed(null, null);
                    }
                    if (Globals.LastPopUpAction == "SUPTRANSFER")
                    {
                        SupTransferCallGlobalPrimaryCommandBinding_Executed(null, null);
                    }
                    if (Globals.LastPopUpAction == "CALL")
                    {
                        CallGlobalPrimaryCommandBinding_Executed(null, null);
                    }
                }
            }
            catch
            { }
        }

        private void ribGlobalABButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The global address-book window opens pre-seeded with the current search text.
                GlobalAB gab = new GlobalAB(searchBox.Text);
                gab.Show();
            }
            catch { }
        }

        private void dtmfButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The touch-tone window needs the phone's IP and a login. The user comes from the
                // cmUser setting, and the password is base64-decoded from cmPassword. Each falls
                // back to its built-in default when the setting is empty or can't be read. Without
                // an IP, an error message is shown instead.
                string myIP = Globals.GetMyPhonesIP();
                string myUser = "BOC-Admin";
                string myPass = "<DEFAULT_PHONE_PASSWORD>";
                try
                {
                    myUser = Globals.getSetting("cmUser");
                    if (string.IsNullOrEmpty(myUser)) myUser = "BOC-Admin";
                }
                catch { myUser = "BOC-Admin"; }
                try
                {
                    myPass = Globals.base64Decode(Globals.getSetting("cmPassword"));
                    if (string.IsNullOrEmpty(myPass)) myPass = "<DEFAULT_PHONE_PASSWORD>";
                }
                catch { myPass = "<DEFAULT_PHONE_PASSWORD>"; }
                if (!string.IsNullOrEmpty(myIP))
                {
                    DTMF cdtmf = new DTMF(myIP, myUser, myPass);
                    cdtmf.Show();
                }
                else
                {
                    MessageBox.Show(this, SydaTix.Properties.Resources.lblXMLError);
                }
            }
            catch { }
        }

        private void RibbonMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the help page through the shell, which normally means the default browser.
                Process.Start("http://www.vendor.example/help/windows3/index.htm");
            }
            catch { }
        }

        private void RibbonMenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs a companion executable from the folder of the running program when it
                // exists. Otherwise the shell opens its download location in the browser.
                if (File.Exists(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Bridge-Remote-QS.exe"))
                {
                    Process.Start(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Bridge-Remote-QS.exe");
                }
                else
                {
                    Process.Start("http://www.vendor.example/boc/Bridge-Remote-QS.exe");
                }
            }
            catch { }
        }

        private void RibbonMenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both handlers only open fixed web pages through the shell and ignore any
                // failure.
                Process.Start("http://www.vendor.example/videos/webdemo.htm");
            }
            catch { }
        }

        private void RibbonMenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://www.vendor.example/changelog.htm");
            }
            catch { }
        }

        private void RibbonMenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the license window non-modally.
                LicenseInfo li = new LicenseInfo();
                li.Show();
            }
            catch { }
        }

        private void RibbonApplicationMenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the data import window non-modally.
                ImportData imd = new ImportData();
                imd.Show();
            }
            catch { }
        }

        private void ribStartRecording_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recording needs a channel on the selected call. The file name is extension,
                // caller ID and current local time with slashes turned to dashes, dots removed,
                // and spaces and colons turned to dashes. A time of 9:05:07 AM ends the name as
                // 9-05-07-AM, for example 201-5551234-...-9-05-07-AM.
                if (!string.IsNullOrEmpty(mySelectedCall.Channel))
                {
                    string filename = mySelectedCall.Extension + "-" + mySelectedCall.Callerid + "-" + DateTime.Now.ToString();
                    filename = filename.Replace("/", "-");
                    filename = filename.Replace(".", "");
                    filename = filename.Replace(" ", "-");
                    filename = filename.Replace(":", "-");
                    // The channel is remembered before the row is queued. The MONITOR row carries
                    // one server name taken from servers_table, the channel in the exten column
                    // and the file name in destination.
                    Globals.LastRecordingChannel = mySelectedCall.Channel;
                    Globals.RunSQLScript("insert into operations_table(operation, server, exten, destination) values ('MONITOR','" + EscapeSqlLiteral(Globals.getOneSQLValue("select top 1 name from servers_table")) + "','" + EscapeSqlLiteral(mySelectedCall.Channel) + "','" + EscapeSqlLiteral(filename) + "')", true);
                }
            }
            catch { }
        }

    }
}
