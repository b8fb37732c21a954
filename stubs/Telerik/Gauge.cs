// Stand-in for Telerik UI for WPF gauges (RadRadialGauge, RadialScale, Needle): plain WPF controls
// holding the scale and its indicators.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace Telerik.Windows.Controls
{
    public class RadRadialGauge : System.Windows.Controls.ContentControl { }
}

namespace Telerik.Windows.Controls.Gauge
{
    [ContentProperty(nameof(Indicators))]
    public class RadialScale : System.Windows.Controls.Control
    {
        public ObservableCollection<object> Indicators { get; } = new ObservableCollection<object>();
    }

    public class Needle : System.Windows.Controls.Control { }
}
