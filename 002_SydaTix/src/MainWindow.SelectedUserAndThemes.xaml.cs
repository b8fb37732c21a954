/*
 * Builds a per-day call count chart, saves and applies color themes, shows desktop alerts, fills
 * the call detail grid, fills the selected user's details panel, runs an extended address book
 * search, and switches between simple and advanced layouts. Settings are read and written through
 * BReg keys, database work opens a SqlConnection on BData.DBConnString, and errors go to BError.
 * Database work for the call grid and the extended search runs on Task.Factory threads, and the
 * results reach controls through Dispatcher.BeginInvoke, because WPF controls may only be changed
 * on the UI thread. The extended search fills the shared fndExtGuids list under a lock and then
 * filters the cached global address book against that list while still holding the lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using SydaTix.ClassData;
using SydaTix.ClassGlobals;
using SydaTix.Properties;
using Microsoft.Xrm.Sdk;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Point = System.Windows.Point;
using Process = System.Diagnostics.Process;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Window = System.Windows.Window;

using System.Security;
using System.Security.Cryptography;

using ChartSmartLabelsStrategy = Telerik.Windows.Controls.ChartView.ChartSmartLabelsStrategy;
using CategoricalAxis = Telerik.Windows.Controls.ChartView.CategoricalAxis;
using CategoricalDataPoint = Telerik.Charting.CategoricalDataPoint;
using BarSeries = Telerik.Windows.Controls.ChartView.BarSeries;
using CartesianSeries = Telerik.Windows.Controls.ChartView.CartesianSeries;
using ChartSelectionMode = Telerik.Windows.Controls.ChartView.ChartSelectionMode;
using LinearAxis = Telerik.Windows.Controls.ChartView.LinearAxis;
using RadCartesianChart = Telerik.Windows.Controls.RadCartesianChart;
using RadDesktopAlert = Telerik.Windows.Controls.RadDesktopAlert;

using System.ComponentModel;
using System.IO;


using DataTable = System.Data.DataTable;
using System.Windows.Threading;

namespace SydaTix
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Creates a new chart on each call and always returns it, even after an error. Each result
        /// row becomes one bar labelled "month/day", so a row with month 3, day 7 and count 12
        /// gives a bar "3/7" of height 12. Errors in the query block are logged by the inner catch.
        /// Errors while setting up the chart are logged by the outer catch.
        /// </summary>
        private RadCartesianChart getLast30Chart()
        {
            var mychart = new RadCartesianChart();
            try
            {
                // The stored extension may carry a "sip:" prefix, which is removed so "sip:1001"
                // becomes "1001" before it is used as the query parameter.
                string cext = BReg.GetKey("Extension").Replace("sip:", "");

                mychart.Height = 250;
                mychart.HorizontalAxis = new CategoricalAxis();
                mychart.HorizontalAxis.Title = "Date";
                mychart.VerticalAxis = new LinearAxis();
                mychart.VerticalAxis.Title = "Calls (Last 30 Days)";

                // Smart labels let the chart move bar value labels so they do not overlap when
                // many narrow bars sit side by side.
                var _s = new ChartSmartLabelsStrategy();
                mychart.SmartLabelsStrategy = _s;

                var barSeries = new BarSeries();
                barSeries.ShowLabels = true;
                barSeries.Foreground = Brushes.DodgerBlue;
                barSeries.BorderBrush = Brushes.Black;
                barSeries.BorderThickness = new Thickness(1);

                using (var conn = new SqlConnection(BData.DBConnString))

                    try
                    {
                        conn.Open();
                        var comm = new SqlCommand();
                        comm.Connection = conn;


                        // Rows are grouped by calendar day and ordered by year, month and day, so
                        // the bars run in date order even across a year end. The label itself has
                        // no year. getdate()-31 is measured from the server's current time,
                        // including time of day. A day with no matching calls returns no row, so
                        // it has no bar at all rather than a zero bar.
                        comm.CommandText = "select year(calldate) as year, " +
                                           " month(calldate) as month, " +
                                           " day(calldate) as day, " +
                                           " count(*) as cnt " +
                                           " from callhistory_table " +
                                           " where (src = @ext or dst = @ext) " +
                                           " and calldate > getdate()-31 " +
                                           " group by " +
                                           " year(calldate), " +
                                           " month(calldate), " +
                                           " day(calldate) " +
                                           " order by " +
                                           " year(calldate), " +
                                           " month(calldate), " +
                                           " day(calldate)";
                        // The extension goes in as a parameter and is matched against both source
                        // and destination, so calls made and calls received are both counted.
                        comm.Parameters.AddWithValue("@ext", cext);

                        SqlDataReader reader = null;
                        reader = comm.ExecuteReader();

                        while (reader.Read())
                        {
                            // GetInt32 needs int columns, and SQL Server's YEAR, MONTH, DAY and
                            // COUNT(*) all return int. The DateTime is rebuilt only to format the
                            // label.
                            DateTime mydate = new DateTime(reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2));
                            string x = mydate.Month.ToString() + "/" + mydate.Day.ToString();
                            var dataPoint = new CategoricalDataPoint();
                            dataPoint.Category = x;
                            dataPoint.Value = reader.GetInt32(3);
                            barSeries.DataPoints.Add(dataPoint);
                        }

                        conn.Close();
                    }
                    catch (Exception exc)
                    {
                        // Passing true captures file and line information where symbols exist.
                        // Frame 0 is the frame where the exception was thrown, and its method
                        // name, line and column go into the logged text.
                        var st = new System.Diagnostics.StackTrace(exc, true);

                        var err = "getLast30Chart: An Error was trapped in Sample Telecom Operator Console." +
                                  "\r\n" + exc.Source.ToString() +
                                  "\r\n" + exc.Source.ToString() +
                                  "\r\n";

                        err += st.GetFrame(0).GetMethod().Name + "\r\n" +
                               exc.Message.ToString() + "\r\n";


                        err += "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();

                        err += "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();
                           
                        BError.report_error(err);
                    }
                    finally
                    {
                        if (conn != null)
                        {
                            conn.Dispose();
                        }
                    }

                // The series is attached after the database block, so a failed query still leaves
                // an empty series on the chart that is returned.
                mychart.Series.Add(barSeries);
            }
            catch (Exception eg)
            {
                var st = new System.Diagnostics.StackTrace(eg, true);
                var errg = "getLast30Chart: An Error was trapped in Sample Telecom Operator Console." +
                          "\r\n" + eg.Source.ToString() +
                          "\r\n" + eg.Source.ToString() +
                          "\r\n";

                errg += st.GetFrame(0).GetMethod().Name + "\r\n" +
                       eg.Message.ToString() + "\r\n";

                errg += "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();

                errg += "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();

                BError.report_error(errg);
            }
            return mychart;
        }


        /// <summary>
        /// Every LT handler follows the same pattern. It stores a color string under
        /// DefaultColorTheme, stores "Office 2016 Light" under Theme, and then calls setTheme. The
        /// keys are written first, so anything that runs during setTheme and reads BReg sees the
        /// new choice. Errors are swallowed, so a failed write leaves the current look unchanged
        /// and gives no message.
        /// </summary>
        private void LT1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This value uses the eight-digit #AARRGGBB form, while the other handlers use
                // six-digit #RRGGBB strings. WPF color parsing accepts both forms.
                BReg.SetKey("DefaultColorTheme", "#FF212121");

                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same steps as LT1_Click, with a different DefaultColorTheme value.
        /// </summary>
        private void LT2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#2196F3");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }


        private void LT3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#6200EA");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#C51162");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }


        private void LT5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#304FFE");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT6_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#00C853");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT7_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#64DD17");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT8_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#FFD600");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT9_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#FFAB00");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT10_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#FF6D00");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT11_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#DD2C00");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT12_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#3E2723");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT13_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#424242");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT14_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#37474F");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        private void LT15_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BReg.SetKey("DefaultColorTheme", "#009688");
                BReg.SetKey("Theme", "Office 2016 Light");
                setTheme("Office 2016");
            }
            catch
            {
            }
        }

        /// <summary>
        /// The theme argument is only written to the console. The visible change comes from
        /// setColorTheme, and any exception it throws is swallowed here.
        /// </summary>
        private void setTheme(string theme)
        {
            try
            {
                Console.WriteLine(theme);
                setColorTheme();
            }
            catch
            {
            }
        }


        /// <summary>
        /// Does nothing unless ShowDesktopNotifications is exactly "1"; any other value, including
        /// a missing key, skips the alert. _h is the header, _c the content and _d the value given
        /// to ShowDuration. The background task only posts work to the dispatcher, so the caller
        /// returns at once. The alert control is created and shown on the UI thread.
        /// </summary>
        private void showDTAlert(string _h, string _c, int _d)
        {
            try
            {
                if (BReg.GetKey("ShowDesktopNotifications") == "1")
                {
                    Task.Factory.StartNew(() =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // RadDesktopAlert is a WPF control, so it is created inside the
                            // dispatcher callback and not on the task's thread.
                            var _da = new RadDesktopAlert();
                            _da.Header = _h;
                            _da.Content = _c;

                            var _i = new Image();

                            _i.Source = mainIcon;
                            _da.Background = Brushes.Black;
                            _da.IconMargin = new Thickness(10);
                            _da.IconColumnWidth = 64;
                            _da.Icon = _i;
                            _da.ShowDuration = _d;
                            _da.VerticalContentAlignment = VerticalAlignment.Top;
                            
                            // manager is the shared alert manager. AlertsDistance sets the gap
                            // between alerts when several are on screen at once.
                            manager.AlertsDistance = 5;
                            manager.ShowAlert(_da, true);
                        }));
                    });
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts a fixed external configuration program with the "-t" argument, only if the file
        /// exists at that path. A missing file does nothing, and launch errors are swallowed.
        /// </summary>
        private void ribTSPSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (File.Exists(@"C:\Program Files\Cisco\bin\CiscoConfig.exe"))
                {
                    Process.Start(@"C:\Program Files\Cisco\bin\CiscoConfig.exe", "-t");
                }
            }
            catch { }
        }

        /// <summary>
        /// Reloads the call detail grid when the row count selection changes. If SelectedItem is
        /// null or not a ComboBoxItem, the cast throws, reccount keeps "50" and IsBusy is not set,
        /// but the reload still runs. The SelectedItem is read before the task starts because the
        /// combo box can only be read on the UI thread.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var reccount = "50";
            try
            {
                reccount = ((ComboBoxItem)cdrCountCombo.SelectedItem).Content.ToString();
                gvCDR.IsBusy = true;
            }
            catch { }

            Task.Factory.StartNew(() =>
            {
                // tosearch is empty here, so the branch that uses only the extension builds the
                // command text.
                var tosearch = "";
                var cext = BReg.GetKey("Extension");
                using (var conn = new SqlConnection(BData.DBConnString))
                {
                    try
                    {
                        conn.Open();
                        var comm = new SqlCommand();
                        comm.Connection = conn;
                        if (string.IsNullOrEmpty(tosearch))
                        {
                            // Returns the newest @reccount calls where the extension is source or
                            // destination. The columns are aliased to readable names such as "Call
                            // Date", which a grid that creates its columns automatically uses as
                            // headers.
                            comm.CommandText = "select top (@reccount)" +
                                               " calldate as \"Call Date\", clid as \"Caller ID\", src as Source, dst as Destination, duration as Duration, disposition as Disposition from callhistory_table where src=@ext or dst=@ext order by calldate desc";
                        }
                        else
                        {
                            comm.CommandText = "select top (@reccount)" +
                                               " calldate as \"Call Date\", clid as \"Caller ID\", src as Source, dst as Destination, duration as Duration, disposition as Disposition from callhistory_table where src=@ext or dst=@ext and clid like '%' + @search + " +
                                               "'%' order by calldate desc";
                            comm.Parameters.AddWithValue("@search", tosearch);
                        }
                        // TOP takes its row count as a parameter. Convert.ToInt32 throws on text
                        // that is not a number, and the catch below reports that and clears IsBusy.
                        comm.Parameters.AddWithValue("@reccount", Convert.ToInt32(reccount));
                        // A missing Extension key becomes an empty string, because AddWithValue
                        // with a null value leaves the parameter without a value and the command
                        // fails.
                        comm.Parameters.AddWithValue("@ext", cext ?? "");

                        var adapter = new SqlDataAdapter(comm);
                        // The DataTable is filled on the worker thread. Only the finished table is
                        // handed to the UI, so the grid never sees a half-filled table.
                        var dt = new DataTable("HGIn");
                        adapter.Fill(dt);
                        // The binding runs at ApplicationIdle priority, so it waits until the UI
                        // has no more urgent work. dt is captured by the lambda and stays alive
                        // until the callback runs.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            gvCDR.ItemsSource = dt.DefaultView;
                            gvCDR.IsBusy = false;
                        }), DispatcherPriority.ApplicationIdle);
                        conn.Close();

                    }
                    catch (Exception ex)
                    {
                        // Only the message is logged. IsBusy is cleared on the UI thread so that
                        // the grid's busy indicator does not stay on after a failure.
                        BError.report_error(ex.Message);
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            gvCDR.IsBusy = false;
                        }));
                    }
                    finally
                    {
                        if (conn != null)
                        {
                            conn.Dispose();
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Fills the selectedUD panel for mySelectedExt. A ShowSelectedUser value of "0" turns the
        /// panel off completely. While a load is running, a call with includepic false is dropped,
        /// and a call with includepic true goes ahead anyway.
        /// </summary>
        private void loadSelectedUser(bool includepic)
        {
            if (BReg.GetKey("ShowSelectedUser") == "0")
            {
                return;
            }

            if (loadSelRunning && !includepic)
            {
                return;
            }

            try
            {
                // loadSelRunning is set and cleared in the same method. The inner catch takes
                // every exception, so the reset further down runs after both a normal load and a
                // failed one.
                loadSelRunning = true;

                try
                {
                    // If the photo or any of the name, title, department or company lookups
                    // throws, every later group is skipped. The later groups each have their own
                    // try, so a failure in one does not stop the others.
                    selUD.Photo = Globals.getCachedImageExtended(mySelectedExt.Ext, mySelectedExt.Name, false);
                    selUD.Vname = Visibility.Visible;
                    selUD.Vtitle = Visibility.Visible;
                    selUD.Vdepartment = Visibility.Visible;
                    selUD.Vcompany = Visibility.Visible;

                    // getCacheADfromExt is called once for each field. Each result is only read,
                    // and the labels are prefixed text such as "Title: " followed by the cached
                    // value.
                    selUD.Name = Globals.getCacheADfromExt(mySelectedExt.Ext).Name;
                    selUD.Title = "Title: " + Globals.getCacheADfromExt(mySelectedExt.Ext).Title;
                    selUD.Department = "Department: " + Globals.getCacheADfromExt(mySelectedExt.Ext).Department;
                    selUD.Company = "Company: " + Globals.getCacheADfromExt(mySelectedExt.Ext).Company;

                    try
                    {
                        var thisStatus = Globals.getUserStatus(mySelectedExt.Ext);
                        selUD.Activity = "Activity Notes: " + thisStatus.Notes;
                        selUD.Idle = "Return: " + thisStatus.ReturnDate;
                        // Line breaks at the end and inside are removed before the text is shown
                        // or matched, so "Available\r\n" becomes "Available". That text picks the
                        // brush and is shown after "Availability: ".
                        var availability = getChatDesc(mySelectedExt.Ext, mySelectedExt.Email, mySelectedExt.Upn).TrimEnd('\r').TrimEnd('\n').TrimEnd('\r').TrimEnd('\n').TrimEnd('\r').TrimEnd('\n');

                        availability = availability.Replace("\r\n", "");
                        availability = availability.Replace("\r", "");
                        availability = availability.Replace("\n", "");

                        availability = availability.Trim();

                        selUD.Statusphoto = getStatusBrush(availability);
                        selUD.Avail = "Availability: " + availability;
                    }
                    catch { }

                    try
                    {
                        selUD.Manager = Globals.getCacheADfromExt(mySelectedExt.Ext).Manager;
                        selUD.Office = "Office: " + Globals.getCacheADfromExt(mySelectedExt.Ext).Office;
                        selUD.Location = "Location: " + Globals.getCacheADfromExt(mySelectedExt.Ext).Location;
                    }
                    catch { }

                    try
                    {
                        // Personal notes and note type both come from the selected extension. If
                        // either call throws, both fields keep their earlier values.
                        selUD.Curcal = getPNotes(mySelectedExt.Ext);
                        selUD.Notetype = getNotes(mySelectedExt.Ext);
                    }
                    catch { }

                    try
                    {
                        // state starts as "IDLE". If getExtensionMainCall throws, the catch runs
                        // and Callstatus keeps its earlier value. If it returns, HOLD or TALK
                        // shows the call indicator and any other state hides it.
                        var state = "IDLE";
                    state = Globals.getExtensionMainCall(mySelectedExt.Ext).State;

                        if (state == "HOLD" | state == "TALK")
                        {
                            selUD.Callstatus = Visibility.Visible;
                        }
                        else
                        {
                            selUD.Callstatus = Visibility.Collapsed;
                        }
                    }
                    catch { }

                }
                catch { }
                loadSelRunning = false;


            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps availability text to a status brush. The text is trimmed and upper-cased, then
        /// checked in order, and a later match replaces an earlier one. Examples: "Busy" gives
        /// orange, "Away" gives yellow, "Available" gives green, any text containing "FORWARD"
        /// gives brown, and unmatched text stays gray. A null argument throws before the try, so
        /// the exception goes to the caller.
        /// </summary>
        private Brush getStatusBrush(string s)
        {
            Brush c = Globals.grayBrush;
            s = s.Trim().ToUpper();
            try
            {
                // "NONE" first gets the light brush here, then the AVAIL/NONE/ONLINE test below
                // replaces it with green.
                if (s == "IN" | s == "NONE")
                {
                    c = Globals.lightBrush;
                }

                if (s == "DND" | s.Contains("DISTURB") | s.Contains("BUSY"))
                {
                    c = Globals.orangeBrush;
                }

                if (s.Contains("AWAY") | s.Contains("BERIGHT"))
                {
                    c = Globals.yellowBrush;
                }

                if (s.Contains("AVAIL") | s.Contains("NONE") | s.Contains("ONLINE"))
                {
                    c = Globals.greenBrush;
                }

                if (s.Contains("FORWARD"))
                {
                    c = Globals.brownBrush;
                }


                // When the chat type is LYNC, an exact "NONE" goes back to the light brush,
                // undoing the green set above. Other chat types keep green for "NONE".
                if (Globals.ChatType == "LYNC" && s == "NONE")
                {
                    c = Globals.lightBrush;
                }
            }
            catch { }
            return c;
        }

        /// <summary>
        /// Copies the selected user's manager, as stored in the cache, into the search box. Lookup
        /// failures are ignored and leave the box unchanged.
        /// </summary>
        private void selUserManager_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var manager = Globals.getCacheADfromExt(mySelectedExt.Ext).Manager;
                searchBox.Text = manager;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Passes the menu item handler null for both sender and event args. Any exception from
        /// that handler is swallowed.
        /// </summary>
        private void RadButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem_Click(null, null);
            }
            catch { }
        }

        /// <summary>
        /// The search text is read on the UI thread before the task starts, because the text box
        /// cannot be read from the worker thread.
        /// </summary>
        private void searchExtendedButton_Click(object sender, RoutedEventArgs e)
        {
            var tosearch = searchBox.Text;

            Task.Factory.StartNew(() =>
            {
                // The lock covers clearing, filling and reading fndExtGuids, and also the
                // filtering in getGlobalSearchExtended. Two searches started close together
                // therefore run one after the other and cannot mix their result sets.
                lock (fndExtGuids)
                {
                try
                {

                    // Results from the previous search are removed first, so a search that fails
                    // at the database leaves an empty list and no stale matches.
                    fndExtGuids.Clear();

                    using (var conn = new SqlConnection(BData.DBConnString))
                        try
                        {
                            conn.Open();
                            var comm = new SqlCommand();
                            comm.Connection = conn;
                            // Matches any key value that contains the text anywhere. An empty
                            // search box gives the pattern '%%', which matches every row with a
                            // non-null keyValue.
                            comm.CommandText = "select gabGuid from gabkeystore_table where keyValue like '%' + @search + '%'";
                            comm.Parameters.AddWithValue("@search", tosearch);
                            SqlDataReader reader = null;
                            reader = comm.ExecuteReader();

                            while (reader.Read())
                            {
                                try
                                {
                                    // GetGuid needs a uniqueidentifier column. A row that fails is
                                    // reported and skipped, and reading goes on with the next row.
                                    fndExtGuids.Add(reader.GetGuid(0).ToString());
                                }
                                catch (Exception exx)
                                {
                                    BError.report_error(exx.Message);
                                }
                            }

                            conn.Close();
                            conn.Dispose();
                        }
                        catch (Exception ex)
                        {
                            var st = new System.Diagnostics.StackTrace(ex, true);

                            var err = "searchGABExtended: An Error was trapped in Sample Telecom Operator Console." +
                                      "\r\n" + ex.Source.ToString() +
                                      "\r\n";

                            err += st.GetFrame(0).GetMethod().Name + "\r\n" +
                                   ex.Message.ToString() + "\r\n";


                            err += "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();

                            err += "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();



                            BError.report_error(err);
                        }
                        finally
                        {
                            if (conn != null)
                            {
                                conn.Dispose();
                            }
                        }
                }
                catch (Exception outerEx)
                {
                    var st = new System.Diagnostics.StackTrace(outerEx, true);

                    var err = "searchGABExtended: An Error was trapped in Sample Telecom Operator Console." +
                              "\r\n" + outerEx.Source.ToString() +
                              "\r\n";

                    err += st.GetFrame(0).GetMethod().Name + "\r\n" +
                           outerEx.Message.ToString() + "\r\n";


                    err += "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();

                    err += "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();

                    BError.report_error(err);
                }

                // The number of GUIDs found is logged, then the address book list is rebuilt on
                // this same worker thread while the lock is still held.
                BError.report_info(fndExtGuids.Count.ToString());

                getGlobalSearchExtended();
                }

            });
           
        }

        /// <summary>
        /// Works in two passes. First it keeps the cached global address book entries whose Rowguid
        /// is in fndExtGuids. Then it copies each kept entry into a new cachGlobalAB with a cached
        /// image sized by Globals.smallImages. An entry whose copy throws is left out. The list is
        /// bound through the dispatcher field because this method runs on a worker thread.
        /// </summary>
        private void getGlobalSearchExtended()
        {
            try
            {
                var myGlobal = new List<Globals.cachGlobalAB>();
                var myGlobalTemp = new List<Globals.cachGlobalAB>();

                foreach (var entry in Globals.cdGlobalAB)
                {
                    // List.Contains compares strings exactly and is case-sensitive. Guid.ToString
                    // gives lowercase hyphenated text, so Rowguid must use that same form to
                    // match.
                    if (fndExtGuids.Contains(entry.Rowguid))
                    {
                        myGlobalTemp.Add(entry);
                    }
                }

                foreach (var entry in myGlobalTemp)
                {
                    try
                    {
                        myGlobal.Add(new Globals.cachGlobalAB(entry.Rowguid,
                            entry.Primayphone, entry.Name, entry.Category, entry.Company, entry.Email,
                            entry.Email2, entry.Address1, entry.Address2, entry.City, entry.State, entry.Zip,
                            entry.Country, entry.Firstname, entry.Lastname, entry.Title,
                            entry.Department, entry.Ipphone, entry.Mobile, entry.Home, entry.Pager, entry.Fax,
                            entry.Manager, entry.Office, entry.Location, entry.Notes,
                            entry.Custom1, entry.Custom2, entry.Custom3, entry.Custom4, entry.Custom5,
                            entry.Custom6, entry.Custom7, entry.Custom8, entry.Custom9, entry.Custom10,
                            Globals.getCachedImageExtended(entry.Primayphone, entry.Name, Globals.smallImages)));
                    }
                    catch { }
                }

                dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    try
                    {
                        // ItemsSource is set to null before the new list is assigned. The label
                        // then shows the resource text with the bound count, for example "(12)"
                        // when twelve entries matched.
                        globalLV.ItemsSource = null;
                        globalLV.ItemsSource = myGlobal;
                        globalTablbl.Text = Properties.Resources.lblGlobalAddressBook + " (" + globalLV.Items.Count + ")";
                    }
                    catch { }
                }));
            }
            catch (Exception e)
            {
                var st = new System.Diagnostics.StackTrace(e, true);

                var err = "searchGABExtended: An Error was trapped in Sample Telecom Operator Console." +
                          "\r\n" + e.Source.ToString() +
                          "\r\n";

                err += st.GetFrame(0).GetMethod().Name + "\r\n" +
                       e.Message.ToString() + "\r\n";


                err += "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();

                err += "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();

                BError.report_error(err);
            }
        }


        /// <summary>
        /// Compares after trimming and upper-casing both sides, so " ABC " matches "abc". It scans
        /// the list one entry at a time, returns false when the list is empty, and throws if guid
        /// is null.
        /// </summary>
        private bool containsExtGuid(string guid)
        {
            foreach (var foundGuid in fndExtGuids)
            {
                if (foundGuid.ToUpper().Trim() == guid.ToUpper().Trim())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens a fixed web address through the shell, which starts the default browser.
        /// </summary>
        private void NewFeatButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://cloud-app.vendor.example/");
        }

        /// <summary>
        /// Builds a chat page address with the ExtensionName setting and the email cached for the
        /// user's own extension as query values, then opens it through the shell. There is no
        /// try/catch here.
        /// </summary>
        private void BOCChatButton_Click(object sender, RoutedEventArgs e)
        {
           Process.Start("https://chat.vendor.example/index.html?name=" + BReg.GetKey("ExtensionName") + "&email=" + Globals.getCacheADfromExt(BReg.GetKey("Extension")).Email); 
        }

        /// <summary>
        /// The layout is changed first and then the choice is saved under DisplayMode.
        /// </summary>
        private void ribEasyButton_Click(object sender, RoutedEventArgs e)
        {
            setDisplayMode("Simple");
            BReg.SetKey("DisplayMode","Simple");
        }

        private void ribAdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            setDisplayMode("Advanced");
            BReg.SetKey("DisplayMode","Advanced");
        }

        /// <summary>
        /// Any value other than "Simple", including null, gives the advanced layout. Simple
        /// collapses the extra ribbon buttons, the global search checkbox, the name-only toggle and
        /// three tabs, and closes both expanders. Advanced shows all of them and opens both
        /// expanders.
        /// </summary>
        private void setDisplayMode(string dmode)
        {
            try
            {
                if(dmode == "Simple")
                {
                    ribShareCRM.Visibility = Visibility.Collapsed;
                    ribShareButton.Visibility = Visibility.Collapsed;
                    ribForwardServerButton.Visibility = Visibility.Collapsed;
                    ribHuntGroup.Visibility = Visibility.Collapsed;
                    expLO.IsExpanded = false;
                    expPark.IsExpanded = false;
                    searchGlobalCheckBox.Visibility = Visibility.Collapsed;
                    tgNameOnly.Visibility = Visibility.Collapsed;
                    tabVcard.Visibility = Visibility.Collapsed;
                    tabMyAB.Visibility = Visibility.Collapsed;
                    globalTab.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ribShareCRM.Visibility = Visibility.Visible;
                    ribShareButton.Visibility = Visibility.Visible;
                    ribForwardServerButton.Visibility = Visibility.Visible;
                    ribHuntGroup.Visibility = Visibility.Visible;
                    expLO.IsExpanded = true;
                    expPark.IsExpanded = true;
                    searchGlobalCheckBox.Visibility = Visibility.Visible;
                    tgNameOnly.Visibility = Visibility.Visible;
                    tabVcard.Visibility = Visibility.Visible;
                    tabMyAB.Visibility = Visibility.Visible;
                    globalTab.Visibility = Visibility.Visible;
                }
            }
            catch { }
        }
    }
}
