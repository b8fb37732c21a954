using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Timers;
using SydaTix.ClassGlobals;
using SydaTix.ClassData;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for StOption.xaml
    /// </summary>
    public partial class StOption : Window
    {
        string myuri = "";

        public StOption(string uri)
        {
            myuri = uri;
            InitializeComponent();
        }

        private void SupTransferButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.STOption = "Complete";
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            ClassGlobals.Globals.STOption = "Abort";         

            try
            {
                dName.Text = ClassGlobals.Globals.getCachedExt(myuri).Name;
                dImg.Source = ClassGlobals.Globals.getCachedImageExtended(myuri, dName.Text, true);
            }
            catch { }

            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1") { this.Topmost = true; } else { this.Topmost = true; } 
            }
            catch { }

            try
            {
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new System.Windows.Media.FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch { }
        }

        private void AbortTransferButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.STOption = "Abort";
            this.Close();
        }

        private void VMTransferButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.STOption = "Voicemail";
            this.Close();
        }

        private void ParkButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.STOption = "Park";
            this.Close();
        }

        private void ParkForButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.STOption = "ParkFor";
            this.Close();
        }
        
    }
}
