// Stand-in for Telerik UI for WPF charts (RadCartesianChart, Telerik.Windows.Controls.ChartView axes
// and series, Telerik.Charting data points): the chart is an ItemsControl whose items are its series;
// each series is an ItemsControl that lists its data points as "category: value".
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Windows.Controls
{
    public class RadCartesianChart : ItemsControl
    {
        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }

        public ChartSmartLabelsStrategy SmartLabelsStrategy { get; set; }

        public ItemCollection Series
        {
            get { return Items; }
        }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public abstract class CartesianAxis
    {
        public object Title { get; set; }
    }

    public class CategoricalAxis : CartesianAxis { }

    public class LinearAxis : CartesianAxis { }

    public class ChartSmartLabelsStrategy { }

    public enum ChartSelectionMode { None, Single, Multiple }

    public abstract class CartesianSeries : ItemsControl
    {
        public bool ShowLabels { get; set; }
    }

    public class BarSeries : CartesianSeries
    {
        public ObservableCollection<Telerik.Charting.CategoricalDataPoint> DataPoints { get; } = new ObservableCollection<Telerik.Charting.CategoricalDataPoint>();

        public BarSeries()
        {
            ItemsSource = DataPoints;
        }
    }
}

namespace Telerik.Charting
{
    public class CategoricalDataPoint
    {
        public object Category { get; set; }

        public double? Value { get; set; }

        public override string ToString()
        {
            return Category + ": " + Value;
        }
    }
}
