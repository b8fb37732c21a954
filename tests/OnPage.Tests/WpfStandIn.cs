// Test stand-in for the few WPF types the paging window's code uses (WPF does not load on mono),
// with the controls that MainWindow.xaml names; MessageBox records the captions it was shown.
using System.Collections.Generic;
using System.Windows.Controls;

namespace System.Windows
{
    public class Window { }
    public class RoutedEventArgs : EventArgs { }
    public enum MessageBoxButton { OK }
    public enum MessageBoxResult { OK }
    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button) { Shown.Add(caption); return MessageBoxResult.OK; }
    }
}

namespace System.Windows.Controls
{
    public class TextBox { public string Text = ""; public bool Focus() => true; }
    public class ComboBox { public List<object> Items = new List<object>(); public object SelectedItem; }
}

namespace OnPage
{
    public partial class MainWindow
    {
        internal TextBox recipTXT = new TextBox(), subjTXT = new TextBox(), msgText = new TextBox();
        internal ComboBox cbPriority = new ComboBox();
        private void InitializeComponent() { }
    }
}
