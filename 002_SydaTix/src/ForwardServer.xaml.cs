/*
 * Sets or clears a time-limited forward for an extension. Window_Loaded applies display settings,
 * sets the date and time pickers to now, fills the offset combo and lists the extensions that
 * match the starting name. Typing in the search box re-runs loadext, and picking a list entry
 * replaces the extension and name that later actions use. SendButton_Click builds an expiry time,
 * replaces the extension's forward row, logs in the background and sends a notification message;
 * ClearButton_Click only deletes the row. The chosen offset is saved to the registry on each
 * change.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ForwardServer.xaml
    /// </summary>
    public partial class ForwardServer : Window
    {
        string ext = "";
        string name = "";
        public ForwardServer(string cext, string cname)
        {
            InitializeComponent();

            ext = cext;
            name = cname;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    Version appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Forward Server", "BOC", "Version: " + appVersion.ToString());
                });
            }
            catch
            { }

            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch
            { }

            try
            {
                bkPanel.Background = Globals.themeBrush;

                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch
            { }

            try
            {
                dateSel.SelectedDate = DateTime.Now;
                timeSel.Value = DateTime.Now;
            }
            catch
            { }

            try
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                Itempic.ImageSource = Globals.getCachedImageExtended(ext, name, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");

            }
            catch
            { }

            try
            {
                dstText.Focus();
            }
            catch
            { }

            try
            {

                // The bounds give the 47 offsets -23 through 23, stored as strings so the registry
                // text can be matched directly as SelectedItem. A saved value outside this range
                // or in another form, such as +3, leaves nothing selected. Setting the selection
                // here fires tzCombo_SelectionChanged, which writes the same value back.
                for (var i = -23; i < 24; i++)
                {
                    tzCombo.Items.Add(i.ToString());
                }

                tzCombo.SelectedItem = BReg.GetKey("TimeZoneOffset");
            }
            catch
            { }


            try
            {
                loadext(name.ToString());
            }
            catch
            { }
        }

        void loadext(string tosearch)
        {

            try
            {

                phonesLB.Items.Clear();
                // Matches entries whose extension or name contains the search text, ignoring case;
                // the single | evaluates both sides. The query is deferred, so the replacement
                // below for an empty search is in place before the foreach runs it. An entry with
                // a null Ext or Name throws during that loop, which shows the message box and
                // leaves the list partly filled.
                var instList = from p in Globals.cdExt
                               where p.Ext.ToUpper().Contains(tosearch.ToUpper()) | p.Name.ToUpper().Contains(tosearch.ToUpper())
                               orderby p.Name
                               select p;

                if (string.IsNullOrEmpty(tosearch))
                {
                    instList = from p in Globals.cdExt

                               orderby p.Name
                               select p;
                }

                foreach (var result in instList)
                {
                    var lvi = new ListBoxItem();

                    // SelectedItem is the ListBoxItem itself, and its ToString puts the type name
                    // before this content. phonesLB_SelectionChanged therefore recovers the
                    // extension from the last bracket of that string.
                    lvi.Content = result.Name + " (" + result.Ext + ")";

                    phonesLB.Items.Add(lvi);
                }

                // A single match is selected automatically, which raises phonesLB_SelectionChanged
                // and switches the window to that extension.
                if (phonesLB.Items.Count == 1)
                {
                    phonesLB.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message.ToString());
            }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Only the destination is checked. The date and time are read through .Value,
                // which throws if either picker is empty, and that failure ends silently in the
                // outer catch.
                if (string.IsNullOrEmpty(dstText.Text))
                {
                    MessageBox.Show(this, SydaTix.Properties.Resources.lblDestinationMissing);
                }
                else
                {
                    var MyDateTime = "";

                    // No selection is treated the same as an offset of zero.
                    if (tzCombo.SelectedItem == null || tzCombo.SelectedItem.ToString() == "0")
                    {
                        // The result is turned back into text with the current culture's default
                        // format. That text is stored in expires and quoted in the message.
                        MyDateTime = (DateTime.Parse(dateSel.SelectedDate.Value.ToShortDateString() + " " + timeSel.Value.Value.ToShortTimeString(), System.Globalization.CultureInfo.InvariantCulture)).ToString();
                    }
                    else
                    {
                        var newOffset = Convert.ToDouble(tzCombo.SelectedItem.ToString());
                        // The offset is written back into the time picker, so pressing Save twice
                        // shifts the time twice. The date and time are combined before the offset
                        // is added, so 22:00 with +3 becomes 01:00 on the next
                        // day.
                        var shifted = DateTime.Parse(dateSel.SelectedDate.Value.ToShortDateString() + " " + timeSel.Value.Value.ToShortTimeString(), System.Globalization.CultureInfo.InvariantCulture).AddHours(newOffset);
                        timeSel.Value = shifted;

                        MyDateTime = shifted.ToString();
                    }

                    // Deleting before inserting replaces any earlier forward for this extension,
                    // so repeated sends do not add rows.
                    Globals.RunSQLScript("delete from forwards_table where forwardfrom='" + ext.Replace("'", "''") + "'", true);
                    Globals.RunSQLScript("insert into forwards_table(forwardfrom, forwardto, expires) values ('" + ext.Replace("'", "''") + "','" + dstText.Text.Replace("'", "''") + "','" + MyDateTime + "')", true);

                    //operator extension info
                    var MyExt = BReg.GetKey("Extension");
                    var MyName = Globals.getCachedExt(MyExt).Name;

                    try
                    {
                        var dststr = Globals.fixphone(dstText.Text);

                        // The number is formatted on the UI thread first, so the pooled callback
                        // neither blocks the window nor reads the text box from another thread.
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback((Object state) =>
                        {
                            Globals.logAction("FORWARD:" + ext + ":" + dststr, "FORWARD");
                        }));
                    }
                    catch
                    { }

                    Globals.PMInsertMessage(ext, "", "", "", "", "BOC Forwarded Your Phone", MyName + "(" + MyExt + ") Forwarded Your Phone to " + dstText.Text + " Until " + MyDateTime, "Phone Forwarded to " + dstText.Text, "", "", "", "BOCFORWARD");

                    // Any failure in the steps above is swallowed by the empty catch, so the
                    // window stays open with no message.
                    this.Close();
                }

            }
            catch
            { }

        }

        private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            try
            {
                loadext(searchBox.Text);
            }
            catch
            { }

        }

        private void phonesLB_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {

                // The extension is taken from the last bracketed text of the item's string, so
                // brackets inside the name are skipped.
                var itemText = phonesLB.SelectedItem.ToString();
                ext = Globals.GetStringInBetween("(", ")", itemText.Substring(itemText.LastIndexOf("(")), false, false)[0];
                // The name is looked up in the cache by the parsed extension rather than taken
                // from the list text.
                name = Globals.getCachedExt(ext).Name;

                Itempic.ImageSource = Globals.getCachedImageExtended(ext, name, false);
                Itemtext.Text = (name + " (" + ext + ")").Replace("()", "");

            }
            catch
            { }

        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing only deletes the forward row. Unlike sending, it writes no log entry
                // and sends no message.
                Globals.RunSQLScript("delete from forwards_table where forwardfrom='" + ext.Replace("'", "''") + "'", true);
                this.Close();
            }
            catch
            { }
        }


        private void tzCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Runs on every selection change, including the one made while loading. A null
                // selection throws here and is ignored.
                BReg.SetKey("TimeZoneOffset", tzCombo.SelectedItem.ToString());
            }
            catch
            { }
        }
    }
}
