/*
 * Supplies the Executed and CanExecute handler pairs for the WPF routed commands on the main
 * window's extension, call, ring-list and extension-group menus. Each CanExecute handler starts
 * from WPF's default of false and sets true only when its condition holds. Each Executed handler
 * reads the current selection fields (mySelectedExt, mySelectedCall, mySelectedLO,
 * myExt.SelectedEXT, SelectedEG) and then opens a window, launches a URI or program through
 * Process.Start, or calls a ClassGlobals.Globals telephony method. Call control picks the TAPI
 * method when ConnectionType is "TAPI" and the Socket-prefixed method otherwise. The waits in the
 * "after call" commands poll on background tasks and pass UI updates back through Dispatcher.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        //**KEYBINDINGS ********************************************************************************
        private void ExtPropCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // The only test is that the selected extension has a name; any exception ends in an
            // explicit false.
            try
            {
                // An empty or null name leaves CanExecute at its default false, which disables the
                // properties command.
                if ((string.IsNullOrEmpty(mySelectedExt.Name) == false))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Opens the notes editor for the selected extension, then refreshes the cached notes after
        /// the editor closes.
        /// </summary>
        private void EditExtNotesCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'UPDATE AND SAVE USER NOTE
            try
            {
                // The extension number and display name go to the editor, which keys the note on
                // them.
                EditNotes dlg = new EditNotes(mySelectedExt.Ext, mySelectedExt.Name);
                // ShowDialog is modal, so the reloads below run only after the user has closed the
                // editor.
                dlg.ShowDialog();
                // Both note sets are reloaded on thread-pool threads whether or not anything was
                // saved, so the UI thread does not wait on the loads.
                ThreadPool.QueueUserWorkItem(new WaitCallback(unused => ClassGlobals.Globals.loadUserNotes()));
                ThreadPool.QueueUserWorkItem(new WaitCallback(unused => ClassGlobals.Globals.loadUserPNotes()));
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Enables note editing unless ClassGlobals.Globals.SQLBroken is set, since notes are read
        /// back through the reload calls in the Executed handler.
        /// </summary>
        private void EditExtNotesCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!ClassGlobals.Globals.SQLBroken)
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
                e.CanExecute = true;
            }
        }


#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Opens a sticky window for the selected extension. Show is modeless, so several can be
        /// open at once and this handler returns at once.
        /// </summary>
        private void StickyCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'PLACE STICKY
            try
            {
                Sticky newStick = new Sticky(mySelectedExt.Ext, mySelectedExt.Name);
                newStick.Show();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sticky notes are offered only while SQLBroken is false.
        /// </summary>
        private void StickyCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.SQLBroken == false)
            {
                e.CanExecute = true;
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Composes an email to the selected extension's address by launching a mailto: URI, which
        /// the shell hands to the default mail handler.
        /// </summary>
        private void EmailExtCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'EMAIL EXT
            try
            {
                // A null or empty Email yields a bare "mailto:"; the matching CanExecute keeps the
                // command disabled in that case.
                Process.Start("mailto:" + myExt.SelectedEXT.Email);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The command is enabled only when the selected extension has an email address; any
        /// exception leaves it disabled.
        /// </summary>
        private void EmailExtCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(myExt.SelectedEXT.Email))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Starts a chat by launching an "im:sip:" URI built from the extension's email address,
        /// leaving it to the registered handler.
        /// </summary>
        private void ChatLyncCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'CHAT LYNC 2013
            try
            {
                Process.Start("im:sip:" + myExt.SelectedEXT.Email);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Both tests must pass: ChatType must be exactly "LYNC" (case-sensitive), and getLync must
        /// find a non-null entry for the email.
        /// </summary>
        private void ChatLyncCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((ClassGlobals.Globals.ChatType == "LYNC") && (ClassGlobals.Globals.getLync(myExt.SelectedEXT.Email) != null))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Starts an XMPP chat using the Jid from getXMPP, which is looked up by extension, email
        /// and Upn together.
        /// </summary>
        private void ChatXMPPCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'CHAT XMPP
            try
            {
                // If getXMPP returns null, reading Jid throws and the catch drops the click;
                // CanExecute normally prevents this by requiring a non-null lookup.
                Process.Start("xmpp:" + ClassGlobals.Globals.getXMPP(myExt.SelectedEXT.Ext, myExt.SelectedEXT.Email, myExt.SelectedEXT.Upn).Jid);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Enabled only when ChatType is "XMPP" and the same three-key getXMPP lookup used by the
        /// Executed handler finds an entry.
        /// </summary>
        private void ChatXMPPCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ChatType == "XMPP" && ClassGlobals.Globals.getXMPP(myExt.SelectedEXT.Ext, myExt.SelectedEXT.Email, myExt.SelectedEXT.Upn) != null)
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void ChatGOOGLECommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'CHAT GOOGLE
        }

        private void ChatGOOGLECommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ChatType == "GOOGLE" && ClassGlobals.Globals.getXMPP(myExt.SelectedEXT.Ext, myExt.SelectedEXT.Email, myExt.SelectedEXT.Upn) != null)
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Passes the selected call's caller ID number and name to an external program or URL whose
        /// template is stored under two GetKey settings.
        /// </summary>
        private void SharePhoneCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'SHARE PHONE WITH OTHER APP
            try
            {
                // The empty defaults mean nothing is launched when the caller number is empty.
                string sendToTarget = "";
                string sendToParams = "";
                string callerNumber = mySelectedCall.Callerid;
                string callerName = mySelectedCall.Calleridname;

                // CanExecute tests Channel, not Callerid, so this test can still turn a click into
                // a no-op.
                if (!string.IsNullOrEmpty(callerNumber))
                {
                    // SendToEXEorURL holds the target and SendToEXEorURLParams the optional
                    // arguments. Both may contain ||THENUMBER|| and ||THENAME|| placeholders.
                    sendToTarget = ClassGlobals.BReg.GetKey("SendToEXEorURL");
                    sendToParams = ClassGlobals.BReg.GetKey("SendToEXEorURLParams");

                    // Quotes and backslashes are stripped so the values cannot end or escape a
                    // quoted argument in the template, e.g. 10"01 becomes 1001.
                    callerNumber = callerNumber.Replace("\"", "").Replace("\\", "");
                    // The name may be null, which the ?. operator keeps; a null replacement in
                    // String.Replace removes the ||THENAME|| placeholder entirely.
                    callerName = callerName?.Replace("\"", "").Replace("\\", "");

                    // Placeholders are filled in the target as well as in the parameters, so a URL
                    // template works without any parameters.
                    sendToTarget = sendToTarget.Replace("||THENUMBER||", callerNumber);
                    sendToTarget = sendToTarget.Replace("||THENAME||", callerName);

                    // Example: params "\"||THENUMBER||\" \"||THENAME||\"" with number 1001 and
                    // name Front Desk become "\"1001\" \"Front Desk\"".
                    sendToParams = sendToParams.Replace("||THENUMBER||", callerNumber);
                    sendToParams = sendToParams.Replace("||THENAME||", callerName);

                    // With no parameter template, the single-argument Process.Start is used, so a
                    // URL or a command with no arguments launches on its own.
                    if (string.IsNullOrEmpty(sendToParams))
                    {
                        Process.Start(sendToTarget);
                    }
                    else
                    {
                        Process.Start(sendToTarget, sendToParams);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike most handlers here, launch failures are shown to the user, since they
                // usually come from a bad template setting.
                MessageBox.Show(this, "ERROR:\r\n" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Enabled whenever the selected call has a channel, which means a call is selected.
        /// </summary>
        private void SharePhoneCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(mySelectedCall.Channel))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Opens the caller ID redirect window as a modeless window, with no selection passed in.
        /// </summary>
        private void CIDRedirectCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'SHOW CID REDIRECTS...
            try
            {
                CIDRedirect newRedir = new CIDRedirect();
                newRedir.Show();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Governed only by ClassGlobals.Globals.CIDRedirectAllowed; SQLBroken is not checked here.
        /// </summary>
        private void CIDRedirectCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.CIDRedirectAllowed)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Lets the user pick an image for the selected extension and reloads the picture cache
        /// only if the dialog reports a change.
        /// </summary>
        private void SetPictureCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'POPUP IMAGE LIBRARY TO SELECT IMAGE
            try
            {
                // The flag is cleared before the dialog opens so that a true value left over from
                // an earlier dialog cannot trigger a reload.
                ClassGlobals.Globals.PictureRecache = false;
                // The second constructor argument is true in all three picture commands; only the
                // key differs: extension, caller ID number or caller ID name.
                ImageForExtension newPict = new ImageForExtension(mySelectedExt.Ext, true);
                // The dialog is modal; it is expected to set PictureRecache when it stores an
                // image, and the handler reads the flag once the dialog returns.
                newPict.ShowDialog();
                if (ClassGlobals.Globals.PictureRecache)
                {
                    // getAllPictures runs on a thread-pool thread so reloading every picture does
                    // not block the UI.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(unused => ClassGlobals.Globals.getAllPictures()));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// All three must hold: image updates allowed, an extension selected, and SQLBroken false.
        /// </summary>
        private void SetPictureCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.ImageUpdateAllowed && !string.IsNullOrEmpty(mySelectedExt.Ext) && ClassGlobals.Globals.SQLBroken == false)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Same flow as SetPictureCommandBinding_Executed, except that the image is attached to the
        /// selected call's caller ID number.
        /// </summary>
        private void SetPictureCIDCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'SET IMAGE TO CALLER ID
            try
            {
                // Cleared first so that only a change made in this dialog causes the cache reload.
                ClassGlobals.Globals.PictureRecache = false;
                ImageForExtension newPict = new ImageForExtension(mySelectedCall.Callerid, true);
                newPict.ShowDialog();
                if (ClassGlobals.Globals.PictureRecache)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(unused => ClassGlobals.Globals.getAllPictures()));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Requires a non-empty caller ID number instead of a selected extension; the other two
        /// conditions match the extension variant.
        /// </summary>
        private void SetPictureCIDCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.ImageUpdateAllowed && !string.IsNullOrEmpty(mySelectedCall.Callerid) && ClassGlobals.Globals.SQLBroken == false)
            {
                e.CanExecute = true;
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Same flow as the other picture commands, but the image is keyed by the selected call's
        /// caller ID name.
        /// </summary>
        private void SetPictureNameCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'SET IMAGE TO CALLER ID
            try
            {
                ClassGlobals.Globals.PictureRecache = false;
                ImageForExtension newPict = new ImageForExtension(mySelectedCall.Calleridname, true);
                newPict.ShowDialog();
                if (ClassGlobals.Globals.PictureRecache)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(unused => ClassGlobals.Globals.getAllPictures()));
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Enabled only when the selected call has a caller ID name, image updates are allowed and
        /// SQLBroken is false.
        /// </summary>
        private void SetPictureNameCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.ImageUpdateAllowed && !string.IsNullOrEmpty(mySelectedCall.Calleridname) && ClassGlobals.Globals.SQLBroken == false)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Adds the extension selected in myExt to the conference on the call held in
        /// ClassGlobals.Globals.selectedCall, not on mySelectedCall.
        /// </summary>
        private void ConferenceCallCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'ADD EXTENSION TO CONFERENCE
            try
            {
                ClassGlobals.Globals.addtoconference(ClassGlobals.Globals.selectedCall.Channel, myExt.SelectedEXT.Ext);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Conference add is offered only on a TAPI connection while the global selected call is in
        /// the TALK state.
        /// </summary>
        private void ConferenceCallCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((ClassGlobals.Globals.ConnectionType == "TAPI") && (ClassGlobals.Globals.selectedCall.State == "TALK"))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Opens a modeless map window for the selected call's caller ID number and name.
        /// </summary>
        private void MapPhoneCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'MAP CALLER ID
            try
            {
                MapCall newMap = new MapCall(mySelectedCall.Callerid, mySelectedCall.Calleridname);
                newMap.Show();
            }
            catch (Exception ex)
            {
                // Errors from building the map window are shown in a message box rather than being
                // swallowed.
                MessageBox.Show(this, "ERROR:\r\n" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Mapping is offered for a live call: ringing, talking or on hold. The non-short-circuit |
        /// evaluates all three comparisons.
        /// </summary>
        private void MapPhoneCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (mySelectedCall.State == "RING" | mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD")
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
                // If the state cannot be read, the command is still enabled.
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Launches the paging helper program for the selected extension, but only if that
        /// extension has a paging ID.
        /// </summary>
        private void OnPageCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // getOnPageID maps the extension to the ID the helper uses; an empty result means
                // the extension cannot be paged and nothing is launched.
                string gUserID = ClassGlobals.Globals.getOnPageID(mySelectedExt.Ext);
                if (!string.IsNullOrEmpty(gUserID))
                {
                    // The helper is expected next to the running executable. It gets four quoted
                    // arguments in this order: user, password decoded with base64Decode, target
                    // ID, and sender.
                    Process.Start(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\onpage.exe", "\"" + ClassGlobals.BReg.GetKey("OnPageUser") + "\" \"" + ClassGlobals.Globals.base64Decode(ClassGlobals.BReg.GetKey("OnPagePassword")) + "\" \"" + gUserID + "\" \"" + ClassGlobals.BReg.GetKey("OnPageFrom") + "\"");
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Requires the paging feature flag hasOnPage and the selected extension's presence in
        /// OnPageExts.
        /// </summary>
        private void OnPageCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.hasOnPage && ClassGlobals.Globals.OnPageExts.Contains(mySelectedExt.Ext))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens a modeless message window addressed by the same paging ID used in
        /// OnPageCommandBinding_Executed.
        /// </summary>
        private void TigerTextCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                //'OPEN TIGERTEXT WIDGET
                string gUserID = ClassGlobals.Globals.getOnPageID(mySelectedExt.Ext);
                // An empty ID ends the command silently, as in the paging command.
                if (!string.IsNullOrEmpty(gUserID))
                {
                    // The display name comes from getCachedExt, not from mySelectedExt.Name; the
                    // third argument starts the message empty.
                    TTMessage myMsgDlg = new TTMessage(gUserID, ClassGlobals.Globals.getCachedExt(mySelectedExt.Ext).Name, "");
                    myMsgDlg.Show();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Uses the same condition as OnPageCommandBinding_CanExecute, so the two commands are
        /// always enabled together.
        /// </summary>
        private void TigerTextCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.hasOnPage && ClassGlobals.Globals.OnPageExts.Contains(mySelectedExt.Ext))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// newPredictiveTransfer runs on a background task; this try covers only scheduling, so
        /// exceptions inside the task are not caught here.
        /// </summary>
        private void PredictiveTransferCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                Task.Factory.StartNew(() => newPredictiveTransfer());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Enabled whenever the global selected call has a caller ID number.
        /// </summary>
        private void PredictiveTransferCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Callerid))
            {
                e.CanExecute = true;
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Holds the current call and queues a transfer to the selected extension, which runs once
        /// that extension's main call goes IDLE. The selection values are copied into locals first
        /// so that the background loop keeps its target even if the user selects something else.
        /// </summary>
        private void TransferAfterCallCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'TRANSFER AFTER THIS CALL
            string mdExt = mySelectedExt.Ext;
            string mdName = mySelectedExt.Name;
            string mdChannel = mySelectedCall.Channel;
            // Line is used only by the TAPI redirect; the socket path needs just the extension and
            // channel.
            string mdLine = mySelectedCall.Line;

            try
            {
                // The 10000 passed to showDTAlert matches the second alert shown when the transfer
                // starts.
                showDTAlert("Transferring Pending", mdName + " will be transferred this call when their current call ends.", 10000);
                // The caller is put on hold by calling the hold handler directly; its null
                // arguments mean it must not depend on sender or e.
                HoldCommandBinding_Executed(null, null);

                var newPending = new ClassGlobals.Globals.PendingClass();
                newPending.Channel = mdChannel;
                newPending.Ext = mdExt;
                newPending.Name = mdName;

                // The pending record goes into the shared pendingTransfer list before polling
                // starts, so it is listed as soon as the command runs.
                ClassGlobals.Globals.pendingTransfer.Add(newPending);

                // Polling runs on a background task so the UI stays responsive; there is no
                // timeout, so the loop continues until the extension is IDLE.
                Task.Factory.StartNew(() =>
                {
                    var waitingTransfer = true;
                    while (waitingTransfer)
                    {
                        // Each pass reads the extension's main call state fresh, so the transfer
                        // fires on the first check that sees "IDLE".
                        if (ClassGlobals.Globals.getExtensionMainCall(mdExt).State == "IDLE")
                        {
                            waitingTransfer = false;
                            // The alert changes UI, so it is marshalled to the dispatcher;
                            // ContextIdle lets pending UI work finish first.
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                showDTAlert("Transferring Call", mdName + " is now available, call transfer in progress.", 10000);
                            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                            // The redirect is chosen the same way as elsewhere: TAPI uses channel,
                            // line and extension; the socket path uses extension and channel.
                            if (ClassGlobals.Globals.ConnectionType == "TAPI")
                            {
                                ClassGlobals.Globals.redirectcall(mdChannel, mdLine, mdExt);
                            }
                            else
                            {
                                ClassGlobals.Globals.SocketredirectCall(mdExt, mdChannel);
                            }
                        }
                        // The 500 ms sleep also runs once after the flag is cleared, so the task
                        // ends about half a second after the redirect is issued.
                        Thread.Sleep(500);
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Offered only while the selected extension's main call is not IDLE; once it is IDLE, a
        /// normal transfer is enough.
        /// </summary>
        private void TransferAfterCallCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.getExtensionMainCall(mySelectedExt.Ext).State != "IDLE")
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Watches the selected extension and, once its main call is IDLE, raises an alert and puts
        /// the extension's name in the search box. The name and extension are copied into locals so
        /// that changing the selection does not move the watch to another extension.
        /// </summary>
        private void NotifyAfterCallCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
#pragma warning restore IDE1006 // Naming Styles
        {
            //'NOTIFY WHEN NOT ON THE PHONE
            string mdExt = mySelectedExt.Ext;
            string mdName = mySelectedExt.Name;
            // The try covers only starting the task; exceptions raised inside the polling loop are
            // not caught by it.
            try
            {
                // The loop polls every 500 ms with no timeout.
                Task.Factory.StartNew(() =>
                {
                    var waitingTransfer = true;
                    while (waitingTransfer)
                    {
                        if (ClassGlobals.Globals.getExtensionMainCall(mdExt).State == "IDLE")
                        {
                            waitingTransfer = false;
                            // searchBox and the alert belong to the UI thread, so both updates go
                            // through Dispatcher.BeginInvoke rather than running on the task's
                            // thread.
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                showDTAlert("User Available", mdName + " is now available", 10000);
                                // Filling the search box with the name brings the now-free
                                // extension up in the list, ready for the next action.
                                searchBox.Text = mdName;
                            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                        }
                        Thread.Sleep(500);
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same condition as TransferAfterCallCommandBinding_CanExecute: the extension must
        /// currently be busy.
        /// </summary>
        private void NotifyAfterCallCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.getExtensionMainCall(mySelectedExt.Ext).State != "IDLE")
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Dials the selected ring-list entry's number through the TAPI or socket path; the inner
        /// catches drop any failure without a message.
        /// </summary>
        private void MakeCallLOCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'MAKE CALL TO NUMBER IN A RING
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        ClassGlobals.Globals.makecall(mySelectedLO.Number);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        ClassGlobals.Globals.SocketmakeCall(mySelectedLO.Number);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Always enabled, even with nothing selected; an empty selection simply leads to a dial
        /// attempt the inner catches swallow.
        /// </summary>
        private void MakeCallLOCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Sends the selected call to the ring-list number: a ringing or held call is redirected,
        /// while a call in TALK is blind-transferred.
        /// </summary>
        private void TransferCallLOCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'TRANSFER CALL TO NUMBER IN A RING
            if (ClassGlobals.Globals.ConnectionType == "TAPI")
            {
                // In the TAPI branch both RING and HOLD use redirectcall, which takes the call's
                // channel and line.
                if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                {
                    ClassGlobals.Globals.redirectcall(mySelectedCall.Channel, mySelectedCall.Line, mySelectedLO.Number);
                }
                // This is a separate if, not else-if, so the state is read again after any
                // redirect above.
                if (mySelectedCall.State == "TALK")
                {
                    // blindtransfer also gets the call's own extension and the MyPhone setting as
                    // its last two arguments.
                    ClassGlobals.Globals.blindtransfer(mySelectedCall.Channel, mySelectedLO.Number, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                }
            }
            else
            {
                // The socket branch takes the same RING/HOLD versus TALK split using
                // SocketredirectCall and SockettransferCall.
                if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                {
                    ClassGlobals.Globals.SocketredirectCall(mySelectedLO.Number, mySelectedCall.Channel);
                }
                if (mySelectedCall.State == "TALK")
                {
                    ClassGlobals.Globals.SockettransferCall(mySelectedLO.Number, mySelectedCall.Channel);
                }
            }
            //'SHOW TRANSFER FOLLOW WINDOW IF REQUESTED
            try
            {
                // When ShowTransferFollow is "1", a modeless window follows the transferred
                // channel.
                if (ClassGlobals.BReg.GetKey("ShowTransferFollow") == "1")
                {
                    TransferFollow newTransferFollow = new TransferFollow(mySelectedCall.Channel);
                    newTransferFollow.Show();
                }
                // The search box is cleared after a transfer only when at most one call object
                // remains and LeaveSearch is "0"; any other LeaveSearch value keeps the text.
                if ((myCalls.MyCallObjects.Count == 0 | myCalls.MyCallObjects.Count == 1) && (ClassGlobals.BReg.GetKey("LeaveSearch") == "0"))
                {
                    searchBox.Text = "";
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Requires a live call (TALK, HOLD or RING) and a non-empty target that differs from this
        /// user's own Extension setting.
        /// </summary>
        private void TransferCallLOCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Comparing with the Extension setting keeps a call from being transferred to the
                // user's own extension.
                if ((mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD" | mySelectedCall.State == "RING") && !string.IsNullOrEmpty(mySelectedLO.Number) && mySelectedLO.Number != ClassGlobals.BReg.GetKey("Extension"))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Starts a supervised transfer to the ring-list number, then asks the user whether to
        /// complete it or cancel and return to the caller.
        /// </summary>
        private void SupTransferCallLOCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'START A SUPERVISED TRANSFER WITH THIS NUMBER
            try
            {
                // The TAPI and socket branches run the same steps with their own methods: begin,
                // ask, then either end or hang up and unhold.
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (mySelectedCall.State == "TALK")
                    {
                        // beginattendedtransfer starts the consult leg; its channel is read back
                        // later from AttendedTransferChannel.
                        ClassGlobals.Globals.beginattendedtransfer(mySelectedCall.Channel, mySelectedLO.Number, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        // The message box is modal and blocks here until the user answers; Yes
                        // completes the transfer.
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(mySelectedCall.Channel, mySelectedLO.Number, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            // No hangs up the consult leg from AttendedTransferChannel and then
                            // unholds the original call, returning the user to the caller.
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                    else if (mySelectedCall.State == "HOLD")
                    {
                        // A held call is taken off hold first, because the consult can only start
                        // from a call in TALK.
                        ClassGlobals.Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        // Waits up to 100 checks of 20 ms, about 2000 ms, for the state to become
                        // TALK, then continues either way. This sleeps on the UI thread, so the
                        // state must be updated by another thread.
                        for (int i = 0; mySelectedCall.State != "TALK"; i++)
                        {
                            if (i == 100)
                            {
                                break;
                            }
                            Thread.Sleep(20);
                        }

                        // From here the held-call path repeats the TALK path: begin, ask, then
                        // complete or cancel.
                        ClassGlobals.Globals.beginattendedtransfer(mySelectedCall.Channel, mySelectedLO.Number, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(mySelectedCall.Channel, mySelectedLO.Number, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                            ClassGlobals.Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    // The socket path uses the same TALK and HOLD split; no arguments beyond the
                    // number and channel are needed.
                    if (mySelectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(mySelectedLO.Number, mySelectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(mySelectedLO.Number, mySelectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(mySelectedCall.Channel);
                        }
                    }
                    else if (mySelectedCall.State == "HOLD")
                    {
                        // Unhold first, then the same wait of up to about 2 seconds for TALK as in
                        // the TAPI branch.
                        ClassGlobals.Globals.SocketunholdCall(mySelectedCall.Channel);
                        for (int i = 0; mySelectedCall.State != "TALK"; i++)
                        {
                            if (i == 100)
                            {
                                break;
                            }
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(mySelectedLO.Number, mySelectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(mySelectedLO.Number, mySelectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(mySelectedCall.Channel);
                        }
                    }
                }
                // Same search-box clearing rule as the blind transfer: at most one call object
                // left and LeaveSearch "0".
                if ((myCalls.MyCallObjects.Count == 0 | myCalls.MyCallObjects.Count == 1) && (ClassGlobals.BReg.GetKey("LeaveSearch") == "0"))
                {
                    searchBox.Text = "";
                }
            }
            catch (Exception ex)
            {
                // Errors are reported in a message box, since a failed supervised transfer can
                // leave the caller on hold.
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Needs a call in TALK or HOLD, a target other than this user's extension, and
        /// AutoSelectTalkingCall set to "0". Any other value, or a missing key, disables the
        /// command.
        /// </summary>
        private void SupTransferCallLOCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD") && (ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0") && !string.IsNullOrEmpty(mySelectedLO.Number) && mySelectedLO.Number != ClassGlobals.BReg.GetKey("Extension"))
                {
                    e.CanExecute = true;
                }
            }
            catch (Exception ex)
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Opens a modeless conference viewer for the selected group, passing its name, its number
        /// and this user's Extension setting.
        /// </summary>
        private void ViewConfLOCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'VIEW CONFERENCE FOR GROUP
            try
            {
                ConfViewer newConfV = new ConfViewer(mySelectedLO.Name, mySelectedLO.Number, ClassGlobals.BReg.GetKey("Extension"));
                newConfV.Show();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Only groups whose Ltype is MEET-ME or CONFERENCE qualify, and only with SQL available
        /// and the Asterisk flag set.
        /// </summary>
        private void ViewConfLOCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(mySelectedLO.Number) && (mySelectedLO.Ltype == "MEET-ME" | mySelectedLO.Ltype == "CONFERENCE") && ClassGlobals.Globals.SQLBroken == false && ClassGlobals.Globals.Asterisk == true)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// After a Yes confirmation, records the selected group as excluded for this user's
        /// extension, reloads the ring list and logs the action.
        /// </summary>
        private void ExcludeLOCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'EXCLUDE GROUP FROM VIEW
            if (MessageBox.Show(this, Properties.Resources.lblExcludeLOQuestion, Properties.Resources.lblConfirm, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The exclusion is keyed by the user's own Extension setting and the group number,
                // so it hides the group for this user only.
                ClassGlobals.Globals.InsertIntoExcluded(ClassGlobals.BReg.GetKey("Extension"), mySelectedLO.Number);
                // loadLO("") rebuilds the list with an empty argument, so the newly excluded group
                // is dropped from view at once.
                loadLO("");
                try
                {
                    // Logging runs on a thread-pool thread, and any failure to queue it is ignored
                    // so it cannot undo the exclusion.
                    ThreadPool.QueueUserWorkItem(new WaitCallback((object unused) => ClassGlobals.Globals.logAction("Excluded Group " + mySelectedLO.Name + " From View", "EXCLUDELO")));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Excluding needs the database, so it is offered only while SQLBroken is false.
        /// </summary>
        private void ExcludeLOCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.SQLBroken == false)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Opens the modal new-group dialog and then reloads the extension groups, whether or not a
        /// group was created.
        /// </summary>
        private void NewEGCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'NEW EXT GROUP
            try
            {
                ExtensionGroupNew newEG = new ExtensionGroupNew();
                newEG.ShowDialog();
                loadEG();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Group creation is offered only while SQLBroken is false.
        /// </summary>
        private void NewEGCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.SQLBroken == false)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Opens the modal editor for the selected group and reloads the groups once it closes.
        /// </summary>
        private void ModifyEGCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            //'MODIFY EXT GROUP
            try
            {
                ExtensionGroupModify newEGM = new ExtensionGroupModify(SelectedEG);
                newEGM.ShowDialog();
                loadEG();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The built-in "Most Used" group and empty selections are excluded. Only groups that
        /// IsCustomGlobal or IsCustomLocalMine accepts can be modified, and only while SQLBroken is
        /// false.
        /// </summary>
        private void ModifyEGCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            if (SelectedEG != "Most Used" && !string.IsNullOrEmpty(SelectedEG) && (ClassGlobals.Globals.IsCustomGlobal(SelectedEG) | ClassGlobals.Globals.IsCustomLocalMine(SelectedEG)) && ClassGlobals.Globals.SQLBroken == false)
            {
                e.CanExecute = true;
            }
        }
    }
}
