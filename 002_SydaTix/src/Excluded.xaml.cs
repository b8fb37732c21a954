/*
 * This window lets the user view and edit the exclusion list for the extension that
 * BReg.GetKey("Extension") returns. On load it applies theme and font settings, shows that
 * extension's picture and name, and fills three lists: excluded extensions, excluded park numbers
 * and excluded groups. The add handlers write numbers through Globals.InsertIntoExcluded, either
 * from a numeric range or from a text file. The delete handlers take entries out of the shared
 * Globals.ExcludedExts or Globals.ExcludedGroups collections and out of the database. Every add or
 * delete ends by reloading the affected list, so the lists always show the stored state rather
 * than the user's edits. Saving writes Globals.ExcludedExts to a text file with one number per
 * line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Win32;
using System.Web;
using System.Data.SqlClient;
using SydaTix.ClassData;
using System.Windows;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Dynamic;
using System.Windows.Media;
using System.Diagnostics;
using System.Reflection;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for Excluded.xaml
    /// </summary>
    public partial class Excluded : Window
    {
        public Excluded()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //GoogleTracking//
            try
            {
                // Tracking runs on a separate task so it does not hold up loading; the surrounding
                // catch only covers creating and starting the task, not failures inside the
                // lambda.
                Task taskA = new Task(() =>
                {
                    System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    BOC_GoogleAnalytics.GoogleApi.TrackScreen("Exclusions", "BOC", "Version: " + ver.ToString());
                });
                taskA.Start();
            }
            catch { }
            //GoogleTracking//
            try
            {
                // Topmost is set only when the stored value is exactly "1"; a missing key or any
                // other value leaves the window's default.
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    Topmost = true;
                }
            }
            catch { }
            try
            {
                bkPanel.Background = Globals.themeBrush;
                exExts.Background = Globals.themeBrush;
                exGroups.Background = Globals.themeBrush;
                exPark.Background = Globals.themeBrush;
                exExts.Foreground = Brushes.White;
                exGroups.Foreground = Brushes.White;
                exPark.Foreground = Brushes.White;
                exExts.FontWeight = FontWeights.Bold;
                exPark.FontWeight = FontWeights.Bold;
                exGroups.FontWeight = FontWeights.Bold;
                FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                FontFamily = new System.Windows.Media.FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch { }
            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                string ext = ClassGlobals.BReg.GetKey("Extension");
                string name = ClassGlobals.Globals.getCachedExt(ext).Name;
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // The Replace drops empty parentheses when the extension is blank, so name
                // "Reception" with ext "" gives "Reception " instead of "Reception ()".
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
            }
            catch { }
            
            // These calls sit outside any try because each loader catches and reports its own
            // errors.
            loadExcludedExts();
            loadExcludedPark();

        }

        /// <summary>
        /// Inserts every number from start to stop inclusive; for example, 100 and 103 insert 100,
        /// 101, 102 and 103. Equal or reversed bounds show lblExcludeError1, and text that is not a
        /// number throws into the catch and shows lblExcludeError2. If an insert fails partway,
        /// numbers already inserted stay. The list is reloaded in every case.
        /// </summary>
        private void addRangeExtButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                Int64 x1 = Convert.ToInt64(extStart.Text);
                Int64 x2 = Convert.ToInt64(extStop.Text);
                if (x2 > x1)
                {
                    for (Int64 i = x1; i < (x2 + 1); i++)
                    {

                        ClassGlobals.Globals.InsertIntoExcluded(ClassGlobals.BReg.GetKey("Extension"), Convert.ToString(i));
                    }
                }
                else
                {
                    MessageBox.Show(this, SydaTix.Properties.Resources.lblExcludeError1);
                }
            }
            catch
            {
                MessageBox.Show(this, SydaTix.Properties.Resources.lblExcludeError2);
            }
            loadExcludedExts();
        }
        /// <summary>
        /// Uses the same InsertIntoExcluded call under the current extension as the extension
        /// range. A number then appears in the park list only if devices_table marks it as a PARK
        /// device.
        /// </summary>
        private void addRangeParkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Int64 x1 = Convert.ToInt64(parkStart.Text);
                Int64 x2 = Convert.ToInt64(parkStop.Text);
                if (x2 > x1)
                {
                    for (Int64 i = x1; i < (x2 + 1); i++)
                    {

                        ClassGlobals.Globals.InsertIntoExcluded(ClassGlobals.BReg.GetKey("Extension"), Convert.ToString(i));
                    }
                }
                else
                {
                    MessageBox.Show(this, SydaTix.Properties.Resources.lblExcludeError1);
                }
            }
            catch
            {
                MessageBox.Show(this, SydaTix.Properties.Resources.lblExcludeError2);
            }
            loadExcludedPark();
        }

        /// <summary>
        /// The list is cleared before the query runs, so a failed query leaves it empty. The
        /// subquery keeps only excluded numbers that still exist in the devices, custom objects or
        /// manual devices tables; exclusions for numbers found in none of them are not shown.
        /// </summary>
        private void loadExcludedExts()
        {

            SqlConnection sqlconn = new SqlConnection(BData.DBConnString);
            listExcludedExts.Items.Clear();
            try
            {
                sqlconn.Open();

                SqlCommand myCommandSQL = new SqlCommand();
                myCommandSQL.Connection = sqlconn;
                myCommandSQL.CommandText = "select exttoexclude from excluded_table where ext=@ext and exttoexclude in (select number from devices_table union select number from customobjects_table union select number from manualdevices_table) order by exttoexclude";
                myCommandSQL.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension").Trim());
                SqlDataReader reader = null;
                reader = myCommandSQL.ExecuteReader();
                while (reader.Read())
                {

                    // GetString needs the column to hold string data; any other type throws and
                    // goes to the error report.
                    listExcludedExts.Items.Add(reader.GetString(0).ToString());

                }
            }
            catch (Exception ex)
            {
                // The stack trace is built with file information, and frame 0 is the method where
                // the exception was thrown. Line and column numbers are only filled in when debug
                // symbols are available.
                StackTrace st = new StackTrace(ex, true);
                ClassGlobals.BError.report_error("loadExcludedExts: An Error was trapped in Contoso Telecom Operator Console.\r\n" + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "Line: " + st.GetFrame(0).GetFileLineNumber() + "Column: " + st.GetFrame(0).GetFileColumnNumber());
            }
            finally
            {
                // Disposing the connection also closes it, whether or not the query succeeded.
                if (sqlconn != null)
                    sqlconn.Dispose();
            }
        }

        /// <summary>
        /// Fills both the park list and the groups list. Park numbers come from the database, but
        /// groups come from the in-memory Globals.ExcludedGroups, which is why the group delete
        /// handler reloads through this method.
        /// </summary>
        private void loadExcludedPark()
        {

            SqlConnection sqlconn = new SqlConnection(BData.DBConnString);
            listExcludedPark.Items.Clear();
            listExcludedGroups.Items.Clear();
            try
            {
                sqlconn.Open();

                SqlCommand myCommandSQL = new SqlCommand();
                myCommandSQL.Connection = sqlconn;
                myCommandSQL.CommandText = "select exttoexclude from excluded_table where ext=@ext and exttoexclude in (select number from devices_table where devicetype='PARK') order by exttoexclude";
                myCommandSQL.Parameters.AddWithValue("@ext", ClassGlobals.BReg.GetKey("Extension") ?? string.Empty);
                SqlDataReader reader = null;
                reader = myCommandSQL.ExecuteReader();
                while (reader.Read())
                {

                    listExcludedPark.Items.Add(reader.GetString(0).ToString());

                }

                // This loop is inside the same try as the query, so a database failure also leaves
                // the groups list empty.
                foreach (string hg in ClassGlobals.Globals.ExcludedGroups)
                {
                    listExcludedGroups.Items.Add(hg);
                }
            }
            catch (Exception ex)
            {
                StackTrace st = new StackTrace(ex, true);
                ClassGlobals.BError.report_error("loadExcludedPark: An Error was trapped in Contoso Telecom Operator Console.\r\n" + st.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "Line: " + st.GetFrame(0).GetFileLineNumber() + "Column: " + st.GetFrame(0).GetFileColumnNumber());
            }
            finally
            {
                if (sqlconn != null)
                    sqlconn.Dispose();
            }
        }

        /// <summary>
        /// Each selected number is removed from Globals.ExcludedExts and from the stored
        /// exclusions. The reload comes after the loop because clearing the list would change
        /// SelectedItems while it is still being enumerated. Any exception is swallowed and skips
        /// the reload.
        /// </summary>
        private void delParkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (string l in listExcludedPark.SelectedItems)
                {
                    Debug.WriteLine(l.ToString());
                    if (ClassGlobals.Globals.ExcludedExts.Contains(l.ToString()))
                    {
                        ClassGlobals.Globals.ExcludedExts.Remove(l.ToString());
                    }
                    ClassGlobals.Globals.RemoveFromExcluded(ClassGlobals.BReg.GetKey("Extension"), l.ToString());
                }
                loadExcludedPark();
            }
            catch
            {

            }
        }

        private void delEGButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (string l in listExcludedGroups.SelectedItems)
                {
                    if (ClassGlobals.Globals.ExcludedGroups.Contains(l.ToString()))
                    {
                        ClassGlobals.Globals.ExcludedGroups.Remove(l.ToString());
                    }
                    // Single quotes are doubled to fit inside the SQL string literals; for
                    // example, a location O'Hare becomes O''Hare.
                    ClassGlobals.Globals.RunSQLScript("delete from excludedeg_table where ext='" + (ClassGlobals.BReg.GetKey("Extension") ?? string.Empty).Replace("'", "''") + "' and location='" + l.ToString().Replace("'", "''") + "'", true);

                }
                loadExcludedPark();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Works like the park delete, but reloads the extensions list; the shared ExcludedExts
        /// collection and the database are both updated for each selected entry.
        /// </summary>
        private void delExtButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (string l in listExcludedExts.SelectedItems)
                {
                    if (ClassGlobals.Globals.ExcludedExts.Contains(l.ToString()))
                    {
                        ClassGlobals.Globals.ExcludedExts.Remove(l.ToString());
                    }
                    ClassGlobals.Globals.RemoveFromExcluded(ClassGlobals.BReg.GetKey("Extension"), l.ToString());
                }
                loadExcludedExts();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Imports one number per line from a text file chosen by the user. Both lists reload
        /// afterwards, even if the dialog was cancelled or reading failed.
        /// </summary>
        private void addFileExtButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFile = new Microsoft.Win32.OpenFileDialog();
                openFile.Multiselect = false;
                openFile.FileName = "exclude.txt";
                openFile.Filter = "Text File|*.txt|All Files|*.*";
                openFile.DefaultExt = "txt";
                openFile.Title = "Select your Excluded Extensions File";

                // ShowDialog returns a nullable bool, and its text is "True" only when the user
                // confirmed a file; false or null both skip the import.
                if (openFile.ShowDialog().ToString() == "True")
                {
                    string[] fileLines = ClassGlobals.Globals.GetFileContents(openFile.FileName.ToString()).Split('\n');
                    foreach (string line in fileLines)
                    {
                        // Carriage returns, line feeds and spaces are stripped, so " 2001\r" is
                        // stored as "2001". A blank line still results in a call with an empty
                        // string.
                        ClassGlobals.Globals.InsertIntoExcluded(ClassGlobals.BReg.GetKey("Extension"), line.Replace("\r", "").Replace("\n", "").Replace(" ", ""));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }

            loadExcludedExts();
            loadExcludedPark();
        }

        /// <summary>
        /// The text is built from the in-memory Globals.ExcludedExts, not from the list box or the
        /// database, with one CRLF-terminated number per line, which is the layout the import
        /// handler reads. Nothing is written if the dialog is cancelled, and errors are swallowed
        /// silently.
        /// </summary>
        private void saveFileExtButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string exSave = "";
                foreach (string ex2 in ClassGlobals.Globals.ExcludedExts)
                {
                    exSave = exSave + ex2 + "\r\n";
                }

                Microsoft.Win32.SaveFileDialog saveFile = new Microsoft.Win32.SaveFileDialog();
                saveFile.FileName = "exclude.txt";
                saveFile.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
                saveFile.DefaultExt = "txt";
                if (saveFile.ShowDialog().ToString() == "True")
                {
                    ClassGlobals.Globals.SaveTextToFile(exSave, saveFile.FileName);
                    MessageBox.Show(this, SydaTix.Properties.Resources.lblFileSaved);
                }
            }
            catch { }
        }
    }
}
