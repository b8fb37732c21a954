/*
 * Handles the context-menu commands for the global address book list (globalLV) and for the
 * selected extension (mySelectedExt). Each command is a pair of handlers: Executed does the work,
 * and CanExecute sets e.CanExecute to true only when its conditions hold, swallowing any exception
 * so a failed check leaves the command disabled. Call commands read the shared
 * ClassGlobals.Globals.selectedCall and pick a family of call-control helpers by ConnectionType:
 * "TAPI" uses the lowercase helpers, which also take the extension and the "MyPhone" registry key,
 * and any other type uses the Socket-prefixed helpers. Address book commands act on the selected
 * cachGlobalAB rows, open dialogs modally, then reload the category list and the visible rows. The
 * BLOCBA commands act on mySelectedExt.Ext and the shared cdBATags collection.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SydaTix
{
    public partial class MainWindow : Window
    {
        #region "Context Menu Buttons"
        /// <summary>
        /// Supervised transfer of the selected call to the Mobile number of the single selected
        /// address book row. A talking call is transferred at once, and a held call is taken off
        /// hold first. A modal Yes/No box then decides the outcome: Yes completes the transfer, and
        /// No hangs up the consultation leg and takes the original call off hold. A selected call
        /// in any state other than "TALK" or "HOLD" does nothing.
        /// </summary>
        private void SupTransferCallGlobalMobileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Any exception from the telephony helpers or the cast is shown to the user, not
            // rethrown.
            try
            {
                // The whole sequence is repeated once per connection type, because the two helper
                // families take different arguments.
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        // Starts the consultation leg from the selected call's channel to the
                        // row's Mobile number, passing the call's extension and the "MyPhone" key.
                        ClassGlobals.Globals.beginattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        // The box is modal, so the user decides while the consultation leg is up.
                        // The answer picks completion or rollback.
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            // Rollback drops the leg stored in AttendedTransferChannel, not the
                            // selected call's own channel. It then resumes the original call so
                            // the caller is not left on hold.
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // A held call is resumed first, so the transfer starts from a talking
                        // call, as in the branch above.
                        ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        // Polls up to 100 times at 20 ms, about two seconds, for State to read
                        // "TALK". The loop only ends early if State changes while it sleeps. If it
                        // never does, the loop just runs out and the transfer begins anyway.
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++) { Thread.Sleep(20); }
                        ClassGlobals.Globals.beginattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    // Same steps for socket connections. These helpers take only the target number
                    // and the channel.
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        // Starts the supervised transfer of the selected call's channel to the
                        // Mobile number.
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            // On No, the consultation leg in AttendedTransferChannel is hung up
                            // and the original channel is resumed.
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // Resumes the held call, then uses the same bounded wait for "TALK" as the
                        // TAPI branch.
                        ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++) { Thread.Sleep(20); }
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch (Exception eX) { MessageBox.Show(this, eX.Message); }
        }

        /// <summary>
        /// Enables the Mobile transfer only when exactly one row is selected, the selected call has
        /// a channel, the "AutoSelectTalkingCall" key is exactly "0", and the row has a Mobile
        /// number. If selectedCall is null, reading its Channel throws, and the catch leaves the
        /// command disabled.
        /// </summary>
        private void SupTransferCallGlobalMobileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel) && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0" && !String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile))
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Same supervised transfer as the Mobile command, but it dials the selected row's Home
        /// number. It uses the same hold handling, two-second wait and Yes/No completion or
        /// rollback.
        /// </summary>
        private void SupTransferCallGlobalHomeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The TAPI branch passes the extension and "MyPhone"; the else branch uses the
                // socket helpers.
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        // Begins the consultation leg to the Home number.
                        ClassGlobals.Globals.beginattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            // On No, the consultation leg is dropped and the original call is
                            // taken off hold.
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // Resumes the held call and waits up to about two seconds for it to read
                        // "TALK".
                        ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++) { Thread.Sleep(20); }
                        ClassGlobals.Globals.beginattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(ClassGlobals.Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(ClassGlobals.Globals.selectedCall.Channel, ClassGlobals.Globals.selectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        // Socket transfer to the Home number from the selected call's channel.
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            // On No, the consultation leg in AttendedTransferChannel is hung up
                            // and the original channel is resumed.
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // Resumes the held call, then waits with the same bounded poll before
                        // starting the transfer.
                        ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++) { Thread.Sleep(20); }
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch (Exception eX) { MessageBox.Show(this, eX.Message); }
        }

        /// <summary>
        /// Same conditions as the Mobile check, except the selected row must have a non-empty Home
        /// number.
        /// </summary>
        private void SupTransferCallGlobalHomeCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel) && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0" && !String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home))
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Opens a "mailto:" URI for the primary address through Process.Start, which hands it to
        /// the shell's default mail handler. A start failure is swallowed silently.
        /// </summary>
        private void EmailGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Email))
            { try { Process.Start("mailto:" + ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Email); } catch { } }
        }

        /// <summary>
        /// Enabled only for a single selected row that has a primary Email.
        /// </summary>
        private void EmailGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Email))
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Same as the primary email command, but it uses Email2.
        /// </summary>
        private void EmailGlobalSecondaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Email2))
            { try { Process.Start("mailto:" + ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Email2); } catch { } }
        }

        /// <summary>
        /// Enabled only for a single selected row that has an Email2.
        /// </summary>
        private void EmailGlobalSecondaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Email2))
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Deletes every selected row from globalab_table after one confirmation. It then brings
        /// the in-memory cache and the list up to date and always reloads the categories.
        /// </summary>
        private void DeleteGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The prompt puts the selection count between two resource strings. With 3 rows
                // selected it shows lblDeletepromptP1 + "3" + lblDeletepromptP2.
                if (MessageBox.Show(this, SydaTix.Properties.Resources.lblDeletepromptP1 + globalLV.SelectedItems.Count.ToString() + SydaTix.Properties.Resources.lblDeletepromptP2, SydaTix.Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Rows are deleted one at a time by rowguid.
                    foreach (ClassGlobals.Globals.cachGlobalAB item in globalLV.SelectedItems)
                    {
                        // Single quotes in the rowguid are doubled, so the value stays inside the
                        // SQL literal, and a null Rowguid becomes an empty string. If a delete
                        // fails, a message is shown and the loop stops. Rows deleted before it
                        // stay deleted, and later rows are neither deleted nor removed from the
                        // cache.
                        if (!ClassGlobals.Globals.RunSQLScript("delete from globalab_table where rowguid='" + (item.Rowguid ?? "").Replace("'", "''") + "'", true))
                        { MessageBox.Show(this, SydaTix.Properties.Resources.lblSQLFail); break; }
                        // Removes every cached cdGlobalAB entry with the same Rowguid, so the
                        // cache matches the table after a successful delete.
                        ClassGlobals.Globals.cdGlobalAB.RemoveAll(delegate (ClassGlobals.Globals.cachGlobalAB item2) { return item2.Rowguid == item.Rowguid; });
                    }
                    // Reruns the active search, with apostrophes stripped from the text first.
                    if (!String.IsNullOrEmpty(searchBox.Text)) { getGlobalSearch(searchBox.Text.Replace("'","")); }
                    // Sets the search box to a different string and then back to the saved text. A
                    // WPF TextBox only raises a change when the text actually differs, so this
                    // makes text-change handling run again with the original text.
                    var searchText = searchBox.Text;
                    searchBox.Text = "20398432908423";
                    searchBox.Text = searchText;
                }
            }
            catch (Exception eX) { MessageBox.Show(this, eX.Message); }
            finally
            {
                // Runs whether the user confirmed, declined or an error occurred, so the category
                // list always reflects the table. Its own errors are ignored.
                try { loadGABCat(); }
                catch { }
            }
        }

        /// <summary>
        /// Allows deleting one or more rows, but only while SQL is not marked broken and the user
        /// has global edit permission.
        /// </summary>
        private void DeleteGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count > 0 && !ClassGlobals.Globals.SQLBroken && ClassGlobals.Globals.HasGlobalEditPermission)
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Opens the picture dialog for the selected row, keyed by its Primayphone value. If a
        /// recache was flagged, it reloads all pictures in the background.
        /// </summary>
        private void SetPictureCIDGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The flag is cleared before the dialog opens, so only a change flagged during
                // this dialog triggers the reload.
                ClassGlobals.Globals.PictureRecache = false;
                ImageForExtension setPicture = new ImageForExtension(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, true);
                // ShowDialog blocks until the dialog closes, so the flag is read only after the
                // user is done.
                setPicture.ShowDialog();
                if (ClassGlobals.Globals.PictureRecache)
                {
                    // getAllPictures runs on a thread-pool thread so the UI thread is not held
                    // while pictures reload.
                    System.Threading.ThreadPool.QueueUserWorkItem(delegate { ClassGlobals.Globals.getAllPictures(); });
                }
            }
            catch { }
        }

        /// <summary>
        /// Enabled for one selected row with a non-empty Primayphone, while SQL is usable and image
        /// updates are allowed.
        /// </summary>
        private void SetPictureCIDGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone) && !ClassGlobals.Globals.SQLBroken && ClassGlobals.Globals.ImageUpdateAllowed)
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Same as the caller-ID picture command, but the dialog is keyed by the row's Name.
        /// </summary>
        private void SetPictureNameGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Clears the recache flag so that only a change made in this dialog causes a
                // reload.
                ClassGlobals.Globals.PictureRecache = false;
                ImageForExtension setPicture = new ImageForExtension(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Name, true);
                setPicture.ShowDialog();
                if (ClassGlobals.Globals.PictureRecache)
                {
                    // Picture reload runs off the UI thread.
                    System.Threading.ThreadPool.QueueUserWorkItem(delegate { ClassGlobals.Globals.getAllPictures(); });
                }
            }
            catch { }
        }

        /// <summary>
        /// Enabled for one selected row with a non-empty Name, while SQL is usable and image
        /// updates are allowed.
        /// </summary>
        private void SetPictureNameGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Name) && !ClassGlobals.Globals.SQLBroken && ClassGlobals.Globals.ImageUpdateAllowed)
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Opens the add/edit dialog on a blank entry with a fresh GUID. Afterwards it reloads the
        /// categories and either the full list or the current search. All errors are swallowed.
        /// </summary>
        private void NewGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                try
                {
                    Guid uid;
                    uid = Guid.NewGuid();
                    // The new GUID becomes the Rowguid. Every other text field starts empty, and
                    // the last argument is null.
                    ClassGlobals.Globals.cachGlobalAB newGlobal = new ClassGlobals.Globals.cachGlobalAB(uid.ToString(), "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null);
                    // The dialog receives a separate instance built field by field from the blank
                    // entry, with null as the last argument.
                    AddEditGAB newGAB = new AddEditGAB(new ClassGlobals.Globals.cachGlobalAB(newGlobal.Rowguid, newGlobal.Primayphone, newGlobal.Name, newGlobal.Category, newGlobal.Company, newGlobal.Email, newGlobal.Email2, newGlobal.Address1, newGlobal.Address2, newGlobal.City, newGlobal.State, newGlobal.Zip, newGlobal.Country, newGlobal.Firstname, newGlobal.Lastname, newGlobal.Title, newGlobal.Department, newGlobal.Ipphone, newGlobal.Mobile, newGlobal.Home, newGlobal.Pager, newGlobal.Fax, newGlobal.Manager, newGlobal.Office, newGlobal.Location, newGlobal.Notes, newGlobal.Custom1, newGlobal.Custom2, newGlobal.Custom3, newGlobal.Custom4, newGlobal.Custom5, newGlobal.Custom6, newGlobal.Custom7, newGlobal.Custom8, newGlobal.Custom9, newGlobal.Custom10, null));
                    newGAB.ShowDialog();
                    try { loadGABCat(); }
                    catch { }
                    // An empty search box reloads every row. Otherwise the current search text is
                    // reapplied.
                    if (String.IsNullOrEmpty(searchBox.Text)) { getGlobalAll(); }
                    else { getGlobalSearch(searchBox.Text); }
                }
                catch { }
            }
            catch { }
        }

        /// <summary>
        /// Needs no selection, only edit permission and SQL not marked broken.
        /// </summary>
        private void NewGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.HasGlobalEditPermission && !ClassGlobals.Globals.SQLBroken)
            { e.CanExecute = true; }
        }

        /// <summary>
        /// Opens the add/edit dialog on a field-by-field copy of the selected row, so the row shown
        /// in the list is not the object passed to the dialog. After the dialog closes, the list is
        /// refreshed.
        /// </summary>
        private void EditGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ClassGlobals.Globals.cachGlobalAB existingGlobal = ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]);
                AddEditGAB newGAB = new AddEditGAB(new ClassGlobals.Globals.cachGlobalAB(existingGlobal.Rowguid, existingGlobal.Primayphone, existingGlobal.Name, existingGlobal.Category, existingGlobal.Company, existingGlobal.Email, existingGlobal.Email2, existingGlobal.Address1, existingGlobal.Address2, existingGlobal.City, existingGlobal.State, existingGlobal.Zip, existingGlobal.Country, existingGlobal.Firstname, existingGlobal.Lastname, existingGlobal.Title, existingGlobal.Department, existingGlobal.Ipphone, existingGlobal.Mobile, existingGlobal.Home, existingGlobal.Pager, existingGlobal.Fax, existingGlobal.Manager, existingGlobal.Office, existingGlobal.Location, existingGlobal.Notes, existingGlobal.Custom1, existingGlobal.Custom2, existingGlobal.Custom3, existingGlobal.Custom4, existingGlobal.Custom5, existingGlobal.Custom6, existingGlobal.Custom7, existingGlobal.Custom8, existingGlobal.Custom9, existingGlobal.Custom10, null));
                newGAB.ShowDialog();
                if (String.IsNullOrEmpty(searchBox.Text))
                {
                    // The category selection is saved as text before getGlobalAll repopulates the
                    // view.
                    string realCat = gabCat.SelectedItem.ToString();
                    getGlobalAll();
                    // Selecting index 0 first makes restoring the saved category a real selection
                    // change rather than a no-op.
                    gabCat.SelectedIndex = 0;
                    gabCat.SelectedItem = realCat;
                }
                else { getGlobalSearch(searchBox.Text); }
            }
            catch { }
        }

        /// <summary>
        /// Enabled for exactly one selected row while SQL is not marked broken.
        /// </summary>
        private void EditGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (globalLV.SelectedItems.Count == 1 && !ClassGlobals.Globals.SQLBroken)
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Adds the selected row's Primayphone to the selected call's channel through
        /// addtoconference. Errors are ignored.
        /// </summary>
        private void ConferenceGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ClassGlobals.Globals.cachGlobalAB newGAB = ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]);
                ClassGlobals.Globals.addtoconference(ClassGlobals.Globals.selectedCall.Channel, newGAB.Primayphone);
            }
            catch { }
        }

        /// <summary>
        /// Conferencing is offered only on TAPI connections and only while the selected call is
        /// talking.
        /// </summary>
        private void ConferenceGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI" && ClassGlobals.Globals.selectedCall.State == "TALK")
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Walks up the visual tree from element itself and returns the first node whose runtime
        /// type equals type exactly, so derived types do not match. It returns null once GetParent
        /// runs past the root. For example, a TextBlock inside a ListViewItem with
        /// typeof(ListViewItem) returns that item, and the recursion depth equals the number of
        /// levels climbed.
        /// </summary>
        public static DependencyObject GetAncestorByType(DependencyObject element, Type type)
        {
            if (element == null) return null;
            if (element.GetType() == type) return element;
            return GetAncestorByType(VisualTreeHelper.GetParent(element), type);
        }

        /// <summary>
        /// Opens a modeless BAUserCalls window for the selected extension. Errors are shown in a
        /// message box with no owner window.
        /// </summary>
        private void BLOCBAViewCallsCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                BAUserCalls newWindow = new BAUserCalls(mySelectedExt.Ext);
                newWindow.Show();
            }
            catch (Exception eX) { MessageBox.Show(eX.Message); }
        }

        /// <summary>
        /// Requires "CALLS" rights for the extension and a non-empty address from getBAIPAddress
        /// for it.
        /// </summary>
        private void BLOCBAViewCallsCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.hasBARights(mySelectedExt.Ext, "CALLS") && !String.IsNullOrEmpty(ClassGlobals.Globals.getBAIPAddress(mySelectedExt.Ext)))
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Adds the selected extension to the shared cdBATags collection. Errors are swallowed.
        /// </summary>
        private void BLOCBATagCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try{ClassGlobals.Globals.cdBATags.Add(mySelectedExt.Ext);}catch{}
        }

        /// <summary>
        /// Offered only with "CALLS" rights and only when the extension is not tagged yet, so this
        /// command never adds a duplicate.
        /// </summary>
        private void BLOCBATagCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.hasBARights(mySelectedExt.Ext, "CALLS") && !ClassGlobals.Globals.cdBATags.Contains(mySelectedExt.Ext))
                { e.CanExecute = true; }
            }
            catch { }
        }

        /// <summary>
        /// Removes the selected extension from cdBATags.
        /// </summary>
        private void BLOCBAUnTagCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try { ClassGlobals.Globals.cdBATags.Remove(mySelectedExt.Ext); } catch { }
        }

        /// <summary>
        /// Offered only with "CALLS" rights and only when the extension is currently tagged.
        /// </summary>
        private void BLOCBAUnTagCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.hasBARights(mySelectedExt.Ext, "CALLS") && ClassGlobals.Globals.cdBATags.Contains(mySelectedExt.Ext))
                { e.CanExecute = true; }
            }
            catch { }
        }
        #endregion
    }
}
