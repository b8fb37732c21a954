/*
 * Shows one extension's calendar in a Telerik ScheduleView window, with the extension's picture
 * and a caption built from its name and number. Window_Loaded applies placement, theme and font
 * settings read through ClassGlobals.BReg and registers four free/busy time markers. It then runs
 * loadCalendar on a worker task. Only after that load finishes does it bind the filled apps
 * collection, a read-only special slot and the saved window bounds on the UI thread. loadCalendar
 * turns each calendar_table row for the extension into an Appointment and uses tms for the
 * free/busy colours. TestB_Click repeats the load into a fresh collection, and Window_Closing
 * stores the bounds that the load step restores.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Data.SqlClient;
using System.Reflection;

using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using JulMar.Atapi;
using System.DirectoryServices.AccountManagement;

using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;

using System.Net.Mail;

using System.Text.RegularExpressions;


using System.Net.Mime;
using System.Globalization;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ExtensionProperties.xaml
    /// </summary>
    public partial class ExtensionProperties : Window
    {
        private string ext;
        /// <summary>
        /// Display name, used in the caption, in the no-rows info message and for the ADPhonebook
        /// window.
        /// </summary>
        private string name;
        public ExtensionProperties(string cext, string cname)
        {
            InitializeComponent();
            ext = cext;
            name = cname;
        }
        /// <summary>
        /// Appointments filled by loadCalendar on a worker thread; it is handed to
        /// SchedView.AppointmentsSource only after the load returns, so no view is listening while
        /// rows are added.
        /// </summary>
        private ObservableCollection<Telerik.Windows.Controls.ScheduleView.Appointment> apps = new ObservableCollection<Telerik.Windows.Controls.ScheduleView.Appointment>();
        /// <summary>
        /// Free/busy markers whose positions matter: loadCalendar picks entries 0 to 3 by index for
        /// Busy, Free, OOF and Tentative.
        /// </summary>
        private ObservableCollection<TimeMarker> tms = new ObservableCollection<TimeMarker>();
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The tracking call runs as a fire-and-forget task, so an exception inside it
                // stays in the task; the surrounding catch only covers scheduling it.
                Task.Factory.StartNew(() =>
                {
                    Version ver = Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Calendar", "BOC", "Version: " + ver.ToString());
                });
            }
            catch
            {
            }
            try
            {
                // When AlwaysOnTop is "1" the window stays pinned; otherwise it waits 500 ms and
                // then sets Topmost true and straight back to false on the UI thread, which raises
                // it to the front without keeping it on top.
                if(ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }                
                else
                {
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(500);
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            this.Topmost = true;
                            this.Topmost = false;
                        }));
                    });
                }
            }
            catch
            {

            }
            try
            {
                this.SchedView.VisibleRangeChanged += SchedView_VisibleRangeChanged;
                // Selects the second view definition declared on SchedView; an out-of-range index
                // is swallowed and the default view stays.
                this.SchedView.ActiveViewDefinition = this.SchedView.ViewDefinitions[1];
            }
            catch
            {

            }
            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                // All three settings share one try block, so a missing or non-numeric
                // CustomFontSize throws before CustomFontFamily is applied, but the theme brush
                // set just before is kept.
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch
            {
            }
            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                this.Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(ext, name, false);
                this.Itemtext.VerticalAlignment = VerticalAlignment.Center;
                // Drops an empty pair of brackets when ext is empty, e.g. name "Ann" with ext ""
                // gives "Ann ()" and then "Ann ".
                this.Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");
            }
            catch
            {
            }
            ObservableCollection<Slot> slots = new ObservableCollection<Slot>();
            try
            {
                // Builds two read-only recurring slots: weekday evenings from 18:00 until 07:00
                // the next morning for Monday to Thursday, and Friday 18:00 until Monday 07:00
                // (start plus three days).
                DateTime start = new DateTime(2013, 1, 1, 7, 0, 0);
                DateTime end = new DateTime(2013, 1, 1, 18, 0, 0);
                slots.Add(new Slot(end, start.AddDays(1)) { RecurrencePattern = new RecurrencePattern(null, RecurrenceDays.Monday | RecurrenceDays.Tuesday | RecurrenceDays.Wednesday | RecurrenceDays.Thursday, RecurrenceFrequency.Weekly, 1, null, null) });
                slots.Add(new Slot(end, start.AddDays(3)) { RecurrencePattern = new RecurrencePattern(null, RecurrenceDays.Friday, RecurrenceFrequency.Weekly, 1, null, null) });

                slots[0].IsReadOnly = true;
                slots[1].IsReadOnly = true;
            }
            catch
            {
            }
            ObservableCollection<Slot> ReadOnlySlots = new ObservableCollection<Slot>();
            
            try
            {
                // One read-only slot from DateTime.MinValue to DateTime.MaxValue covers every time
                // the view can show; it is bound as SpecialSlotsSource once loading is done.
                Slot readOnlySlot = new Slot { Start = DateTime.MinValue, End = DateTime.MaxValue, IsReadOnly = true };
                ReadOnlySlots.Add(readOnlySlot);
            }
            catch
            {

            }

            try
            {
                // The markers are added after binding; the ObservableCollection notifies the view.
                // They are all added on the UI thread before the load task below starts, so
                // loadCalendar always finds four entries.
                SchedView.TimeMarkersSource = tms;

                tms.Add(new TimeMarker("Busy", Brushes.Orange));
                tms.Add(new TimeMarker("Free", Brushes.Yellow));
                tms.Add(new TimeMarker("OOF", Brushes.Red));
                tms.Add(new TimeMarker("Tentative", Brushes.Purple));
            }
            catch
            {
            }
            try
            {
                // The database read runs off the UI thread; Dispatcher.Invoke then does the
                // binding, scrolling and bounds restore on the UI thread once apps is complete.
                Task.Factory.StartNew(() =>
                {
                    loadCalendar(ext);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            this.SchedView.DataContext = this;
                            this.SchedView.AppointmentsSource = apps;
                            this.SchedView.SpecialSlotsSource = ReadOnlySlots;
                        }
                        catch
                        {

                        }
                        try
                        {
                            // Scrolls the view to show the span from now to three hours ahead.
                            this.SchedView.ScrollIntoView(new Slot(DateTime.Now, DateTime.Now.AddHours(3)));
                        }
                        catch
                        {
                        }
                        try
                        {
                            // ExtPropPos holds "left,top,height,width" in invariant culture, as
                            // written by Window_Closing. A missing key or fewer than four parts
                            // throws part-way, so any values before the failing one are still
                            // applied and the window otherwise keeps its centred start position.
                            String[] position_array = ClassGlobals.BReg.GetKey("ExtPropPos").Split(',');
                            this.Left = Convert.ToDouble(position_array[0], CultureInfo.InvariantCulture);
                            this.Top = Convert.ToDouble(position_array[1], CultureInfo.InvariantCulture);
                            this.Height = Convert.ToDouble(position_array[2], CultureInfo.InvariantCulture);
                            this.Width = Convert.ToDouble(position_array[3], CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                        }
                    }));
                });
            }
            catch
            {
            }
	}
        /// <summary>
        /// Every change of the visible range scrolls back to the span from now to three hours
        /// ahead.
        /// </summary>
        private void SchedView_VisibleRangeChanged(object sender, EventArgs e)
        {
            try
            {
                this.SchedView.ScrollIntoView(new Slot(DateTime.Now, DateTime.Now.AddHours(3)));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads every calendar_table row for the extension whose startdate is earlier than 60 days
        /// after the server's current time, and appends one Appointment per usable row to apps. It
        /// is called from worker tasks, so it must not touch UI elements. Columns are read by
        /// position and with GetString, so each one used must hold text; a NULL there throws, and
        /// that row is reported and skipped.
        /// </summary>
        private void loadCalendar(string ext)
        {
            SqlConnection conn = new SqlConnection(ClassData.BData.DBConnString);
            string abody = "";
            try
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select * from calendar_table where ext=@ext and startdate < getdate()+60";
                cmd.Parameters.AddWithValue("@ext", (object)ext ?? DBNull.Value);
                SqlDataReader rdr = null;
                rdr = cmd.ExecuteReader();
                if (rdr.HasRows)
                {

                    while (rdr.Read())
                    {
                        try
                        {
                            Telerik.Windows.Controls.ScheduleView.Appointment NewApp;
                            NewApp = new Telerik.Windows.Controls.ScheduleView.Appointment();
                            // Start and end are parsed from text with invariant culture and then
                            // shifted by the TimeZoneOffset setting in hours, e.g. a stored 14:00
                            // with offset -5 becomes 09:00.
                            NewApp.Start = DateTime.Parse(rdr.GetString(4).ToString(),
                                                CultureInfo.InvariantCulture).AddHours(Convert.ToDouble(ClassGlobals.BReg.GetKey("TimeZoneOffset")));
                            NewApp.End = DateTime.Parse(rdr.GetString(5).ToString(),
                                                CultureInfo.InvariantCulture).AddHours(Convert.ToDouble(ClassGlobals.BReg.GetKey("TimeZoneOffset")));
                            // The "MSEXC:" marker is removed from the subject wherever it occurs.
                            NewApp.Subject = rdr.GetString(2).ToString().Replace("MSEXC:", "");
                            NewApp.Location = rdr.GetString(3).ToString();
                            NewApp.IsAllDayEvent = Convert.ToBoolean(rdr.GetString(7).ToString());
                            try
                            {
                                // Maps the free/busy column (index 10) to a marker; any other
                                // value leaves the appointment without one. A failure here is
                                // reported but the appointment is still added.
                                if (rdr.GetString(10).ToString() == "Busy")
                                {
                                    NewApp.TimeMarker = tms[0];
                                }
                                if (rdr.GetString(10).ToString() == "Free")
                                {
                                    NewApp.TimeMarker = tms[1];
                                }
                                if (rdr.GetString(10).ToString() == "OOF")
                                {
                                    NewApp.TimeMarker = tms[2];
                                }
                                if (rdr.GetString(10).ToString() == "Tentative")
                                {
                                    NewApp.TimeMarker = tms[3];
                                }
                            }
                            catch (Exception ex)
                            {
                                StackTrace stackTrace = new StackTrace(ex, true);
                                string errormsg = "Add Appointment: An Error was trapped in Sample Telecom Operator Console.\r\n" + ex.Source.ToString() + "\r\n";
                                errormsg = errormsg + stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                                errormsg = errormsg + "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
                                errormsg = errormsg + "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
                                ClassGlobals.BError.report_error(errormsg);
                            }
                            // A body containing '<' is treated as HTML; anything else is copied
                            // unchanged.
                            if (!String.IsNullOrEmpty(rdr.GetString(11).ToString()))
                            {
                                if (rdr.GetString(11).ToString().Contains("<"))
                                {
                                    // Entities are decoded before tags are stripped with a
                                    // non-greedy pattern, e.g. "<p>Hi &amp; bye</p>" becomes
                                    // "<p>Hi & bye</p>" and then "Hi & bye".
                                    string plainBody = Regex.Replace(WebUtility.HtmlDecode(rdr.GetString(11).ToString()), "<(.|\\n)*?>", "");
                                    try
                                    {
                                        plainBody = plainBody.TrimStart('\r', '\n');
                                    }
                                    catch
                                    {
                                    }
                                    NewApp.Body = plainBody;
                                }
                                else
                                {
                                    NewApp.Body = rdr.GetString(11).ToString();
                                }
                            }
                            else
                            {
                                // With no stored body, one is built from the subject. abody is
                                // reset here for every such row, so nothing carries over between
                                // rows.
                                abody = rdr.GetString(2).ToString().Replace("MSEXC:", "") + "\r\n";
                                // The detail lines (meeting, all-day, recurring, online and
                                // free/busy columns 6 to 10) are added only when the raw subject
                                // contains "MS Exchange Event".
                                if (rdr.GetString(2).ToString().Contains("MS Exchange Event"))
                                {
                                    abody = abody + "Location: " + rdr.GetString(3).ToString() + "\r\n";
                                    abody = abody + "Is Meeting: " + rdr.GetString(6).ToString() + "\r\n";
                                    abody = abody + "Is All Day Event: " + rdr.GetString(7).ToString() + "\r\n";
                                    abody = abody + "Is Recurring: " + rdr.GetString(8).ToString() + "\r\n";
                                    abody = abody + "Is Online Meeting: " + rdr.GetString(9).ToString() + "\r\n";
                                    abody = abody + "Free/Busy: " + rdr.GetString(10).ToString() + "\r\n";
                                }
                                NewApp.Body = abody.Replace("MSEXC:", ""); ;
                            }
                            // Reached only if every column read above succeeded; otherwise the
                            // outer per-row catch reports the error and moves on to the next row.
                            apps.Add(NewApp);

                        }
                        catch (Exception ex)
                        {
                            StackTrace stackTrace = new StackTrace(ex, true);
                            string errormsg = "Add Appointment: An Error was trapped in Sample Telecom Operator Console.\r\n" + ex.Source.ToString() + "\r\n";
                            errormsg = errormsg + stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                            errormsg = errormsg + "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
                            errormsg = errormsg + "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
                            ClassGlobals.BError.report_error(errormsg);
                        }

                    }
                }
                else
                {
                    // An empty result is logged as information with the display name, not as an
                    // error, and apps stays as it was.
                    ClassGlobals.BError.report_info("No Calendar Info Found for - "+name);
                }
                // These disposals run only when the read completes without an exception; the
                // finally block below disposes the connection on every path, including the early
                // return.
                cmd.Dispose();
                rdr.Dispose();
                conn.Close();
                conn.Dispose();
            }
            catch (Exception ex)
            {
                StackTrace stackTrace = new StackTrace(ex, true);
                string errormsg = "Add Appointment: An Error was trapped in Sample Telecom Operator Console.\r\n" + ex.Source.ToString() + "\r\n";
                errormsg = errormsg + stackTrace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
                errormsg = errormsg + "Line: " + stackTrace.GetFrame(0).GetFileLineNumber().ToString();
                errormsg = errormsg + "Column: " + stackTrace.GetFrame(0).GetFileColumnNumber().ToString();
                ClassGlobals.BError.report_error(errormsg);

                return;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Dispose();
                }
            }
        }
        /// <summary>
        /// Saves the bounds as "left,top,height,width" in invariant culture so Window_Loaded can
        /// parse them on any locale; any failure is ignored and the window still closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                string position = this.Left.ToString(CultureInfo.InvariantCulture) + ",";
                position = position + this.Top.ToString(CultureInfo.InvariantCulture) + ",";
                position = position + this.Height.ToString(CultureInfo.InvariantCulture) + ",";
                position = position + this.Width.ToString(CultureInfo.InvariantCulture);
                ClassGlobals.BReg.SetKey("ExtPropPos", position);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Disables the clicked element, loads the calendar again on a worker task into a new
        /// collection, then binds it and re-enables the element on the UI thread.
        /// </summary>
        private void TestB_Click(object sender, RoutedEventArgs e)
        {
            UIElement source = sender as UIElement;
            if (source != null)
            {
                source.IsEnabled = false;
            }
            // A fresh collection is created before the task starts, so loadCalendar fills one the
            // view is not bound to; the old appointments stay shown until the rebind in the Invoke
            // below.
            apps = new ObservableCollection<Telerik.Windows.Controls.ScheduleView.Appointment>();
            Task.Factory.StartNew(() =>
            {
                loadCalendar(ext);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.SchedView.AppointmentsSource = apps;
                    if (source != null)
                    {
                        source.IsEnabled = true;
                    }
                }));
            });
        }

        /// <summary>
        /// Opens a non-modal ADPhonebook window for this entry's name; any exception while creating
        /// or showing it is swallowed.
        /// </summary>
        private void updateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ADPhonebook ab = new ADPhonebook(name);
                ab.Show();
            }
            catch
            {
            }
        }
    }
}
