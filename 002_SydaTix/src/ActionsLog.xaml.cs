/*
 * Shows up to the 200 most recent logged actions for an extension in a grid, newest first. The
 * constructor stores the extension and name that the header uses. On load the window reports the
 * screen view, applies the always-on-top, theme and font settings, centres itself, draws the
 * header and queries the log. Errors in each step are swallowed, so the window opens even when the
 * settings or the database are unavailable.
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
    public partial class ActionsLog : System.Windows.Window
    {
        string ext;
        string name;

        /// <summary>
        /// cext and cname only feed the header picture and label; the log query takes its extension
        /// from the registry.
        /// </summary>
        public ActionsLog(string cext, string cname)
        {
            InitializeComponent();
            ext = cext;
            name = cname;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { Task.Factory.StartNew(() => { Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version; GoogleApi.TrackScreen("Actions Log", "BOC", "Version: " + ver.ToString()); }); }
            catch { }

            try { if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1") { Topmost = true; } }
            catch { }

            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new System.Windows.Media.FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch { }

            try
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // For name "Front Desk" and ext "105" the label reads "Front Desk (105)"; with
                // both empty it reduces to a single space.
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
            }
            catch { }

            // Called outside any try block here, but loadRecords catches its own errors.
            loadRecords();
        }

        private void loadRecords()
        {
            using (SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString))
            {
                try
                {
                    conn.Open();
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = "select top 200 ext as Extension, name as Name, actiondate as \"Action Date\", action as Action, actiontype as \"Action Type\" from actionslog_table where ext=@ext order by actiondate desc";
                    // The filter uses the stored Extension registry key, falling back to an empty
                    // string when it is null.
                    cmd.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? "");
                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable("HGIn");
                    da.Fill(dt);

                    // Assigned directly because Window_Loaded and this method run on the UI
                    // thread.
                    chDG.ItemsSource = dt.DefaultView;

                    conn.Close();
                }
                catch { }
            }
        }
    }
}
