/*
 * Shows the recent call records for the user's own extension, read from a SQL call-history table
 * into a grid. The search box and the record-count box both queue loadRecords on the thread pool,
 * and they share the last search text and the chosen count through fields. Each load takes a
 * generation number and runs under a lock, so only the newest pending request queries the
 * database. Results and the busy indicator go back to the UI through the Dispatcher. The Call
 * button dials the other party of the selected row over TAPI or the socket link, then closes the
 * window.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SydaTix.ClassGlobals;
using SydaTix.ClassData;
using System.Data.SqlClient;
using System.Threading;
using System.Reflection;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for CallHistory.xaml
    /// </summary>
    public partial class CallHistory : System.Windows.Window
    {
        /// <summary>
        /// The user's extension, read in Window_Loaded; CallButton_Click compares it with each
        /// row's Source to decide which party to dial.
        /// </summary>
        string ext = "";
        string name = "";
        string reccount = "100";
        /// <summary>
        /// Last accepted search text, kept so a change of record count reloads with the same
        /// filter.
        /// </summary>
        string searchtmp = "";
        readonly object lookupLock = new object();
        /// <summary>
        /// Raised once by every loadRecords call; a call whose own number is no longer the newest
        /// skips its query.
        /// </summary>
        int lookupGen = 0;

         public CallHistory()
        {
            InitializeComponent();
        }

         private void Window_Loaded(object sender, RoutedEventArgs e)
         {
             try { Task.Factory.StartNew(() =>
             { var version = Assembly.GetExecutingAssembly().GetName().Version;
                 GoogleApi.TrackScreen("Call History", "BOC", "Version: " + version.ToString()); }); }
             catch { }

             try
             { if (BReg.GetKey("AlwaysOnTop") == "1") { Topmost = true; } }
             catch { }

             // The name comes from the cached directory entry for that extension and is used for
             // the picture and caption below.
             try { ext = BReg.GetKey("Extension"); name = Globals.getCachedExt(ext).Name; } catch { }
             try { bkPanel.Background = Globals.themeBrush; this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize")); this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily")); } catch { }
             try
             {
                 Itempic.ImageSource = Globals.getCachedImageExtended(ext, name,false);
                 Itemtext.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                 // With an empty extension, "Sales ()" becomes "Sales " so no empty brackets show.
                 Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
             }
             catch { }

             try
             {
                 numRecsCB.Items.Clear();
                 numRecsCB.Items.Add("100");
                 numRecsCB.Items.Add("200");
                 numRecsCB.Items.Add("500");
                 numRecsCB.Items.Add("1000");
                 // Selecting "100" raises numRecsCB_SelectionChanged, which starts the first load.
                 numRecsCB.SelectedItem = "100";
             }
             catch
             { }
         }

         void loadRecords(string search)
         {
             // Example: calls 1, 2 and 3 arrive while call 1 holds the lock; call 2 then sees
             // lookupGen = 3 and skips, and only call 3 runs its query.
             int gen = Interlocked.Increment(ref lookupGen);
             this.Dispatcher.Invoke((Action)(() =>
                 {
                     setBusyControl.IsBusy = true;
                 }));
             try
             {
                 // Lookups run one at a time; a call superseded by a newer one while waiting is
                 // skipped, so the newest search and record count are always loaded.
                 lock (lookupLock)
                 {
                 if (gen == lookupGen)
                 {
                     // The extension is read again for each query; a null value becomes an empty
                     // parameter further down.
                     string extmain = BReg.GetKey("Extension");
                     SqlConnection conn = new SqlConnection(BData.DBConnString);
                     try
                     {
                         conn.Open();
                         SqlCommand command = new SqlCommand();
                         command.Connection = conn;
                         if (string.IsNullOrEmpty(search))
                         {
                             command.CommandText = "select top (@count) calldate as \"Call Date\", clid as \"Caller ID\", src as Source, dst as Destination, duration as Duration, disposition as Disposition from callhistory_table where src=@ext or dst=@ext order by calldate desc";
                         }
                         else
                         {
                             // The search text is a parameter matched anywhere inside the caller
                             // ID.
                             command.CommandText = "select top (@count) calldate as \"Call Date\", clid as \"Caller ID\", src as Source, dst as Destination, duration as Duration, disposition as Disposition from callhistory_table where (src=@ext or dst=@ext) and clid like '%' + @search + '%' order by calldate desc";
                             command.Parameters.AddWithValue("@search", search);
                         }
                         command.Parameters.AddWithValue("@count", Convert.ToInt32(reccount));
                         command.Parameters.AddWithValue("@ext", extmain ?? "");

                         SqlDataAdapter dataAdapter = new SqlDataAdapter(command);
                         System.Data.DataTable dt = new System.Data.DataTable("HGIn");
                         dataAdapter.Fill(dt);
                         ((Action)(() =>
                         {
                             // Runs on a pool thread, so the grid is bound through the Dispatcher.
                             this.Dispatcher.Invoke((Action)(() =>
                             {
                                 chDG.ItemsSource = dt.DefaultView;
                             }));
                         }))();
                         conn.Close();
                     }
                     catch { }
                     finally
                     {
                         // Disposal in finally also releases the connection when Open or Fill
                         // throws.
                         if (conn != null)
                         {
                             conn.Dispose();
                         }
                     }
                 }
                 }
             }
             catch { }

             // Only the newest request clears the busy indicator, so it stays on while a newer
             // load is still pending.
             if (gen == Thread.VolatileRead(ref lookupGen))
             this.Dispatcher.Invoke((Action)(() =>
                    {
                        setBusyControl.IsBusy = false;
                    }));
         }

         private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
         {
             try
             {
                 // One-character input is ignored; an empty box reloads unfiltered and two or more
                 // characters search.
                 if (searchBox.Text.Length > 1 | searchBox.Text.Length == 0)
                 {
                     searchtmp = searchBox.Text;
                     ThreadPool.QueueUserWorkItem((_) =>
                     {
                         this.loadRecords(searchtmp);
                     });
                 }
             }
             catch { }
         }

         private void searchclearButton_Click(object sender, RoutedEventArgs e)
         {
             try { searchBox.Text = ""; }
             catch { }
         }

         private void numRecsCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
         {
             try
             {
                 reccount = numRecsCB.SelectedItem.ToString();
                 ThreadPool.QueueUserWorkItem((_) =>
                 {
                     this.loadRecords(searchtmp);
                 });
             }
             catch { }
         }

         private void CallButton_Click(object sender, RoutedEventArgs e)
         {
             try
             {
                 // Only exactly one selected row dials.
                 if (chDG.SelectedItems.Count == 1)
                 {
                     var row = ((System.Data.DataRowView)chDG.SelectedItem).Row;
                     string source = row["Source"].ToString();
                     string destination = row["Destination"].ToString();
                     string numbercalled = "";

                     // Example: Source 101, Destination 5551234, ext 101 dials 5551234; any row
                     // where the user was not the source dials the Source.
                     if (source == ext)
                     {
                         numbercalled = destination;
                     }
                     else
                     {
                         numbercalled = source;
                     }

                     // "TAPI" dials through the telephony API; every other connection type uses
                     // the socket call.
                     if (Globals.ConnectionType == "TAPI")
                     {
                         Globals.makecall(numbercalled);
                     }
                     else
                     {
                         Globals.SocketmakeCall(numbercalled);
                     }
                     Close();
                 }
             }
             catch { }
         }
    }
}
