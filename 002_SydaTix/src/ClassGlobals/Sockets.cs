/*
 * Holds the default socket endpoint as two public static strings, a loopback address and a fixed
 * port, that other code can read or reassign.
 */
using System.DirectoryServices.AccountManagement;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Client;
using System.Xml.XPath;
using System.Timers;
using Telerik.Windows.Controls;
using Microsoft.Xrm.Sdk.Messages;
using System.Windows.Controls;
using SydaTix.ClassGlobals;
using System.Windows.Threading;
using System.Net.Sockets;

namespace SydaTix.ClassGlobals
{
    class Sockets
    {
        public static string SocketIP = "127.0.0.1";
        /// <summary>
        /// Kept as text, not a number.
        /// </summary>
        public static string SocketPort = "18675";

    }
}
