/*
 * Edits which extensions belong to one named group in a window. The extDG grid lists the group's
 * current members, read from customphonebook_table. The allextDG grid lists the in-memory
 * directory Globals.cdExt, filtered by the search box. On load the group is classed as LOCAL or
 * GLOBAL, and that class picks the query and the Globals insert and remove calls that every later
 * add or delete uses. Each change is written to the database through Globals, copied into the
 * Globals.cdGroup cache, and followed by a fresh query of extDG.
 */
using SydaTix.ClassData;
using SydaTix.ClassGlobals;
using SydaTix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SydaTix
{
    public partial class ExtensionGroupModify : Window
    {
        private string name = "";
        /// <summary>
        /// Defaults to LOCAL. If the group matches neither check in Window_Loaded, it stays LOCAL
        /// and no member list is loaded.
        /// </summary>
        private string grouptype = "LOCAL";
        /// <summary>
        /// Read once when the window is created. A LOCAL group shows only rows whose localuser
        /// equals this value.
        /// </summary>
        private string ext = BReg.GetKey("Extension");

        public ExtensionGroupModify(string cname)
        {
            InitializeComponent();
            name = cname;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs on a worker task and is not awaited, so the tracking call does not hold up
                // the window load.
                System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("EG Modify", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()));
            }
            catch { }

            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch { }

            try
            {
                this.Title = this.Title + " - " + name;

                if (Globals.IsCustomLocalMine(name))
                {
                    grouptype = "LOCAL";
                    loadLocal();
                }

                // Tested after the local check, so a name that passes both ends up GLOBAL, with
                // the global member list loaded last.
                if (Globals.IsCustomGlobal(name))
                {
                    grouptype = "GLOBAL";
                    loadGlobal();
                }

                // An empty filter lists the whole cached directory, sorted by Name.
                loadExt("");

                // The font settings come last. If the stored size does not convert, the catch
                // skips only these two lines, because both grids are already filled.
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new System.Windows.Media.FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch { }
        }

        /// <summary>
        /// Fills extDG with the rows for this group and the current user's extension, sorted by
        /// ext. DelButton_Click reads the column back through the alias Extension.
        /// </summary>
        private void loadLocal()
        {
            var connection = new System.Data.SqlClient.SqlConnection(BData.DBConnString);
            try
            {
                connection.Open();

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.Connection = connection;
                cmd.CommandText = "select ext as Extension from customphonebook_table where location=@location and localuser=@localuser order by ext";
                cmd.Parameters.AddWithValue("@location", name ?? "");
                // A null stored extension is sent as an empty string, not as a null parameter
                // value.
                cmd.Parameters.AddWithValue("@localuser", (object)ext ?? "");

                System.Data.SqlClient.SqlDataAdapter sqladapter = new System.Data.SqlClient.SqlDataAdapter(cmd);
                System.Data.DataTable messages = new System.Data.DataTable("HGIn");
                sqladapter.Fill(messages);

                extDG.ItemsSource = messages.DefaultView;

                connection.Close();
            }
            catch { }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Works like loadLocal but has no localuser filter, so every row with this location is
        /// listed.
        /// </summary>
        private void loadGlobal()
        {
            var connection = new System.Data.SqlClient.SqlConnection(BData.DBConnString);
            try
            {
                connection.Open();

                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
                cmd.Connection = connection;
                cmd.CommandText = "select ext as Extension from customphonebook_table where location=@location order by ext";
                cmd.Parameters.AddWithValue("@location", name ?? "");

                System.Data.SqlClient.SqlDataAdapter sqladapter = new System.Data.SqlClient.SqlDataAdapter(cmd);
                System.Data.DataTable messages = new System.Data.DataTable("HGIn");
                sqladapter.Fill(messages);

                extDG.ItemsSource = messages.DefaultView;

                connection.Close();
            }
            catch { }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Rebuilds the allextDG list from Globals.cdExt. A non-empty tofind keeps entries whose
        /// Name, Ext, Department or Title contains it, ignoring case; for example, "sal" matches a
        /// Department of "Sales". Results are always ordered by Name.
        /// </summary>
        private void loadExt(string tofind)
        {
            try
            {
                List<Globals.cacheExt> tmpcExt = new List<Globals.cacheExt>();

                if (string.IsNullOrEmpty(tofind))
                {
                    foreach (var item in Globals.cdExt.OrderBy(p => p.Name))
                    {
                        tmpcExt.Add(item);
                    }
                }
                else
                {
                    // The non-short-circuit | evaluates all four Contains calls for each entry. If
                    // one throws, the catch leaves the previous allextDG list in place.
                    foreach (var item in Globals.cdExt.Where(p => p.Name.ToUpper().Contains(tofind.ToUpper()) | p.Ext.ToUpper().Contains(tofind.ToUpper()) | p.Department.ToUpper().Contains(tofind.ToUpper()) | p.Title.ToUpper().Contains(tofind.ToUpper())).OrderBy(p => p.Name))
                    {
                        tmpcExt.Add(item);
                    }
                }

                allextDG.ItemsSource = tmpcExt;
            }
            catch { }
        }

        private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Apostrophes are removed before filtering, so typing O'Brien searches for OBrien.
                loadExt(searchBox.Text.Replace("'", ""));
            }
            catch { }
        }

        private void DelButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When every member is selected, or the group is empty and nothing is selected (0
                // equals 0), the action becomes deleting the whole group. Otherwise only the
                // selected rows are removed.
                if (extDG.Items.Count != extDG.SelectedItems.Count)
                {
                    try
                    {
                    foreach (System.Data.DataRowView item in extDG.SelectedItems)
                    {
                        System.Data.DataRow row = item.Row;
                        string tmp = row["Extension"].ToString();

                        if (grouptype == "LOCAL")
                        {
                            Globals.RemoveLocalExt(tmp, name);
                            Globals.cdGroup.RemoveAll(item1 => item1.Location == name && item1.LocationType == "LOCAL" && item1.Ext == tmp);
                        }
                        else
                        {
                            Globals.RemoveGlobalExt(tmp, name);
                            Globals.cdGroup.RemoveAll(item1 => item1.Location == name && item1.LocationType == "GLOBAL" && item1.Ext == tmp);
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // An error stops the loop at that row, and rows already removed stay
                        // removed.
                        System.Windows.MessageBox.Show(this, ex.Message);
                    }
                    
                    // The reload runs even after an error, so extDG shows what the database now
                    // holds.
                    if (grouptype == "LOCAL")
                    {
                        loadLocal();
                    }
                    else
                    {
                        loadGlobal();
                    }
                }
                else
                {
                    if (System.Windows.MessageBox.Show(this, SydaTix.Properties.Resources.lblEGModiftyDelete, SydaTix.Properties.Resources.lblConfirmDelete, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        Globals.deleteLocal(name);
                        try
                        {
                            // Drops every cached row for this group under the current grouptype,
                            // whichever extension it holds.
                            Globals.cdGroup.RemoveAll(item1 => item1.Location == name && item1.LocationType == grouptype);
                        }
                        catch { }
                        this.Close();
                    }
                }
            }
            catch { }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each selected directory entry is inserted into the database and added to
                // cdGroup, and extDG is queried again after every single item. An exception on one
                // entry stops the remaining ones, with no message shown.
                foreach (Globals.cacheExt item in allextDG.SelectedItems)
                {
                    if (grouptype == "LOCAL")
                    {
                        Globals.InsertLocalExt(item.Ext, name);
                        Globals.cdGroup.Add(new Globals.cacheGroup(item.Ext, name, grouptype));
                        loadLocal();
                    }
                    else
                    {
                        Globals.InsertGlobalExt(item.Ext, name);
                        Globals.cdGroup.Add(new Globals.cacheGroup(item.Ext, name, grouptype));
                        loadGlobal();
                    }
                }
            }
            catch { }
        }
    }
}
