// Stand-in for Telerik UI for WPF desktop alerts (RadDesktopAlert, RadDesktopAlertManager): the alert
// is a content control; the manager shows each alert in a small borderless window stacked up from
// the bottom-right corner of the work area and closes it after ShowDuration milliseconds.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    public class RadDesktopAlert : HeaderedContentControl
    {
        public object Icon { get; set; }

        public Thickness IconMargin { get; set; }

        public double IconColumnWidth { get; set; }

        public int ShowDuration { get; set; } = 5000;
    }

    public class RadDesktopAlertManager
    {
        private readonly List<Window> shown = new List<Window>();

        public double AlertsDistance { get; set; }

        public void ShowAlert(RadDesktopAlert alert, bool useAnimation)
        {
            var panel = new DockPanel();
            var icon = alert.Icon as UIElement;
            if (icon != null)
            {
                var holder = new ContentControl { Content = icon, Margin = alert.IconMargin, Width = alert.IconColumnWidth };
                DockPanel.SetDock(holder, Dock.Left);
                panel.Children.Add(holder);
            }
            var header = new TextBlock { Text = Convert.ToString(alert.Header), FontWeight = FontWeights.Bold, Foreground = alert.Foreground };
            DockPanel.SetDock(header, Dock.Top);
            panel.Children.Add(header);
            panel.Children.Add(new ContentControl { Content = alert.Content, Foreground = alert.Foreground, VerticalContentAlignment = alert.VerticalContentAlignment });

            var window = new Window
            {
                Content = panel,
                Background = alert.Background,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Width = 320,
                Height = 100,
            };
            Rect area = SystemParameters.WorkArea;
            double below = 0;
            foreach (Window w in shown)
            {
                below += w.Height + AlertsDistance;
            }
            window.Left = area.Right - window.Width - AlertsDistance;
            window.Top = area.Bottom - window.Height - AlertsDistance - below;
            window.Closed += (s, e) => shown.Remove(window);
            shown.Add(window);
            window.Show();

            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(alert.ShowDuration) };
            timer.Tick += (s, e) => { timer.Stop(); window.Close(); };
            timer.Start();
        }
    }
}
