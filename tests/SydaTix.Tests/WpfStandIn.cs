// Test stand-in for the few WPF types that Globals uses (WPF does not load on mono): brushes and images.
namespace System.Windows.Media
{
    public class ImageSource { }
    public class Brush { }
    public static class Brushes
    {
        public static readonly Brush SteelBlue = new Brush(), WhiteSmoke = new Brush(), Brown = new Brush(), Gray = new Brush(),
            Green = new Brush(), Orange = new Brush(), Red = new Brush(), Yellow = new Brush();
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption { OnLoad }
    public class BitmapImage : ImageSource
    {
        public BitmapCacheOption CacheOption { get; set; }
        public Uri UriSource { get; set; }
        public int DecodePixelWidth { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
        public void Freeze() { }
    }
}

namespace System.Windows
{
    public static class SystemParameters { public static bool IsRemoteSession => false; }
}

namespace Telerik.Windows.Controls { internal class Namespace { } }
