using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ADPhonebook.xaml
    /// Directory search over ad_table by name, seeded with the text the caller passes. The
    /// ADCommand call and transfer commands act on the extension, mobile, primary or home number of the
    /// selected person.
    /// </summary>
    public partial class ADPhonebook : Window
    {
        public class ADEntry
        {
            public string Ext { get; set; }
            public string Name { get; set; }
            public string Title { get; set; }
            public string Department { get; set; }
            public string Mobile { get; set; }
            public string Primary { get; set; }
            public string Home { get; set; }
        }

        string search;

        public ADPhonebook(string csearch)
        {
            InitializeComponent();

            search = csearch;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("AD Phonebook", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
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
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch { }
            searchText.Text = search ?? "";
            loadAD(searchText.Text);
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            loadAD(searchText.Text);
        }

        private void loadAD(string name)
        {
            List<ADEntry> entries = new List<ADEntry>();
            SqlConnection dbConn = new SqlConnection(ClassData.BData.DBConnString);
            try
            {
                dbConn.Open();
                SqlCommand cMD = new SqlCommand();
                cMD.Connection = dbConn;
                cMD.Parameters.AddWithValue("@limit", Globals.searchlimit);
                cMD.Parameters.AddWithValue("@name", "%" + name.Trim() + "%");
                cMD.CommandText = "select top (@limit) ext, name, title, department, mobile, telephone, homephone from ad_table where name like @name order by name";
                SqlDataReader cRD = cMD.ExecuteReader();
                while (cRD.Read())
                {
                    entries.Add(new ADEntry
                    {
                        Ext = cRD[0].ToString().Trim(),
                        Name = cRD[1].ToString().Trim(),
                        Title = cRD[2].ToString().Trim(),
                        Department = cRD[3].ToString().Trim(),
                        Mobile = cRD[4].ToString().Trim(),
                        Primary = cRD[5].ToString().Trim(),
                        Home = cRD[6].ToString().Trim()
                    });
                }
                cRD.Close();
            }
            catch (Exception ex)
            {
                BError.report_error("ADPhonebook.loadAD: " + ex.Message);
            }
            finally
            {
                dbConn.Close();
                dbConn.Dispose();
            }
            adLV.ItemsSource = entries;
        }

        /// <summary>
        /// The number of the selected entry that the command names: ext, mob, pri or home.
        /// </summary>
        private string getNumber(ICommand command)
        {
            ADEntry entry = adLV.SelectedItem as ADEntry;
            if (entry == null) return "";
            if (command == ADCommand.mobCall || command == ADCommand.mobTransfer || command == ADCommand.mobSupTransfer) return entry.Mobile;
            if (command == ADCommand.priCall || command == ADCommand.priTransfer || command == ADCommand.priSupTransfer) return entry.Primary;
            if (command == ADCommand.homeCall || command == ADCommand.homeTransfer || command == ADCommand.homeSupTransfer) return entry.Home;
            return entry.Ext;
        }

        private void CallCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string number = getNumber(e.Command);
                if (Globals.ConnectionType == "TAPI")
                {
                    Globals.makecall(number);
                }
                else
                {
                    Globals.SocketmakeCall(number);
                }
            }
            catch { }
        }

        private void CallCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = !string.IsNullOrEmpty(getNumber(e.Command));
            }
            catch { }
        }

        /// <summary>
        /// As in the other address books: a ringing or held call is redirected, a talking call is
        /// blind transferred.
        /// </summary>
        private void TransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                string number = getNumber(e.Command);
                if (Globals.ConnectionType == "TAPI")
                {
                    if (Globals.selectedCall.State == "RING" | Globals.selectedCall.State == "HOLD")
                    {
                        Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, number);
                    }
                    if (Globals.selectedCall.State == "TALK")
                    {
                        Globals.blindtransfer(Globals.selectedCall.Channel, number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                    }
                }
                else
                {
                    if (Globals.selectedCall.State == "RING" | Globals.selectedCall.State == "HOLD")
                    {
                        Globals.SocketredirectCall(number, Globals.selectedCall.Channel);
                    }
                    if (Globals.selectedCall.State == "TALK")
                    {
                        Globals.SockettransferCall(number, Globals.selectedCall.Channel);
                    }
                }
            }
            catch { }
        }

        private void TransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = !string.IsNullOrEmpty(getNumber(e.Command)) && !string.IsNullOrEmpty(Globals.selectedCall.Channel);
            }
            catch { }
        }

        /// <summary>
        /// As in the global address book: a held call is taken off hold, the consultation leg
        /// started, and the operator's Yes completes the transfer.
        /// </summary>
        private void SupTransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            GlobalAB.supTransfer(this, getNumber(e.Command));
        }

        private void SupTransferCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = !string.IsNullOrEmpty(getNumber(e.Command)) && !string.IsNullOrEmpty(Globals.selectedCall.Channel) && BReg.GetKey("AutoSelectTalkingCall") == "0";
            }
            catch { }
        }
    }
}
