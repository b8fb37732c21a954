/*
 * Shows who is in one meet-me conference and lets the user invite directory extensions into it. A
 * DispatcherTimer calls updateconf every three seconds on the UI thread, joining conference
 * members with their active calls and binding the result to one grid. A second grid lists the
 * cached directory, which the search box filters in memory through loadExt. Invite sends a
 * directory message naming the conference number to each selected extension, and closing the
 * window stops the timer.
 */
using SydaTix.ClassData;
using SydaTix.ClassGlobals;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ConfViewer.xaml
    /// </summary>
    public partial class ConfViewer : Window
    {
        string name = "";
        string ext = "";
        string num = "";

        DispatcherTimer dpt = new DispatcherTimer();
       
        /// <summary>
        /// The name goes into the title and the number is the conference queried every poll.
        /// </summary>
        public ConfViewer(string cname, string cnum, string userext)
        {
            InitializeComponent();
            name = cname;
            num = cnum;
            ext = userext;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { if (BReg.GetKey("AlwaysOnTop") == "1") { Topmost = true; } }
            catch { }

            try
            {
                loadExt("");
                Title = Title + " - " + name;
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));

                // The handler is hooked before Start, so no tick is missed.
                dpt.Tick += dpt_Tick;
                dpt.Interval = new TimeSpan(0, 0, 3);
                dpt.Start();
                // Fetches once at once, so the grid is not empty for the first three seconds.
                updateconf();
               
            }
            catch { }
        }

        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so updateconf can set the grid directly.
        /// </summary>
        void dpt_Tick(object sender, EventArgs e)
        {
            updateconf();
        }

        void updateconf()
        {
            try
            {
                SqlConnection conn = new SqlConnection(BData.DBConnString);
                try
                {
                    conn.Open();
                    SqlCommand command = new SqlCommand();
                    command.Connection = conn;
                    // Both queries return the same six columns; the Asterisk setting only puts
                    // usernum or callerid first.
                    if (Globals.Asterisk)
                    {
                        // Members are matched to calls by channel; distinct drops duplicate join
                        // rows.
                        command.CommandText = "select distinct a.usernum, b.calleridname,b.state,b.seconds,b.callerid,a.status from meetme_table a, calls_table b where a.meetme=@num and b.channel=a.channel";
                    }
                    else
                    {
                        command.CommandText = "select distinct b.callerid, b.calleridname,b.state,b.seconds,a.usernum,a.status from meetme_table a, calls_table b where a.meetme=@num and b.channel=a.channel";
                    }
                    command.Parameters.AddWithValue("@num", num ?? "");

                    SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                    System.Data.DataTable dt = new System.Data.DataTable("HGIn");
                    dataAdapter.Fill(dt);
                    extDG.ItemsSource = dt.DefaultView;
                    conn.Close();
                }
                catch { }
                finally
                {
                    if (conn != null)
                    {
                        conn.Dispose();
                    }
                }
            }
            catch { }
        }

        private void loadExt(string tofind)
        {
            try
            {
                List<Globals.cacheExt> newresults = new List<Globals.cacheExt>();
                // An empty filter lists every cached extension by name.
                if (string.IsNullOrEmpty(tofind))
                {
                    foreach (var cext in Globals.cdExt.OrderBy(p => p.Name))
                    {
                        newresults.Add(cext);
                    }
                }
                else
                {
                    // Case-insensitive substring match on name, extension, department or title;
                    // for example "sal" matches a department "Sales". Results are sorted by name.
                    foreach (var cext in Globals.cdExt.Where(p => p.Name.ToUpper().Contains(tofind.ToUpper()) | p.Ext.ToUpper().Contains(tofind.ToUpper()) | p.Department.ToUpper().Contains(tofind.ToUpper()) | p.Title.ToUpper().Contains(tofind.ToUpper())).OrderBy(p => p.Name))
                    {
                        newresults.Add(cext);
                    }
                }
                
                allextDG.ItemsSource = newresults;
            }
            catch
            { }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Stopping the timer ends the three-second database polls after the window closes.
                dpt.Stop();
            }
            catch { }
        }

        private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Apostrophes are removed before filtering, so "O'B" searches for "OB".
                loadExt(searchBox.Text.Replace("'",""));
            }
            catch { }
        }

        private void InviteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (Globals.cacheExt i in allextDG.SelectedItems)
                {
                    // This local ext hides the field; the sender is the extension stored in the
                    // registry.
                    string ext = BReg.GetKey("Extension");
                    string extname = BReg.GetKey("ExtensionName");
                    string user = i.Ext;
                         
                    // The message carries the conference number and the inviting extension, so the
                    // receiver can identify the conference.
                    Globals.PMInsertMessage(user, user, ext, extname, "", "Time: " + DateTime.Now.ToString(), "Meet-Me Conference", "MM POS: " + num + ", MM BY: " + ext, "MEET-ME CONF - " + num, num, "", "DIRECTORY", DateTime.Now.ToString());
                   
                }
                // The notice shows after the loop whether or not any rows were selected.
                MessageBox.Show(this, "Invites have been sent to the select phones");
            }
            catch { }
        }
    }
}
