/*
 * Shows a pop-up of actions for one extension: its picture and name, the caller ID of the
 * currently selected call, and buttons enabled according to call state and the flags passed in.
 * Each action button stores its action name in `Globals.LastPopUpAction` and closes the window.
 * When CBDefault is checked, the button also saves that action as a default under a BReg key
 * chosen by the flags. The window restores its position and size from the `DropOptionsPos` key on
 * load and writes them back when closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;

namespace SydaTix
{
    public partial class DropOptions : Window
    {
        /// <summary>
        /// Copies of the constructor arguments. `clo`, `cmyab` and `cglobalab` are tested in that
        /// order to pick the default-action key family, and `cdc` picks the DC or DD suffix and
        /// also gates CallButton.
        /// </summary>
        string cext;
        string cname;
        string cstate;
        bool clo;
        bool cmyab;
        bool cglobalab;
        bool cdc;
        System.Windows.Point cmyloc;

        /// <summary>
        /// Only stores the arguments. All UI setup waits for Window_Loaded, after the XAML is
        /// built.
        /// </summary>
        public DropOptions(string ext, string name, string state, bool lo, bool myab, bool globalab, bool dc, System.Windows.Point myloc)
        {
            InitializeComponent();
            cext = ext;
            cname = name;
            cstate = state;
            clo = lo;
            cmyab = myab;
            cglobalab = globalab;
            cdc = dc;
            cmyloc = myloc;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Topmost is changed only when the setting is exactly "1". Otherwise the window
                // keeps the value from its XAML.
                if (ClassGlobals.BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch
            {
            }
            try
            {
                bkPanel.Background = ClassGlobals.Globals.themeBrush;
                this.FontSize = Convert.ToDouble(ClassGlobals.BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(ClassGlobals.BReg.GetKey("CustomFontFamily"));
            }
            catch
            {
            }
            try
            {
                string tempcname = ClassGlobals.Globals.selectedCall.Calleridname;
                string tempcnum = "";
                // A 10-character caller ID is formatted as a phone number, for example
                // "5551234567" becomes "(555) 123-4567". Non-digit text makes Convert throw, and a
                // missing selected call throws a null reference. In both cases the catch leaves
                // CIDText unchanged.
                if (ClassGlobals.Globals.selectedCall.Callerid.Length == 10)
                {
                    tempcnum = String.Format("{0:(###) ###-####}", Convert.ToInt64(ClassGlobals.Globals.selectedCall.Callerid));
                }
                else
                {
                    tempcnum = ClassGlobals.Globals.selectedCall.Callerid;
                }
                CIDText.Text = "Current Call: " + tempcname + " - " + tempcnum;
            }
            catch { }
            try
            {
                // Expects "left,top,height,width" as written by Window_Closing, for example
                // "100,50,300,400". A missing key, too few parts or a non-number throws, and the
                // window is then centred instead.
                string[] tempRev = ClassGlobals.BReg.GetKey("DropOptionsPos").Split(',');
                double tempLeft = Convert.ToDouble(tempRev[0], CultureInfo.InvariantCulture);
                double tempTop = Convert.ToDouble(tempRev[1], CultureInfo.InvariantCulture);
                double tempHeight = Convert.ToDouble(tempRev[2], CultureInfo.InvariantCulture);
                double tempWidth = Convert.ToDouble(tempRev[3], CultureInfo.InvariantCulture);
                this.Left = tempLeft;
                this.Top = tempTop;
                this.Height = tempHeight;
                this.Width = tempWidth;
            }
            catch
            {
                try
                {
                    // Centres the window in the work area, for example (1920 - 400) / 2 = 760 for
                    // a 400-wide window on a 1920-wide area starting at 0.
                    this.Left = SystemParameters.WorkArea.Left + (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
                    this.Top = SystemParameters.WorkArea.Top + (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
                }
                catch { }
            }
            // Runs after positioning, whether the saved position loaded or the fallback was used.
            setScreenItems();
        }

        private void setScreenItems()
        {
            try
            {
                Itempic.ImageSource = ClassGlobals.Globals.getCachedImageExtended(cext, cname, false);
                Itemtext.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                Itemtext.Text = cname + " (" + cext + ")";
            }
            catch
            {
            }
            try
            {
                // Calling is possible only when `dc` is set.
                if (cdc == false)
                {
                    CallButton.IsEnabled = false;
                }
                // Parking is allowed only while the state is exactly "TALK".
                if (cstate != "TALK")
                {
                    ParkForButton.IsEnabled = false;
                }
                // Any of the three flags disables parking and voicemail transfer regardless of the
                // call state.
                if (clo == true || cmyab == true || cglobalab == true)
                {
                    ParkForButton.IsEnabled = false;
                    VMTransferButton.IsEnabled = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The action is recorded whether or not the box is checked. With the box checked, for
        /// example clo false, cmyab true and cdc false, the key DefaultActionMYABDD is set to
        /// "TRANSFER".
        /// </summary>
        private void TransferButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.LastPopUpAction = "TRANSFER";
            if (CBDefault.IsChecked == true)
            {
                if (clo == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODC", "TRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODD", "TRANSFER");
                    }
                }
                else if (cmyab == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionMYABDC", "TRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionMYABDD", "TRANSFER");
                    }
                }
                else if (cglobalab == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionGlobalDC", "TRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionGlobalDD", "TRANSFER");
                    }
                }
                else
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDC", "TRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDD", "TRANSFER");
                    }
                }
            }
            Close();
        }

        /// <summary>
        /// Same key matrix as TransferButton_Click, storing "SUPTRANSFER".
        /// </summary>
        private void SupTransferButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.LastPopUpAction = "SUPTRANSFER";
            if (CBDefault.IsChecked == true)
            {
                if (clo == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODC", "SUPTRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODD", "SUPTRANSFER");
                    }
                }
                else if (cmyab == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionMYABDC", "SUPTRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionMYABDD", "SUPTRANSFER");
                    }
                }
                else if (cglobalab == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionGlobalDC", "SUPTRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionGlobalDD", "SUPTRANSFER");
                    }
                }
                else
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDC", "SUPTRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDD", "SUPTRANSFER");
                    }
                }
            }
            Close();
        }

        /// <summary>
        /// Uses only two key families: LO when `clo` is set, and Ext keys for everything else,
        /// including the `cmyab` and `cglobalab` cases.
        /// </summary>
        private void VMTransferButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.LastPopUpAction = "VMTRANSFER";
            if (CBDefault.IsChecked == true)
            {
                if (clo == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODC", "VMTRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODD", "VMTRANSFER");
                    }
                }
                else
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDC", "VMTRANSFER");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDD", "VMTRANSFER");
                    }
                }
            }
            Close();
        }

        /// <summary>
        /// Same two-family key choice as VMTransferButton_Click, storing "PARKFOR".
        /// </summary>
        private void ParkForButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.LastPopUpAction = "PARKFOR";
            if (CBDefault.IsChecked == true)
            {
                if (clo == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODC", "PARKFOR");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODD", "PARKFOR");
                    }
                }
                else
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDC", "PARKFOR");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDD", "PARKFOR");
                    }
                }
            }
            Close();
        }

        /// <summary>
        /// Uses the full four-family matrix, like TransferButton_Click, storing "CALL".
        /// </summary>
        private void CallButton_Click(object sender, RoutedEventArgs e)
        {
            ClassGlobals.Globals.LastPopUpAction = "CALL";
            if (CBDefault.IsChecked == true)
            {
                if (clo == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODC", "CALL");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionLODD", "CALL");
                    }
                }
                else if (cmyab == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionMYABDC", "CALL");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionMYABDD", "CALL");
                    }
                }
                else if (cglobalab == true)
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionGlobalDC", "CALL");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionGlobalDD", "CALL");
                    }
                }
                else
                {
                    if (cdc == true)
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDC", "CALL");
                    }
                    else
                    {
                        ClassGlobals.BReg.SetKey("DefaultActionExtDD", "CALL");
                    }
                }
            }
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Invariant culture makes decimals use "." so they cannot clash with the comma
                // separator. The order left, top, height, width must match the parsing in
                // Window_Loaded.
                string tempstore = Left.ToString(CultureInfo.InvariantCulture) + ",";
                tempstore = tempstore + Top.ToString(CultureInfo.InvariantCulture) + ",";
                tempstore = tempstore + this.Height.ToString(CultureInfo.InvariantCulture) + ",";
                tempstore += this.Width.ToString(CultureInfo.InvariantCulture);
                ClassGlobals.BReg.SetKey("DropOptionsPos", tempstore);
            }
            catch { }
        }
    }
}
