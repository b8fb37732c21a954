using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SydaTix.ClassGlobals;

namespace SydaTix
{
   /// <summary>
   /// Interaction logic for GlobalAB.xaml: the global address book (Globals.cdGlobalAB) in a window
   /// of its own, with the commands of GlobalABCommand. The commands act the same way as those of
   /// the global address book tab of the main window.
   /// </summary>
   public partial class GlobalAB : Window
   {
      private string SearchString = "";
      Stopwatch stopwatch = new Stopwatch();

      /// <summary>
      /// The search text is only stored here; Window_Loaded puts it into the search box.
      /// </summary>
      public GlobalAB(string tofind)
      {
         this.InitializeComponent();
         SearchString = tofind;
      }

      Globals.cachGlobalAB selectedGlobal
      {
         get { return (Globals.cachGlobalAB)globalLV.SelectedItems[0]; }
      }

      #region Call, transfer and supervised transfer

      /// <summary>
      /// Dials the chosen number of the selected entry, over TAPI or the socket connection.
      /// </summary>
      void callNumber(Func<Globals.cachGlobalAB, string> number)
      {
         try
         {
            if (Globals.ConnectionType == "TAPI")
            {
               Globals.makecall(number(selectedGlobal));
            }
            else
            {
               Globals.SocketmakeCall(number(selectedGlobal));
            }
         }
         catch { }
      }

      /// <summary>
      /// A ringing or held call is redirected to the number, a talking call is blind-transferred.
      /// </summary>
      void transferNumber(Func<Globals.cachGlobalAB, string> number)
      {
         try
         {
            if (Globals.ConnectionType == "TAPI")
            {
               if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD"))
               {
                  Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, number(selectedGlobal));
               }
               if (Globals.selectedCall.State == "TALK")
               {
                  Globals.blindtransfer(Globals.selectedCall.Channel, number(selectedGlobal), Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
               }
            }
            else
            {
               if ((Globals.selectedCall.State == "RING") || (Globals.selectedCall.State == "HOLD"))
               {
                  Globals.SocketredirectCall(number(selectedGlobal), Globals.selectedCall.Channel);
               }
               if (Globals.selectedCall.State == "TALK")
               {
                  Globals.SockettransferCall(number(selectedGlobal), Globals.selectedCall.Channel);
               }
            }
         }
         catch { }
      }

      /// <summary>
      /// Starts a consultation to the number and asks whether to complete it. A held call is taken
      /// off hold first (waiting up to about 2 seconds for TALK). No hangs up the
      /// consultation and resumes the original call.
      /// </summary>
      void supTransferNumber(Func<Globals.cachGlobalAB, string> number)
      {
         try
         {
            supTransfer(this, number(selectedGlobal));
         }
         catch { }
      }

      /// <summary>
      /// The supervised transfer of the selected call to the target, asked in the owner window; the
      /// directory search uses it too.
      /// </summary>
      internal static void supTransfer(Window owner, string target)
      {
         try
         {
            if (Globals.ConnectionType == "TAPI")
            {
               if (Globals.selectedCall.State == "HOLD")
               {
                  Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                  for (int i = 0; (Globals.selectedCall.State != "TALK") && (i < 100); i++)
                  {
                     Thread.Sleep(20);
                  }
               }
               else if (Globals.selectedCall.State != "TALK")
               {
                  return;
               }
               Globals.beginattendedtransfer(Globals.selectedCall.Channel, target, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
               if (MessageBox.Show(owner, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
               {
                  Globals.endattendedtransfer(Globals.selectedCall.Channel, target, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
               }
               else
               {
                  Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                  Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
               }
            }
            else
            {
               if (Globals.selectedCall.State == "HOLD")
               {
                  Globals.SocketunholdCall(Globals.selectedCall.Channel);
                  for (int i = 0; (Globals.selectedCall.State != "TALK") && (i < 100); i++)
                  {
                     Thread.Sleep(20);
                  }
               }
               else if (Globals.selectedCall.State != "TALK")
               {
                  return;
               }
               Globals.SocketstartsupervisedtransferCall(target, Globals.selectedCall.Channel);
               if (MessageBox.Show(owner, Properties.Resources.lblSupTransferQuestion, Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
               {
                  Globals.SocketendsupervisedtransferCall(target, Globals.selectedCall.Channel);
               }
               else
               {
                  Globals.SockethangupCall(Globals.AttendedTransferChannel);
                  Globals.SocketunholdCall(Globals.selectedCall.Channel);
               }
            }
         }
         catch (Exception ex) { MessageBox.Show(owner, ex.Message); }
      }

      /// <summary>
      /// One selected entry with a non-empty number.
      /// </summary>
      bool canCall(Func<Globals.cachGlobalAB, string> number)
      {
         try
         {
            return globalLV.SelectedItems.Count == 1 && !string.IsNullOrEmpty(number(selectedGlobal));
         }
         catch { return false; }
      }

      /// <summary>
      /// As canCall, and the selected call has a channel.
      /// </summary>
      bool canTransfer(Func<Globals.cachGlobalAB, string> number)
      {
         try
         {
            return canCall(number) && !string.IsNullOrEmpty(Globals.selectedCall.Channel);
         }
         catch { return false; }
      }

      /// <summary>
      /// As canTransfer, offered only when "AutoSelectTalkingCall" is "0".
      /// </summary>
      bool canSupTransfer(Func<Globals.cachGlobalAB, string> number)
      {
         try
         {
            return canTransfer(number) && BReg.GetKey("AutoSelectTalkingCall") == "0";
         }
         catch { return false; }
      }

      private void CallGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         callNumber(g => g.Primayphone);
      }

      private void CallGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canCall(g => g.Primayphone);
      }

      private void CallGlobalIPPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         callNumber(g => g.Ipphone);
      }

      private void CallGlobalIPPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canCall(g => g.Ipphone);
      }

      private void CallGlobalMobileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         callNumber(g => g.Mobile);
      }

      private void CallGlobalMobileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canCall(g => g.Mobile);
      }

