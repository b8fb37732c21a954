// Stand-in for Telerik UI for WPF gauges (RadRadialGauge, RadialScale, Needle): the gauge holds its
// scale; the scale lists its indicators and passes its Min and Max on to them; a needle is a
// progress bar showing its value within the scale's range.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadRadialGauge : ContentControl { }
}

namespace Telerik.Windows.Controls.Gauge
{
    public class RadialScale : ItemsControl
    {
        private double min;
        private double max = 100;

        public ItemCollection Indicators
        {
            get { return Items; }
        }

        public double Min
        {
            get { return min; }
            set { min = value; foreach (object i in Items) { if (i is Needle) ((Needle)i).Minimum = value; } }
        }

        public double Max
        {
            get { return max; }
            set { max = value; foreach (object i in Items) { if (i is Needle) ((Needle)i).Maximum = value; } }
        }
    }

    public class Needle : ProgressBar
    {
        public Needle()
        {
            Height = 20;
        }
    }
}
