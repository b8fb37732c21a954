/*
 * Shows one received message in a window and sends a typed reply back to its sender. The
 * constructor stores the sender, display name and body, sets the SDK base URL from stored settings
 * and logs in. Window_Loaded puts the name in the title and the body on screen. sendButton_Click
 * sends bodyText to the stored sender and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TT.Win.SDK.Api;
using TT.Win.SDK.Model;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for TTMessage.xaml
    /// </summary>
    public partial class TTMessage : Window
    {
        string csender = "";
        string displayname = "";
        string body = "";
        TT.Win.SDK.Model.LoginReplyData loginReplyData;
        public TTMessage(string _sender, string _displayname, string _body)
        {
            InitializeComponent();
            csender = _sender; 
            displayname = _displayname;
            body = _body;
               TT.Win.SDK.Global.API_Base_Url = ClassGlobals.BReg.GetKey("TigerTextURL");
               loginReplyData = TT.Win.SDK.Api.Authentication.Login(ClassGlobals.BReg.GetKey("TigerTextUser"), ClassGlobals.Globals.base64Decode(ClassGlobals.BReg.GetKey("TigerTextPassword")), "1.0", ClassGlobals.BReg.GetKey("ExtensionName") + " Bot", "");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Tracking runs on a background task, so showing the window does not wait for it, and
            // this catch only covers starting the task.
            try { System.Threading.Tasks.Task.Factory.StartNew(() => { Version vt = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; GoogleApi.TrackScreen("Tiger Text Message", "BOC", "Version: " + vt.ToString()); }); } catch { }
            try {
                Title = Title + " - " + displayname;
                msgText.Text = body;
                bodyText.Focus();
            } catch { }
        }

        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty reply gets a prompt and the window stays open; if sending throws, the
                // error is shown and the window also stays open.
                if (!string.IsNullOrEmpty(bodyText.Text))
                {
                    TT.Win.SDK.Api.Message.SendMessage(bodyText.Text, csender, null);
                    Close();
                }
                else
                {
                    MessageBox.Show("Please type a body first.");
                }
            } catch (Exception ex) { MessageBox.Show(ex.Message); }
        }
    }
}
