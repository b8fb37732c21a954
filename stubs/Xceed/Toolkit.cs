// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit): the controls the program's XAML and code
// use, as plain WPF controls with the used dependency properties. The busy indicator disables its
// content and shows a wait cursor while busy; the watermark is shown as the box's tooltip; the up-down
// controls are text boxes showing their value and reading it back when the edited box loses focus.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, (d, e) =>
            {
                var b = (BusyIndicator)d;
                b.IsEnabled = !(bool)e.NewValue;
                b.Cursor = (bool)e.NewValue ? System.Windows.Input.Cursors.Wait : null;
            }));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
    }

    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(WatermarkTextBox), new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).ToolTip = e.NewValue));

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
    }

    public class TimePicker : Primitives.UpDownBase<DateTime?> { }
}

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(T), typeof(UpDownBase<T>), new PropertyMetadata(default(T), (d, e) =>
            {
                var u = (UpDownBase<T>)d;
                string text = Convert.ToString(e.NewValue);
                if (u.Text != text)
                {
                    u.Text = text;
                }
            }));

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            try
            {
                Value = string.IsNullOrEmpty(Text) ? default(T) : (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(Text);
            }
            catch (Exception)
            {
                // Text that is not (yet) a value leaves the last value in place.
            }
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
