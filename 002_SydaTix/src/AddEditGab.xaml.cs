/*
 * Shows one global address book entry in a window, lets the user edit and save it, dial its phone
 * fields and open mail to its addresses, and manages extra key and value pairs stored against the
 * entry's rowguid. On Loaded the window applies registry display settings, fills the category list
 * from the in-memory Globals.cdGlobalAB, sets the custom field labels from settings, copies the
 * entry into the text boxes, and reads its keys from gabkeystore_table. Save strips quotes and
 * ampersands from the boxes, then deletes and re-inserts the entry's row and replaces it in the
 * in-memory list. The key buttons write to gabkeystore_table, then reload the list and reselect by
 * key name, so selectedKey links the list, the value box and the SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using SydaTix.ClassGlobals;
using SydaTix.ClassData;
using System.Data.SqlClient;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for AddEditGAB.xaml
    /// </summary>
    ///
    public partial class AddEditGAB : Window
    {
        /// <summary>
        /// Every string argument is empty and the last is null; the constructor overwrites this
        /// with the entry passed in, and every later read of gab sees that entry.
        /// </summary>
        Globals.cachGlobalAB gab = new Globals.cachGlobalAB("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null);
        /// <summary>
        /// Name of the key the key commands act on; set by a list selection or a newly added key,
        /// cleared by delete or by a reload that finds no keys, and used in the update and delete
        /// where clauses.
        /// </summary>
        private string selectedKey = "";
        /// <summary>
        /// Backing list for keysLV, cleared and refilled by each loadExtendedKeys call.
        /// </summary>
        private List<keystore> myKeys = new List<keystore>();

        /// <summary>
        /// InitializeComponent has to run before any named control is used; the entry is only
        /// stored here, and it reaches the controls when Window_Loaded runs.
        /// </summary>
        public AddEditGAB(Globals.cachGlobalAB cgab)
        {
            InitializeComponent();
            gab = cgab;
        }
        /// <summary>
        /// Save works in three steps: clean every text box, choose the category, then replace the
        /// stored row and the cached entry. It closes the window only on success.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            //make sure there are no single quotes for sql
            try
            {
                // The walk covers every TextBox under the window, not only the entry fields. For
                // example "O'Brien & Co" becomes "OBrien  and  Co", with two spaces on each side
                // of "and" because the original spaces are kept.
                foreach (TextBox item in FindVisualChildren<TextBox>(this))
                {
                    item.Text = item.Text.Replace("'", "");
                    item.Text = item.Text.Replace("&", " and ");
                }
            }
            catch { }

            // A typed new category wins over the combo box selection, so the user can create a
            // category that no entry uses yet.
            string newcat = "";
            try
            {
                if (!String.IsNullOrEmpty(txtNewCategory.Text))
                {
                    newcat = txtNewCategory.Text;
                }
                else
                {
                    // When the new category box is empty and nothing is selected, SelectedItem is
                    // null and ToString throws before the delete runs. The catch at the bottom
                    // handles it, and nothing is changed.
                    newcat = selCatCB.SelectedItem.ToString();
                }

                // The edit is stored as a remove plus an add, both in the in-memory list and in
                // the table, under the same rowguid. If the insert fails, the entry is missing
                // from the table until a later save succeeds.
                if (!Globals.RunSQLScript("delete from globalab_table where rowguid='" + SqlLiteral(gab.Rowguid) + "'", true))
                { MessageBox.Show(this, Properties.Resources.lblSQLFail); return; }
                // Removing by rowguid and then adding puts the edited entry at the end of the
                // cached list; loadCat sorts by category, so the order there is unaffected.
                Globals.cdGlobalAB.RemoveAll(a => a.Rowguid == gab.Rowguid);
                // The argument order must match the field order used in setValues and the column
                // order in the insert below; a field added in one place has to be added in all
                // three.
                Globals.cdGlobalAB.Add(new Globals.cachGlobalAB(gab.Rowguid, txtPrimaryPhone.Text, txtName.Text, newcat, txtCompany.Text, txtEmail1.Text, txtEmail2.Text, txtAddress1.Text, txtAddress2.Text, txtCity.Text, txtState.Text, txtZip.Text, txtCountry.Text, txtFirstName.Text, txtLastName.Text, txtTitle.Text, txtDepartment.Text, txtIPPhone.Text, txtMobile.Text, txtHome.Text, txtPager.Text, txtFax.Text, txtManager.Text, txtOffice.Text, txtLocation.Text, txtNotes.Text, txtCustom1.Text, txtCustom2.Text, txtCustom3.Text, txtCustom4.Text, txtCustom5.Text, txtCustom6.Text, txtCustom7.Text, txtCustom8.Text, txtCustom9.Text, txtCustom10.Text, null));
                // Every text value goes through SqlLiteral, so any quote still present after the
                // stripping above is doubled rather than closing the literal. The updated flag is
                // always written as 1.
                if (!Globals.Execute("insert into globalab_table(rowguid,primaryphone,name,category,company,email,email2,addr1,addr2,city,state,zip,country,firstname,lastname,title,department,ipphone,mobile,home,pager,fax,manager,office,location,notes,custom1,custom2,custom3,custom4,custom5,custom6,custom7,custom8,custom9,custom10,updated) values \r\n                                (@rowguid,'" + SqlLiteral(txtPrimaryPhone.Text) + "','" + SqlLiteral(txtName.Text) + "','" + SqlLiteral(newcat) + "','" + SqlLiteral(txtCompany.Text) + "','" + SqlLiteral(txtEmail1.Text) + "','" + SqlLiteral(txtEmail2.Text) + "','" + SqlLiteral(txtAddress1.Text) + "','" + SqlLiteral(txtAddress2.Text) + "','" + SqlLiteral(txtCity.Text) + "','" + SqlLiteral(txtState.Text) + "','" + SqlLiteral(txtZip.Text) + "','" + SqlLiteral(txtCountry.Text) + "','" + SqlLiteral(txtFirstName.Text) + "','" + SqlLiteral(txtLastName.Text) + "','" + SqlLiteral(txtTitle.Text) + "','" + SqlLiteral(txtDepartment.Text) + "','" + SqlLiteral(txtIPPhone.Text) + "','" + SqlLiteral(txtMobile.Text) + "','" + SqlLiteral(txtHome.Text) + "','" + SqlLiteral(txtPager.Text) + "','" + SqlLiteral(txtFax.Text) + "','" + SqlLiteral(txtManager.Text) + "','" + SqlLiteral(txtOffice.Text) + "','" + SqlLiteral(txtLocation.Text) + "','" + SqlLiteral(txtNotes.Text) + "','" + SqlLiteral(txtCustom1.Text) + "','" + SqlLiteral(txtCustom2.Text) + "','" + SqlLiteral(txtCustom3.Text) + "','" + SqlLiteral(txtCustom4.Text) + "','" + SqlLiteral(txtCustom5.Text) + "','" + SqlLiteral(txtCustom6.Text) + "','" + SqlLiteral(txtCustom7.Text) + "','" + SqlLiteral(txtCustom8.Text) + "','" + SqlLiteral(txtCustom9.Text) + "','" + SqlLiteral(txtCustom10.Text) + "',1)", "@rowguid", gab.Rowguid))
                { MessageBox.Show(this, Properties.Resources.lblSQLFail); return; }
                // The window closes only when both scripts succeeded.
                this.Close();
            }
            catch
            {
                // An exception in the save, such as a missing category, is shown by turning the
                // New Category box red.
                txtNewCategory.Focus();
                txtNewCategory.Background = Brushes.Red;
            }
        }

        // Helper methods

        private static string SqlLiteral(string value)
        {
            // A null becomes an empty string, and each single quote is doubled so it stays inside
            // a quoted SQL literal; for example "it's" becomes "it''s".
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Depth-first, lazy walk of the visual tree. Each match is yielded before its own
        /// descendants, and a null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    // A matching control is still searched below, so a TextBox nested inside
                    // another match is found as well.
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// The call buttons share one pattern: an empty box does nothing, and any exception is
        /// swallowed, so a failed call shows no message.
        /// </summary>
        private void callPrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtPrimaryPhone.Text))
                {
                    // The comparison is exact and case-sensitive, so any other value, including
                    // null, goes to the socket path.
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtPrimaryPhone.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtPrimaryPhone.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule as the primary phone button, applied to the IP phone box.
        /// </summary>
        private void callIPPhoneButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtIPPhone.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtIPPhone.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtIPPhone.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to the mobile box.
        /// </summary>
        private void callMobileButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtMobile.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtMobile.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtMobile.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to the home phone box.
        /// </summary>
        private void callHomeButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtHome.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtHome.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtHome.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The raw address is appended to a mailto: URI and handed to the shell, which opens the
        /// system's default mail handler; the text is neither encoded nor checked.
        /// </summary>
        private void emailButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtEmail1.Text))
                {
                    System.Diagnostics.Process.Start("mailto:" + txtEmail1.Text);
                }
            }
            catch { }
        }

        /// <summary>
        /// Same as the first email button, but for the second address.
        /// </summary>
        private void email2Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtEmail2.Text))
                {
                    System.Diagnostics.Process.Start("mailto:" + txtEmail2.Text);
                }
            }
            catch { }
        }

        /// <summary>
        /// Each setup step has its own try, so a failure in one, such as a missing registry value,
        /// does not skip the steps after it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Screen tracking runs on a pool thread so the window does not wait on it;
                // exceptions inside that task are not caught by this try.
                Task.Factory.StartNew(() =>
                {
                    Version appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("Edit GAB", "BOC", "Version: " + appVersion.ToString());
                });
            }
            catch { }

            try
            {
                // Only the exact string "1" makes the window topmost.
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch { }

            try
            {
                // Size and family share one try, so a size that fails to convert also leaves the
                // default font family in place.
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new System.Windows.Media.FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch { }

            try
            {
                if (!ClassGlobals.Globals.HasGlobalEditPermission)
                {
                    // Without edit permission the Save button is Hidden rather than Collapsed, so
                    // the layout keeps its space.
                    this.SaveButton.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch { }

            try
            {
                // loadCat has to run before setValues does not matter, but it reads gab.Category
                // to preselect, and loadExtendedKeys needs gab.Rowguid; both are set by the
                // constructor.
                loadCat();
                setLabels();
                setValues();
                loadExtendedKeys();
            }
            catch { }


        }

        /// <summary>
        /// Settings GABCustom1 to GABCustom10 give the captions for txtCustom1 to txtCustom10, in
        /// the same numbering.
        /// </summary>
        private void setLabels()
        {
            try
            {
                lblC1.Text = ClassGlobals.Globals.getSetting("GABCustom1");
                lblC2.Text = ClassGlobals.Globals.getSetting("GABCustom2");
                lblC3.Text = ClassGlobals.Globals.getSetting("GABCustom3");
                lblC4.Text = ClassGlobals.Globals.getSetting("GABCustom4");
                lblC5.Text = ClassGlobals.Globals.getSetting("GABCustom5");
                lblC6.Text = ClassGlobals.Globals.getSetting("GABCustom6");
                lblC7.Text = ClassGlobals.Globals.getSetting("GABCustom7");
                lblC8.Text = ClassGlobals.Globals.getSetting("GABCustom8");
                lblC9.Text = ClassGlobals.Globals.getSetting("GABCustom9");
                lblC10.Text = ClassGlobals.Globals.getSetting("GABCustom10");
            }
            catch { }
        }

        /// <summary>
        /// Builds the category choices from the whole cached address book, sorted, with each
        /// distinct value once.
        /// </summary>
        private void loadCat()
        {
            //selCatCB
            try
            {
                selCatCB.Items.Clear();
                foreach (Globals.cachGlobalAB cgab in Globals.cdGlobalAB.OrderBy(p => p.Category))
                {
                    try
                    {
                        // Contains compares the strings exactly, so "Sales" and "sales" both
                        // appear as separate items.
                        if (!this.selCatCB.Items.Contains(cgab.Category))
                        {
                            selCatCB.Items.Add(cgab.Category);
                        }                        
                    }
                    catch { }
                }
                if (!string.IsNullOrEmpty(gab.Category))
                {
                    try
                    {
                        // Preselects the entry's own category, so saving without a new category
                        // keeps the category as it was.
                        selCatCB.SelectedItem = gab.Category;
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        // An entry with no category gets the first sorted category preselected,
                        // and a save without a new category assigns it.
                        selCatCB.SelectedIndex = 0;
                    }
                    catch { }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Copies each entry field into its box; this is the field-for-field reverse of the
        /// constructor call in SaveButton_Click.
        /// </summary>
        private void setValues()
        {
            try
            {
                txtPrimaryPhone.Text = gab.Primayphone;
                txtName.Text = gab.Name;
                txtCompany.Text = gab.Company;
                txtEmail1.Text = gab.Email;
                txtEmail2.Text = gab.Email2;
                txtAddress1.Text = gab.Address1;
                txtAddress2.Text = gab.Address2;
                txtCity.Text = gab.City;
                txtState.Text = gab.State;
                txtZip.Text = gab.Zip;
                txtCountry.Text = gab.Country;
                txtFirstName.Text = gab.Firstname;
                txtLastName.Text = gab.Lastname;
                txtTitle.Text = gab.Title;
                txtDepartment.Text = gab.Department;
                txtIPPhone.Text = gab.Ipphone;
                txtMobile.Text = gab.Mobile;
                txtHome.Text = gab.Home;
                txtPager.Text = gab.Pager;
                txtFax.Text = gab.Fax;
                txtManager.Text = gab.Manager;
                txtOffice.Text = gab.Office;
                txtLocation.Text = gab.Location;
                txtNotes.Text = gab.Notes;
                txtCustom1.Text = gab.Custom1;
                txtCustom2.Text = gab.Custom2;
                txtCustom3.Text = gab.Custom3;
                txtCustom4.Text = gab.Custom4;
                txtCustom5.Text = gab.Custom5;
                txtCustom6.Text = gab.Custom6;
                txtCustom7.Text = gab.Custom7;
                txtCustom8.Text = gab.Custom8;
                txtCustom9.Text = gab.Custom9;
                txtCustom10.Text = gab.Custom10;
            }
            catch
            {

            }
        }

        /// <summary>
        /// The ten custom call buttons use the same dialing rule, each on its own custom box, so a
        /// custom field can hold a number to dial.
        /// </summary>
        private void callCust1Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom1.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom1.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom1.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 2.
        /// </summary>
        private void callCust2Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom2.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom2.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom2.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 3.
        /// </summary>
        private void callCust3Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom3.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom3.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom3.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 4.
        /// </summary>
        private void callCust4Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom4.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom4.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom4.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 5.
        /// </summary>
        private void callCust5Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom5.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom5.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom5.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 6.
        /// </summary>
        private void callCust6Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom6.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom6.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom6.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 7.
        /// </summary>
        private void callCust7Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom7.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom7.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom7.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 8.
        /// </summary>
        private void callCust8Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom8.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom8.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom8.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 9.
        /// </summary>
        private void callCust9Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom9.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom9.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom9.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Same dialing rule, applied to custom box 10.
        /// </summary>
        private void callCust10Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtCustom10.Text))
                {
                    if (Globals.ConnectionType == "TAPI")
                    {
                        Globals.makecall(txtCustom10.Text);
                    }
                    else
                    {
                        Globals.SocketmakeCall(txtCustom10.Text);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds a key with only a name; its value is set afterwards through the update button.
        /// </summary>
        private void addKeyButton_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.addKeyName.Text))
            {
                //just add it, no reason to ask
                try
                {
                    // The boolean result of RunSQLScript is ignored, so the catch below sees only
                    // exceptions thrown by the call.
                    Globals.RunSQLScript("insert into gabkeystore_table(gabguid, keyName) values ('" + SqlLiteral(gab.Rowguid) + "','" + SqlLiteral(this.addKeyName.Text) + "')", true);
                    // The name is kept before the box is cleared, because it is needed to find and
                    // reselect the new row after the reload.
                    this.selectedKey = this.addKeyName.Text;
                    this.addKeyName.Text = "";
                    this.loadExtendedKeys();
                    this.keysLV.SelectedIndex = this.getKeyIndex(this.selectedKey);
                }
                catch
                {
                    //key already exists
                }
            }
            else
            {
                MessageBox.Show("I need something to add first, please try again");
            }
        }

        private void keysLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, for example when loadExtendedKeys resets
                // ItemsSource, AddedItems is empty and this index throws. The catch then leaves
                // selectedKey and the value box unchanged.
                keystore ks = (keystore)e.AddedItems[0];
                this.selectedKey = ks.Name;
                this.updateKeyValue.Text = ks.Val;
                this.updateKeyValue.Focus();
            }
            catch { }
        }

        /// <summary>
        /// Writes the value box to the row matching selectedKey for this entry; an empty
        /// selectedKey matches only a key whose name is empty.
        /// </summary>
        private void updateKeyValueButton_Click(object sender, RoutedEventArgs e)
        {
            Globals.RunSQLScript("update gabkeystore_table set keyValue='" + SqlLiteral(this.updateKeyValue.Text) + "' where keyName='" + SqlLiteral(this.selectedKey) + "' and gabGuid='" + SqlLiteral(gab.Rowguid) + "'", true);
            this.loadExtendedKeys();
            this.keysLV.SelectedIndex = this.getKeyIndex(this.selectedKey);
        }

        /// <summary>
        /// One row of keysLV; its public properties allow the list's bindings to read them.
        /// </summary>
        public class keystore
        {
            public string Name
            {
                set;
                get;
            }

            public string Val
            {
                set;
                get;
            }
        }

        /// <summary>
        /// Reloads myKeys from gabkeystore_table for this entry, sorted by key name, and rebinds
        /// keysLV.
        /// </summary>
        private void loadExtendedKeys()
        {
            try
            {
                this.myKeys.Clear();
                using (SqlConnection con = new SqlConnection(BData.DBConnString))
                {
                    try
                    {
                        con.Open();
                        SqlCommand command = new SqlCommand();
                        command.Connection = con;
                        command.CommandText = "select keyName, keyValue from gabkeystore_table where gabGuid=@gabGuid order by keyName";
                        // The rowguid is sent as a parameter, and a null rowguid becomes an empty
                        // string.
                        command.Parameters.AddWithValue("@gabGuid", gab.Rowguid ?? "");
                        SqlDataReader reader = null;
                        reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            try
                            {
                                
                                keystore ks = new keystore();
                                ks.Name = reader.GetString(0);
                                try
                                {
                                    // A NULL keyValue makes GetString throw, so a key that was
                                    // added but never given a value shows as "".
                                    ks.Val = reader.GetString(1);
                                }
                                catch
                                {
                                    ks.Val = "";
                                }
                                this.myKeys.Add(ks);
                            }
                            catch (Exception err2)
                            {
                                // A row that fails is reported and skipped, and the remaining rows
                                // are still read.
                                ClassGlobals.BError.report_error(err2.Message);
                            }
                        }
                        con.Close();
                        con.Dispose();
                        this.keysLV.DataContext = this;
                        // myKeys is the same list object on every load, so ItemsSource is set to
                        // null first; setting the same value again would not make the list
                        // refresh.
                        this.keysLV.ItemsSource = null;
                        this.keysLV.ItemsSource = this.myKeys;
                        // With no keys, selectedKey is cleared so the update and delete buttons
                        // cannot act on a name that is no longer listed.
                        if (myKeys.Count == 0)
                        {
                            this.selectedKey = "";
                        }
                    }
                    catch (System.Exception ee)
                    {

                        // The report takes the method name, line and column from the top stack
                        // frame of the exception.
                        System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(ee, true);
                        string err = "loadextendedKeys: An Error was trapped in Contoso Operator Console.\r\n" + ee.Source.ToString() + "\r\n";
                        err = err + st.GetFrame(0).GetMethod().Name + "\r\n" + ee.Message.ToString() + "\r\n";
                        err = err + "Line: " + st.GetFrame(0).GetFileLineNumber().ToString();
                        err = err + "Column: " + st.GetFrame(0).GetFileColumnNumber().ToString();
                        ClassGlobals.BError.report_error(err);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Linear search for the first exact name match. With no match it returns myKeys.Count; for
        /// example, with three keys and an empty name the result is 3.
        /// </summary>
        private int getKeyIndex(string kn)
        {
            int index = 0;
            foreach (keystore k in this.myKeys)
            {
                try
                {
                    if (k.Name == kn)
                    {
                        return index;
                    }
                }
                catch { }
                index++;
            }
            return index;
        }

        /// <summary>
        /// After a confirmed delete, selectedKey is cleared before the reload, so getKeyIndex looks
        /// up an empty name rather than the deleted key.
        /// </summary>
        private void deleteKeyValueButton_Click(object sender, RoutedEventArgs e)
        {
            var messageBoxResult = MessageBox.Show("Are you sure?", "Confirm", System.Windows.MessageBoxButton.YesNo);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                Globals.RunSQLScript("delete from gabkeystore_table where keyName='" + SqlLiteral(this.selectedKey) + "' and gabGuid='" + SqlLiteral(gab.Rowguid) + "'", true);
                this.selectedKey = "";
                this.updateKeyValue.Text = "";
                this.loadExtendedKeys();
                this.keysLV.SelectedIndex = this.getKeyIndex(this.selectedKey);
            }
        }
    }
}
