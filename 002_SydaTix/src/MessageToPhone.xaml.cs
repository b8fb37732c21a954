using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for MessageToPhone.xaml. Sends a text message to one extension's phone,
    /// or to every member of a group, through Globals.PMInsertMessage.
    /// </summary>
    public partial class MessageToPhone : Window
    {
        string ext, name, MyExt, MyName;
        bool isGroup;
        /// <summary>
        /// Group members as "ext,name" entries; only used when isGroup is true.
        /// </summary>
        List<string> members;

        /// <summary>
        /// For a group, ext is empty and name is the group name. msg pre-fills the message box.
        /// </summary>
        public MessageToPhone(string cext, string cname, string cmyext, string cmyname, string cmsg, bool cgroup, List<string> cmembers)
        {
            InitializeComponent();

            ext = cext;
            name = cname;
            MyExt = cmyext;
            MyName = cmyname;
            isGroup = cgroup;
            members = cmembers;
            msgText.Text = cmsg;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Message To Phone", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
            catch { }
            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch
            { }

            try
            {
                bkPanel.Background = Globals.themeBrush;

                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch
            { }

            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                msgText.Watermark = Properties.Resources.lblMessageToSend;

                if (isGroup)
                {
                    Itemtext.Text = Properties.Resources.lblMsgForGroup + ": " + name;
                }
                else
                {
                    Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
                    Itempic.ImageSource = Globals.getCachedImageExtended(ext, name, false);
                }
                msgText.Focus();
            }
            catch
            { }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(msgText.Text.Trim()))
                {
                    MessageBox.Show(this, Properties.Resources.lblMessageMissing);
                    return;
                }
                if (MessageBox.Show(this, Properties.Resources.lblMessageToPhone, Properties.Resources.lblConfirm, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }

                if (isGroup)
                {
                    // Each member is an "ext,name" entry; the message goes to every member phone.
                    foreach (string member in members)
                    {
                        string[] parts = member.Split(new char[] { ',' }, 2);
                        sendMessage(parts[0], parts.Length > 1 ? parts[1] : "");
                    }
                }
                else
                {
                    sendMessage(ext, name);
                }

                this.Close();
            }
            catch
            { }
        }

        /// <summary>
        /// Same layout as the forward notice of ForwardPhone: subject, text, then the sender.
        /// </summary>
        void sendMessage(string toExt, string toName)
        {
            Globals.PMInsertMessage(toExt, toName, MyExt, MyName, "", "Message", msgText.Text, "From: " + MyName + "(" + MyExt + ")", "", "", "", "BOCFORWARD");
        }
    }
}
