/*
 * A WPF user control that shows one call entry and offers transfer and add-participant actions for
 * it. The caller sets its string dependency properties, which all default to empty.
 * UserControl_Loaded then reads them once to fill the picture, the text fields and the enabled
 * state of both buttons. The two click handlers build tag-delimited command strings from the same
 * properties and pass them to Globals socket helpers. Every handler swallows any exception, so a
 * failing step silently leaves the display or action incomplete.
 */
using System.Windows;
using System.Windows.Controls;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for BACallsControl.xaml
    /// </summary>
    public partial class BACallsControl : UserControl
    {
        /* dependency properties */

        public static readonly DependencyProperty PlyncSource = DependencyProperty.Register("lyncSource", typeof(string), typeof(BACallsControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Sent as EXT only when a call in TALK state is transferred.
        /// </summary>
        public string lyncSource
        {
            get { return (string)GetValue(PlyncSource); }
            set { SetValue(PlyncSource, value); }
        }

        /// <summary>
        /// callSource drives the rights checks, the SEP lookup and the BA address lookup, and is
        /// the EXT for redirects and added participants.
        /// </summary>
        public static readonly DependencyProperty PcallSource = DependencyProperty.Register("callSource", typeof(string), typeof(BACallsControl), new PropertyMetadata(string.Empty));
        public string callSource
        {
            get { return (string)GetValue(PcallSource); }
            set { SetValue(PcallSource, value); }
        }

        public static readonly DependencyProperty Pcid = DependencyProperty.Register("cid", typeof (string), typeof (BACallsControl), new PropertyMetadata(string.Empty));
        public string cid
        {
            get { return (string) GetValue(Pcid); }
            set { SetValue(Pcid, value); }
        }

        public static readonly DependencyProperty Pcidname = DependencyProperty.Register("cidname", typeof (string), typeof (BACallsControl), new PropertyMetadata(string.Empty));
        public string cidname
        {
            get { return (string) GetValue(Pcidname); }
            set { SetValue(Pcidname, value); }
        }

        /// <summary>
        /// Must hold an integer, because it is converted with Convert.ToInt32 on load.
        /// </summary>
        public static readonly DependencyProperty Ptime = DependencyProperty.Register("time", typeof (string), typeof (BACallsControl), new PropertyMetadata(string.Empty));
        public string time
        {
            get { return (string) GetValue(Ptime); }
            set { SetValue(Ptime, value); }
        }

        public static readonly DependencyProperty Pchannel = DependencyProperty.Register("channel", typeof (string), typeof (BACallsControl), new PropertyMetadata(string.Empty));
        public string channel
        {
            get { return (string) GetValue(Pchannel); }
            set { SetValue(Pchannel, value); }
        }
        /// <summary>
        /// Compared exactly against "TALK" and "RING"; any other value, empty included, makes the
        /// transfer button send nothing.
        /// </summary>
        public static readonly DependencyProperty Pstate = DependencyProperty.Register("state", typeof(string), typeof(BACallsControl), new PropertyMetadata(string.Empty));
        public string state
        {
            get { return (string)GetValue(Pstate); }
            set { SetValue(Pstate, value); }
        }

        public BACallsControl ()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The properties are read only here, so values changed after the control has loaded do not
        /// refresh the display.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kept in its own try so that a failing image lookup does not stop the text fields
                // from being filled.
                Itempic.ImageSource = Globals.getCachedImageExtended(cid, cidname, false);
            }
            catch { }

            try
            {
                cidText.Text = cid;
                cidnameText.Text = cidname;
                // A non-numeric or empty time makes Convert.ToInt32 throw. cid and cidname are
                // already assigned by then, so only the time text stays unset.
                timeText.Text = DR.Dlib.timestringconv(System.Convert.ToInt32(time));
            }
            catch { }

            // If a rights check throws, the buttons keep whatever enabled state they had before.
            try
            {
                //participant button
                if (Globals.hasBARights(callSource, "PARTICIPANT"))
                { usrAddPButton.IsEnabled = true; }
                else
                { usrAddPButton.IsEnabled = false; }

                //redirect button
                if (Globals.hasBARights(callSource, "REDIRECT"))
                { usrTransferButton.IsEnabled = true; }
                else
                { usrTransferButton.IsEnabled = false; }
            }
            catch { }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }


        private void usrTransferButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looked up before the state checks, so it runs even when state matches neither
                // branch.
                string callSEP = Globals.GetSEPFromExt(callSource);

                //call talk = transfer
                if (state == "TALK")
                {
                    // Both branches send the same DIAL value, the "Extension" key read through
                    // BReg.GetKey. TALK sends TRANSFERCALL with lyncSource as EXT, while RING
                    // below sends REDIRECTCALL with callSource as EXT.
                    Globals.SendSocket("<BOC><TRANSFERCALL><CHANNEL>" + channel 
                                      + "</CHANNEL><EXT>" + lyncSource + "</EXT><DIAL>" 
                                      + ClassGlobals.BReg.GetKey("Extension") + "</DIAL><SEP>" + callSEP + "</SEP>");
                }

                //call ring = redirect
                if (state == "RING")
                {
                    Globals.SendSocket("<BOC><REDIRECTCALL><CHANNEL>" + channel 
                                      + "</CHANNEL><EXT>" + callSource + "</EXT><DIAL>" 
                                      + ClassGlobals.BReg.GetKey("Extension") + "</DIAL><SEP>" + callSEP + "</SEP>");
                }
            }
            catch { }

        }

        private void usrAddPButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This message goes through SendSocketToBA to the address that getBAIPAddress
                // returns for callSource, not through SendSocket, and carries cid as NUM.
                Globals.SendSocketToBA(Globals.getBAIPAddress(callSource), "<BOC><ADDPARTICIPANT><EXT>" + callSource + "</EXT><NUM>" + cid + "</NUM>");
            }
            catch { }
        }
    }
}
