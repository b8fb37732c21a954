/*
 * Routes the operator's selected call to one phone number of the single contact selected in
 * globalLV, using WPF command handler pairs. Each CanExecute handler enables its command only when
 * exactly one contact is selected, Globals.selectedCall has a channel and the targeted number
 * field is not empty. Each Executed handler branches first on Globals.ConnectionType: "TAPI" uses
 * the Globals driver methods, and any other value uses the Globals Socket methods. The call's
 * State string then picks the action: RING or HOLD redirects, and TALK transfers. The supervised
 * variants open a consultation, wait on a modal Yes/No box, then complete it or back out.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Telerik.Windows.Data;
using JulMar.Atapi;
using SydaTix.ClassGlobals;
using SydaTix.Properties;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.ScheduleView;
using System.Timers;
using System.Threading;
using Telerik.Windows.Controls;
using System.Net.Sockets;
using System.Web.UI;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Controls.RibbonView;
using System.Windows.Controls.Ribbon;
using System.ServiceModel.Syndication;
using System.Data.OleDb;
using Telerik.Windows.Controls.GridView;
using DradeRix;

namespace SydaTix {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// Blind routing to the contact's Primayphone field. A ringing or held call is redirected
        /// and a talking call is transferred; any other State value, such as an empty one, sends
        /// nothing. The TAPI transfer also passes the call's Extension and the "MyPhone" value read
        /// through BReg, while the socket path needs only the number and the channel.
        /// </summary>
        private void TransferCallGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (Globals.ConnectionType == "TAPI") {
               
                // Redirect covers a call that is not yet answered or is held. The TAPI redirect
                // needs the call's Line as well as its channel. The single | evaluates both
                // comparisons, but the result is the same as with ||.
                if ((Globals.selectedCall.State  == "RING") | (Globals.selectedCall.State == "HOLD"))
                {
                    Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone);
                }
                // This is a separate test rather than an else. State is read again here after any
                // redirect above.
                if (Globals.selectedCall.State == "TALK") {
                    Globals.blindtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                }
            } else {
                // The socket commands take the target number first and the channel second, the
                // reverse of the TAPI argument order.
                if ((Globals.selectedCall.State == "RING") | (Globals.selectedCall.State == "HOLD")) {
                    Globals.SocketredirectCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Channel);
                }
                if (Globals.selectedCall.State == "TALK") {
                    Globals.SockettransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Channel);
                }
            }
        }

        /// <summary>
        /// e.CanExecute starts false and is only ever set to true here. If selectedCall is null or
        /// the selected row is not a cachGlobalAB, the condition throws and the empty catch leaves
        /// the command disabled. For example, two selected rows give Count 2 and disable the
        /// command; one row with an empty Primayphone also disables it.
        /// </summary>
        private void TransferCallGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            try
            {
                if ((this.globalLV.SelectedItems.Count == 1) && !string.IsNullOrEmpty(Globals.selectedCall.Channel) && !string.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)this.globalLV.SelectedItems[0]).Primayphone)) {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Same routing as the Primayphone handler but dials the Ipphone field. With || a RING
        /// state skips the HOLD comparison.
        /// </summary>
        private void TransferCallGlobalIPPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (Globals.ConnectionType == "TAPI") {
                if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD")) {
                    Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone);
                }
                if (Globals.selectedCall.State == "TALK") {
                    // A talking call is handed on without consultation; the operator's own
                    // "MyPhone" value is passed along with the call's Extension.
                    Globals.blindtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                }
            } else {
                if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD")) {
                    Globals.SocketredirectCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Channel);
                }
                if (Globals.selectedCall.State == "TALK") {
                    Globals.SockettransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Channel);
                }
            }
        }

        /// <summary>
        /// Enables Ipphone routing under the same three conditions as the Primayphone check,
        /// testing Ipphone for emptiness instead.
        /// </summary>
        private void TransferCallGlobalIPPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            try
            {
                if ((this.globalLV.SelectedItems.Count == 1) && !string.IsNullOrEmpty(Globals.selectedCall.Channel) && !string.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)this.globalLV.SelectedItems[0]).Ipphone)) {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Same routing as the Primayphone handler but dials the Mobile field, on either connection
        /// type.
        /// </summary>
        private void TransferCallGlobalMobileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (Globals.ConnectionType == "TAPI") {
                if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD")) {
                    Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile);
                }
                if (Globals.selectedCall.State == "TALK") {
                    Globals.blindtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                }
            } else {
                if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD")) {
                    Globals.SocketredirectCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, Globals.selectedCall.Channel);
                }
                if (Globals.selectedCall.State == "TALK") {
                    Globals.SockettransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Mobile, Globals.selectedCall.Channel);
                }
            }
        }

        /// <summary>
        /// Enables Mobile routing only for exactly one selected contact with a non-empty Mobile and
        /// a selected call that has a channel; exceptions keep it disabled.
        /// </summary>
        private void TransferCallGlobalMobileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            try
            {
                if ((this.globalLV.SelectedItems.Count == 1) && !string.IsNullOrEmpty(Globals.selectedCall.Channel) && !string.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)this.globalLV.SelectedItems[0]).Mobile)) {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Same routing as the Primayphone handler but dials the Home field.
        /// </summary>
        private void TransferCallGlobalHomeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            if (Globals.ConnectionType == "TAPI") {
                if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD")) {
                    Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home);
                }
                if (Globals.selectedCall.State == "TALK") {
                    Globals.blindtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                }
            } else {
                if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD")) {
                    Globals.SocketredirectCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, Globals.selectedCall.Channel);
                }
                if (Globals.selectedCall.State == "TALK") {
                    Globals.SockettransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Home, Globals.selectedCall.Channel);
                }
            }
        }

        /// <summary>
        /// Enables Home routing under the same rules as the other checks, testing the Home field.
        /// </summary>
        private void TransferCallGlobalHomeCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            try
            {
                if ((this.globalLV.SelectedItems.Count == 1) && !string.IsNullOrEmpty(Globals.selectedCall.Channel) && !string.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)this.globalLV.SelectedItems[0]).Home)) {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to Primayphone. A talking call starts a consultation at once. A held
        /// call is unheld first, waited on, then handled like a talking call. Any other State does
        /// nothing.
        /// </summary>
        private void SupTransferCallGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            // Any exception from the driver, socket, cast or dialog is caught below. The steps
            // after the failing one are skipped and the error message is shown to the operator.
            try {
                if (Globals.ConnectionType == "TAPI") {
                    if (Globals.selectedCall.State == "TALK") {
                        // Starts the consultation to the contact. The MessageBox below is modal,
                        // so this handler holds the UI thread until the operator answers.
                        Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            // Yes completes the transfer, repeating the same channel, number,
                            // Extension and "MyPhone" arguments used to begin it.
                            Globals.endattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        } else {
                            // On No, the consultation leg kept in Globals.AttendedTransferChannel
                            // is hung up using the "Extension" registry value. unholdcall is then
                            // sent for the original channel so the operator returns to the caller.
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));

                        }
                    } else if (Globals.selectedCall.State == "HOLD") {
                        // A held call is unheld first so that it reaches the TALK state that the
                        // branch above starts from.
                        Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                        // Polls State every 20 ms for at most 100 rounds, which is about 2
                        // seconds, while blocking the UI thread. The loop ends early only if
                        // selectedCall.State changes during the sleeps. If TALK never appears, the
                        // loop just ends and the consultation is begun anyway.
                        for (int i = 0; (Globals.selectedCall.State != "TALK") && (i < 100); i++) {
                            Thread.Sleep(20);
                        }
                        Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            Globals.endattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        } else {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                        }
                    }
                } else {
                    // Over the socket link, start and end take only the number and the channel.
                    if (Globals.selectedCall.State == "TALK") {
                        Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Channel);
                        } else {
                            Globals.SockethangupCall(Globals.AttendedTransferChannel);
                            Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        }
                    } else if (Globals.selectedCall.State == "HOLD") {
                        // The socket path also unholds first and then uses the same 2-second poll
                        // for TALK before starting the consultation.
                        Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        for (int i = 0; (Globals.selectedCall.State != "TALK") && (i < 100); i++) {
                            Thread.Sleep(20);
                        }
                        Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Primayphone, Globals.selectedCall.Channel);
                        } else {
                            Globals.SockethangupCall(Globals.AttendedTransferChannel);
                            Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Supervised transfer is offered only when the "AutoSelectTalkingCall" value read through
        /// BReg is exactly "0". Any other returned value disables it, as do the one-contact,
        /// channel and non-empty Primayphone conditions.
        /// </summary>
        private void SupTransferCallGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            try
            {
                if ((this.globalLV.SelectedItems.Count == 1) && !string.IsNullOrEmpty(Globals.selectedCall.Channel) && (BReg.GetKey("AutoSelectTalkingCall") == "0") && !string.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)this.globalLV.SelectedItems[0]).Primayphone)) {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to the Ipphone field. It follows the same TALK and HOLD flow, dialog
        /// and No handling as the Primayphone version.
        /// </summary>
        private void SupTransferCallGlobalIPPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (Globals.ConnectionType == "TAPI") {
                    if (Globals.selectedCall.State == "TALK") {
                        Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            Globals.endattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        } else {
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));

                        }
                    } else if (Globals.selectedCall.State == "HOLD") {
                        // Unholds the call before the consultation; the loop below waits up to 100
                        // × 20 ms for State to read TALK.
                        Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                        for (int i = 0; (Globals.selectedCall.State != "TALK") && (i < 100); i++) {
                            Thread.Sleep(20);
                        }
                        Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            Globals.endattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                        } else {
                            // Declining hangs up the consultation leg and then unholds the
                            // original call on the TAPI side only.
                            Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                            Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                        }
                    }
                } else {
                    if (Globals.selectedCall.State == "TALK") {
                        Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Channel);
                        } else {
                            Globals.SockethangupCall(Globals.AttendedTransferChannel);
                            Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        }
                    } else if (Globals.selectedCall.State == "HOLD") {
                        // Socket unhold followed by the same bounded wait; on timeout the
                        // consultation still starts.
                        Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        for (int i = 0; (Globals.selectedCall.State != "TALK") && (i < 100); i++) {
                            Thread.Sleep(20);
                        }
                        Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Channel);
                        if (MessageBox.Show(this, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                            Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cachGlobalAB)globalLV.SelectedItems[0]).Ipphone, Globals.selectedCall.Channel);
                        } else {
                            Globals.SockethangupCall(Globals.AttendedTransferChannel);
                            Globals.SocketunholdCall(Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Enables the Ipphone supervised transfer under the "AutoSelectTalkingCall" equals "0"
        /// rule, with one selected contact, a channel on the selected call and a non-empty Ipphone;
        /// an exception leaves it disabled.
        /// </summary>
        private void SupTransferCallGlobalIPPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            try
            {
                if ((this.globalLV.SelectedItems.Count == 1) && !string.IsNullOrEmpty(Globals.selectedCall.Channel) && (BReg.GetKey("AutoSelectTalkingCall") == "0") && !string.IsNullOrEmpty(((ClassGlobals.Globals.cachGlobalAB)this.globalLV.SelectedItems[0]).Ipphone)) {
                    e.CanExecute = true;
                }
            }
            catch { }
        }
    }
}
