using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using System.Threading;
using SydaTix.ClassGlobals;
using SydaTix.ClassData;
using System.Windows.Threading;
using SydaTix.ClassCustom;
using System.Windows.Data;

namespace SydaTix
{
    /// <summary>
    /// Interaction logic for TransferFollow.xaml
    /// </summary>
    public partial class TransferFollow : Window
    {
        string channel = "";

        int ticks = 0;
        bool timetoclose = false;
    
        DispatcherTimer dpt = new DispatcherTimer();

        readonly object _extLock = new object();

        extClass myExt = new extClass();
        
        System.Timers.Timer maintimer = new System.Timers.Timer();


        BitmapImage iconPhoneIdleSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneidle-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneIdle = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneidle-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneRingSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonering-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneRing = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonering-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneTalkSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonetalk-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneTalk = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonetalk-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneOfflineSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneoffline-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneOffline = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phoneoffline-large.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneHoldSmall = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonehold-small.png", UriKind.RelativeOrAbsolute));
        BitmapImage iconPhoneHold = new BitmapImage(new Uri("pack://application:,,,/Images/Status/phonehold-large.png", UriKind.RelativeOrAbsolute));

        List<string> foundexts = new List<string>();


        public TransferFollow(string mychan)
        {
            InitializeComponent();
            channel = mychan;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (BReg.GetKey("AlwaysOnTop") == "1") { this.Topmost = true; }
            }
            catch { }


            try
            {
                Thread.Sleep(500);

                BindingOperations.EnableCollectionSynchronization(myExt.ExtObjects, _extLock);

                extensionLV.DataContext = myExt;
                extensionLV.ItemsSource = myExt.ExtObjects;

                maintimer.Interval = Convert.ToDouble(500);
                maintimer.Elapsed += new ElapsedEventHandler(maintimer_Elapsed);
                maintimer.Enabled = true;

                dpt.Interval = new System.TimeSpan(0, 0, 0, 0, 533);
                dpt.Tick += new EventHandler(dpt_Tick);
                dpt.Start();

                this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
                this.FontFamily = new System.Windows.Media.FontFamily(BReg.GetKey("CustomFontFamily"));
            }
            catch
            {

            }

            try
            {
                System.Windows.Rect workingArea = System.Windows.SystemParameters.WorkArea;
                this.Left = workingArea.Right - this.Width;
                this.Top = workingArea.Bottom - this.Height;
            }
            catch { }
     
        }

        private void maintimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (maintimer.Interval != Convert.ToDouble(500))
            {
                maintimer.Interval = Convert.ToDouble(500);
            }

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                getcalls();
            });
        }

        private void dpt_Tick(object sender, EventArgs e)
        {

            try
            {
                System.Windows.Rect workingArea = System.Windows.SystemParameters.WorkArea;
                this.Left = workingArea.Right - this.Width;
                this.Top = workingArea.Bottom - this.Height;
            }
            catch { }
    

            try
            {
                ticks += 1;
                if (ticks > 50)
                {
                    maintimer.Stop();
                    maintimer.Dispose();
                    this.Close();
                }

                if (timetoclose)
                {
                    ticks = 49;
                    timetoclose = false;
                }
            }
            catch { }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        private void getcalls() 
        {
            try
            {
                foundexts.Clear();

                foreach (Globals.CallsClass call in Globals.allCalls.Where(p=>p.Channel ==channel).OrderBy(p=>p.Extension))
                {
                    try
                    {
                        foundexts.Add(call.Extension);

                        if (extExists(call.Extension) == false)
                        {                          
                            myExt.ExtObjects.Add(new extData{ Photo = Globals.getCachedImageExtended(call.Extension, Globals.getCachedExt(call.Extension).Name, false),
                                    Ext = call.Extension, Name = Globals.getCachedExt(call.Extension).Name,
                                    Phonedesc = call.State + ": " + call.Calleridname,
                                    Phoneicon = getPhoneIcon(call.State, false), Ibackground = call.State});
                        }
                    }
                    catch { }
                }
            }
            catch {}



            scanandupdate();
        }

        private void scanandupdate() 
        {
            try
            {
                foreach (extData _ext in myExt.ExtObjects)
                {
                    if (foundexts.Contains(_ext.Ext))
                    {
                        Globals.CallsClass myCall = Globals.getCallForExtChannel(_ext.Ext, channel);

                        _ext.Phonedesc = myCall.State + ": " + myCall.Calleridname;
                        _ext.Phoneicon = getPhoneIcon(myCall.State, false);
                        _ext.Ibackground = myCall.State;

                    }
                    else 
                    {
                        Thread tt = new Thread(delegate()
                        {
                            try
                            {

                                myExt.ExtObjects.Remove(_ext);

                            }
                            catch { }
                        });

                        tt.Start();
                    }
                }
            }
            catch { }

            try
            {
                if (!timetoclose)
                {
                    if (myExt.ExtObjects.Count == 0 || (myExt.ExtObjects.Count == 1 && myExt.ExtObjects[0].Phonedesc.Contains("TALK")))
                    {
                        if (ticks < 29)
                        {
                            timetoclose = true;
                        }
                    }
                    else if (myExt.ExtObjects[0].Phonedesc.Contains("TALK"))
                    {
                        if (ticks < 29)
                        {
                            timetoclose = true;
                        }
                    }
                }
            }
            catch { }
        }

        private bool extExists(string ext) 
        {
            bool rVal = false;

            try
            {

                foreach (extData _ext in myExt.ExtObjects)
                {
                    if (_ext.Ext == ext)
                    {
                        rVal = true;
                        break;
                    }
                }
            }
            catch { }
 
            return rVal;
        }

        private BitmapImage getPhoneIcon(string status, bool small)
        {
            BitmapImage rVal = null;
            try
            {
                switch (status)
                {
                    case "IDLE":
                        {
                            rVal = null;
                            break;
                        }
                    case "RING":
                        {
                            if (small == false)
                            {
                                rVal = iconPhoneRing;
                            }
                            else
                            {
                                rVal = iconPhoneRingSmall;
                            }
                            break;
                        }
                    case "TALK":
                        {
                            if (small == false)
                            {
                                rVal = iconPhoneTalk;
                            }
                            else
                            {
                                rVal = iconPhoneTalkSmall;
                            }
                            break;
                        }
                    case "OFFLINE":
                        {
                            if (small == false)
                            {
                                rVal = iconPhoneIdle;                                                         
                            }
                            else
                            {
                                rVal = iconPhoneIdleSmall;                                                              
                            }
                            break;
                        }
                    case "HOLD":
                        {
                            if (small == false)
                            {
                                rVal = iconPhoneHold;
                            }
                            else
                            {
                                rVal = iconPhoneHoldSmall;
                            }
                            break;
                        }
                }

                rVal.Freeze();

            }
            catch { }

            return rVal;
        }

        private void CallButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Globals.ConnectionType == "TAPI")
                {
                    if (myExt.ExtObjects.Count == 1)
                    {
                        Globals.redirectcall(channel, myExt.ExtObjects[0].Ext, BReg.GetKey("Extension"));
                    }
                    else
                    {
                        foreach (extData ext in myExt.ExtObjects)
                        {
                            try
                            {
                                Globals.redirectcall(channel, ext.Ext, BReg.GetKey("Extension"));
                            }
                            catch { }
                        }
                    }
                }
                else
                {
                    Globals.SocketredirectCall(BReg.GetKey("Extension"),channel);       
                }

                
            }
            catch { }
        }
        
    }
}
