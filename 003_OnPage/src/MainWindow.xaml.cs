/*
 * A WPF window that signs in to a paging service over REST and sends one message to it. On load,
 * it fills the priority list, shows the recipient and starts sign-in on a background task. Sign-in
 * posts the user and password to "authenticate" and pulls the token and permissions out of the raw
 * response text. When the send button is clicked, the window waits for that task, builds a JSON
 * body by hand from the form, the sender and the token, and posts it to "page". It then reports
 * the result in a message box, judged by substrings of the reply.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using RestSharp;
using DR;

namespace OnPage
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set once by the constructor; user and password are sent only to authenticate, the
        /// recipient seeds the recipient box, and the sender becomes the message's "from" field.
        /// </summary>
        public string _User = "";
        public string _Password = "";
        public string _Recip = "";
        public string _From = "";
        /// <summary>
        /// Holds "Failed" until sign-in sets it, and becomes "False" when the response reports no
        /// success; the send waits for sign-in to finish and then builds its request from the
        /// value here.
        /// </summary>
        public string _Token = "Failed";
        /// <summary>
        /// Runs getToken; it stays null if loading throws before the task starts, in which case the
        /// send does not wait.
        /// </summary>
        private Task _tokenTask;
        /// <summary>
        /// Stays "None" unless the sign-in response holds a bracketed list.
        /// </summary>
        public string _Permissions = "None";
        /// <summary>
        /// The built-in address is used when the ServiceURL app setting is absent.
        /// </summary>
        public string _ServiceURL = System.Configuration.ConfigurationManager.AppSettings["ServiceURL"] ?? "https://api.onpage.com/v1";

        public MainWindow(string _user, string _password, string _recip, string _from)
        {
            InitializeComponent();
            _User = _user;
            _Password = _password;
            _Recip = _recip;
            _From = _from;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                cbPriority.Items.Add("LOW");
                cbPriority.Items.Add("HIGH");
                cbPriority.SelectedItem = "LOW";
                recipTXT.Text = _Recip;
                subjTXT.Focus();
                // Sign-in runs off the UI thread, and getToken swallows its own exceptions, so the
                // task itself does not fault.
                _tokenTask = Task.Factory.StartNew(() => getToken());
            }
            catch
            { }
        }

        private void getToken()
        {
            try
            {
                RestClient client = new RestClient(_ServiceURL);
                RestRequest request = new RestRequest("authenticate", Method.POST);
                request.AddParameter("user", _User);
                request.AddParameter("password", _Password);

                IRestResponse response = client.Execute(request);
                string content = response.Content;
                // Takes the first text between ":[" and "]" in the whole response; when there is
                // none, the permissions keep their previous value and the token is still read.
                try
                {
                    _Permissions = Dlib.GetStringInBetween(":[", "]", content.ToString())[0];
                }
                catch
                { }

                // The reply is scanned as comma-separated text, not parsed. For example, the piece
                // "success":false sets "False", and the piece "token":"abc" sets abc. A later
                // match overwrites an earlier one, and a piece naming both words is treated only
                // as success.
                foreach (string token in content.Split(','))
                {
                    try
                    {
                        if (token.Contains("success"))
                        {
                            if (!token.Contains("true"))
                            {
                                _Token = "False";
                            }
                        }
                        else if (token.Contains("token"))
                        {
                            _Token = Dlib.GetStringInBetween(":\"", "\"", token)[0];
                        }
                    }
                    catch
                    { }
                }

                // Only the token's state is logged, never its value.
                Console.WriteLine("Token: " + (_Token == "Failed" || _Token == "False" ? _Token : "received"));
                Console.WriteLine("Permissions: " + _Permissions);
            }
            catch
            { }
        }

        /// <summary>
        /// Backslashes are escaped first, so the backslashes added for quotes and control
        /// characters are not doubled again. For example, a"b becomes a\"b, and null becomes an
        /// empty string.
        /// </summary>
        private static string JsonEscape(string value)
        {
            if (value == null)
                return "";
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
        }

        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Sending Message");
            try
            {
                RestClient client = new RestClient(_ServiceURL);
                RestRequest request = new RestRequest("page", Method.POST);

                Console.WriteLine(DateTime.Now.Ticks.ToString());

                // This blocks the UI thread until sign-in is done, so _Token holds its final value
                // before it is used below.
                if (_tokenTask != null)
                    _tokenTask.Wait();

                string messageFields = "\"subject\": \"" + JsonEscape(subjTXT.Text) + "\",";
                messageFields += "\"body\": \"" + JsonEscape(msgText.Text) + "\",";
                messageFields += "\"priority\": \"" + JsonEscape(cbPriority.SelectedItem.ToString()) + "\",";
                messageFields += "\"from\": \"" + JsonEscape(_From) + "\",";
                messageFields += "\"recipients\": [\"" + JsonEscape(recipTXT.Text) + "\"]";

                string json_wrapped = "{\"token\": \"" + JsonEscape(_Token) + "\", \"message\": {" + messageFields + "}}";

                // The logged copy masks the token but is otherwise identical to the sent body.
                Console.WriteLine("{\"token\": \"***\", \"message\": {" + messageFields + "}}");

                request.AddParameter("application/json", json_wrapped, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                string content = response.Content;
                Console.WriteLine(content);

                // The non-short-circuit | checks both substrings, and either one counts as
                // success.
                if (content.Contains("\"success\":true") | content.Contains("messageId"))
                {
                    MessageBox.Show("Message Sent Successfully\r\n" + content, "MESSAGE SENT SUCCESSFULLY", MessageBoxButton.OK);
                }
                else
                {
                    MessageBox.Show("Message Send Failed\r\n" + content, "MESSAGE SEND FAILED!", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                // Any exception reaches this box, such as one raised when no priority is selected.
                MessageBox.Show("Message Send Failed\r\n" + ex.Message, "MESSAGE SEND FAILED!", MessageBoxButton.OK);
            }
        }
    }
}
