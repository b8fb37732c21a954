// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): the simple controls the program uses,
// each the matching WPF control under the Telerik name, and the Office 2016 theme palette.
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadButton : System.Windows.Controls.Button { }

    public class GroupBox : System.Windows.Controls.GroupBox { }

    public class RadListBox : System.Windows.Controls.ListBox { }

    public class RadRibbonButton : System.Windows.Controls.Button { }

    public class RadRibbonComboBox : System.Windows.Controls.ComboBox { }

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
