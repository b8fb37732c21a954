// Test stand-in for the WPF types that the windows under test use (WPF does not load on mono), with the controls
// that their XAML names; MessageBox keeps the last text shown and gives the answer that a test sets.
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows
{
    public enum MessageBoxButton { OK, YesNo }
    public enum MessageBoxImage { None, Question }
    public enum MessageBoxResult { Yes, No }
    public enum Visibility { Hidden }
    public enum VerticalAlignment { Center }
    public enum WindowStartupLocation { CenterScreen }
    public class DependencyObject { }
    public class RoutedEventArgs { public object OriginalSource; }

    public class Window : DependencyObject
    {
        private const BindingFlags Own = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        public bool Topmost, IsClosed;
        public double FontSize;
        public FontFamily FontFamily;
        public WindowStartupLocation WindowStartupLocation;
        public Threading.Dispatcher Dispatcher;
        public Window() { foreach (FieldInfo f in GetType().GetFields(Own).Where(f => f.FieldType == typeof(Control))) f.SetValue(this, new Control()); }
        protected void InitializeComponent() { }
        public void Show() { }
        public void ShowDialog() { }
        public void Close() { IsClosed = true; }

        /// <summary>Runs a handler of the window, as the button of that name does.</summary>
        public void Raise(string handler, string button = "")
        {
            GetType().GetMethod(handler, Own).Invoke(this, new object[] { this, new Input.ExecutedRoutedEventArgs { OriginalSource = new Button { Name = button } } });
        }
    }

    public static class MessageBox
    {
        public static string Shown;
        public static MessageBoxResult Answer;
        public static MessageBoxResult Show(string text, string caption = "", MessageBoxButton button = default) { Shown = text; return Answer; }
        public static MessageBoxResult Show(Window owner, string text, string caption = "", MessageBoxButton button = default, MessageBoxImage image = default) => Show(text);
    }
}

namespace System.Windows.Controls
{
    public class Control : DependencyObject
    {
        public string Name, Text = "";
        public bool IsEnabled;
        public int SelectedIndex;
        public object SelectedItem, DataContext, Background, ImageSource, Visibility, VerticalAlignment;
        public IList ItemsSource = new ArrayList(), SelectedItems = new ArrayList();
        public IList Items => ItemsSource;
        public void Focus() { }
    }
    public class Button : Control { }
    public class TextBox : Control { }
    public class SelectionChangedEventArgs { public IList AddedItems; }
}

namespace System.Windows.Input
{
    public class ExecutedRoutedEventArgs : RoutedEventArgs { }
    public class CanExecuteRoutedEventArgs { public bool CanExecute; }
}

namespace System.Windows.Media
{
    public class FontFamily { public FontFamily(string name) { } }
    public static class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject parent) => 0;
        public static DependencyObject GetChild(DependencyObject parent, int index) => null;
        public static DependencyObject GetParent(DependencyObject child) => null;
    }
}

namespace System.Windows.Threading { public class Dispatcher { public void BeginInvoke(Delegate method) { } } }
namespace System.Windows.Documents { internal class Namespace { } }
namespace System.Windows.Shapes { internal class Namespace { } }

namespace Microsoft.Win32
{
    public class OpenFileDialog
    {
        /// <summary>The file that the user picks; null cancels the dialog.</summary>
        public static string Picked;
        public string Title, Filter, FileName = Picked;
        public bool? ShowDialog() => Picked != null;
    }
}

namespace SydaTix
{
    public partial class EditNotes { internal Control bkPanel, Itempic, Itemtext, notesText, pnotesText; }
    public partial class ImportData { internal Control dbMyAB, dbEG, dbGAB, importButton3; }

    public partial class AddEditGAB
    {
        internal Control SaveButton, selCatCB, keysLV, addKeyName, updateKeyValue, txtNewCategory, txtPrimaryPhone, txtName, txtCompany,
            txtEmail1, txtEmail2, txtAddress1, txtAddress2, txtCity, txtState, txtZip, txtCountry, txtFirstName, txtLastName, txtTitle,
            txtDepartment, txtIPPhone, txtMobile, txtHome, txtPager, txtFax, txtManager, txtOffice, txtLocation, txtNotes,
            txtCustom1, txtCustom2, txtCustom3, txtCustom4, txtCustom5, txtCustom6, txtCustom7, txtCustom8, txtCustom9, txtCustom10,
            lblC1, lblC2, lblC3, lblC4, lblC5, lblC6, lblC7, lblC8, lblC9, lblC10;
    }

    // What the global address book's commands name of MainWindow's other parts and of other windows.
    public partial class MainWindow
    {
        internal Control globalLV, searchBox, gabCat;
        private ClassGlobals.Globals.cacheExt mySelectedExt;
        private void getGlobalAll() { }
        private void getGlobalSearch(string text) { }
        private void loadGABCat() { }
    }
    public class ImageForExtension : System.Windows.Window { public ImageForExtension(string key, bool global) { } }
    public class BAUserCalls : System.Windows.Window { public BAUserCalls(string ext) { } }
}
