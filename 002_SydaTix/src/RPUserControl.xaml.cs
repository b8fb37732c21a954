using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for RPUserControl.xaml: one person in the Team, Same Title and Department
    /// lists of the related-people window.
    /// </summary>
    public partial class RPUserControl : UserControl
    {
        /* dependency properties */

        public static readonly DependencyProperty PlyncName = DependencyProperty.Register("lyncName", typeof(string), typeof(RPUserControl), new PropertyMetadata(string.Empty));
        public string lyncName
        {
            get { return (string)GetValue(PlyncName); }
            set { SetValue(PlyncName, value); }
        }

        public static readonly DependencyProperty PlyncSource = DependencyProperty.Register("lyncSource", typeof(string), typeof(RPUserControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// The person's extension.
        /// </summary>
        public string lyncSource
        {
            get { return (string)GetValue(PlyncSource); }
            set { SetValue(PlyncSource, value); }
        }

        public static readonly DependencyProperty PlyncTitle = DependencyProperty.Register("lyncTitle", typeof(string), typeof(RPUserControl), new PropertyMetadata(string.Empty));
        public string lyncTitle
        {
            get { return (string)GetValue(PlyncTitle); }
            set { SetValue(PlyncTitle, value); }
        }

        public static readonly DependencyProperty PlyncPic = DependencyProperty.Register("lyncPic", typeof(ImageSource), typeof(RPUserControl), new PropertyMetadata(null));
        public ImageSource lyncPic
        {
            get { return (ImageSource)GetValue(PlyncPic); }
            set { SetValue(PlyncPic, value); }
        }

        public static readonly DependencyProperty PlyncColor = DependencyProperty.Register("lyncColor", typeof(Brush), typeof(RPUserControl), new PropertyMetadata(Brushes.LightGray));
        /// <summary>
        /// Presence colour of the status dot.
        /// </summary>
        public Brush lyncColor
        {
            get { return (Brush)GetValue(PlyncColor); }
            set { SetValue(PlyncColor, value); }
        }

        public RPUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Values are read once on load, like BACallsControl.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Itempic.ImageSource = lyncPic;
                statusColor.Fill = lyncColor;
                nameText.Text = lyncName;
                titleText.Text = lyncTitle;
                ToolTip = (lyncName + " (" + lyncSource + ")").Replace("()", "");
            }
            catch { }
        }
    }
}
