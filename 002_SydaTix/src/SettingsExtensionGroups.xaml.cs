/*
 * Manages extension groups stored in tapilocations_table, where each row gives a group name with a
 * starting and ending extension. Loading runs on a background task. It queries the table into a
 * DataTable and passes the table's view to the grid through the Dispatcher, with a busy indicator
 * shown during the work. The add and remove handlers build SQL text with quotes doubled by
 * SqlEscape, run it through the global script runner, and then start a fresh load so the grid
 * matches the table. The remove handlers depend on the column aliases chosen by the load query.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for SettingsExtensionGroups.xaml
    /// </summary>
    public partial class SettingsExtensionGroups : Window
    {
        public SettingsExtensionGroups()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loading is moved off the UI thread, so loadEG sends every control access back through
        /// the Dispatcher.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                loadEG();
            });
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, so O'Neil becomes
        /// O''Neil; null becomes an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        private void loadEG()
        {
            try
            {
                // Any failure while showing the busy indicator is swallowed, so the query still
                // runs.
                this.Dispatcher.Invoke(() =>
                {
                    this.setBusyControl.IsBusy = true;
                });
            }
            catch { }
            using (var sqlConn = new System.Data.SqlClient.SqlConnection(ClassData.BData.DBConnString))
            {
                try
                {
                    sqlConn.Open();

                    // The aliases become the grid's column headers and are also the keys the
                    // remove handlers read from each DataRowView, so renaming one here means
                    // changing them there too.
                    System.Data.SqlClient.SqlDataAdapter da =
                    new System.Data.SqlClient.SqlDataAdapter(new System.Data.SqlClient.SqlCommand
                    {
                        Connection = sqlConn,
                        CommandText = "select location as \"Extension Group Name\", startnum as \"Starting Extension\", endnum as \"Ending Extension\" from tapilocations_table order by location, startnum"
                    });

                    System.Data.DataTable dt = new System.Data.DataTable("HGIn");
                    da.Fill(dt);
                    // The DataTable is filled off the UI thread; only binding its view to the grid
                    // runs on the Dispatcher.
                    this.Dispatcher.Invoke(() =>
                    {
                        this.extDG.ItemsSource = dt.DefaultView;
                    });
                    sqlConn.Close();
                }
                catch (Exception ex)
                {
                    // A failed open or query shows the error and then still falls through to clear
                    // the busy indicator below.
                    this.Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show("Unable to load extension groups: " + ex.Message);
                    });
                }
                finally
                {
                    if (sqlConn != null)
                    {
                        sqlConn.Dispose();
                    }
                }
            }
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.setBusyControl.IsBusy = false;
                });
            }
            catch { }
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            // All three fields must be non-empty; start and end are inserted as quoted text with
            // no numeric or ordering check.
            if (string.IsNullOrEmpty(this.setName.Text) == false && string.IsNullOrEmpty(this.setStart.Text) == false && string.IsNullOrEmpty(this.setEnd.Text) == false)
            {
                ClassGlobals.Globals.RunSQLScript("insert into tapilocations_table(location, startnum, endnum) values ('" + SqlEscape(this.setName.Text) + "','" + SqlEscape(this.setStart.Text) + "','" + SqlEscape(this.setEnd.Text) + "')", false);
                // The fields are cleared right after the insert, before the background reload
                // finishes.
                this.setName.Text = ""; this.setStart.Text = ""; this.setEnd.Text = "";
                Task.Factory.StartNew(() =>
                {
                    loadEG();
                });
            }
            else
            {
                MessageBox.Show("Please fill out all of the required fields first");
            }
        }

        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.extDG.SelectedItems.Count > 0)
                {
                    if (MessageBox.Show("Delete these " + this.extDG.SelectedItems.Count.ToString() + " items?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        foreach (var SelData in this.extDG.SelectedItems)
                        {
                            System.Data.DataRow SelectedRow = ((System.Data.DataRowView)SelData).Row;
                            string inNamegroup = SelectedRow["Extension Group Name"].ToString();
                            string inNamestart = SelectedRow["Starting Extension"].ToString();
                            string inNameend = SelectedRow["Ending Extension"].ToString();
                            // Matching on name, start and end removes every row holding those
                            // three values, so duplicate rows are deleted together.
                            ClassGlobals.Globals.RunSQLScript("delete from tapilocations_table where location='" + SqlEscape(inNamegroup) + "' and startnum='" + SqlEscape(inNamestart) + "' and endnum='" + SqlEscape(inNameend) + "'", false);
                        }
                        // A single reload runs after the whole loop rather than one per row.
                        Task.Factory.StartNew(() =>
                        {
                            loadEG();
                        });
                    }
                }
            }
            catch { }
        }

        private void removeAllButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.extDG.SelectedItems.Count > 0)
                {
                    // The count shown is the number of selected rows, which can be larger than the
                    // number of distinct groups deleted.
                    if (MessageBox.Show("Delete these " + this.extDG.SelectedItems.Count.ToString() + " Groups?", "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        foreach (var SelData in this.extDG.SelectedItems)
                        {
                            System.Data.DataRow SelectedRow = ((System.Data.DataRowView)SelData).Row;
                            string inNamegroup = SelectedRow["Extension Group Name"].ToString();
                            // Deletes every range in the selected row's group, not just that row;
                            // if two selected rows share a group, the second delete finds nothing
                            // left.
                            ClassGlobals.Globals.RunSQLScript("delete from tapilocations_table where location='" + SqlEscape(inNamegroup) + "'", false);
                        }
                        Task.Factory.StartNew(() =>
                        {
                            loadEG();
                        });
                    }
                }
            }
            catch { }
        }
    }
}
