/*
 * Wires the console's address-book commands to two list views: myabLV, which holds Globals.cacheAB
 * entries, and globalLV, which holds Globals.cachGlobalAB entries, plus deletion of the custom
 * group named by SelectedEG. Each command has a CanExecute handler that sets e.CanExecute to true
 * only when the selection count and fields fit, and an Executed handler that acts on
 * SelectedItems[0]. Call actions branch on Globals.ConnectionType: "TAPI" goes to makecall,
 * redirectcall, blindtransfer and related calls, and any other value goes to the matching Socket
 * methods. Edits run SQL through Globals.RunSQLScript, remove the same entries from the in-memory
 * lists Globals.cdMyAB or Globals.cdGroup, and then reload the view. Shared state comes from
 * Globals.selectedCall, Globals.SQLBroken and Globals.PictureRecache, and most handlers catch and
 * discard every exception.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using SydaTix.Properties;
using SydaTix.ClassGlobals;
using System.Diagnostics;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using Telerik.Windows.Controls.FormatProviders;
using Telerik.Windows.Controls.GridView;
using TT.Win.SDK;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {

        #region My AB
        #region MyAB Command Handlers

        /// <summary>
        /// Deletes the custom group named by SelectedEG, with a separate confirmation for the local
        /// store and for the global store. The local and global checks are two independent if
        /// blocks, so when both Globals checks report true the operator is asked twice, and each
        /// store can be cleared on its own answer.
        /// </summary>
        private void DeleteEGCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.IsCustomLocalMine(SelectedEG))
                {
                    //delete from LocalEG
                    if (MessageBox.Show(this, Properties.Resources.lblDeleteLocalEGQuestion + SelectedEG + @"?", Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        Globals.deleteLocal(SelectedEG);
                        //delete from memory
                        try
                        {
                            // Only in-memory groups with LocationType "LOCAL" are removed, so a
                            // global group with the same name stays. The inner catch lets loadEG
                            // run even if the removal throws.
                            Globals.cdGroup.RemoveAll(item => item.Location == SelectedEG && item.LocationType == "LOCAL");
                        }
                        catch
                        { }
                        loadEG();
                    }
                }

                // This check is not an else branch, so it is evaluated after the local branch has
                // finished, whatever the local answer was.
                if (Globals.IsCustomGlobal(SelectedEG))
                {
                    //delete from GlobalEG
                    if (MessageBox.Show(this, Properties.Resources.lblDeleteGlobalEGQuestion + SelectedEG + Properties.Resources.lblDeleteGlobalEGQuestion2, Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // After the server-side delete, in-memory entries with LocationType
                        // "GLOBAL" are dropped and loadEG rebuilds the group list.
                        Globals.deleteGlobal(SelectedEG);

                        //delete from memory
                        try
                        {
                            Globals.cdGroup.RemoveAll(item => item.Location == SelectedEG && item.LocationType == "GLOBAL");
                        }
                        catch
                        { }
                        loadEG();
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// e.CanExecute starts out false, so the command stays disabled unless SelectedEG is
        /// non-empty, at least one Globals check reports true and SQLBroken is false. The single |
        /// is not short-circuiting, so both Globals checks always run.
        /// </summary>
        private void DeleteEGCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if ((!string.IsNullOrEmpty(SelectedEG)) && ((Globals.IsCustomGlobal(SelectedEG))
                | (Globals.IsCustomLocalMine(SelectedEG))) && (!Globals.SQLBroken))
            {
                e.CanExecute = true;
            }
        }


        /// <summary>
        /// Dials the Number of the first selected personal entry. The inner try blocks mean a
        /// failure in either dial path, or an empty selection, does nothing.
        /// </summary>
        private void MakeCallMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The comparison is exact and case-sensitive, so any other ConnectionType,
                // including null, takes the socket path.
                if (Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        Globals.makecall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number);
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        Globals.SocketmakeCall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number);
                    }
                    catch
                    { }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Enabled only for exactly one selected entry with a non-empty Number. If the item is not
        /// a cacheAB, the cast exception is caught and the command stays disabled.
        /// </summary>
        private void MakeCallMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((myabLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cacheAB)myabLV.SelectedItems[0]).Number)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Chooses the transfer style from the selected call's state: "RING" or "HOLD" redirects
        /// the call, and "TALK" does a blind transfer. Any other state does nothing. For example, a
        /// held call is redirected to the entry's Number, and an idle call is left alone. Unlike
        /// most handlers, this one has no try, so an exception here is not caught in this method.
        /// </summary>
        private void TransferCallMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Globals.ConnectionType == "TAPI")
            {
                if (Globals.selectedCall.State == "RING" | Globals.selectedCall.State == "HOLD")
                {
                    Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, ((Globals.cacheAB)myabLV.SelectedItems[0]).Number);
                }
                if (Globals.selectedCall.State == "TALK")
                {
                    // blindtransfer also receives the call's Extension and the "MyPhone" registry
                    // value read through BReg.GetKey.
                    Globals.blindtransfer(Globals.selectedCall.Channel, ((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                }
            }
            else
            {
                if (Globals.selectedCall.State == "RING" | Globals.selectedCall.State == "HOLD")
                {
                    Globals.SocketredirectCall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                }
                if (Globals.selectedCall.State == "TALK")
                {
                    Globals.SockettransferCall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                }
            }
        }

        /// <summary>
        /// Requires one selected entry and a non-empty Channel on Globals.selectedCall. If
        /// selectedCall is null, the NullReferenceException is caught and the command stays
        /// disabled.
        /// </summary>
        private void TransferCallMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((myabLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(Globals.selectedCall.Channel)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Runs a supervised transfer. It starts the consultation leg, then blocks on a modal
        /// MessageBox until the operator answers. Yes completes the transfer to the same entry.
        /// No hangs up the consultation leg and takes the original call off hold.
        /// </summary>
        private void SupTransferCallMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    if (Globals.selectedCall.State == "TALK")
                    {
                        Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            Globals.endattendedtransfer(Globals.selectedCall.Channel, ((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            // The consultation leg is looked up through
                            // Globals.AttendedTransferChannel, not the selected call's channel.
                            // Once it is hung up, the original call is taken off hold so the
                            // caller is reconnected.
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                        }
                    }
                    else if (Globals.selectedCall.State == "HOLD")
                    {
                        // A held call is taken off hold before the transfer can begin. The loop
                        // then polls up to 100 times, 20 ms apart, so it waits about 2 seconds at
                        // most for State to become "TALK". State must be changed by other code
                        // while this UI thread sleeps. If "TALK" never arrives, the transfer
                        // starts anyway once the limit is reached.
                        Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                        //wait for off hold to complete
                        for (int wait = 0; (Globals.selectedCall.State != "TALK") && (wait < 100); wait++)
                        {
                            Thread.Sleep(20);
                        }
                        Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            Globals.endattendedtransfer(Globals.selectedCall.Channel, ((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    if (Globals.selectedCall.State == "TALK")
                    {
                        Globals.SocketstartsupervisedtransferCall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            Globals.SocketendsupervisedtransferCall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                        }
                        else
                        {
                            Globals.SockethangupCall(Globals.AttendedTransferChannel);
                            Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        }
                    }
                    else if (Globals.selectedCall.State == "HOLD")
                    {
                        // Same unhold-then-poll sequence as the TAPI branch, with the same
                        // 2-second limit.
                        Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        //wait for off hold to complete
                        for (int wait = 0; (Globals.selectedCall.State != "TALK") && (wait < 100); wait++)
                        {
                            Thread.Sleep(20);
                        }
                        Globals.SocketstartsupervisedtransferCall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            Globals.SocketendsupervisedtransferCall(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                        }
                        else
                        {
                            Globals.SockethangupCall(Globals.AttendedTransferChannel);
                            Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        }
                    }

                }
            }
            catch (Exception ex)
            { MessageBox.Show(this, ex.Message); }
        }

        /// <summary>
        /// Besides one selected entry and a non-empty call Channel, the registry key
        /// AutoSelectTalkingCall must be exactly "0". A missing key or any other value leaves
        /// supervised transfer disabled.
        /// </summary>
        private void SupTransferCallMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((myabLV.SelectedItems.Count == 1) && (BReg.GetKey("AutoSelectTalkingCall") == "0") && !string.IsNullOrEmpty(Globals.selectedCall.Channel))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Opens the system's default mail handler with a mailto: URI built from the entry's Email.
        /// A Process.Start failure is caught and discarded in this method.
        /// </summary>
        private void EmailMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(((Globals.cacheAB)myabLV.SelectedItems[0]).Email))
            {
                try
                {
                    Process.Start(@"mailto:" + ((Globals.cacheAB)myabLV.SelectedItems[0]).Email);
                }
                catch
                { }
            }
        }

        private void EmailMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Enabled only for exactly one selected entry that has an Email.
                if ((myabLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cacheAB)myabLV.SelectedItems[0]).Email)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Deletes every selected personal entry after one confirmation that shows the count, for
        /// example "3" for three selected rows. Each row is deleted in SQL by Rowguid, with single
        /// quotes doubled and null replaced before quoting, and then removed from cdMyAB. The list
        /// is then refreshed from the search box if it has text, or otherwise from the selected
        /// category.
        /// </summary>
        private void DeleteMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            try
            {
                if (MessageBox.Show(this, Properties.Resources.lblDeletepromptP1 + myabLV.SelectedItems.Count.ToString() + Properties.Resources.lblDeletepromptP2, Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    foreach (Globals.cacheAB sel in myabLV.SelectedItems)
                    {
                        Globals.RunSQLScript("delete from speeddial_table where rowguid='" + (sel.Rowguid ?? "").Replace("'", "''") + "'", true);
                        Globals.cdMyAB.RemoveAll(item => item.Rowguid == sel.Rowguid);
                    }
                    if (!string.IsNullOrEmpty(searchBox.Text))
                    {
                        // Single quotes are stripped from the search text before searching, so
                        // "O'Brien" is searched as "OBrien".
                        getMyABSearch(searchBox.Text.Replace("'", ""));
                    }
                    else
                    {
                        getMyABCategory(myabCat.SelectedItem.ToString());
                    }
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Multi-select is allowed here, unlike edit and call. The command is blocked while
        /// SQLBroken is true.
        /// </summary>
        private void DeleteMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((myabLV.SelectedItems.Count > 0) && (!Globals.SQLBroken))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Deletes the whole selected category for this console's Extension key in SQL. The
        /// in-memory removal matches the category name only, without checking the extension.
        /// loadMyABCategories then rebuilds the category list.
        /// </summary>
        private void DeleteCatMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(this, Properties.Resources.lblDeleteCatQuestion + myabCat.SelectedItem.ToString() + "?", Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Globals.RunSQLScript("delete from speeddial_table where exten='" + (BReg.GetKey("Extension") ?? "").Replace("'", "''") + "' and category='" + (myabCat.SelectedItem.ToString() ?? "").Replace("'", "''") + "'", true);
                    Globals.cdMyAB.RemoveAll(item => item.Category == myabCat.SelectedItem.ToString());
                    loadMyABCategories();
                }
            }
            catch
            { }
        }
        /// <summary>
        /// If no category is selected, SelectedItem.ToString() throws, the exception is caught, and
        /// the command stays disabled.
        /// </summary>
        private void DeleteCatMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((!string.IsNullOrEmpty(myabCat.SelectedItem.ToString())) && (!Globals.SQLBroken))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Opens ImageForExtension for the entry's Number. PictureRecache is reset first, so a true
        /// value afterwards can only come from what happened while the modal dialog was open.
        /// Globals.getAllPictures then runs on a thread-pool thread, so the UI thread is not held
        /// while pictures reload.
        /// </summary>
        private void SetPictureCIDMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Globals.PictureRecache = false;
                ImageForExtension dlg = new ImageForExtension(((Globals.cacheAB)myabLV.SelectedItems[0]).Number, true);
                dlg.ShowDialog();
                if (Globals.PictureRecache)
                {
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        Globals.getAllPictures();
                    });
                }
            }
            catch
            { }
        }
        private void SetPictureCIDMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Enabled only for exactly one selected entry with a Number while SQL is
                // available.
                if ((myabLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cacheAB)myabLV.SelectedItems[0]).Number) && (!Globals.SQLBroken)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Same flow as the number-keyed picture command, but the picture is keyed by the entry's
        /// Name.
        /// </summary>
        private void SetPictureNameMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Globals.PictureRecache = false;
                ImageForExtension dlg = new ImageForExtension(((Globals.cacheAB)myabLV.SelectedItems[0]).Name, true);
                dlg.ShowDialog();
                if (Globals.PictureRecache)
                {
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        Globals.getAllPictures();
                    });
                }
            }
            catch
            { }
        }
        private void SetPictureNameMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((myabLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cacheAB)myabLV.SelectedItems[0]).Name) && (!Globals.SQLBroken)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Opens the add dialog prefilled with the selected category. If no category is selected,
        /// ToString throws and the catch opens the same dialog with every field empty. Categories
        /// are reloaded after the dialog closes in both paths.
        /// </summary>
        private void NewMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                AddEditMYAB dlg = new AddEditMYAB("", "", myabCat.SelectedItem.ToString(), "", "", "", false);
                dlg.ShowDialog();
                loadMyABCategories();
            }
            catch
            {
                AddEditMYAB dlg = new AddEditMYAB("", "", "", "", "", "", false);
                dlg.ShowDialog();
                loadMyABCategories();
            }
        }
        private void NewMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!Globals.SQLBroken)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Opens the dialog with the selected entry's fields, including Rowguid, and the final
        /// argument true, where New passes false. Categories are reloaded afterwards, since the
        /// edit may have changed or added one.
        /// </summary>
        private void EditMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Globals.cacheAB locitem = (Globals.cacheAB)myabLV.SelectedItems[0];
                AddEditMYAB dlg = new AddEditMYAB(locitem.Number, locitem.Name, locitem.Category, locitem.Email, locitem.Notes, locitem.Rowguid, true);
                dlg.ShowDialog();
                loadMyABCategories();
            }
            catch
            { }
        }
        private void EditMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((myabLV.SelectedItems.Count == 1) && (!Globals.SQLBroken))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }
        /// <summary>
        /// Adds the selected entry's Number to a conference on the selected call's Channel.
        /// CanExecute does not check the selection count, so with nothing selected the index
        /// exception is caught here and nothing happens.
        /// </summary>
        private void ConferenceMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                Globals.cacheAB locitem = (Globals.cacheAB)myabLV.SelectedItems[0];
                Globals.addtoconference(Globals.selectedCall.Channel, locitem.Number);
            }
            catch
            { }
        }
        /// <summary>
        /// Conference is offered only on a TAPI connection while the selected call is in "TALK".
        /// </summary>
        private void ConferenceMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((Globals.ConnectionType == "TAPI") && (Globals.selectedCall.State == "TALK"))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }
        #endregion

        #region GlobalAB Command Handlers

        /// <summary>
        /// The directory handlers below all use the same pattern, differing only in which field of
        /// the selected cachGlobalAB they dial: Primayphone, Ipphone, Mobile or Home.
        /// </summary>
        private void CallGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        Globals.makecall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone);
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        Globals.SocketmakeCall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone);
                    }
                    catch
                    { }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Enabled only when exactly one directory person is selected and their Primayphone is
        /// non-empty.
        /// </summary>
        private void CallGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((globalLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Dials the selected person's Ipphone field over TAPI or the socket connection.
        /// </summary>
        private void CallGlobalIPPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        Globals.makecall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone);
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        Globals.SocketmakeCall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone);
                    }
                    catch
                    { }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Enabled only for one selected directory person with a non-empty Ipphone.
        /// </summary>
        private void CallGlobalIPPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((globalLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Dials the selected person's Mobile field. Errors from either dial path are discarded.
        /// </summary>
        private void CallGlobalMobileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        Globals.makecall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile);
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        Globals.SocketmakeCall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile);
                    }
                    catch
                    { }
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Enabled only for one selected directory person with a non-empty Mobile.
        /// </summary>
        private void CallGlobalMobileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((globalLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Dials the selected person's Home field over TAPI or the socket connection.
        /// </summary>
        private void CallGlobalHomeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        Globals.makecall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home);
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        Globals.SocketmakeCall(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home);
                    }
                    catch
                    { }
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Enabled only for one selected directory person with a non-empty Home. A cast or index
        /// failure keeps the command disabled.
        /// </summary>
        private void CallGlobalHomeCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((globalLV.SelectedItems.Count == 1) && (!string.IsNullOrEmpty(((Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home)))
                {
                    e.CanExecute = true;
                }
            }
            catch
            { }
        }
        #endregion

        #endregion
    }
}
