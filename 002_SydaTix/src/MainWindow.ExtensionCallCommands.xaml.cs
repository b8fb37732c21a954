/*
 * Runs the main window's routed commands for the selected extension and call: supervised and
 * voicemail transfers, park-for, dialing, messaging, paging, redirecting, excluding, chat,
 * phonebook, forwarding and properties. The handlers read the shared selection fields
 * mySelectedCall and mySelectedExt, along with settings from BReg.GetKey. The call-control
 * handlers branch on Globals.ConnectionType: "TAPI" uses the Globals call methods that take a
 * phone key, and any other value uses the Socket-prefixed methods. Most CanExecute handlers start
 * from WPF's default of false, set it true only when the call state, extension and Globals flags
 * allow, and stay false if reading them throws. Several handlers block the UI thread on modal
 * dialogs and short sleeps, and send logging to the thread pool.
 */
using SydaTix.ClassCustom;
using SydaTix.ClassGlobals;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region SupTransferCommandBinding_Executed
        /// If TAPI
        /// * If MY Status is TALK: Begins an attended transfer to the selected ext, then completes, aborts, sends to voicemail, parks or parks for the ext based on the chosen option.
        /// * If MY status is ON HOLD: Resumes my call to bring it back into a TALK state, then does the same.
        /// Else TAPI
        /// * Same steps, sent as socket commands.
        private void SupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The whole handler sits in one try, so a failure in the dialog or any call method
            // reaches the user as a message box. Outcomes are picked by comparing Globals.STOption
            // with fixed strings. A value that matches none of them sends no further call command.
            try
            {
                // Only the exact string "TAPI" selects this path. Every other ConnectionType value
                // falls through to the socket branches below, which test the call state again.
                if (Globals.ConnectionType == "TAPI")
                {
                    // In the TAPI path, a call in neither TALK nor HOLD state skips to the
                    // search-box check after the branches without sending any command.
                    if (mySelectedCall.State == "TALK")
                    {
                        // Here the consult leg's channel is not assigned. The Abort, Voicemail,
                        // Park and ParkFor branches hang up whatever
                        // Globals.AttendedTransferChannel holds when they run.
                        Globals.beginattendedtransfer(mySelectedCall.Channel, mySelectedExt.Ext, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        StOption stOption = new StOption(mySelectedExt.Ext);
                        // ShowDialog is modal, so this handler waits on the UI thread until the
                        // option window closes. Globals.STOption is read only after that.
                        stOption.ShowDialog();
                        if (Globals.STOption == "Complete")
                        {
                            // Complete finishes the transfer with the same channel, target and
                            // extension arguments that began it.
                            Globals.endattendedtransfer(mySelectedCall.Channel, mySelectedExt.Ext, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "Abort")
                        {
                            // Abort, and every option after it, first drops the consult leg and
                            // then takes the original call off hold. The caller is back on this
                            // phone before any further command is sent.
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "Voicemail")
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                            // Waits 100 ms after the unhold, so the blind transfer is not sent
                            // immediately behind the unhold command.
                            Thread.Sleep(100);
                            // The voicemail destination is the VMPrepend setting joined to the
                            // target extension with every plus sign removed. For example, a prefix
                            // of "*" and extension "+1234" give "*1234".
                            Globals.blindtransfer(mySelectedCall.Channel, BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""), mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "Park")
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                            Thread.Sleep(100);
                            // Park in the TAPI path parks the call on its own channel and records
                            // no park-for entry.
                            Globals.parkcall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "ParkFor")
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                            Thread.Sleep(100);
                            // ParkFor stores the caller id and name, my own extension, and the
                            // target's name and extension against the call's channel. This happens
                            // before the park command, so the entry already exists when the call
                            // is parked.
                            Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, BReg.GetKey("Extension"), mySelectedExt.Name, mySelectedExt.Ext, mySelectedCall.Channel);
                            Globals.parkcall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                    }
                    else if (mySelectedCall.State == "HOLD")
                    {
                        // A held call is resumed first because the attended transfer is only begun
                        // from a talking call. The rest of this branch repeats the TALK branch
                        // step for step.
                        Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                        //Run a for loop on mySelectedCall.State != "TALK" and break after it has been 2 seconds.
                        for (int ii = 0; mySelectedCall.State != "TALK" && ii < 100; ii++)
                        {
                            // Each pass blocks the UI thread for 20 ms, with at most 100 passes.
                            // If the state never reaches TALK, the attended transfer below begins
                            // anyway after the last pass.
                            Thread.Sleep(20);
                        }
                        // From here the calls match the TALK branch above, including reading the
                        // consult channel from Globals.AttendedTransferChannel rather than
                        // assigning it.
                        Globals.beginattendedtransfer(mySelectedCall.Channel, mySelectedExt.Ext, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        StOption stOption = new StOption(mySelectedExt.Ext);
                        stOption.ShowDialog();
                        if (Globals.STOption == "Complete")
                        {
                            Globals.endattendedtransfer(mySelectedCall.Channel, mySelectedExt.Ext, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "Abort")
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "Voicemail")
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                            Thread.Sleep(100);
                            Globals.blindtransfer(mySelectedCall.Channel, BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""), mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "Park")
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                            Thread.Sleep(100);
                            Globals.parkcall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                        if (Globals.STOption == "ParkFor")
                        {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("MyPhone"));
                            Thread.Sleep(100);
                            Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, BReg.GetKey("Extension"), mySelectedExt.Name, mySelectedExt.Ext, mySelectedCall.Channel);
                            Globals.parkcall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else if (mySelectedCall.State == "TALK")
                {
                    // The socket call returns the consult leg's channel. Abort, Voicemail, Park
                    // and ParkFor later hang up that stored channel.
                    Globals.AttendedTransferChannel = Globals.SocketstartsupervisedtransferCall(mySelectedExt.Ext, mySelectedCall.Channel);
                    StOption stOption = new StOption(mySelectedExt.Ext);
                    // Modal, as in the TAPI path. The socket calls below use the channel stored
                    // just above.
                    stOption.ShowDialog();
                    if (Globals.STOption == "Complete")
                    {
                        // Complete passes the target extension and the original channel, the same
                        // pair that started the supervised transfer.
                        Globals.SocketendsupervisedtransferCall(mySelectedExt.Ext, mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "Abort")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "Voicemail")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                        Thread.Sleep(100);
                        // The socket transfer takes the destination first and the channel second,
                        // the reverse of the TAPI blindtransfer argument order.
                        Globals.SockettransferCall(BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""), mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "Park")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                        Thread.Sleep(100);
                        // Unlike the TAPI Park branch, the socket Park branch records a park-for
                        // entry, with an empty target name and extension, before parking.
                        Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, BReg.GetKey("Extension"), "", "", mySelectedCall.Channel);
                        Globals.SocketparkCall(mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "ParkFor")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                        Thread.Sleep(100);
                        Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, BReg.GetKey("Extension"), mySelectedExt.Name, mySelectedExt.Ext, mySelectedCall.Channel);
                        Globals.SocketparkCall(mySelectedCall.Channel);
                    }
                }
                else if (mySelectedCall.State == "HOLD")
                {
                    // The same resume-and-poll step as the TAPI HOLD branch, sent as a socket
                    // unhold.
                    Globals.SocketunholdCall(mySelectedCall.Channel);
                    //Run a for loop on mySelectedCall.State != "TALK" and break after it has been 2 seconds.
                    for (int ii = 0; mySelectedCall.State != "TALK" && ii < 100; ii++)
                    {
                        Thread.Sleep(20);
                    }
                    // The consult channel returned by the socket call replaces the stored one, so
                    // the hang-ups below end this transfer's leg.
                    Globals.AttendedTransferChannel = Globals.SocketstartsupervisedtransferCall(mySelectedExt.Ext, mySelectedCall.Channel);
                    StOption stOption = new StOption(mySelectedExt.Ext);
                    stOption.ShowDialog();
                    if (Globals.STOption == "Complete")
                    {
                        Globals.SocketendsupervisedtransferCall(mySelectedExt.Ext, mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "Abort")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "Voicemail")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                        Thread.Sleep(100);
                        Globals.SockettransferCall(BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""), mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "Park")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                        Thread.Sleep(100);
                        Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, BReg.GetKey("Extension"), "", "", mySelectedCall.Channel);
                        Globals.SocketparkCall(mySelectedCall.Channel);
                    }
                    if (Globals.STOption == "ParkFor")
                    {
                        Globals.SockethangupCall(Globals.AttendedTransferChannel);
                        Globals.SocketunholdCall(mySelectedCall.Channel);
                        Thread.Sleep(100);
                        Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, BReg.GetKey("Extension"), mySelectedExt.Name, mySelectedExt.Ext, mySelectedCall.Channel);
                        Globals.SocketparkCall(mySelectedCall.Channel);
                    }
                }
                // Runs after whichever branch ran, including when none matched. The `|` evaluates
                // both count comparisons. The search text is cleared only with zero or one call
                // objects and LeaveSearch set to "0". For example, with two calls listed the
                // search text stays.
                if ((myCalls.MyCallObjects.Count == 0 | myCalls.MyCallObjects.Count == 1) && BReg.GetKey("LeaveSearch") == "0")
                {
                    searchBox.Text = "";
                }
            }
            catch (Exception ex)
            {
                // Only the exception's message is shown, in a box owned by this window. The call
                // may be left part-way through the steps above.
                System.Windows.MessageBox.Show(this, ex.Message);
            }
        }

        //Figures out if we can supervise transfer.
        //If call is in TALK or HOLD state, then allow for supervised transfer.
        //Disable if Extension is blank or if extension is MY extension. 
        private void SupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // `|` binds tighter than `&&`, so this reads as: state is TALK or HOLD,
                // AutoSelectTalkingCall is "0", the selected extension is non-empty, and it
                // differs from my own. If any part fails, CanExecute keeps its false default.
                if (mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD" && BReg.GetKey("AutoSelectTalkingCall") == "0" && !String.IsNullOrEmpty(mySelectedExt.Ext) && mySelectedExt.Ext != BReg.GetKey("Extension"))
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
                // An exception while reading the selection or settings keeps the command disabled.
                e.CanExecute = false;
            }
        }
        #endregion

        #region ParkForCommandBinding_Execute
        /// TAPI
        /// * Adds a park for, then parks the call.
        /// Not Tapi 
        /// * Adds the park for then sends the socket command to park the call.
        private void ParkForCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Globals.ConnectionType == "TAPI")
            {
                try
                {
                    // Apostrophes are removed from the caller id name and the extension name
                    // before the entry is stored. The caller id number, extension and channel pass
                    // through unchanged.
                    Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname.Replace("'", ""), BReg.GetKey("Extension"), mySelectedExt.Name.Replace("'", ""), mySelectedExt.Ext, mySelectedCall.Channel);
                    // The park-for entry is added before the park command. An exception from
                    // either is swallowed, so a failed park gives the user no message.
                    Globals.parkcall(mySelectedCall.Channel, mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                }
                catch { }
            }
            else
            {
                try
                {
                    Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname.Replace("'", ""), BReg.GetKey("Extension"), mySelectedExt.Name.Replace("'", ""), mySelectedExt.Ext, mySelectedCall.Channel);
                    // The socket park takes only the channel. The park-for entry is built exactly
                    // as in the TAPI path.
                    Globals.SocketparkCall(mySelectedCall.Channel);
                }
                catch { }
            }
        }

        //Call must be in TALK state and SQL Connection is not broken.
        private void ParkForCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Only a TALK call enables park-for. HOLD and RING calls, or a connection flagged
                // SQLBroken, leave it disabled.
                if (mySelectedCall.State == "TALK" && !Globals.SQLBroken)
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region VMTransferCommandBinding_Executed
        /// TAPI
        /// 1. Transfer a Ringing or Hold call to the VM.
        /// 2. Transfer a Connected call to the VM.
        private void VMTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    // RING and HOLD calls are redirected using the call's line, while a TALK call
                    // gets a blind transfer. A call has one state, so at most one of the two
                    // blocks runs.
                    if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                    {
                        //Transfer Ringing calls to VM
                        Globals.redirectcall(mySelectedCall.Channel, mySelectedCall.Line, BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""));
                    }
                    if (mySelectedCall.State == "TALK")
                    {
                        //Transfer Connected calls to VM
                        Globals.blindtransfer(mySelectedCall.Channel, BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""), mySelectedCall.Extension, BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                    {
                        // The socket redirect and transfer both take the destination first and the
                        // channel second. The destination uses the same prefix and plus removal as
                        // the TAPI path.
                        Globals.SocketredirectCall(BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""), mySelectedCall.Channel);
                    }
                    if (mySelectedCall.State == "TALK")
                    {
                        Globals.SockettransferCall(BReg.GetKey("VMPrepend") + mySelectedExt.Ext.Replace("+", ""), mySelectedCall.Channel);
                    }
                }
                // The same search-box rule as after the supervised transfer: cleared only for zero
                // or one calls when LeaveSearch is "0".
                if ((myCalls.MyCallObjects.Count == 0 | myCalls.MyCallObjects.Count == 1) && BReg.GetKey("LeaveSearch") == "0")
                {
                    searchBox.Text = "";
                }
            }
            catch { }
        }

        //Makes sure the call is in Talk, Hold, or Ring. 
        //Makes sure the Ext is not blank
        //Makes sure its not MY Extension.
        private void VMTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Because `|` binds tighter than `&&`, any of TALK, HOLD or RING passes the state
                // test. The extension must also be non-empty and not my own.
                if (mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD" | mySelectedCall.State == "RING" && !String.IsNullOrEmpty(mySelectedExt.Ext) && mySelectedExt.Ext != BReg.GetKey("Extension"))
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region MakeCallCommandBinding_Execute
        private void MakeCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        // Dials the selected extension exactly as stored, with no prefix or plus
                        // removal. Any error is swallowed by this inner try.
                        Globals.makecall(mySelectedExt.Ext);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        Globals.SocketmakeCall(mySelectedExt.Ext);
                    }
                    catch { }
                }
            }
            catch
            {
            }
        }

        private void MakeCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, even with no extension selected. A failure then shows up only as
            // nothing happening in the Executed handler.
            e.CanExecute = true;
        }
        #endregion

        #region MessageToPhoneCommandBinding_Execute
        //Launch a message to phone window
        private void MessageToPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string MyExtension = BReg.GetKey("Extension");
                // My own extension from settings is looked up in the extension cache to supply my
                // display name. The empty string, false and the new empty list are passed as fixed
                // values.
                MessageToPhone newMessage = new MessageToPhone(mySelectedExt.Ext, mySelectedExt.Name, MyExtension,Globals.getCachedExt(MyExtension).Name, string.Empty, false, new List<string>());
                // Show is non-modal, so the handler returns while the message window stays open.
                newMessage.Show();
            }
            catch { }
        }

        private void MessageToPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Messaging is offered only for extensions listed in Globals.MessagingExt, only
                // while messaging is not disabled, and only while SQL is not flagged broken.
                if ( !Globals.DisableMessaging && Globals.MessagingExt.Contains(mySelectedExt.Ext) && !Globals.SQLBroken ) //We can't message if SQL is broken!
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }
        #endregion
        
        #region PageToPhoneCommandBinding_Execute
        private void PageToPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string MyPhoneIP = Globals.GetMyPhonesIP();
                string TargetPhoneIP = Globals.GetAnotherPhonesIP(mySelectedExt.Ext);

                // Sends PAGE1 to the target phone's address, with mine as the source. The modal
                // dialog below holds the handler until it closes, and PAGE1STOP then follows. The
                // page therefore lasts as long as the dialog is open.
                Globals.PMInsertMessage(TargetPhoneIP, string.Empty, MyPhoneIP, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "PAGE1");
                
                PagingInProgress pagingInProgress = new PagingInProgress(mySelectedExt.Ext, mySelectedExt.Name);
                pagingInProgress.ShowDialog();

                // An exception before this line skips the stop message, since the outer catch
                // swallows it.
                Globals.PMInsertMessage(TargetPhoneIP, string.Empty, MyPhoneIP, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "PAGE1STOP");

                //Asynchronously log that I voice paged this extension.
                try
                {
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        // The delegate reads mySelectedExt when the pool thread runs it, not when
                        // it is queued. A selection change in between changes the logged
                        // extension.
                        Globals.logAction("Voice Paged " + mySelectedExt.Ext, "PAGETOPHONE");
                    });
                }
                catch { }
            }
            catch { }
        }

        private void PageToPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Paging uses the same MessagingExt list and SQL check as messaging, but its own
                // DisablePaging flag.
                if ( !Globals.DisablePaging && Globals.MessagingExt.Contains(mySelectedExt.Ext) && !Globals.SQLBroken ) // We can't page is SQL is broken!
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }
        #endregion

        #region RedirectCallCommandBinding_Execute
        private void RedirectCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    // The TAPI path looks up the extension's main call twice, once for the channel
                    // and once for the line, and redirects it to my own extension from settings.
                    Globals.redirectcall(Globals.getExtensionMainCall(mySelectedExt.Ext).Channel, Globals.getExtensionMainCall(mySelectedExt.Ext).Line, BReg.GetKey("Extension"));
                }
                else
                {
                    // The socket path passes the selected extension and its main call's channel.
                    Globals.SocketredirectCallToMe(mySelectedExt.Ext, Globals.getExtensionMainCall(mySelectedExt.Ext).Channel);
                }
            }
            catch { }
        }

        private void RedirectCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Enablement reads myExt.SelectedEXT.Phonedesc rather than mySelectedExt. Any
                // description containing "RING" enables it, and an exception leaves it disabled.
                if (myExt.SelectedEXT.Phonedesc.Contains("RING"))
                {
                    e.CanExecute = true;
                }
            }
            catch
            {
            }

        }
        #endregion

        #region ExcludeExtCommandBinding_Execute
        /// <summary>
        /// This function will exclude an extension from the display.
        /// </summary>
        private void ExcludeExtCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Nothing is stored or logged unless the user answers Yes.
                if (System.Windows.MessageBox.Show(this, Properties.Resources.lblExcludeExtQuestion, Properties.Resources.lblConfirm, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    #region The Code For Excluding an Extension from the results
                    // The exclusion is stored as my extension paired with the selected one. The
                    // list is then rebuilt from the search text if there is any, otherwise from
                    // the selected group.
                    Globals.InsertIntoExcluded(BReg.GetKey("Extension"), mySelectedExt.Ext);
                    if (!String.IsNullOrEmpty(searchBox.Text))
                    {
                        getExtsSearch(searchBox.Text);
                    }
                    else
                    {
                        getExtsGroup(SelectedEG);
                    }
                    #endregion
                    //Asynchronously log that I Excluded an extension
                    try
                    {
                        ThreadPool.QueueUserWorkItem(delegate
                        {
                            // As with paging, the delegate reads mySelectedExt when it runs on the
                            // pool thread.
                            Globals.logAction("Excluded Ext " + mySelectedExt.Ext + " From View", "EXCLUDEEXT");
                        });
                    }
                    catch { }
                }
            }
            catch { }
        }

        private void ExcludeExtCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // There is no try here. Only the SQLBroken flag decides, whatever is selected.
            if (!Globals.SQLBroken)
            {
                e.CanExecute = true;
            }
        }
        #endregion

        #region ChatExtCommandBinding_Execute
        private void ChatExtCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens a non-modal chat window for the selected extension. Each run creates
                // another window.
                Chat newMessage = new Chat(mySelectedExt.Ext);
                newMessage.Show();
            }
            catch { }
        }

        private void ChatExtCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Chat depends only on DisableChat and SQLBroken, not on the MessagingExt list.
                if (!Globals.DisableChat && !Globals.SQLBroken) // We can't chat if SQL is broken!
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }
        #endregion

        #region ADTransferCommandBinding_Execute
        /// <summary>
        /// This function will check if there is a comma in the ext name.
        /// Then opens the phonebook window with the ext name. 
        /// </summary>
        private void ADTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Both branches build the phonebook with the full extension name, so the comma
                // test does not change what opens.
                if (mySelectedExt.Name.Contains(','))
                {
                    ADPhonebook newPHB = new ADPhonebook(mySelectedExt.Name);
                    newPHB.Show();
                }
                else
                {
                    ADPhonebook newPHB = new ADPhonebook(mySelectedExt.Name);
                    newPHB.Show();
                }

            }
            catch { }
        }

        private void ADTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled, with no check of the selection.
            e.CanExecute = true;
        }
        #endregion

        #region PhoneFWDCommandBinding_Execute
        private void PhoneFWDCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Without Asterisk, forwarding takes its extension and name from
                // myExt.SelectedEXT. With Asterisk, ForwardServer gets mySelectedExt's extension
                // and name.
                if (!Globals.Asterisk)
                {
                    ForwardPhone FwdPhone = new ForwardPhone(myExt.SelectedEXT.Ext, myExt.SelectedEXT.Name);
                    FwdPhone.Show();
                }
                else
                {
                    try
                    {
                        ForwardServer newWin = new ForwardServer(mySelectedExt.Ext.ToString(), mySelectedExt.Name.ToString());
                        newWin.Show();
                    }
                    catch { }
                }
            }
            catch { }
        }

        private void PhoneFWDCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Only the DisableFWD flag decides. An exception keeps the command disabled.
                if (!Globals.DisableFWD)
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }
        #endregion

        #region ExtPropCommandBinding_Execute
        /// <summary>
        /// This functions allows user to pull up extension properties of a phone.
        /// </summary>
        private void ExtPropCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Opens a non-modal properties window for the selected extension. Errors are
                // swallowed without a message.
                ExtensionProperties extensionProperties = new ExtensionProperties(mySelectedExt.Ext, mySelectedExt.Name);
                extensionProperties.Show();
            }
            catch { }
        }
        #endregion
    }
}
