using System.Windows;

namespace OnPage
{
    /// <summary>
    /// Starts the paging window from the command line: onpage.exe user password recipient from.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new MainWindow(e.Args[0], e.Args[1], e.Args[2], e.Args[3]).Show();
        }
    }
}
