/*
 * WPF dialog that creates a new extension group under a typed name, either local or global. Each
 * button strips apostrophes from the name and rejects it if any of three Globals lookups already
 * knows it. Otherwise it saves the group through Globals and adds it to the cdGroup cache. It then
 * opens ExtensionGroupModify modally for that name and closes itself once that window returns. On
 * load, the dialog applies registry display settings and starts analytics tracking in the
 * background.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SydaTix.ClassGlobals;
using SydaTix.Properties;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ExtensionGroupNew.xaml
    /// </summary>
    public partial class ExtensionGroupNew : Window
    {
        public ExtensionGroupNew()
        {
            InitializeComponent();
        }

        private void newEGLocalButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtGroupName.Text))
                {
                    // The name is checked as it will be saved, with apostrophes removed. So
                    // "O'Neil" fails this check if a group named "ONeil" already exists.
                    if ((!Globals.IsCustomGlobal(txtGroupName.Text.Replace("'", "")) && !Globals.IsCustomLocalMine(txtGroupName.Text.Replace("'", "")) &&
                        !Globals.IsCustomGlobalTapi(txtGroupName.Text.Replace("'", ""))))
                    {
                        // The value of the registry key "Extension" is passed with the cleaned
                        // name to the insert and again to the cache entry, which is tagged "LOCAL"
                        // so it can be told apart from global groups.
                        Globals.InsertLocalExt(BReg.GetKey("Extension"), txtGroupName.Text.Replace("'", ""));
                        Globals.cdGroup.Add(new Globals.cacheGroup(BReg.GetKey("Extension"),
                            txtGroupName.Text.Replace("'", ""), "LOCAL"));

                        // ShowDialog blocks until the modify window closes, so this window stays
                        // open behind it and closes only afterwards.
                        var eg = new ExtensionGroupModify(txtGroupName.Text.Replace("'", ""));
                        eg.ShowDialog();
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show(this, Properties.Resources.lblEGNameError);
                    }
                }
                else
                {
                    MessageBox.Show(this, Properties.Resources.lblEGNameMissing);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Follows the same path as the local button, but calls InsertGlobalExt and tags the cache
        /// entry "GLOBAL". It runs the same three name checks, so a new global name cannot clash
        /// with an existing local or global group.
        /// </summary>
        private void newEGGlobalButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(txtGroupName.Text))
                {
                    if (!Globals.IsCustomGlobal(txtGroupName.Text.Replace("'", "")) && !Globals.IsCustomLocalMine(txtGroupName.Text.Replace("'", "")) &&
                        !Globals.IsCustomGlobalTapi(txtGroupName.Text.Replace("'", "")))
                    {
                        Globals.InsertGlobalExt(BReg.GetKey("Extension"), txtGroupName.Text.Replace("'", ""));
                        Globals.cdGroup.Add(new Globals.cacheGroup(BReg.GetKey("Extension"),
                            txtGroupName.Text.Replace("'", ""), "GLOBAL"));

                        var eg = new ExtensionGroupModify(txtGroupName.Text.Replace("'", ""));
                        eg.ShowDialog();
                        this.Close();
                    }
                    else
                    {
                        MessageBox.Show(this, Properties.Resources.lblEGNameError);
                    }
                }
                else
                {
                    MessageBox.Show(this, Properties.Resources.lblEGNameMissing);
                }
            }
            catch
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Track screen using Google analytics
            try
            {
                // The tracking call runs on a pool thread so loading does not wait for it. The
                // surrounding try only covers starting the task, not errors raised inside it.
                Task.Factory.StartNew(() =>
                {
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    GoogleApi.TrackScreen("EG New", "BOC",
                        "Version: " + version.ToString());
                });
            }
            catch
            {
            }

            //set always on top property
            try
            {
                // Only the exact text "1" turns this on; any other value leaves Topmost at its
                // default.
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch
            {
            }

            //Font Size & Family
            try
            {
                // If the size text cannot be converted, the exception also skips the font family
                // line, so both keep the window's defaults.
                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch
            {
            }
        }
    }
}
