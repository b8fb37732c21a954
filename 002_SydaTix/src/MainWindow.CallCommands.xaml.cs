/*
 * Routes the main window's call-handling commands (hold, resume, park, transfer, fast-forward
 * transfer and search) to telephony operations on the selected call. Each command is a WPF
 * Executed/CanExecute pair. The CanExecute handlers enable a command from mySelectedCall.State and
 * registry settings read through BReg.GetKey. The Executed handlers choose the TAPI calls in
 * Globals when ConnectionType is "TAPI" and the Socket-prefixed calls for any other value. Both
 * transfer commands can then open a TransferFollow window for the call's channel and clear the
 * search box, depending on registry keys and how many calls remain.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using SydaTix.ClassCustom;
using SydaTix.ClassGlobals;
using System.Windows.Controls.Primitives;
using System.Web;
using System.Windows.Media.Effects;
using Telerik.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Interop;
using System.Windows.Controls.Ribbon;
using DradeRix;
using Microsoft.Xrm.Sdk;
using System.Runtime;
using Telerik.Windows.Controls.RibbonView;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Call Manager
        #region Hold
        /// <summary>
        /// Puts the selected call on hold. The TAPI path passes the call's channel, its extension
        /// and the "MyPhone" registry value, while the socket path needs only the channel.
        /// </summary>
        private void HoldCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.ConnectionType == "TAPI")
            {
                ClassGlobals.Globals.holdcall(mySelectedCall.Channel, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
            }
            else
            {
                ClassGlobals.Globals.SocketholdCall(mySelectedCall.Channel);
            }
        }

        /// <summary>
        /// CanExecute defaults to false, so the command is enabled only for a call in TALK when the
        /// Asterisk flag is off. If mySelectedCall is null, reading State throws and the catch
        /// keeps the command disabled.
        /// </summary>
        private void HoldCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (mySelectedCall.State == "TALK")
                {
                    if (!ClassGlobals.Globals.Asterisk)
                    {
                        e.CanExecute = true;
                    }
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }
        #endregion

        #region Resume

        /// <summary>
        /// Mirror of the hold command: takes the selected call off hold, with the same TAPI/socket
        /// split and the same arguments as HoldCommandBinding_Executed.
        /// </summary>
        private void ResumeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.ConnectionType == "TAPI")
            {
                ClassGlobals.Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
            }
            else
            {
                ClassGlobals.Globals.SocketunholdCall(mySelectedCall.Channel);
            }
        }

        /// <summary>
        /// Enabled only for a call in HOLD and only while Asterisk is off; any other state, or an
        /// exception from a missing selection, leaves it disabled.
        /// </summary>
        private void ResumeCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (mySelectedCall.State == "HOLD")
                {
                    if (!ClassGlobals.Globals.Asterisk)
                    {
                        e.CanExecute = true;
                    }
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion

        #region Park

        /// <summary>
        /// Parks the selected call. Both branches first record the call's caller ID, caller name,
        /// this user's "Extension" registry value and channel through AddParkFor, and only then
        /// issue the park request.
        /// </summary>
        private void ParkCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ClassGlobals.Globals.ConnectionType == "TAPI")
            {
                ClassGlobals.Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, ClassGlobals.BReg.GetKey("Extension"), "", "", mySelectedCall.Channel);
                ClassGlobals.Globals.parkcall(mySelectedCall.Channel, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));

            }
            else
            {
                ClassGlobals.Globals.AddParkFor(mySelectedCall.Callerid, mySelectedCall.Calleridname, ClassGlobals.BReg.GetKey("Extension"), "", "", mySelectedCall.Channel);
                ClassGlobals.Globals.SocketparkCall(mySelectedCall.Channel);
            }
        }

        /// <summary>
        /// Unlike hold and resume, parking is not blocked by the Asterisk flag; a call in TALK is
        /// the only requirement.
        /// </summary>
        private void ParkCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (mySelectedCall.State == "TALK")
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

        #region Transfer

        /// <summary>
        /// Sends the selected call to the extension picked in mySelectedExt. A ringing or held call
        /// is redirected using the call's line (TAPI) or channel (socket). A call in TALK is
        /// blind-transferred instead. Other states send nothing.
        /// </summary>
        private void TransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    // Non-short-circuit "|" evaluates both comparisons. Any exception falls
                    // through to the outer catch, which shows its message to the attendant.
                    if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.redirectcall(mySelectedCall.Channel, mySelectedCall.Line, mySelectedExt.Ext);
                    }

                    if (mySelectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.blindtransfer(mySelectedCall.Channel, mySelectedExt.Ext, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketredirectCall(mySelectedExt.Ext, mySelectedCall.Channel);
                    }
                    if (mySelectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall(mySelectedExt.Ext, mySelectedCall.Channel);
                    }
                }

                // Check Show Transfer Follow On Redirect / Transfer
                try
                {
                    // Follow-up steps sit in their own try with an empty catch, so a failure here
                    // does not reach the outer message box after the transfer has already been
                    // sent.
                    if (ClassGlobals.BReg.GetKey("ShowTransferFollow") == "1")
                    {
                        TransferFollow myTransFollow = new TransferFollow(mySelectedCall.Channel);
                        myTransFollow.Show();
                    }

                    // The search text is cleared only while zero or one calls remain in myCalls
                    // and LeaveSearch is "0". For example, with three active calls the text the
                    // attendant typed stays in place for the next transfer.
                    if ((myCalls.MyCallObjects.Count == 0 | myCalls.MyCallObjects.Count == 1) && ClassGlobals.BReg.GetKey("LeaveSearch") == "0")
                    {
                        searchBox.Text = "";
                    }
                }
                catch
                { }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Requires a call that is talking, held or ringing, plus a non-empty target extension that
        /// differs from the user's own "Extension" value, so a call cannot be transferred to the
        /// attendant's own extension. The &amp;&amp; short-circuits once the state test fails.
        /// </summary>
        private void TransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if ((mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD" | mySelectedCall.State == "RING") && !string.IsNullOrEmpty(mySelectedExt.Ext) && mySelectedExt.Ext != ClassGlobals.BReg.GetKey("Extension"))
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



        #region FFTransfer

        /// <summary>
        /// Transfers the selected call to a free-form destination entered in the modal FFTransfer
        /// dialog. FFTransferType "0" gives the same redirect/blind behaviour as the Transfer
        /// command. Any other value runs a supervised transfer, where the attendant confirms or
        /// cancels once the consult leg is up.
        /// </summary>
        private void FFTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Clearing the shared destination before the dialog opens means a value left over
                // from an earlier transfer cannot be reused. If the destination is still empty
                // once the dialog closes, the method returns at the else branch without touching
                // the call.
                Globals.FFTransferDst = "";
                FFTransfer myTransfer = new FFTransfer();
                myTransfer.ShowDialog();

                if (!string.IsNullOrEmpty(ClassGlobals.Globals.FFTransferDst))
                {
                    // Type "0": same state mapping as TransferCommandBinding_Executed, with
                    // FFTransferDst in place of the selected extension.
                    if (ClassGlobals.BReg.GetKey("FFTransferType") == "0")
                    {
                        if (ClassGlobals.Globals.ConnectionType == "TAPI")
                        {
                            if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                            {
                                ClassGlobals.Globals.redirectcall(mySelectedCall.Channel, mySelectedCall.Line, ClassGlobals.Globals.FFTransferDst);
                            }

                            if (mySelectedCall.State == "TALK")
                            {
                                ClassGlobals.Globals.blindtransfer(mySelectedCall.Channel, ClassGlobals.Globals.FFTransferDst, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                            }
                        }
                        else
                        {
                            if (mySelectedCall.State == "RING" | mySelectedCall.State == "HOLD")
                            {
                                ClassGlobals.Globals.SocketredirectCall(ClassGlobals.Globals.FFTransferDst, mySelectedCall.Channel);
                            }
                            if (mySelectedCall.State == "TALK")
                            {
                                ClassGlobals.Globals.SockettransferCall(ClassGlobals.Globals.FFTransferDst, mySelectedCall.Channel);
                            }
                        }
                    }
                    else
                    {
                        // SuperVised Transfer
                        if (ClassGlobals.Globals.ConnectionType == "TAPI")
                        {
                            if (mySelectedCall.State == "TALK")
                            {
                                // Supervised from TALK: starts the consult leg, then blocks on a
                                // Yes/No box. Yes completes the transfer. No hangs up the consult
                                // channel held in AttendedTransferChannel and resumes the original
                                // call.
                                ClassGlobals.Globals.beginattendedtransfer(mySelectedCall.Channel, ClassGlobals.Globals.FFTransferDst, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));

                                if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    ClassGlobals.Globals.endattendedtransfer(mySelectedCall.Channel, ClassGlobals.Globals.FFTransferDst, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
                                }
                                else
                                {
                                    ClassGlobals.Globals.hangupcall(ClassGlobals.Globals.AttendedTransferChannel, ClassGlobals.BReg.GetKey("Extension"), ClassGlobals.BReg.GetKey("MyPhone"));
                                    ClassGlobals.Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));
                                }

                            }
                            else if (mySelectedCall.State == "HOLD")
                            {
                                // A held call is first resumed. The loop then polls State every 20
                                // ms for at most 100 rounds, about 2 seconds, and goes on to start
                                // the consult leg even if the call never reports TALK. A ringing
                                // call does nothing on this path.
                                ClassGlobals.Globals.unholdcall(mySelectedCall.Channel, mySelectedCall.Line, ClassGlobals.BReg.GetKey("MyPhone"));

                                for (var i = 0; mySelectedCall.State != "TALK" && i < 100; i++)
                                {
                                    System.Threading.Thread.Sleep(20);
                                }

                                ClassGlobals.Globals.beginattendedtransfer(mySelectedCall.Channel, ClassGlobals.Globals.FFTransferDst, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));

                                if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    ClassGlobals.Globals.endattendedtransfer(mySelectedCall.Channel, ClassGlobals.Globals.FFTransferDst, mySelectedCall.Extension, ClassGlobals.BReg.GetKey("MyPhone"));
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
                            if (mySelectedCall.State == "TALK")
                            {
                                // On the socket path, the start call returns the consult channel.
                                // It is stored in AttendedTransferChannel so that the No answer
                                // can hang up that leg.
                                ClassGlobals.Globals.AttendedTransferChannel = ClassGlobals.Globals.SocketstartsupervisedtransferCall(ClassGlobals.Globals.FFTransferDst, mySelectedCall.Channel);

                                if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    ClassGlobals.Globals.SocketendsupervisedtransferCall(ClassGlobals.Globals.FFTransferDst, mySelectedCall.Channel);
                                }
                                else
                                {
                                    ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                                    ClassGlobals.Globals.SocketunholdCall(mySelectedCall.Channel);
                                }
                            }
                            else if (mySelectedCall.State == "HOLD")
                            {
                                // Same resume-and-poll step as the TAPI branch, capped at 100 × 20
                                // ms, before the socket supervised transfer begins.
                                ClassGlobals.Globals.SocketunholdCall(mySelectedCall.Channel);

                                for (var i = 0; mySelectedCall.State != "TALK" && i < 100; i++)
                                {
                                    System.Threading.Thread.Sleep(20);
                                }

                                ClassGlobals.Globals.AttendedTransferChannel = ClassGlobals.Globals.SocketstartsupervisedtransferCall(ClassGlobals.Globals.FFTransferDst, mySelectedCall.Channel);

                                if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    ClassGlobals.Globals.SocketendsupervisedtransferCall(ClassGlobals.Globals.FFTransferDst, mySelectedCall.Channel);
                                }
                                else
                                {
                                    ClassGlobals.Globals.SockethangupCall(ClassGlobals.Globals.AttendedTransferChannel);
                                    ClassGlobals.Globals.SocketunholdCall(mySelectedCall.Channel);
                                }
                            }
                        }
                    }
                }
                else
                {
                    return;
                }

                // Check Show Transfer Follow On Fast Forward
                try
                {
                    // The follow window opens only for type "0" transfers. After a supervised
                    // transfer the attendant has already seen the outcome through the Yes/No
                    // prompt.
                    if (ClassGlobals.BReg.GetKey("FFTransferType") == "0")
                    {
                        if (ClassGlobals.BReg.GetKey("ShowTransferFollow") == "1")
                        {
                            TransferFollow myTransFollow = new TransferFollow(mySelectedCall.Channel);
                            myTransFollow.Show();
                        }
                    }

                    // Unlike the Transfer command, the search text here is cleared only when
                    // exactly one call remains. With zero calls left it stays as typed.
                    if (myCalls.MyCallObjects.Count == 1 && ClassGlobals.BReg.GetKey("LeaveSearch") == "0")
                    {
                        searchBox.Text = "";
                    }
                }
                catch
                { }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Supervised mode ("FFTransferType" other than "0") leaves out RING because its Executed
        /// path has no ringing branch. Blind mode accepts ringing calls as well.
        /// </summary>
        private void FFTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.BReg.GetKey("FFTransferType") == "0")
                {
                    if (mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD" | mySelectedCall.State == "RING")
                    {
                        e.CanExecute = true;
                    }
                }
                else
                {
                    if (mySelectedCall.State == "TALK" | mySelectedCall.State == "HOLD")
                    {
                        e.CanExecute = true;
                    }
                }
            }
            catch
            {
                e.CanExecute = false;
            }
        }

        #endregion
        #endregion

        #region Search
        /// <summary>
        /// Moves keyboard focus to the search box only when "DisableSearchFocus" reads exactly "0".
        /// Any exception, for example from the registry lookup, is swallowed so the shortcut simply
        /// does nothing.
        /// </summary>
        private void SearchCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.BReg.GetKey("DisableSearchFocus") == "0")
                {
                    searchBox.Focus();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Search is always available, whatever call is selected and whatever state it is in.
        /// </summary>
        private void SearchCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        { 
            e.CanExecute = true; 
        }
        #endregion
    }
}
