// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): the simple controls the program uses,
// each the matching WPF control under the Telerik name, and the Office 2016 theme palette. The
// ribbon is a tab control of ribbon tabs showing their groups in a row, each group a group box laying
// its buttons out in a row; the grid view is a data grid, disabled with a wait cursor while busy.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadButton : System.Windows.Controls.Button { }

    public class GroupBox : System.Windows.Controls.GroupBox { }

    public class RadListBox : System.Windows.Controls.ListBox { }

    public class RadRibbonButton : System.Windows.Controls.Button { }

    public class RadRibbonComboBox : System.Windows.Controls.ComboBox { }

    public class RadRibbonView : System.Windows.Controls.TabControl
    {
        public string ApplicationName { get; set; }

        public string Title { get; set; }

        public bool IsMinimized { get; set; }
    }

    // A ribbon tab shows its groups side by side.
    [ContentProperty(nameof(Items))]
    public class RadRibbonTab : TabItem
    {
        private readonly ItemsControl row = RadRibbonGroup.Row();

        public RadRibbonTab()
        {
            Content = row;
        }

        public ItemCollection Items
        {
            get { return row.Items; }
        }
    }

    // A ribbon group is a group box showing its header over its buttons side by side.
    [ContentProperty(nameof(Items))]
    public class RadRibbonGroup : System.Windows.Controls.GroupBox
    {
        private readonly ItemsControl row = Row();

        public RadRibbonGroup()
        {
            Content = row;
        }

        public ItemCollection Items
        {
            get { return row.Items; }
        }

        internal static ItemsControl Row()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            return new ItemsControl { ItemsPanel = new ItemsPanelTemplate(panel) };
        }
    }

    public class RadGridView : DataGrid
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(RadGridView), new PropertyMetadata(false, (d, e) =>
            {
                var g = (RadGridView)d;
                g.IsEnabled = !(bool)e.NewValue;
                g.Cursor = (bool)e.NewValue ? Cursors.Wait : null;
            }));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
    }

    // The theme colours the program sets; plain values kept for whoever styles with them.
    public class Office2016Palette
    {
        public static Office2016Palette Palette { get; } = new Office2016Palette();

        public Color AccentColor { get; set; }
        public Color MainColor { get; set; }
        public Color MarkerColor { get; set; }
        public Color MouseOverColor { get; set; }
        public Color PrimaryColor { get; set; }
        public Color AlternativeColor { get; set; }
        public Color SelectedColor { get; set; }
        public Color AccentMouseOverColor { get; set; }
        public Color AccentPressedColor { get; set; }
        public Color BasicColor { get; set; }
        public Color IconColor { get; set; }
    }
}
