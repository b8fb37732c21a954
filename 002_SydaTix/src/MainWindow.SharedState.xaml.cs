/*
 * Holds private per-window state for MainWindow: a Dispatcher reference, login reply data from the
 * TT SDK model, and two boolean flags that both start false.
 */
using System.DirectoryServices.AccountManagement;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Resources;
using TT.Win.SDK.Model;
using System.Xml.Serialization;
using Telerik.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace SydaTix
{
    public partial class MainWindow : Window
    {
        private Dispatcher dispatcher;
        private bool EGloading = false;

        #region Master Globals

        /// <summary>
        /// Null until assigned, as it has no initializer.
        /// </summary>
        private TT.Win.SDK.Model.LoginReplyData loginReplyData;
        private bool loadSelRunning = false;

        #endregion

    }
}
