/*
 * A WPF dialog that asks for a transfer destination for the selected call and passes it back
 * through the shared ClassGlobals.Globals.FFTransferDst field. On load it applies registry-backed
 * settings (always-on-top, font, theme brush, transfer type), shows the caller ID and the local
 * user's cached picture and name, and starts screen tracking in the background. Clicking the
 * button or pressing Return stores the typed text and closes the window, while the checkbox writes
 * its state to the "FFTransferType" key. Each step has its own empty catch, so one failing setting
 * doesn't stop the rest.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace SydaTix
{
    public partial class FFTransfer
    {
        public FFTransfer()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tracking runs on a thread-pool task so the window isn't held up; the surrounding
                // catch only covers starting the task, not exceptions thrown inside it.
                Task.Factory.StartNew(() =>
                {
                    //start google tracking
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("FF Transfer", "BOC", "Version: " + version);
                });
            }
            catch { }

            try
            {
                //logic - "AlwaysOnTop"
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    Topmost = true;
                }
            }
            catch { }

            try
            {
                // Size and family share one try, so if the size value can't be converted the
                // family line is skipped too.
                FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                FontFamily = new System.Windows.Media.FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch { }

            try
            {
                transText.Focus();
            }
            catch { }

            try
            {

                var idname = ClassGlobals.Globals.selectedCall.Calleridname;
                var idnum = string.Empty;

                // Ten-digit IDs are parsed and formatted, e.g. "5551234567" becomes "(555)
                // 123-4567"; other lengths appear as-is. A ten-character ID that isn't numeric
                // makes ToInt64 throw, leaving CIDText untouched.
                if (ClassGlobals.Globals.selectedCall.Callerid.Length == 10)
                {
                    idnum = string.Format("{0:(###) ###-####}", System.Convert.ToInt64(ClassGlobals.Globals.selectedCall.Callerid));
                }
                else
                {
                    idnum = ClassGlobals.Globals.selectedCall.Callerid;
                }

                CIDText.Text = "Current Call: " + idname + " - " + idnum;

            }
            catch { }


            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                // The brush is set before the font lines, so a font failure here can't skip the
                // theme background.
                FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                FontFamily = new System.Windows.Media.FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch { }

            try
            {

                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

                //get extension
                var extension = ClassGlobals.BReg.GetKey("Extension");

                //get the user
                var tempname = ClassGlobals.Globals.getCachedExt(extension).Name;

                //user image
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(extension, tempname, false);
                Itemtext.VerticalAlignment = VerticalAlignment.Center;
                //user text
                Itemtext.Text = (tempname + " (" + extension + ")").Replace("()", "");
            }
            catch { }

            //get the ff transfer type setting
            try
            {
                // Any value other than "1", including a missing key, leaves the box unchecked.
                // Setting IsChecked to true raises Checked, which writes the same value back.
                if (ClassGlobals.BReg.GetKey("FFTransferType") == "1")
                {
                    SupCheckBox.IsChecked = true;
                }
                else
                {
                    SupCheckBox.IsChecked = false;
                }
            }
            catch { }
        }

        private void TransferButton_Click(object sender, RoutedEventArgs e)
        {
            //hand the transfer destination back
            try
            {
                // The text is stored exactly as typed, with no trimming, and an empty box stores
                // empty text.
                ClassGlobals.Globals.FFTransferDst = transText.Text;
                Close();
            }
            catch { }
        }

        private void SupCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both handlers read IsChecked rather than relying on which event fired, so their
                // bodies are identical.
                if (SupCheckBox.IsChecked == true)
                {
                    ClassGlobals.BReg.SetKey("FFTransferType", "1");
                }
                else
                {
                    ClassGlobals.BReg.SetKey("FFTransferType", "0");
                }
            }
            catch { }
        }

        private void transText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    // Passing nulls works because the click handler uses neither argument.
                    TransferButton_Click(null, null);
                }
            }
            catch { }
        }

        private void SupCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SupCheckBox.IsChecked == true)
                {
                    ClassGlobals.BReg.SetKey("FFTransferType", "1");
                }
                else
                {
                    ClassGlobals.BReg.SetKey("FFTransferType", "0");
                }
            }
            catch { }
        }
    }
}
