using System;
using System.Threading;

using System.Windows;




namespace SydaTix
{
    /// <summary>
    /// Interaction logic for BNotify.xaml
    /// </summary>
    public partial class BNotify : Window
    {
        public BNotify(string myTitle, string myMsg)
        {
            title = myTitle; message = myMsg;
            InitializeComponent();
      
            // Queued so it runs after the caller has shown the window. Before that there is no
            // presentation source, and ActualWidth and ActualHeight are zero.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                WindowStyle = WindowStyle.None;
                Background = System.Windows.Media.Brushes.Transparent;
                NTitle.Text = title;
                NMsg.Text = message;

                var r = System.Windows.SystemParameters.WorkArea;
                // The work-area corner is converted through the window's device transform before
                // the window is placed against it.
                var matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                System.Windows.Point dpiWidthHeight = matrix.Transform(new System.Windows.Point(r.Right, r.Bottom));

                // The bottom edge meets the work area's bottom, and the right edge sits 100 units
                // in from its right side. For example, a right edge of 1920 and a width of 300
                // give Left = 1520.
                Left = dpiWidthHeight.X - ActualWidth - 100;
                Top = dpiWidthHeight.Y - ActualHeight;
            }));        
        }


        #region Form
        string title = "";
        string message = "";
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            #region Ontop
            try
            {
                if (SydaTix.ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    Topmost = true;
                }
            }
            catch { }
            #endregion

            try
            {
                // The notice closes itself five seconds after loading.
                mtimer.Interval = 5000;
                mtimer.Start();
                mtimer.Elapsed += mtimer_Elapsed;
                dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

                NTitle.Text = title;
                NMsg.Text = message;

            }
            catch { }

        }
        System.Windows.Threading.Dispatcher dispatcher;
        System.Timers.Timer mtimer = new System.Timers.Timer();
        /// <summary>
        /// The timer fires on a thread-pool thread. It is disabled so it fires only once, and Close
        /// is marshalled to the UI dispatcher captured in Window_Loaded.
        /// </summary>
        private void mtimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            mtimer.Enabled = false;

            dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                try
                {
                    killthread();
                }
                catch { }
            }));
        }
        private void killthread()
        {
            try
            {
                Close();
            }
            catch { }
        }

        #endregion
    }
}
