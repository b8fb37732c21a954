using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Threading;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Microsoft.Win32;
using System.Data.SqlClient;


using SydaTix.ClassGlobals;
using SydaTix.ClassData;
using System.Security;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for TSPInstall.xaml
    /// </summary>
    public partial class TSPInstall : Window
    {
        string CTIUser = "";
        string CTIPW = "";
        string Server1 = "";
        string Server2 = "";

        private string TSPInstallFileName = "CiscoTSP.exe";

        public TSPInstall()
        {
            InitializeComponent();
        }

        public class ServersClass
        {
            private string ping;
            private string address;

            public ServersClass(string ping, string address)
            {
                Ping = ping;
                Address = address;
            }

            
            public string Ping { get { return ping; } set { ping = value; } }

            public string Address { get { return address; } set { address = value; } }

        }
        private void installButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                installButton.IsEnabled = false;
                setBusyControl.IsBusy = true;

                Thread tt = new Thread(this.doinstall);
                tt.Start();
            }
            catch { }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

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
                CTIUser = Globals.getSetting("cmUser");
                CTIPW = Globals.base64Decode(Globals.getSetting("cmPassword"));

                loadServers();
            }
            catch { }


            try
            {
                if (IntPtr.Size == 8)
                {
                    TSPInstallFileName = "CiscoTSPx64.exe";
                }
            }
            catch { }
            


            try
            {
                if (Globals.getSetting("CMTsp") != TSPVer())
                {
                    if (!String.IsNullOrEmpty(Server1))
                    {
                        if (!String.IsNullOrEmpty(CTIUser))
                        {
                            installButton.IsEnabled = true;
                        }
                        else
                        {
                            statusText.Text = "Missing CUCM Application User.";
                        }
                    }
                    else
                    {
                        statusText.Text = "No CUCM servers found.";
                    }
                }
                else
                {
                    statusText.Text = "Already installed and up to date.";
                }
            }
            catch { }
        }

        private string TSPVer()
        {
            string rVal = "Not Installed";

            try
            {

                RegistryKey lksubkey = Registry.LocalMachine.OpenSubKey(@"Software\Cisco Systems, Inc.\Cisco TSP");

                if (lksubkey != null)
                {
                    rVal = lksubkey.GetValue("TSPVersion").ToString();
                    rVal = rVal.Replace("(", ".");
                    rVal = rVal.Replace(")", "");

                }
            }
            catch { }

            return rVal;

        }

        private bool IsValidIP(String addr)
        {
            System.Net.IPAddress ip;

            bool rVal = false;

            try
            {
                if (String.IsNullOrEmpty(addr))
                {
                    rVal = false;
                }
                else
                {
                    rVal = System.Net.IPAddress.TryParse(addr, out ip);
                }
            }
            catch { }


            return rVal;
        }

        private int GetPingMS(String hostNameOrAddress)
        {
            try
            {
                Ping ping = new Ping();
                PingReply pingReply = ping.Send(hostNameOrAddress);

                return Convert.ToInt32(pingReply.RoundtripTime);
            }
            catch
            {
                return 1000;
            }

        }

        private void save_file_from_url(string file_name, string url)
        {
            ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallbackMethod;
            ServicePointManager.Expect100Continue = true;

            HttpWebRequest request = ((HttpWebRequest)WebRequest.Create(url));
            request.AllowAutoRedirect = true;

            byte[] getFile;

            WebResponse response = request.GetResponse();
            using (BinaryReader sr = new BinaryReader(response.GetResponseStream()))
            {
                getFile = sr.ReadBytes(500000000); //inflated size.
                sr.Close();
    }
            response.Close();

            FileStream ms = new FileStream(file_name, FileMode.Create);
            BinaryWriter bw = new BinaryWriter(ms);
            try {
                bw.Write(getFile);
            }
            finally { ms.Close(); bw.Close(); }
        }

        private bool ServerCertificateValidationCallbackMethod(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Always accept
            return true;
        }

        private string DoGetHostAddresses(string hostname)
        {
            string rVal = "Error";

            try
            {

                IPAddress[] addresses = System.Net.Dns.GetHostAddresses(hostname);

                Console.WriteLine("GetHostAddresses({0}) returns:", hostname);

                foreach (IPAddress address in addresses)
                {
                    Console.WriteLine("    {0}", address);
                    return address.ToString();

                }
            }
            catch { }

            return rVal;
        }

        private void loadServers()
        {
            string ping = "0";
            List<ServersClass> servs = new List<ServersClass>();

            SqlConnection myConnection = new SqlConnection(BData.DBConnString);
            
            try
            {
                String myAddress = "";

                myConnection.Open();
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = "select ipaddress from cucm_table";

                SqlDataReader myReader = null;

                myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    myAddress = myReader.GetString(0).ToString();
                    myAddress = DoGetHostAddresses(myAddress);
                    ping = GetPingMS(myAddress).ToString();
                    ping = ping.PadLeft(5, '0');
                    servs.Add(new ServersClass(ping, myAddress));
                }

                myConnection.Close();
                myConnection.Dispose();
            }
            catch(Exception myexception)
            {

                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(myexception, true);
                string messagetoshow = "loadServers: An Error was trapped in IxteRex Operator Console.\r\n";
                messagetoshow += trace.GetFrame(0).GetMethod().Name + "\r\n" + myexception.Message.ToString();
                messagetoshow += "Line: " + trace.GetFrame(0).GetFileLineNumber().ToString();
                messagetoshow += "Column: " + trace.GetFrame(0).GetFileColumnNumber().ToString();

                System.Windows.MessageBox.Show(this, messagetoshow);
            }
            finally
            {
                if (myConnection != null)
                {
                    myConnection.Dispose();
                }
            }

            try
            {
                serversDG.ItemsSource = servs;
               
                if(servs.Count > 1)
                {
                    Server1 = servs[0].Address;
                    Server2 = servs[1].Address;
                }

                if(servs.Count == 1)
                {
                    Server1 = servs[0].Address;
                }
            }
            catch { }
        }


        private void doinstall()
        {
            try
            {
                string installstr = "";

                save_file_from_url(Globals.FolderBase + TSPInstallFileName, "http://" + Server1 + "/plugins/" + TSPInstallFileName);   


                if (File.Exists(Globals.FolderBase + TSPInstallFileName))
                {
                    if (!String.IsNullOrEmpty(Server1) && !String.IsNullOrEmpty(Server2))
                    {
                        installstr = "/s /v\" /qn PASS=\\\"" + CTIPW + "\\\" USER=\\\"" + CTIUser + "\\\" CTI1=\\\"" + Server1 + "\\\" CTI1_TYPE=\\\"ipv4\\\" CTI2=\\\"" + Server2 + "\\\" CTI2_TYPE=\\\"ipv4\\\" AUTOUPGRADE_TYPE=\\\"ALWAYS\\\"\"";
                    }
                    else
                    {
                        installstr = "/s /v\" /qn PASS=\\\"" + CTIPW + "\\\" USER=\\\"" + CTIUser + "\\\" CTI1=\\\"" + Server1 + "\\\" CTI1_TYPE=\\\"ipv4\\\" AUTOUPGRADE_TYPE=\\\"ALWAYS\\\"\"";
                    }


                    if (BReg.GetKey("RequireElevated") == "1")
                    {
                        string dUser = "";
                        SecureString ss = new SecureString();

                        string dDomain = "";

                        try
                        {
                            dUser = BReg.GetKey("DomainUser");
                            dDomain = BReg.GetKey("DomainName");
                            foreach (char c in Globals.base64Decode(BReg.GetKey("DomainPassword")).ToCharArray())
                            {
                                ss.AppendChar(c);
                            }
                        }
                        catch { }

                        if (dDomain == "NONE" || String.IsNullOrEmpty(dDomain)) { dDomain = null;  }

                        System.Diagnostics.Process.Start(Globals.FolderBase + TSPInstallFileName, installstr, dUser, ss, dDomain);   

                    }
                    else
                    {
                        System.Diagnostics.Process.Start(Globals.FolderBase + TSPInstallFileName, installstr);
                    }


                    while (Globals.getSetting("CMTsp") != TSPVer())
                    {
                        Thread.Sleep(1000);
                    }

                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        setBusyControl.IsBusy = false;
                        System.Windows.MessageBox.Show(this, SydaTix.Properties.Resources.lblTSPDone);
                    }));
                    
                }

               

            }
            catch { }


        }

        
    }
}
