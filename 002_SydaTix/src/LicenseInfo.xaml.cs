/*
 * A WPF window that shows the company name, licensed seat count, current usage and license end
 * date, with a gauge whose needle marks usage on a scale from 1 to the seat count. On load it
 * applies the AlwaysOnTop setting and calls loadInfo, which the refresh button reruns. Each block
 * sits in its own empty catch, so one failing read stops only the rest of that block.
 */
using SydaTix;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for LicenseInfo.xaml
    /// </summary>
    public partial class LicenseInfo : Window
    {
        public LicenseInfo()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    base.Topmost = true;
                }
            }
            catch
            {
            }
            try
            {
                this.loadInfo();
            }
            catch
            {
            }
        }

        private void loadInfo()
        {
            try
            {
                // Tracking runs on a background task so the window does not wait for it, and
                // exceptions thrown inside the task are not caught by this try.
                System.Threading.Tasks.Task.Factory.StartNew(delegate
                {
                    System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("License Info", "BOC", "Version: " + version.ToString());
                });
            }
            catch
            {
            }
            try
            {
                // A missing or non-numeric CustomFontSize throws here, which also skips the font
                // family.
                base.FontSize = System.Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                base.FontFamily = new FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch
            {
            }
            try
            {
                this.txtCompany.Text = ClassGlobals.Globals.getSetting("Company");
                this.txtLicenseCount.Text = ClassGlobals.Globals.base64Decode(ClassGlobals.Globals.getDeploymentInfo("clc"));
                this.txtLicenseUsage.Text = ClassGlobals.Globals.getUsageCount(true).ToString();
                // The stored date is parsed with the invariant culture but shown in the current
                // culture's default format.
                this.txtLicenseEndDate.Text = System.DateTime.Parse(ClassGlobals.Globals.base64Decode(ClassGlobals.Globals.getDeploymentInfo("CEndDate")), System.Globalization.CultureInfo.InvariantCulture).ToString();
                this.needle.Value = System.Convert.ToDouble(ClassGlobals.Globals.getUsageCount(true));
                this.radialScale.Min = 1.0;
                // Max is parsed from the seat count text set above, so a non-numeric count fails
                // only here, after the text fields are filled.
                this.radialScale.Max = System.Convert.ToDouble(this.txtLicenseCount.Text);
            }
            catch
            {
            }
        }

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.loadInfo();
        }
    }
}