      private void CallGlobalHomeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         callNumber(g => g.Home);
      }

      private void CallGlobalHomeCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canCall(g => g.Home);
      }

      private void TransferCallGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         transferNumber(g => g.Primayphone);
      }

      private void TransferCallGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canTransfer(g => g.Primayphone);
      }

      private void TransferCallGlobalIPPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         transferNumber(g => g.Ipphone);
      }

      private void TransferCallGlobalIPPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canTransfer(g => g.Ipphone);
      }

      private void TransferCallGlobalMobileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         transferNumber(g => g.Mobile);
      }

      private void TransferCallGlobalMobileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canTransfer(g => g.Mobile);
      }

      private void TransferCallGlobalHomeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         transferNumber(g => g.Home);
      }

      private void TransferCallGlobalHomeCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canTransfer(g => g.Home);
      }

      private void SupTransferCallGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         supTransferNumber(g => g.Primayphone);
      }

      private void SupTransferCallGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canSupTransfer(g => g.Primayphone);
      }

      private void SupTransferCallGlobalIPPhoneCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         supTransferNumber(g => g.Ipphone);
      }

      private void SupTransferCallGlobalIPPhoneCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canSupTransfer(g => g.Ipphone);
      }

      private void SupTransferCallGlobalMobileCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         supTransferNumber(g => g.Mobile);
      }

      private void SupTransferCallGlobalMobileCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canSupTransfer(g => g.Mobile);
      }

      private void SupTransferCallGlobalHomeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         supTransferNumber(g => g.Home);
      }

      private void SupTransferCallGlobalHomeCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canSupTransfer(g => g.Home);
      }

      #endregion

      #region Email, delete, picture, new, edit, conference

      private void EmailGlobalPrimaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            Process.Start("mailto:" + selectedGlobal.Email);
         }
         catch { }
      }

      private void EmailGlobalPrimaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canCall(g => g.Email);
      }

      private void EmailGlobalSecondaryCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            Process.Start("mailto:" + selectedGlobal.Email2);
         }
         catch { }
      }

      private void EmailGlobalSecondaryCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canCall(g => g.Email2);
      }

      /// <summary>
      /// Deletes every selected entry by Rowguid, in the table and in the cache, then reloads.
      /// </summary>
      private void DeleteGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            if (MessageBox.Show(this, Properties.Resources.lblDeletepromptP1 + globalLV.SelectedItems.Count.ToString() + Properties.Resources.lblDeletepromptP2, Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
               foreach (Globals.cachGlobalAB item in globalLV.SelectedItems)
               {
                  if (!Globals.Execute("delete from globalab_table where rowguid=@rowguid", "@rowguid", item.Rowguid))
                  { MessageBox.Show(this, Properties.Resources.lblSQLFail); break; }
                  Globals.cdGlobalAB.RemoveAll(delegate (Globals.cachGlobalAB item2) { return item2.Rowguid == item.Rowguid; });
               }
               loadGABCat();
            }
         }
         catch { }
      }

      private void DeleteGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (globalLV.SelectedItems.Count > 0 && !Globals.SQLBroken && Globals.HasGlobalEditPermission)
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// The picture cache is rebuilt on the thread pool only when the dialog reports a change.
      /// </summary>
      void setPicture(string key)
      {
         try
         {
            Globals.PictureRecache = false;
            ImageForExtension images = new ImageForExtension(key, true);
            images.ShowDialog();
            if (Globals.PictureRecache)
            {
               ThreadPool.QueueUserWorkItem(delegate { Globals.getAllPictures(); });
            }
         }
         catch { }
      }

      bool canSetPicture(Func<Globals.cachGlobalAB, string> key)
      {
         try
         {
            return canCall(key) && !Globals.SQLBroken && Globals.ImageUpdateAllowed;
         }
         catch { return false; }
      }

      private void SetPictureCIDGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            setPicture(selectedGlobal.Primayphone);
         }
         catch { }
      }

      private void SetPictureCIDGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canSetPicture(g => g.Primayphone);
      }

      private void SetPictureNameGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            setPicture(selectedGlobal.Name);
         }
         catch { }
      }

      private void SetPictureNameGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = canSetPicture(g => g.Name);
      }

      /// <summary>
      /// A new entry gets a fresh GUID as its Rowguid, and every other field starts empty.
      /// </summary>
      private void NewGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            AddEditGAB newGAB = new AddEditGAB(new Globals.cachGlobalAB(Guid.NewGuid().ToString(), "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null));
            newGAB.ShowDialog();
            loadGABCat();
         }
         catch { }
      }

      private void NewGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         if (Globals.HasGlobalEditPermission && !Globals.SQLBroken)
         {
            e.CanExecute = true;
         }
      }

      /// <summary>
      /// The dialog edits a copy built from the selected entry's fields, not the cached object.
      /// </summary>
      private void EditGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            Globals.cachGlobalAB g = selectedGlobal;
            AddEditGAB editGAB = new AddEditGAB(new Globals.cachGlobalAB(g.Rowguid, g.Primayphone, g.Name, g.Category, g.Company, g.Email, g.Email2, g.Address1, g.Address2, g.City, g.State, g.Zip, g.Country, g.Firstname, g.Lastname, g.Title, g.Department, g.Ipphone, g.Mobile, g.Home, g.Pager, g.Fax, g.Manager, g.Office, g.Location, g.Notes, g.Custom1, g.Custom2, g.Custom3, g.Custom4, g.Custom5, g.Custom6, g.Custom7, g.Custom8, g.Custom9, g.Custom10, null));
            editGAB.ShowDialog();
            loadGABCat();
         }
         catch { }
      }

      private void EditGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (globalLV.SelectedItems.Count == 1 && !Globals.SQLBroken)
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      private void ConferenceGlobalCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            Globals.addtoconference(Globals.selectedCall.Channel, selectedGlobal.Primayphone);
         }
         catch { }
      }

      /// <summary>
      /// Conferencing is offered only over TAPI, and only while the selected call is talking.
      /// </summary>
      private void ConferenceGlobalCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (Globals.ConnectionType == "TAPI" && Globals.selectedCall.State == "TALK")
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      #endregion

      #region Window, list and search

      private void Window_Loaded(object sender, RoutedEventArgs e)
      {
         try { System.Threading.Tasks.Task.Factory.StartNew(() => GoogleApi.TrackScreen("Global Address Book", "BOC", "Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())); }
         catch { }
         try
         {
            if (BReg.GetKey("AlwaysOnTop") == "1")
            {
               Topmost = true;
            }
         }
         catch { }

         try
         {
            this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
            this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
         }
         catch { }

         try
         {
            this.Title = Properties.Resources.lblGlobalAddressBook;
            // Categories are loaded first, which lists every entry; setting the text then starts
            // a search.
            loadGABCat();
            if (!String.IsNullOrEmpty(SearchString))
            {
               searchBox.Text = SearchString;
            }
         }
         catch { }
      }

      /// <summary>
      /// Double-click dials, transfers or supervised-transfers the primary number: with no calls
      /// always CALL, otherwise as the DefaultActionGlobalDC setting says ("PROMPT" asks through
      /// DropOptions).
      /// </summary>
      private void globalLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         try
         {
            if (globalLV.SelectedItems.Count == 0)
            {
               return;
            }
            Globals.LastPopUpAction = "";
            if (Globals.myCalls.Count == 0)
            {
               Globals.LastPopUpAction = "CALL";
            }
            else if (BReg.GetKey("DefaultActionGlobalDC") == "PROMPT")
            {
               DropOptions dropoptions = new DropOptions(selectedGlobal.Primayphone, selectedGlobal.Name, Globals.selectedCall.State, false, false, true, true, this.PointToScreen(Mouse.GetPosition(null)));
               dropoptions.ShowDialog();
            }
            else
            {
               Globals.LastPopUpAction = BReg.GetKey("DefaultActionGlobalDC");
            }

            if (Globals.LastPopUpAction == "TRANSFER")
            {
               transferNumber(g => g.Primayphone);
            }
            if (Globals.LastPopUpAction == "SUPTRANSFER")
            {
               supTransferNumber(g => g.Primayphone);
            }
            if (Globals.LastPopUpAction == "CALL")
            {
               callNumber(g => g.Primayphone);
            }
         }
         catch { }
      }

      /// <summary>
      /// Rebuilds the category list from the cache; the first, empty item stands for every
      /// category. The previous choice is kept when it still exists, and the list is reloaded.
      /// </summary>
      private void loadGABCat()
      {
         try
         {
            object lastCat = gabCat.SelectedItem;
            gabCat.Items.Clear();
            gabCat.Items.Add("");
            foreach (string cat in Globals.cdGlobalAB.Select(p => p.Category).Where(p => !string.IsNullOrEmpty(p)).Distinct().OrderBy(p => p))
            {
               gabCat.Items.Add(cat);
            }
            if (lastCat != null && gabCat.Items.Contains(lastCat))
            {
               gabCat.SelectedItem = lastCat;
            }
            else
            {
               gabCat.SelectedIndex = 0;
            }
         }
         catch { }
         loadList();
      }

      /// <summary>
      /// Shows the search results while the search box holds text, otherwise the chosen category
      /// (or every entry), sorted by name.
      /// </summary>
      private void loadList()
      {
         try
         {
            string tofind = searchBox.Text.Replace("'", "").ToUpper();
            string cat = gabCat.SelectedItem == null ? "" : gabCat.SelectedItem.ToString();
            IEnumerable<Globals.cachGlobalAB> found = Globals.cdGlobalAB;
            if (!string.IsNullOrEmpty(tofind))
            {
               found = found.Where(p => (p.Name ?? "").ToUpper().Contains(tofind) | (p.Primayphone ?? "").ToUpper().Contains(tofind) | (p.Ipphone ?? "").ToUpper().Contains(tofind) | (p.Mobile ?? "").ToUpper().Contains(tofind) | (p.Home ?? "").ToUpper().Contains(tofind) | (p.Company ?? "").ToUpper().Contains(tofind) | (p.Department ?? "").ToUpper().Contains(tofind) | (p.Title ?? "").ToUpper().Contains(tofind) | (p.Category ?? "").ToUpper().Contains(tofind) | (p.Email ?? "").ToUpper().Contains(tofind));
            }
            else if (!string.IsNullOrEmpty(cat))
            {
               found = found.Where(p => (p.Category ?? "").ToUpper().Equals(cat.ToUpper()));
            }
            globalLV.ItemsSource = null;
            globalLV.ItemsSource = found.OrderBy(p => p.Name).ToList();
         }
         catch { }
      }

      private void gabCat_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         loadList();
      }

      /// <summary>
      /// Debounce as in MyAB: each keystroke restarts the stopwatch, and only the last keystroke
      /// (250 ms of quiet) searches. An emptied box shows the category again at once.
      /// </summary>
      private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
      {
         try
         {
            stopwatch.Restart();
            if (searchBox.Text.Length == 0)
            {
               SearchString = "";
               loadList();
            }
            if (searchBox.Text.Length > 1)
            {
               System.Threading.Tasks.Task.Factory.StartNew(() =>
               {
                  Thread.Sleep(260);
                  if (stopwatch.ElapsedMilliseconds > 250)
                  {
                     Dispatcher.Invoke(new Action(() =>
                     {
                        loadList();
                        SearchString = searchBox.Text.Replace("'", "");
                     }));
                  }
               });
            }
         }
         catch { }
      }

      #endregion
   }
}
