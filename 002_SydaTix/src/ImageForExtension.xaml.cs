using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for ImageForExtension.xaml
    /// Sets the picture for a key (extension, caller ID number or name). Saving sets
    /// Globals.PictureRecache so the caller reloads the picture cache.
    /// </summary>
    public partial class ImageForExtension : Window
    {
        string key;
        bool allowChange;
        BitmapImage newImage = null;

        public ImageForExtension(string ckey, bool callowChange)
        {
            InitializeComponent();

            key = ckey;
            allowChange = callowChange;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Image For Extension", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
            catch { }
            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1")
                {
                    this.Topmost = true;
                }
            }
            catch { }
            try
            {
                bkPanel.Background = Globals.themeBrush;
                Itemtext.Text = key;
                Itempic.ImageSource = Globals.getCachedImageExtended(key, key, false);
            }
            catch { }
            browseButton.IsEnabled = allowChange;
        }

        private void browseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif";
                if (dlg.ShowDialog(this) == true)
                {
                    newImage = new BitmapImage();
                    newImage.BeginInit();
                    newImage.CacheOption = BitmapCacheOption.OnLoad;
                    newImage.UriSource = new Uri(dlg.FileName);
                    newImage.EndInit();
                    Itempic.ImageSource = newImage;
                    saveButton.IsEnabled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// The picture is written as PNG into the picture cache folder under the key.
        /// </summary>
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (newImage != null)
                {
                    if (!Directory.Exists(Globals.FolderPictureCache))
                    {
                        Directory.CreateDirectory(Globals.FolderPictureCache);
                    }
                    PngBitmapEncoder enc = new PngBitmapEncoder();
                    enc.Frames.Add(BitmapFrame.Create(newImage));
                    using (FileStream fs = new FileStream(Path.Combine(Globals.FolderPictureCache, key + ".png"), FileMode.Create))
                    {
                        enc.Save(fs);
                    }
                    Globals.PictureRecache = true;
                }
                this.DialogResult = true;
            }
            catch { }
        }
    }
}
