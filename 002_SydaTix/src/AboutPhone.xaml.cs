/*
 * Shows an information window for the current phone. On load it reports the screen view in the
 * background, applies the always-on-top, theme and font settings, and shows the extension's
 * picture and label in the header. It then fills a grid from the database and sets a model
 * description based on the connection mode. Each step has its own try block, so a failing step
 * does not stop the later ones. The extension and name are kept in fields because the header, the
 * grid query and the picture lookup all use them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Reflection;
using System.Data;
using Telerik.Windows.Controls;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace SydaTix
{
    public partial class AboutPhone : System.Windows.Window
    {
        /// <summary>
        /// Both start empty, so the header and the Asterisk query still run if the registry or
        /// cache lookup in Window_Loaded fails.
        /// </summary>
        string ext = "";
        string name = "";

        public AboutPhone()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The tracking call runs on a separate task, so the window does not wait on it; the
            // catch only covers starting that task.
            try { Task.Factory.StartNew(() => { Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; GoogleApi.TrackScreen("About Phone", "BOC", "Version: " + ver.ToString()); }); }
            catch { }

            try { if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1") { Topmost = true; } }
            catch { }

            try
            {
                ext = ClassGlobals.BReg.GetKey("Extension");
                // If the cached lookup throws, name stays empty while ext keeps the registry
                // value.
                name = ClassGlobals.Globals.getCachedExt(ext).Name;
            }
            catch { }

            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                // A font size that cannot be converted throws here and skips the font family line,
                // but the background is already set.
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new System.Windows.Media.FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch { }

            try
            {
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // With name "Reception" and ext "201" this shows "Reception (201)"; with an empty
                // ext it becomes "Reception " because the empty parentheses are removed.
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
            }
            catch { }

            try
            {
                if (ClassGlobals.Globals.Asterisk)
                {
                    // The grid is loaded in both modes, and the choice of table happens inside
                    // loadlines.
                    loadlines();

                    txtPhoneModelInfo.Text = "Standard SIP Phone for Asterisk";
                }
                else
                {
                    loadlines();
                    if (ClassGlobals.Globals.ConnectionType == "TAPI")
                    {
                        txtPhoneModelInfo.Text = phoneinfo();
                    }
                    else
                    {
                        txtPhoneModelInfo.Text = "Phone Model Info not Available in Sockets Mode";
                    }
                }
            }
            catch { }
        }

        void loadlines()
        {
            // Runs a different query per mode and binds the result to chDG. Any error is
            // swallowed, so the grid keeps its previous contents.
            using (SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString))
            {
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;

                    if (ClassGlobals.Globals.Asterisk)
                    {
                        cmd.CommandText = "select ext, name, ipaddr, httpd, reg from registeredphones_table where ext=@ext";
                        cmd.Parameters.AddWithValue("@ext", ext ?? "");
                    }
                    else
                    {
                        cmd.CommandText = "select address as Address, ext as Extension, primaryext as \"Primary Extension\" from sharedlines_table where address=@address";
                        // In non-Asterisk mode, shared lines are matched by the MyPhone registry
                        // key rather than the extension.
                        cmd.Parameters.AddWithValue("@address", ClassGlobals.BReg.GetKey("MyPhone") ?? "");
                    }
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable("HGIn");
                    da.Fill(dt);

                    this.Dispatcher.Invoke(new Action(() => { this.chDG.ItemsSource = dt.DefaultView; }));

                    conn.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the description from every TAPI phone whose name contains the MyPhone key,
        /// ignoring case. Each match adds three lines, and several matches are joined together. It
        /// returns an empty string when nothing matches or when reading MyPhone throws.
        /// </summary>
        string phoneinfo()
        {
            string allinfo = "";
            try
            {
                foreach (JulMar.Atapi.TapiPhone phone in ClassGlobals.Globals.tapiManager.Phones)
                {
                    if (phone.Name.ToUpper().Contains(ClassGlobals.BReg.GetKey("MyPhone").ToUpper()))
                    {
                        allinfo = allinfo + phone.Capabilities.PhoneInfo + "\r\n";
                        allinfo = allinfo + phone.Capabilities.PhoneName + "\r\n";
                        allinfo = allinfo + phone.Capabilities.ProviderInfo + "\r\n";
                    }
                }
            }
            catch { }
            return allinfo;
        }
    }
}
