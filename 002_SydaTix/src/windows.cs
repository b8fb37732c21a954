/*
 * Two WPF windows that both use ClassGlobals.BReg. EnablePT writes the operator's yes or no answer
 * on predictive transfers through BReg and closes. ExportData reads the speed-dial rows for the
 * extension stored under the "Extension" key from SQL Server, turns them into comma-separated
 * lines and writes them to a file the operator picks.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace SydaTix
{
    /*** Class to ask Operator if he wants to enable Predictive Transfers.
     * The answer is stored so the prompt is only shown once.
     * **/
    public partial class EnablePT : Window
    {
        public EnablePT()
        {
            InitializeComponent();
        }

        private void ptYes_Click(object sender, RoutedEventArgs e)
        {
            // If either SetKey call throws, the empty catch skips Close, so the window stays open
            // and no error is shown.
            try{
                ClassGlobals.BReg.SetKey("PredictiveTransfer", "1");
                // Both handlers write "0" to PTPrompt, so either answer clears it.
                ClassGlobals.BReg.SetKey("PTPrompt", "0");
                Close();
            }
            catch
            {
            }
        }

        private void ptNo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClassGlobals.BReg.SetKey("PredictiveTransfer", "0");
                ClassGlobals.BReg.SetKey("PTPrompt", "0");
                Close();
            }
            catch
            {
            }
        }
    }

    /**Class to Export the SpeedDials for a operator. This is to be used by the operator to copy his speed dial settings to another workstation **/
    public partial class ExportData : Window
    {
        public ExportData()
        {
            InitializeComponent();
        }

        private void exportButton1_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Text Files|*.csv";
            // Year, month and day are joined without zero padding, so one-digit months and days
            // give a shorter prefix.
            dlg.FileName = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString() + "MyABBackup.csv";
            string wrData="";
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    System.Data.SqlClient.SqlConnection objConnection = new System.Data.SqlClient.SqlConnection(ClassData.BData.DBConnString);
                    try
                    {
                        objConnection.Open();
                        System.Data.SqlClient.SqlCommand objCommand = new System.Data.SqlClient.SqlCommand();
                        objCommand.Connection = objConnection;
                        objCommand.CommandText = "select name,number,category,email,notes from speeddial_table where exten=@exten";
                        // Concatenating with "" turns a null extension into an empty string, and
                        // the parameter passes the value as data rather than as query text.
                        objCommand.Parameters.AddWithValue("@exten", "" + ClassGlobals.BReg.GetKey("Extension"));
                        System.Data.SqlClient.SqlDataReader obReader = null;
                        obReader = objCommand.ExecuteReader();
                        // Each row becomes one line of five comma-joined fields ending in CRLF;
                        // Convert.ToString turns DBNull into an empty string.
                        while (obReader.Read())
                            wrData += Convert.ToString(obReader.GetValue(0)) + "," + Convert.ToString(obReader.GetValue(1)) + "," + Convert.ToString(obReader.GetValue(2)) + "," + Convert.ToString(obReader.GetValue(3)) + "," + Convert.ToString(obReader.GetValue(4)) + "\r\n";
                        obReader.Close();
                        objConnection.Close();
                        objConnection.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // Returning here skips the save; the finally block still disposes the
                        // connection.
                        MessageBox.Show(this, ex.Message);
                        return;
                    }
                    finally
                    {
                        objConnection.Dispose();
                    }
                    // With no matching rows, wrData is still an empty string when it is passed
                    // here.
                    ClassGlobals.Globals.SaveTextToFile(wrData, dlg.FileName);
                    MessageBox.Show(this,Properties.Resources.lblFileSaved);
                }
                catch (Exception ex)
                {
                    // Catches errors from building the connection and from saving the file.
                    MessageBox.Show(this, ex.Message);
                }
            }
        }
    }


}
