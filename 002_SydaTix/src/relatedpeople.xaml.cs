/*
 * Shows the directory entry for one person together with the people linked to that person, and
 * lets the operator dial or transfer the selected call to any of five single-person slots. The
 * constructor keeps the given name and resolves an extension for it. Window_Loaded then looks the
 * person up, fills the manager, secretary and assistant slots from that entry, reads nurse and
 * provider from two database tables, and starts three background tasks that fill the team,
 * department and same-title lists. Each slot's Ext, read by the command handlers, decides which
 * buttons are enabled and where calls go, through either the TAPI helpers or the socket helpers
 * depending on the shared ConnectionType and selectedCall. A five-second timer repaints the slot
 * presence dots until the window closes.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static SydaTix.ClassGlobals.Globals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for RelatedPeople.xaml
    /// </summary>
    public partial class RelatedPeople : Window
    {
        /// <summary>
        /// Value returned by getADuriFromName for the constructor argument; it is only used to
        /// fetch the header picture.
        /// </summary>
        string ext = "";
        /// <summary>
        /// The constructor argument, trimmed. It is the key for the person's own entry, the nurse
        /// and provider queries, the department prefix test and the header text.
        /// </summary>
        string name = "";
        /// <summary>
        /// Reversed form of a name. Window_Loaded sets it first from the person's name and then,
        /// when the split works, from the manager's name; loadTeam passes it as the second manager
        /// spelling to match.
        /// </summary>
        string altname = "";

        /// <summary>
        /// Drives the presence refresh of the five slot dots. A DispatcherTimer ticks on the UI
        /// thread, so a tick never runs while Window_Loaded is still filling the slots.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Placeholder entries with empty strings, so the CanExecute handlers and the timer can
        /// read Ext, Email and Upn before Window_Loaded replaces them. user holds the person's own
        /// entry, man to doc hold the slots; an empty Ext keeps every button of that slot disabled.
        /// </summary>
        cacheAD user = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", "");
        cacheAD man = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", "");
        cacheAD ass = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", "");
        cacheAD sec = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", "");
        cacheAD nur = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", "");
        cacheAD doc = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null, "", "");

        /// <summary>
        /// Item sources for the Team, Department and Same Title lists. Each is filled by its own
        /// background loader through the dispatcher and handed to its ListBox only after filling,
        /// since a List&lt;T&gt; raises no change notifications.
        /// </summary>
        List<RPUserControl> _listTeam = new List<RPUserControl>();
        List<RPUserControl> _listDepartment = new List<RPUserControl>();
        List<RPUserControl> _listTitle = new List<RPUserControl>();

        /// <summary>
        /// name is trimmed but getADuriFromName gets the untrimmed argument. Both run before
        /// InitializeComponent, so a null argument throws out of the constructor from Trim before
        /// the window is built.
        /// </summary>
        public RelatedPeople(string mExt)
        {
            name = mExt.Trim();

            ext = getADuriFromName(mExt);
            InitializeComponent();
        }

        #region Commands
        #region Manager

        /// <summary>
        /// Blind transfer of the selected call to the manager. With TAPI a ringing or held call is
        /// redirected by channel and line, and a talking call is blind-transferred; otherwise the
        /// socket helpers do the same by channel. The two state tests are separate ifs that each
        /// read selectedCall.State afresh, any other state does nothing, and every exception is
        /// swallowed, so a failure shows nothing to the operator.
        /// </summary>
        private void manTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // Redirect takes channel and line plus the target extension; the same
                        // helper serves a ringing and a held call.
                        ClassGlobals.Globals.redirectcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line, man.Ext);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        // A connected call is handed over with the call's own Extension and this
                        // console's MyPhone setting as extra arguments.
                        ClassGlobals.Globals.blindtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            man.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // Socket helpers take the target extension first and the channel second,
                        // the reverse of the TAPI argument order.
                        ClassGlobals.Globals.SocketredirectCall(man.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall(man.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// WPF leaves CanExecute false unless it is set, so Transfer is enabled only when the
        /// manager has an extension and a call with a non-empty channel is selected; any exception
        /// in the test leaves it disabled. The call state is not checked here, so a call that is
        /// neither ringing, held nor talking can be "transferred" and Executed then does nothing.
        /// </summary>
        private void manTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(man.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to the manager, chosen by call state. For a talking call it starts
        /// the consultation and then blocks on a Yes/No box: Yes completes the transfer, No hangs
        /// up the consultation channel kept in the shared AttendedTransferChannel and takes the
        /// original call off hold. A held call is first taken off hold and given time to reach TALK
        /// before the same sequence runs; a ringing call does nothing.
        /// </summary>
        private void manSupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        // Starts the consultation to man.Ext with the same arguments as a blind
                        // transfer.
                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            man.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        // MessageBox.Show is modal and returns only when the operator answers, so
                        // the consultation is left running until then; any answer other than Yes
                        // takes the backing-out path.
                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // Yes completes the supervised transfer with the same channel and
                            // target as the start call.
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                man.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            // Declining drops the consultation leg first, using the Extension and
                            // MyPhone settings, and then resumes the original caller below.
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }

                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // beginattendedtransfer is only used on a talking call in the branch
                        // above, so the held call is resumed first.
                        ClassGlobals.Globals.unholdcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        // Polls the shared state every 20 ms for at most 100 rounds, about 2 s,
                        // while the UI thread is blocked; the state can only turn to TALK during
                        // this loop if another thread updates it. After the 2 s the consultation
                        // is started whatever the state is.
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        // Runs on the resumed call, whether or not it reached TALK within the
                        // wait.
                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            man.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                man.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    // The socket path mirrors the TAPI one with channel-only helpers.
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        // Socket form of starting the consultation, by target extension and
                        // channel.
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(man.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(man.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            // No on the socket path hangs up the consultation channel kept in
                            // AttendedTransferChannel, then resumes the original channel.
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        // Same resume-then-wait order as the TAPI held branch, with the same 100 ×
                        // 20 ms limit.
                        ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);

                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(man.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(man.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(this, ex.Message); }
        }

        /// <summary>
        /// Same conditions as the manager's Transfer, plus the AutoSelectTalkingCall setting must
        /// read exactly "0"; any other value keeps supervised transfer disabled.
        /// </summary>
        private void manSupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(man.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel)
                    && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0")
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Dials the manager's extension with makecall under TAPI, otherwise with SocketmakeCall.
        /// Inner and outer catches both swallow errors, so a failed dial leaves no trace.
        /// </summary>
        private void manCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        ClassGlobals.Globals.makecall(man.Ext);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        ClassGlobals.Globals.SocketmakeCall(man.Ext);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Needs only a manager extension; unlike Transfer, no call has to be selected.
        /// </summary>
        private void manCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(man.Ext))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        #endregion

        #region Secretary

        /// <summary>
        /// Same routing as the manager's transfer, aimed at sec.Ext: redirect for RING or HOLD,
        /// blind transfer for TALK, by TAPI or socket depending on ConnectionType.
        /// </summary>
        private void secTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.redirectcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line, sec.Ext);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.blindtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            sec.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketredirectCall(sec.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall(sec.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Enabled when the secretary has an extension and the selected call has a channel.
        /// </summary>
        private void secTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(sec.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to the secretary; the talking and held branches follow the manager
        /// version step for step, including the Yes/No confirmation and the wait for TALK after
        /// resuming a held call.
        /// </summary>
        private void secSupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            sec.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                sec.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }

                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.unholdcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        // Up to 100 × 20 ms of blocking wait for the resumed call to report TALK.
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            sec.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                sec.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(sec.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(sec.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            // Backing out on the socket path: consultation channel hung up,
                            // original channel resumed.
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);

                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(sec.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(sec.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to the secretary is disabled whenever AutoSelectTalkingCall is not
        /// "0".
        /// </summary>
        private void secSupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(sec.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel)
                    && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0")
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Dials sec.Ext through the helper matching ConnectionType; errors are swallowed.
        /// </summary>
        private void secCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        ClassGlobals.Globals.makecall(sec.Ext);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        ClassGlobals.Globals.SocketmakeCall(sec.Ext);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Only the secretary's extension is needed.
        /// </summary>
        private void secCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(sec.Ext))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        #endregion

        #region Assistant

        /// <summary>
        /// Blind routing to ass.Ext with the same state rules as the other slots; a call in a state
        /// other than RING, HOLD or TALK is left alone.
        /// </summary>
        private void assTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.redirectcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line, ass.Ext);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.blindtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ass.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketredirectCall(ass.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall(ass.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Enabled once the assistant has an extension and a call with a channel is selected.
        /// </summary>
        private void assTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(ass.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to the assistant, same sequence as for the manager with ass.Ext as
        /// target.
        /// </summary>
        private void assSupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ass.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ass.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }

                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.unholdcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        // Same bounded wait of about 2 s for the resumed call.
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ass.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ass.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(ass.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(ass.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);

                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(ass.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(ass.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Needs an assistant extension, a selected call with a channel, and AutoSelectTalkingCall
        /// equal to "0".
        /// </summary>
        private void assSupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(ass.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel)
                    && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0")
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Dials ass.Ext; the helper is picked by ConnectionType.
        /// </summary>
        private void assCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        ClassGlobals.Globals.makecall(ass.Ext);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        ClassGlobals.Globals.SocketmakeCall(ass.Ext);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// For the assistant, Call has the same three conditions as supervised transfer, so with no
        /// call selected, or with AutoSelectTalkingCall not "0", the Call button stays disabled,
        /// unlike the manager, secretary and nurse Call buttons.
        /// </summary>
        private void assCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(ass.Ext) && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel)
                    && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0")
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        #endregion

        #region Nurse

        /// <summary>
        /// Blind routing to nur.Ext, the extension read by loadNurse rather than taken from a
        /// directory field.
        /// </summary>
        private void nurTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.redirectcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line, nur.Ext);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.blindtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            nur.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketredirectCall(nur.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall(nur.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Enabled when the nurse has an extension and a call with a channel is selected.
        /// </summary>
        private void nurTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(nur.Ext) && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to the nurse, same sequence as the other slots.
        /// </summary>
        private void nurSupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            nur.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                nur.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }

                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.unholdcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        // Same bounded wait of about 2 s after resuming a held call.
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            nur.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                nur.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(nur.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(nur.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);

                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(nur.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(nur.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Disabled unless the nurse has an extension, a call is selected and AutoSelectTalkingCall
        /// is "0".
        /// </summary>
        private void nurSupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(nur.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel)
                    && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0")
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Dials nur.Ext, the pcn_ext value read by loadNurse.
        /// </summary>
        private void nurCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        ClassGlobals.Globals.makecall(nur.Ext);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        ClassGlobals.Globals.SocketmakeCall(nur.Ext);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Only a nurse extension is required, so the nurse can be called with no selected call.
        /// </summary>
        private void nurCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(nur.Ext))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        #endregion

        #region Provider

        /// <summary>
        /// Blind routing to doc.Ext, the pcp_ext value read by loadDoc, under the same state rules.
        /// </summary>
        private void docTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.redirectcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line, doc.Ext);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.blindtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            doc.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "RING"
                        | ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketredirectCall(doc.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }

                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SockettransferCall(doc.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Enabled when the provider has an extension and a call with a channel is selected.
        /// </summary>
        private void docTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(doc.Ext) && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel))
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Supervised transfer to the provider, same sequence as the other slots.
        /// </summary>
        private void docSupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            doc.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                doc.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }

                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.unholdcall(
                            ClassGlobals.Globals.selectedCall.Channel,
                            ClassGlobals.Globals.selectedCall.Line,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        // Same bounded wait of about 2 s after resuming a held call.
                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.beginattendedtransfer(
                            ClassGlobals.Globals.selectedCall.Channel,
                            doc.Ext,
                            ClassGlobals.Globals.selectedCall.Extension,
                            ClassGlobals.BReg.GetKey("MyPhone"));

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.endattendedtransfer(
                                ClassGlobals.Globals.selectedCall.Channel,
                                doc.Ext,
                                ClassGlobals.Globals.selectedCall.Extension,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                        else
                        {
                            ClassGlobals.Globals.hangupcall(
                                ClassGlobals.Globals.AttendedTransferChannel,
                                ClassGlobals.BReg.GetKey("Extension"),
                                ClassGlobals.BReg.GetKey("MyPhone"));

                            ClassGlobals.Globals.unholdcall(
                                ClassGlobals.Globals.selectedCall.Channel,
                                ClassGlobals.Globals.selectedCall.Line,
                                ClassGlobals.BReg.GetKey("MyPhone"));
                        }
                    }
                }
                else
                {
                    if (ClassGlobals.Globals.selectedCall.State == "TALK")
                    {
                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(doc.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(doc.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                    else if (ClassGlobals.Globals.selectedCall.State == "HOLD")
                    {
                        ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);

                        for (int i = 0; ClassGlobals.Globals.selectedCall.State != "TALK" && i < 100; i++)
                        {
                            System.Threading.Thread.Sleep(20);
                        }

                        ClassGlobals.Globals.SocketstartsupervisedtransferCall(doc.Ext,
                            ClassGlobals.Globals.selectedCall.Channel);

                        if (MessageBox.Show(
                            Properties.Resources.lblSupTransferQuestion,
                            Properties.Resources.lblSupTransferStarted,
                            MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            ClassGlobals.Globals.SocketendsupervisedtransferCall(doc.Ext,
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                        else
                        {
                            ClassGlobals.Globals.SockethangupCall(
                                ClassGlobals.Globals.AttendedTransferChannel);
                            ClassGlobals.Globals.SocketunholdCall(
                                ClassGlobals.Globals.selectedCall.Channel);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Disabled unless the provider has an extension, a call is selected and
        /// AutoSelectTalkingCall is "0".
        /// </summary>
        private void docSupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(doc.Ext)
                    && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel)
                    && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0")
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Dials doc.Ext through the helper matching ConnectionType.
        /// </summary>
        private void docCallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.Globals.ConnectionType == "TAPI")
                {
                    try
                    {
                        ClassGlobals.Globals.makecall(doc.Ext);
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        ClassGlobals.Globals.SocketmakeCall(doc.Ext);
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same three conditions as the assistant's Call, so the provider cannot be called without
        /// a selected call.
        /// </summary>
        private void docCallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(doc.Ext) && !string.IsNullOrEmpty(ClassGlobals.Globals.selectedCall.Channel)
                    && ClassGlobals.BReg.GetKey("AutoSelectTalkingCall") == "0")
                {
                    e.CanExecute = true;
                }
            }
            catch { }
        }

        #endregion

        #endregion

        #region Load

        /// <summary>
        /// Fills the window in a fixed order on the UI thread, each step in its own try so a
        /// failure in one does not stop the later ones. The person's entry must be loaded before
        /// the manager, secretary and assistant steps, and man and altname must be set before the
        /// three list tasks start, because loadTeam reads them. Nurse and provider are looked up
        /// with synchronous queries, so the window stays busy until they return.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Screen tracking with the assembly version runs on a thread-pool task, so it does
                // not hold up loading; the surrounding try only guards StartNew itself, not the
                // work inside.
                Task.Factory.StartNew(() =>
                {
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Related People", "BOC", "Version: " + version);
                });
            }
            catch { }

            //see if we have an alt name - Last, First
            try
            {
                // Builds the other name order for the person: "Lee, Ann" gives "Ann Lee" and "Ann
                // Lee" gives "Lee, Ann". A name with neither comma nor space splits into one part,
                // nameParts[1] throws and altname stays empty; with three words such as "Ann Marie
                // Lee" only the first two are used, giving "Marie, Ann".
                if (name.Contains(','))
                {
                    string[] nameParts = name.Split(',');
                    altname = nameParts[1].Trim() + " " + nameParts[0].Trim();
                }
                else
                {
                    string[] nameParts = name.Split(' ');
                    altname = nameParts[1].Trim() + ", " + nameParts[0].Trim();
                }
            }
            catch { }

            try
            {
                // Started before the slots are filled; the first tick comes 5 s later and reads
                // whatever each slot holds then.
                timer.Interval = TimeSpan.FromSeconds(5);
                timer.Tick += timer_Tick;
                timer.Start();
            }
            catch { }

            try
            {
                // Only the exact value "1" keeps the window on top.
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1") { this.Topmost = true; }
            }
            catch { }

            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch { }

            try
            {
                // The resolved entry's Manager, Secretary, Assistant, Department and Title fields
                // feed every later step; the header shows the trimmed name and the picture is
                // fetched with ext and name.
                user = getCacheADfromName(name);
                Itemtext.Text = name;
                Itempic.ImageSource = getCachedImageExtended(ext, name);
            }
            catch { }
            #region manager
            try
            {//load manager
                // The manager is resolved from the name in the person's Manager field. The dot is
                // painted even when no extension is found, and the whole group box is collapsed
                // when Ext is empty.
                man = getCacheADfromName(user.Manager);
                statusManager.Fill = getStatusColor(man.Ext, man.Email, man.Upn);
                
                if (!string.IsNullOrEmpty(man.Ext))
                {
                    manPres.ImageSource = getCachedImageExtended(man.Ext, man.Name);

                    manName.Text = man.Name;
                }
                else
                {
                    manGB.Visibility = Visibility.Collapsed;
                }

                //see if we have an alt name-Last, First
                altname = man.Name;
                if (man.Name.Contains(','))
                {
                    // Reverses the manager's name by the same rules and overwrites the person's
                    // altname, so loadTeam also matches team members whose manager is stored in
                    // the other order, e.g. "Lee, Ann" also finds rows holding "Ann Lee".
                    string[] nameParts = man.Name.Split(',');
                    altname = nameParts[1].Trim() + " " + nameParts[0].Trim();
                }
                else
                {
                    // A one-word or empty manager name throws on nameParts[1], and altname then stays
                    // the manager's name as given, so loadTeam matches that form only.
                    string[] nameParts = man.Name.Split(' ');
                    altname = nameParts[1].Trim() + ", " + nameParts[0].Trim();
                }
            }
            catch { }
            #endregion
            #region secretary
            try
            {
                // Same lookup as the manager, using the person's Secretary field; no name reversal
                // is done here.
                sec = getCacheADfromName(user.Secretary);
                statusSec.Fill = getStatusColor(sec.Ext, sec.Email, sec.Upn);
                
                if (!string.IsNullOrEmpty(sec.Ext))
                {
                    secPres.ImageSource = getCachedImageExtended(sec.Ext, sec.Name);

                    secName.Text = sec.Name;
                }
                else
                {
                    secGB.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
            #endregion
            #region assistant
            try
            {
                // Assistant slot, from the Assistant field, with the same collapse rule when no
                // extension is found.
                ass = getCacheADfromName(user.Assistant);
                statusAss.Fill = getStatusColor(ass.Ext, ass.Email, ass.Upn);
                
                if (!string.IsNullOrEmpty(ass.Ext))
                {
                    assPres.ImageSource = getCachedImageExtended(ass.Ext, ass.Name);

                    assName.Text = ass.Name;
                }
                else
                {
                    assGB.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
            #endregion

            #region coworkers
            // Three independent thread-pool tasks fill the lower lists while this method goes on
            // with nurse and provider. They start only after man and altname are set; each task
            // writes only its own list, and any exception inside them is not observed by this
            // method.
            Task.Factory.StartNew(() =>
            {
                loadTeam();
            });
            Task.Factory.StartNew(() =>
            {
                loadDept();
            });
            Task.Factory.StartNew(() =>
            {
                loadTitle();
            });
            #endregion
            
            #region nurse
            try
            {
                // The nurse comes from loadNurse keyed by the trimmed name, not from a directory
                // field; the extension is also shown as the slot's second line.
                nur = loadNurse(name);
                statusNurse.Fill = getStatusColor(nur.Ext, nur.Email, nur.Upn);
                
                if (!string.IsNullOrEmpty(nur.Ext))
                {
                    nurPres.ImageSource = getCachedImageExtended(nur.Ext, nur.Name);

                    nurName.Text = nur.Name;
                    nurStatus.Text = nur.Ext;
                }
                else
                {
                    nurGB.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
            #endregion
            #region provider
            try
            {
                // Provider slot, from loadDoc with the same key; when no row is found Ext stays
                // empty and the group box is collapsed.
                doc = loadDoc(name);
                statusDoc.Fill = getStatusColor(doc.Ext, doc.Email, doc.Upn);
                
                if (!string.IsNullOrEmpty(doc.Ext))
                {
                    docPres.ImageSource = getCachedImageExtended(doc.Ext, doc.Name);

                    docName.Text = doc.Name;
                    docStatus.Text = doc.Ext;
                }
                else
                {
                    docGB.Visibility = Visibility.Collapsed;
                }
            }
            catch { }
            #endregion
        }

        #endregion

        #region Theming

        /// <summary>
        /// Repaints only the five slot dots every 5 s; the colours in the three lists are set once
        /// when each item is built and are not refreshed here.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                statusManager.Fill = getStatusColor(man.Ext, man.Email, man.Upn);
                statusAss.Fill = getStatusColor(ass.Ext, ass.Email, ass.Upn);
                statusSec.Fill = getStatusColor(sec.Ext, sec.Email, sec.Upn);
                statusNurse.Fill = getStatusColor(nur.Ext, nur.Email, nur.Upn);
                statusDoc.Fill = getStatusColor(doc.Ext, doc.Email, doc.Upn);
            }
            catch { }
        }

        /// <summary>
        /// Runs on a thread-pool task and lists everyone in the person's department except rows
        /// with the person's own name, sorted by name. When the trimmed name starts with "RM:" or
        /// "UNIT:", nothing is loaded and depBox is left without a source.
        /// </summary>
        void loadDept()
        {
            // An empty department would match every row with an empty department field, so the
            // loader stops here and depBox keeps no source.
            if (string.IsNullOrEmpty(user.Department))
            {
                return;
            }

            // The prefix test uses the trimmed constructor argument, while loadTitle tests
            // user.Name.
            if ((!name.StartsWith("RM:")) && (!name.StartsWith("UNIT:")))
            {
                using (SqlConnection adCon = new SqlConnection(ClassData.BData.DBConnString))
                {
                    try
                    {
                        adCon.Open();

                        SqlCommand adCmd = new SqlCommand();
                        adCmd.Connection = adCon;

                        // Both values go in as parameters, so the department text is matched
                        // exactly; a row whose name is NULL fails name<>@name under SQL comparison
                        // rules and is left out.
                        adCmd.CommandText = "select ext,name,title,email,upn from ad_table where department=@department"
                            + " and name<>@name order by name";
                        adCmd.Parameters.AddWithValue("@department", user.Department ?? "");
                        adCmd.Parameters.AddWithValue("@name", user.Name ?? "");

                        SqlDataReader tmpreader;

                        tmpreader = adCmd.ExecuteReader();

                        while (tmpreader.Read())
                        {
                            try
                            {
                                // Each row is built inside a synchronous Dispatcher.Invoke, so the
                                // item is created on the UI thread and, because Invoke waits for
                                // the delegate, tmpreader is still on this row while the delegate
                                // reads it. With BeginInvoke, Read() could move the reader on
                                // before the delegate ran.
                                this.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(delegate()
                                {
                                    try
                                    {
                                        RPUserControl RPUC = new RPUserControl();
                                        RPUC.lyncName = tmpreader.GetString(1).ToString();
                                        RPUC.lyncSource = tmpreader.GetString(0).ToString();
                                        RPUC.lyncTitle = tmpreader.GetString(2).ToString();
                                        // Picture and colour are fetched once per item; the timer
                                        // never refreshes them.
                                        RPUC.lyncPic = getCachedImageExtended(RPUC.lyncSource, RPUC.lyncName);
                                        // Columns follow the select order ext, name, title, email,
                                        // upn; a NULL in any of them makes GetString throw before
                                        // Add, and the inner catch drops that person from the
                                        // list.
                                        RPUC.lyncColor = getStatusColor(tmpreader.GetString(0), tmpreader.GetString(3), tmpreader.GetString(4));

                                        // Only rows read without error are added, in the server's
                                        // name order.
                                        _listDepartment.Add(RPUC);
                                    }
                                    catch { }
                                }));
                            }
                            catch { }
                        }

                        // Close, Dispose, the finally block and the using block all end the same
                        // connection; repeated Dispose on a SqlConnection has no further effect.
                        adCon.Close();
                        adCon.Dispose();
                    }
                    catch (Exception e)
                    {
                        StackTrace st = new StackTrace(e, true);

                        string errmess = "loadTeam: An Error was trapped in Tallbrook Operator Console."
                            + "" + "\r\n";
                        errmess = errmess + e.Source.ToString() + "" + "" + "\r\n";
                        errmess = errmess + st.GetFrame(0).GetMethod().Name + "" + "\r\n";
                        errmess = errmess + e.Message.ToString() + "" + "\r\n";
                        errmess = errmess + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString() + "";
                        errmess = errmess + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString() +
                                  "";
                        ClassGlobals.BError.report_error(errmess);
                    }
                    finally { if (adCon != null) { adCon.Dispose(); } }
                }

                // Bound after the loop so the ListBox sees the finished list; after a failed read
                // the list may be empty or partial.
                this.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(delegate()
                {
                    try
                    {
                        depBox.ItemsSource = _listDepartment;
                    }
                    catch { }
                }));
            }
        }

        /// <summary>
        /// Runs on a thread-pool task and lists people whose manager field equals the manager's
        /// name or its reversed form in altname, excluding the person's own name, i.e. the person's
        /// peers. The list is cleared first and teamBox is bound even with no manager, so the Team
        /// box then shows an empty list.
        /// </summary>
        void loadTeam()
        {
            _listTeam.Clear();
            if ((!string.IsNullOrEmpty(man.Name)))
            {
                using (SqlConnection adCon = new SqlConnection(ClassData.BData.DBConnString))
                {
                    try
                    {
                        adCon.Open();

                        SqlCommand adCmd = new SqlCommand();
                        adCmd.Connection = adCon;

                        // With altname empty, the second condition matches only rows whose manager
                        // field is an empty string.
                        adCmd.CommandText =
                            "select ext,name, title,email,upn from ad_table where (manager=@manager"
                            + " or manager=@altname) and name<>@name order by name";
                        // man.Name and altname cover both "Last, First" and "First Last" storage
                        // of the manager field; the person is left out by user.Name.
                        adCmd.Parameters.AddWithValue("@manager", man.Name ?? "");
                        adCmd.Parameters.AddWithValue("@altname", altname ?? "");
                        adCmd.Parameters.AddWithValue("@name", user.Name ?? "");

                        SqlDataReader tmpreader;

                        tmpreader = adCmd.ExecuteReader();

                        while (tmpreader.Read())
                        {
                            try
                            {
                                // Same synchronous hand-off as in loadDept, so the reader's
                                // current row is the one being read.
                                this.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(delegate()
                                {
                                    try
                                    {
                                        RPUserControl RPUC = new RPUserControl();
                                        RPUC.lyncName = tmpreader.GetString(1).ToString();
                                        RPUC.lyncSource = tmpreader.GetString(0).ToString();
                                        RPUC.lyncTitle = tmpreader.GetString(2).ToString();
                                        RPUC.lyncPic = getCachedImageExtended(RPUC.lyncSource, RPUC.lyncName);
                                        RPUC.lyncColor = getStatusColor(tmpreader.GetString(0), tmpreader.GetString(3), tmpreader.GetString(4));

                                        _listTeam.Add(RPUC);
                                    }
                                    catch { }
                                }));
                            }
                            catch { }
                        }

                        adCon.Close();
                        adCon.Dispose();
                    }
                    catch (Exception e)
                    {
                        // Any failure in opening, querying or reading ends the loop; items added
                        // before it stay in the list and are still bound below.
                        StackTrace st = new StackTrace(e, true);

                        string errmess = "loadTeam: An Error was trapped in Tallbrook Operator Console."
                            + "" + "\r\n";
                        errmess = errmess + e.Source.ToString() + "" + "" + "\r\n";
                        errmess = errmess + st.GetFrame(0).GetMethod().Name + "" + "\r\n";
                        errmess = errmess + e.Message.ToString() + "" + "\r\n";
                        errmess = errmess + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString() + "";
                        errmess = errmess + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString() +
                                  "";
                        ClassGlobals.BError.report_error(errmess);
                    }
                    finally { if (adCon != null) { adCon.Dispose(); } }
                }
            }

            // Bound outside the manager test, so the Team box always gets a source once this task
            // runs.
            this.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(delegate()
            {
                try
                {
                    teamBox.ItemsSource = _listTeam;
                }
                catch { }
            }));
        }

        /// <summary>
        /// Runs on a thread-pool task and lists everyone with exactly the person's title, excluding
        /// rows with the person's own extension. It returns without binding titBox when the title
        /// is empty or user.Name starts with "RM:" or "USER:".
        /// </summary>
        void loadTitle()
        {
            if (string.IsNullOrEmpty(user.Title))
            {
                return;
            }

            if ((!user.Name.StartsWith("RM:")) && (!user.Name.StartsWith("USER:")))
            {
                using (SqlConnection adCon = new SqlConnection(ClassData.BData.DBConnString))
                {
                    try
                    {
                        adCon.Open();

                        SqlCommand adCmd = new SqlCommand();
                        adCmd.Connection = adCon;

                        // Exclusion here is by extension, not by name: with user.Ext empty, every
                        // row whose ext is empty is dropped too, and a row with a NULL ext fails
                        // the comparison.
                        adCmd.CommandText = "select ext,name,title,email,upn from ad_table where title=@title"
                            + " and ext<>@ext order by name";
                        adCmd.Parameters.AddWithValue("@title", user.Title ?? "");
                        adCmd.Parameters.AddWithValue("@ext", user.Ext ?? "");
                        SqlDataReader tmpreader;

                        tmpreader = adCmd.ExecuteReader();

                        while (tmpreader.Read())
                        {
                            try
                            {
                                // Hand-off identical to the other two list loaders.
                                this.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(delegate()
                                {
                                    try
                                    {
                                        RPUserControl RPUC = new RPUserControl();
                                        RPUC.lyncName = tmpreader.GetString(1).ToString();
                                        RPUC.lyncSource = tmpreader.GetString(0).ToString();
                                        RPUC.lyncTitle = tmpreader.GetString(2).ToString();
                                        RPUC.lyncPic = getCachedImageExtended(RPUC.lyncSource, RPUC.lyncName);
                                        RPUC.lyncColor = getStatusColor(tmpreader.GetString(0), tmpreader.GetString(3), tmpreader.GetString(4));

                                        _listTitle.Add(RPUC);
                                    }
                                    catch { }
                                }));
                            }
                            catch { }
                        }

                        adCon.Close();
                        adCon.Dispose();
                    }
                    catch (Exception e)
                    {
                        StackTrace st = new StackTrace(e, true);

                        string errmess = "loadTeam: An Error was trapped in Tallbrook Operator Console."
                            + "" + "\r\n";
                        errmess = errmess + e.Source.ToString() + "" + "" + "\r\n";
                        errmess = errmess + st.GetFrame(0).GetMethod().Name + "" + "\r\n";
                        errmess = errmess + e.Message.ToString() + "" + "\r\n";
                        errmess = errmess + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString() + "";
                        errmess = errmess + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString() +
                                  "";
                        ClassGlobals.BError.report_error(errmess);
                    }
                    finally { if (adCon != null) { adCon.Dispose(); } }
                }

                // Bound inside the prefix test, so a skipped person leaves titBox without a
                // source.
                this.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(delegate()
                {
                    try
                    {
                        titBox.ItemsSource = _listTitle;
                    }
                    catch { }
                }));
            }
        }

        #endregion

        #region Providers

        /// <summary>
        /// Finds the provider for a device name: the subquery maps the name to a number in
        /// devices_table, matched against ext in DI_Medical_ptTable to read pcp_ext and pcp_name.
        /// Only Ext and Name are filled, so getStatusColor gets empty email and upn for this slot.
        /// If the subquery yields more than one number the server rejects the query and the empty
        /// entry is returned; with several patient rows the last one read wins.
        /// </summary>
        cacheAD loadDoc(string myext)
        {
            cacheAD myAD = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
                           null, "", "");

            // The query runs on the calling thread, which for Window_Loaded is the UI thread.
            using (SqlConnection Con2 = new SqlConnection(ClassData.BData.DBConnString))
            {
                try
                {
                    Con2.Open();

                    SqlCommand Cmd2 = new SqlCommand();
                    Cmd2.Connection = Con2;

                    // If no device matches, the subquery gives NULL, ext = NULL is never true and
                    // no row comes back.
                    Cmd2.CommandText = "select pcp_ext, pcp_name from DI_Medical_ptTable where ext = " +
                                       "(select number from devices_table where name=@name)";
                    Cmd2.Parameters.AddWithValue("@name", myext ?? "");

                    SqlDataReader adTableReader;

                    adTableReader = Cmd2.ExecuteReader();

                    while (adTableReader.Read())
                    {
                        try
                        {
                            // A NULL pcp_ext or pcp_name makes GetString throw; an Ext already set
                            // from that row stays, with Name left as it was.
                            myAD.Ext = adTableReader.GetString(0).ToString();
                            myAD.Name = adTableReader.GetString(1).ToString();
                        }
                        catch { }
                    }

                    Con2.Close();
                    Con2.Dispose();
                }
                catch (Exception e)
                {
                    StackTrace st = new StackTrace(e, true);

                    string errmess = "loadDoc: An Error was trapped in Tallbrook Operator Console."
                    + "" + "\r\n";
                    errmess = errmess + e.Source.ToString() + "" + "" + "\r\n";
                    errmess = errmess + st.GetFrame(0).GetMethod().Name + "" + "\r\n";
                    errmess = errmess + e.Message.ToString() + "" + "\r\n";
                    errmess = errmess + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString() + "";
                    errmess = errmess + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString() +
                              "";
                    ClassGlobals.BError.report_error(errmess);
                }
                finally { if (Con2 != null) { Con2.Dispose(); } }
            }

            // Returned on every path: the filled entry or the empty placeholder, which makes
            // Window_Loaded collapse the provider box.
            return myAD;
        }

        /// <summary>
        /// Nurse counterpart of loadDoc, reading pcn_ext and pcn_name through the same device-name
        /// lookup; the same no-match, NULL and multiple-row outcomes apply.
        /// </summary>
        cacheAD loadNurse(string myext)
        {
            cacheAD myAD = new cacheAD("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
                           null, "", "");

            using (SqlConnection Con2 = new SqlConnection(ClassData.BData.DBConnString))
            {
                try
                {
                    Con2.Open();

                    SqlCommand Cmd2 = new SqlCommand();
                    Cmd2.Connection = Con2;

                    Cmd2.CommandText = "select pcn_ext, pcn_name from DI_Medical_ptTable where ext = " +
                                       "(select number from devices_table where name=@name)";
                    Cmd2.Parameters.AddWithValue("@name", myext ?? "");

                    SqlDataReader adTableReader;

                    adTableReader = Cmd2.ExecuteReader();

                    while (adTableReader.Read())
                    {
                        try
                        {
                            // Each row read overwrites the previous one, so the last matching row
                            // decides the nurse.
                            myAD.Ext = adTableReader.GetString(0).ToString();
                            myAD.Name = adTableReader.GetString(1).ToString();
                        }
                        catch { }
                    }

                    Con2.Close();
                    Con2.Dispose();
                }
                catch (Exception e)
                {
                    StackTrace st = new StackTrace(e, true);

                    string errmess = "loadNurse: An Error was trapped in Tallbrook Operator Console."
                    + "" + "\r\n";
                    errmess = errmess + e.Source.ToString() + "" + "" + "\r\n";
                    errmess = errmess + st.GetFrame(0).GetMethod().Name + "" + "\r\n";
                    errmess = errmess + e.Message.ToString() + "" + "\r\n";
                    errmess = errmess + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString() + "";
                    errmess = errmess + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString() +
                              "";
                    ClassGlobals.BError.report_error(errmess);
                }
                finally { if (Con2 != null) { Con2.Dispose(); } }
            }

            // Empty placeholder when nothing was read, which collapses the nurse box.
            return myAD;
        }

        /// <summary>
        /// Picks one colour from two sources, the phone status from getUserStatus and the chat text
        /// from getChatDesc, in a fixed order where later tests overwrite earlier ones. Phone
        /// states tested last win over chat presence: a phone status containing "OUT" with chat
        /// text "Available" gives red, and "FORWARD" in any case beats everything and gives brown.
        /// </summary>
        Brush getStatusColor(string ext, string email, string upn)
        {
            // Fallback colour when no test below matches or a lookup throws.
            Brush myBrush = Brushes.LightGray;
            try
            {
                UserStatus myUserStatusAll = ClassGlobals.Globals.getUserStatus(ext);

                // Alternately trims trailing CR and LF three times each; "Available\r\n" becomes
                // "Available". Only trailing breaks go, so a "status\r\nnote" text keeps its note
                // and the tests below match words in either part.
                string myChatDesc = getChatDesc(ext, email, upn).TrimEnd('\r').TrimEnd('\n').TrimEnd('\r').TrimEnd('\n').TrimEnd('\r').TrimEnd('\n');
                try
                {
                    // A phone status containing "Status: IN", or an empty one, gives the light
                    // brush; Trim runs before the empty test, so a null Status throws into the
                    // inner catch and the result stays LightGray.
                    if (myUserStatusAll.Status.Trim().Contains("Status: IN") | string.IsNullOrEmpty(myUserStatusAll.Status))
                    {
                        myBrush = ClassGlobals.Globals.lightBrush;
                    }

                    // Chat words are tested case-insensitively in priority order, busy words
                    // first, then away, then available, so "Available\r\nBusy later" ends orange.
                    if ((myChatDesc.ToUpper().Contains("DND"))
                        | (myChatDesc.ToUpper().Contains("DONOTDIS"))
                        | (myChatDesc.ToUpper().Contains("BUSY"))
                        )
                    {
                        myBrush = ClassGlobals.Globals.orangeBrush;
                    }

                    else if ((myChatDesc.ToUpper().Contains("AWAY"))
                        | (myChatDesc.ToUpper().Contains("BERIGHTB")))
                    {
                        myBrush = ClassGlobals.Globals.yellowBrush;
                    }
                    else if ((myChatDesc.ToUpper().Contains("AVAIL"))
                        | (myChatDesc.ToUpper().Contains("NONE"))
                        | (myChatDesc.ToUpper().Contains("ONLINE")))
                    {
                        myBrush = ClassGlobals.Globals.greenBrush;

                        //this is for Lync
                        if (ClassGlobals.Globals.ChatType == "LYNC" && myChatDesc.ToUpper().Contains("NONE"))
                        {
                            // Under LYNC, a description containing "NONE" gets the light brush
                            // instead of green.
                            myBrush = ClassGlobals.Globals.lightBrush;
                        }
                    }

                    // Phone tests are case-sensitive apart from FORWARD and run one after another,
                    // so for a status containing both "DND" and "OUT" red wins.
                    if (myUserStatusAll.Status.Contains("AWAY"))
                    {
                        myBrush = ClassGlobals.Globals.yellowBrush;
                    }

                    if (myUserStatusAll.Status.Contains("DND"))
                    {
                        myBrush = ClassGlobals.Globals.orangeBrush;
                    }

                    if (myUserStatusAll.Status.Contains("OUT"))
                    {
                        myBrush = ClassGlobals.Globals.redBrush;
                    }

                    if (myUserStatusAll.Status.ToUpper().Contains("FORWARD"))
                    {
                        myBrush = ClassGlobals.Globals.brownBrush;

                    }
                }
                catch { }
            }
            catch { }

            return myBrush;
        }

        /// <summary>
        /// Returns the chat text for the shared ChatType: for BOC a fixed resource text when
        /// arrayHB contains the extension, otherwise empty; for LYNC status and note from getLync
        /// by email; for XMPP and GOOGLE presence and status from getXMPP, each pair joined by
        /// CR/LF. Any other ChatType, or any exception, yields an empty string, which matches none
        /// of the chat tests in getStatusColor.
        /// </summary>
        string getChatDesc(string ext, string email, string upn)
        {
            string myStatus = "";
            try
            {
                if (ClassGlobals.Globals.ChatType == "BOC"
                    && ClassGlobals.Globals.arrayHB.Contains(ext))
                {
                    // The resource text then goes through the same word tests as the other chat
                    // types.
                    myStatus = Properties.Resources.msgBOCChat;
                }

                if (ClassGlobals.Globals.ChatType == "LYNC")
                {
                    cacheLync myLync = ClassGlobals.Globals.getLync(email);
                    myStatus = myLync.Status + "\r\n" + myLync.Note;
                }

                if (ClassGlobals.Globals.ChatType == "XMPP")
                {
                    cacheXMPP myXMPP = ClassGlobals.Globals.getXMPP(ext, email, upn);
                    myStatus = myXMPP.Presence + "\r\n" + myXMPP.Status;
                }

                if (ClassGlobals.Globals.ChatType == "GOOGLE")
                {
                    cacheXMPP myXMPP = ClassGlobals.Globals.getXMPP(ext, email, upn);
                    myStatus = myXMPP.Presence + "\r\n" + myXMPP.Status;
                }
            }
            catch { }
            return myStatus;
        }

        #endregion

        #region Closing

        /// <summary>
        /// Stops the 5 s refresh when the window closes; a running DispatcherTimer keeps its Tick
        /// handler, and with it this window, referenced by the dispatcher, so the dots would
        /// otherwise keep being repainted for a closed window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                timer.Stop();
            }
            catch { }
        }

        #endregion
    }
}
