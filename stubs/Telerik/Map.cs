// Stand-in for Telerik UI for WPF maps (RadMap, InformationLayer, MapPinPoint, MapLayer, Location):
// the map is an ItemsControl holding its layers; a layer lists the items put on it, and each pin
// point shows its image and text. Centre, zoom and the attached location are kept as set.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class RadMap : ItemsControl
    {
        public Map.Location Center { get; set; }

        public double ZoomLevel { get; set; }
    }
}

namespace Telerik.Windows.Controls.Map
{
    public struct Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public override string ToString()
        {
            return Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class InformationLayer : ItemsControl { }

    public class MapPinPoint : ContentControl
    {
        private readonly Image image = new Image { Width = 24, Height = 24 };
        private readonly TextBlock text = new TextBlock();

        public MapPinPoint()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(image);
            panel.Children.Add(text);
            Content = panel;
        }

        public ImageSource ImageSource
        {
            get { return image.Source; }
            set { image.Source = value; }
        }

        public string Text
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        public object BalloonData
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }
    }

    public static class MapLayer
    {
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.RegisterAttached("Location", typeof(Location), typeof(MapLayer), new PropertyMetadata(default(Location)));

        public static readonly DependencyProperty MaxScaleProperty =
            DependencyProperty.RegisterAttached("MaxScale", typeof(double), typeof(MapLayer), new PropertyMetadata(double.PositiveInfinity));

        public static readonly DependencyProperty BaseZoomLevelProperty =
            DependencyProperty.RegisterAttached("BaseZoomLevel", typeof(double), typeof(MapLayer), new PropertyMetadata(double.NaN));

        public static void SetLocation(DependencyObject element, Location value)
        {
            element.SetValue(LocationProperty, value);
        }

        public static void SetMaxScale(DependencyObject element, double value)
        {
            element.SetValue(MaxScaleProperty, value);
        }

        public static void SetBaseZoomLevel(DependencyObject element, double value)
        {
            element.SetValue(BaseZoomLevelProperty, value);
        }
    }
}
