using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using SydaTix;
using SydaTix.ClassData;
using SydaTix.ClassGlobals;
using CustomExtensions;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Threading.Tasks;

namespace SydaTix
{
   /// <summary>
   /// Interaction logic for MyAB.xaml
   /// </summary>
   public partial class MyAB : Window
   {
      ClassGlobals.Globals.cacheAB myselectedAB = new ClassGlobals.Globals.cacheAB("", "", "", "", "", "", null);
      private string SearchString = "";

      public MyAB(string tofind)
      {
         // The search text is only stored here; Window_Loaded copies it into the search box once
         // the categories exist.
         this.InitializeComponent();
         SearchString = tofind;
      }

      private void MakeCallMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            // Every connection type other than "TAPI" goes through the socket calls. Exceptions
            // are swallowed, so a failed dial gives no message.
            if (Globals.ConnectionType == "TAPI")
            {
               try
               {
                  Globals.makecall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number);
               }
               catch { }
            }
            else
            {
               try
               {
                  Globals.SocketmakeCall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number);
               }
               catch { }
            }
         }
         catch { }
      }

      /// <summary>
      /// Enabled only for a single selected row that has a number. Every other case leaves
      /// CanExecute at its default of false.
      /// </summary>
      private void MakeCallMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (myabLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number))
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// The action depends on the state of the selected call. A ringing or held call is redirected
      /// to the contact, and a talking call is blind-transferred. Any other state does nothing.
      /// </summary>
      private void TransferCallMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         if (Globals.ConnectionType == "TAPI")
         {
            if (Globals.selectedCall.State == "RING" | Globals.selectedCall.State == "HOLD")
            {
               Globals.redirectcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number);
            }
            if (Globals.selectedCall.State == "TALK")
            {
               Globals.blindtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
            }
         }
         else
         {
            if (Globals.selectedCall.State == "RING" | Globals.selectedCall.State == "HOLD")
            {
               Globals.SocketredirectCall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
            }
            if (Globals.selectedCall.State == "TALK")
            {
               Globals.SockettransferCall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
            }
         }

      }

      /// <summary>
      /// Needs exactly one selected row and a selected call with a channel. The call state is
      /// checked only when the command runs.
      /// </summary>
      private void TransferCallMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (myabLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(Globals.selectedCall.Channel))
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// Starts a consultation call to the contact and asks the operator whether to complete it.
      /// Yes joins the parties. No hangs up the consultation channel and resumes the
      /// original call.
      /// </summary>
      private void SupTransferCallMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            if (Globals.ConnectionType == "TAPI")
            {
               if (Globals.selectedCall.State == "TALK")
               {
                  Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                  if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                  {
                     Globals.endattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                  }
                  else
                  {
                     Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                     Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                  }
               }
               else if (Globals.selectedCall.State == "HOLD")
               {
                  // A held call is taken off hold first, because the consultation is only started
                  // from a talking call.
                  Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                  // Waits for the call to report TALK: up to 100 polls of 20 ms, about 2 seconds.
                  // This blocks the UI thread, and the transfer starts even if TALK never arrives.
                  for (int i = 0; Globals.selectedCall.State != "TALK" && i < 100; i++)
                  {
                     System.Threading.Thread.Sleep(20);
                  }
                  Globals.beginattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                  if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                  {
                     Globals.endattendedtransfer(Globals.selectedCall.Channel, ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Extension, BReg.GetKey("MyPhone"));
                  }
                  else
                  {
                     Globals.hangupcall(Globals.AttendedTransferChannel, BReg.GetKey("Extension"), BReg.GetKey("MyPhone"));
                     Globals.unholdcall(Globals.selectedCall.Channel, Globals.selectedCall.Line, BReg.GetKey("MyPhone"));
                  }
               }
            }
            else
            {
               if (Globals.selectedCall.State == "TALK")
               {
                  Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                  if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                  {
                     Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                  }
                  else
                  {
                     Globals.SockethangupCall(Globals.AttendedTransferChannel);
                     Globals.SocketunholdCall(Globals.selectedCall.Channel);
                  }
               }
               else if (Globals.selectedCall.State == "HOLD")
               {
                  Globals.SocketunholdCall(Globals.selectedCall.Channel);
                  for (int i = 0; Globals.selectedCall.State != "TALK" && i < 100; i++)
                  {
                     System.Threading.Thread.Sleep(20);
                  }
                  Globals.SocketstartsupervisedtransferCall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                  if (MessageBox.Show(this, SydaTix.Properties.Resources.lblSupTransferQuestion, SydaTix.Properties.Resources.lblSupTransferStarted, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                  {
                     Globals.SocketendsupervisedtransferCall(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, Globals.selectedCall.Channel);
                  }
                  else
                  {
                     Globals.SockethangupCall(Globals.AttendedTransferChannel);
                     Globals.SocketunholdCall(Globals.selectedCall.Channel);
                  }
               }
            }
         }
         catch (Exception ex) { MessageBox.Show(this, ex.Message); }
      }

      private void SupTransferCallMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            // Offered only when "AutoSelectTalkingCall" is "0", with one row selected and a call
            // that has a channel.
            if (myabLV.SelectedItems.Count == 1 && (BReg.GetKey("AutoSelectTalkingCall") == "0" && !String.IsNullOrEmpty(Globals.selectedCall.Channel)))
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// mailto: hands the address to the system's default mail handler.
      /// </summary>
      private void EmailMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         if (!String.IsNullOrEmpty(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Email))
         {
            try
            {
               Process.Start("mailto:" + ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Email);
            }
            catch { }
         }
      }

      private void EmailMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (myabLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Email))
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// Each selected entry is deleted by Rowguid both in the database and in the in-memory cache,
      /// so the list matches without a reload. The view is then rebuilt from the active search, or
      /// from the category when the search box is empty.
      /// </summary>
      private void DeleteMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            if (MessageBox.Show(this, SydaTix.Properties.Resources.lblDeletepromptP1 + myabLV.SelectedItems.Count.ToString() + SydaTix.Properties.Resources.lblDeletepromptP2, SydaTix.Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
               foreach (ClassGlobals.Globals.cacheAB selitem in myabLV.SelectedItems)
               {
                  executeSpeeddialCommand("delete from speeddial_table where rowguid=@rowguid", new SqlParameter("@rowguid", selitem.Rowguid ?? ""));
                  Globals.cdMyAB.RemoveAll(item => item.Rowguid == selitem.Rowguid);
               }
               if (!string.IsNullOrEmpty(searchBox.Text))
               {
                  // Single quotes are stripped here the same way as in the live search, so the
                  // refreshed list matches what was shown before.
                  getMyABSearch(searchBox.Text.Replace("'", ""));
               }
               else
               {
                  getMyABCategory(myabCat.SelectedItem.ToString());
               }
            }
         }
         catch { }
      }

      private void DeleteMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (myabLV.SelectedItems.Count > 0)
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// Deletes every entry of the selected category for this extension. The category list is then
      /// rebuilt, since the category may no longer exist.
      /// </summary>
      private void DeleteCatMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            if (MessageBox.Show(this, SydaTix.Properties.Resources.lblDeleteCatQuestion + myabCat.SelectedItem.ToString() + "?", SydaTix.Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
               executeSpeeddialCommand("delete from speeddial_table where exten=@exten and category=@category", new SqlParameter("@exten", BReg.GetKey("Extension") ?? ""), new SqlParameter("@category", myabCat.SelectedItem.ToString()));
               Globals.cdMyAB.RemoveAll(item => item.Category == myabCat.SelectedItem.ToString());
               loadMyABCategories();
            }

         }
         catch { }
      }

      private void DeleteCatMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (!String.IsNullOrEmpty(myabCat.SelectedItem.ToString()))
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// PictureRecache is cleared first so that only the dialog can set it. The picture cache is
      /// rebuilt on the thread pool only when the dialog reports a change.
      /// </summary>
      private void SetPictureCIDMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            Globals.PictureRecache = false;
            ImageForExtension images = new ImageForExtension(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, true);
            images.ShowDialog();
            if (Globals.PictureRecache)
            {
               ThreadPool.QueueUserWorkItem((unused) =>
               {
                  Globals.getAllPictures();
               });
            }
         }
         catch { }
      }

      private void SetPictureCIDMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (myabLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number))
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// Same flow as the number picture, but keyed by the contact name.
      /// </summary>
      private void SetPictureNameMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            Globals.PictureRecache = false;
            ImageForExtension images = new ImageForExtension(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Name, true);
            images.ShowDialog();
            if (Globals.PictureRecache)
            {
               ThreadPool.QueueUserWorkItem((unused) =>
               {
                  Globals.getAllPictures();
               });
            }
         }
         catch { }
      }

      private void SetPictureNameMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (myabLV.SelectedItems.Count == 1 && !String.IsNullOrEmpty(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Name))
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      /// <summary>
      /// A new entry starts in the selected category when there is one. If no item is selected,
      /// SelectedItem.ToString() throws, and the catch opens a blank entry instead. The categories
      /// are reloaded afterwards because the entry may add a new one.
      /// </summary>
      private void NewMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            if (!String.IsNullOrEmpty(myabCat.SelectedItem.ToString()))
            {
               AddEditMYAB newabentry = new AddEditMYAB("", "", myabCat.SelectedItem.ToString(), "", "", "", false);
               newabentry.ShowDialog();
               loadMyABCategories();
            }
            else
            {
               AddEditMYAB newabentry = new AddEditMYAB("", "", "", "", "", "", false);
               newabentry.ShowDialog();
               loadMyABCategories();
            }
         }
         catch
         {
            AddEditMYAB newabentry = new AddEditMYAB("", "", "", "", "", "", false);
            newabentry.ShowDialog();
            loadMyABCategories();
         }
      }

      private void NewMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         e.CanExecute = true;
      }

      /// <summary>
      /// The last argument true opens the dialog in edit mode for the row's Rowguid.
      /// </summary>
      private void EditMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            ClassGlobals.Globals.cacheAB selectedab = ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]);
            AddEditMYAB editabentry = new AddEditMYAB(selectedab.Number, selectedab.Name, selectedab.Category, selectedab.Email, selectedab.Notes, selectedab.Rowguid, true);
            editabentry.ShowDialog();
            loadMyABCategories();
         }
         catch { }
      }

      private void EditMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         try
         {
            if (myabLV.SelectedItems.Count == 1)
            {
               e.CanExecute = true;
            }
         }
         catch { }
      }

      private void ConferenceMYABCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         try
         {
            ClassGlobals.Globals.cacheAB selectedab = ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]);
            Globals.addtoconference(Globals.selectedCall.Channel, selectedab.Number);
         }
         catch { }
      }

      /// <summary>
      /// Conferencing is offered only over TAPI, and only while the selected call is talking.
      /// </summary>
      private void ConferenceMYABCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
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

      /// <summary>
      /// Each step has its own try block, so a failed tracking call or a bad font setting does not
      /// stop the address book from loading.
      /// </summary>
      private void Window_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {
            // Screen tracking runs on a background task so it cannot delay the window.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
               var aString = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
               GoogleApi.TrackScreen("My Address Book", "BOC", "Version: " + aString.ToString());
            });

         }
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
            // An unset or non-numeric font size throws here and the window keeps its default font.
            this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize"));
            this.FontFamily = new FontFamily(BReg.GetKey("CustomFontFamily"));
         }
         catch { }


         try
         {

            // Categories are loaded before the search text is set. Setting the text raises
            // TextChanged, which starts a search once the text has more than one character.
            loadMyABCategories();
            if (!String.IsNullOrEmpty(SearchString))
            {
               searchBox.Text = SearchString;
            }
            loadext("");
         }
         catch { }
      }

      /// <summary>
      /// Fills the copy-target list with extensions whose number or name contains the text,
      /// ignoring case. Each item is shown as "Name (Ext)", and the copy buttons parse the
      /// extension back out of the parentheses.
      /// </summary>
      private void loadext(string tosearch)
      {
         try
         {
            phonesLB.Items.Clear();
            IOrderedEnumerable<Globals.cacheExt> sortedExt = Globals.cdExt.Where(p => p.Ext.ToUpper().Contains(tosearch.ToUpper()) | p.Name.ToUpper().Contains(tosearch.ToUpper())).OrderBy(p => p.Name);
            // An empty search lists every extension, sorted by name.
            if (String.IsNullOrEmpty(tosearch))
            {
               sortedExt = Globals.cdExt.OrderBy(p => p.Name);
            }
            foreach (Globals.cacheExt vone in sortedExt)
            {
               ListBoxItem myitem = new ListBoxItem();
               myitem.Content = vone.Name + " (" + vone.Ext + ")";
               phonesLB.Items.Add(myitem);
            }
            // A single match is selected automatically so it can be copied straight away.
            if (phonesLB.Items.Count == 1)
            {
               phonesLB.SelectedIndex = 0;
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show(this, ex.Message.ToString());
         }
      }

      /// <summary>
      /// LastPopUpAction is cleared first so that a stale value from an earlier prompt is not acted
      /// on. With no calls the action is always CALL. "PROMPT" lets the DropOptions dialog set the
      /// action, and any other setting value is used directly.
      /// </summary>
      private void myabLV_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         try
         {
            Globals.LastPopUpAction = "";
            if (Globals.myCalls.Count == 0)
            {
               Globals.LastPopUpAction = "CALL";
            }
            else if (BReg.GetKey("DefaultActionMYABDC") == "PROMPT")
            {
               DropOptions dropoptions = new DropOptions(((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Number, ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]).Name, Globals.selectedCall.State, false, true, false, true, this.PointToScreen(Mouse.GetPosition(null)));
               dropoptions.ShowDialog();
            }
            else
            {
               Globals.LastPopUpAction = BReg.GetKey("DefaultActionMYABDC");
            }

            if (!String.IsNullOrEmpty(Globals.LastPopUpAction))
            {
               if (Globals.LastPopUpAction == "TRANSFER")
               {
                  // The handlers ignore their sender and arguments, so passing null is enough
                  // here.
                  TransferCallMYABCommandBinding_Executed(null, null);
               }
               if (Globals.LastPopUpAction == "SUPTRANSFER")
               {
                  SupTransferCallMYABCommandBinding_Executed(null, null);
               }
               if (Globals.LastPopUpAction == "CALL")
               {
                  MakeCallMYABCommandBinding_Executed(null, null);
               }
            }
         }
         catch { }
      }

      private void myabLV_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         try
         {
            // Deselection events have no added item; the index throws and the previous value is
            // kept.
            myselectedAB = (ClassGlobals.Globals.cacheAB)e.AddedItems[0];
         }
         catch { }
      }

      /// <summary>
      /// The chosen category is persisted so loadMyABCategories can restore it. Clearing the items
      /// raises this event with nothing added; that throws and is ignored.
      /// </summary>
      private void myabCat_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         try
         {
            BReg.SetKey("LastCategory", e.AddedItems[0].ToString());
            getMyABCategory(myabCat.SelectedItem.ToString());
         }
         catch { }
      }

      /// <summary>
      /// Matches name, number, category or e-mail, ignoring case. Diacritics are removed from the
      /// name and the category only, so "é" in a stored name still matches a search for "e".
      /// Results are sorted by name.
      /// </summary>
      private void getMyABSearch(string tofind)
      {
         try
         {
            myabLV.ItemsSource = null;
            List<ClassGlobals.Globals.cacheAB> textinfo = new List<ClassGlobals.Globals.cacheAB>();
            foreach (Globals.cacheAB vone in Globals.cdMyAB.Where(p => p.Name.RemoveDiacritics().ToUpper().Contains(tofind.ToUpper()) | p.Number.ToUpper().Contains(tofind.ToUpper()) | p.Category.RemoveDiacritics().ToUpper().Contains(tofind.ToUpper()) | p.Email.ToUpper().Contains(tofind.ToUpper())).OrderBy(p => p.Name))
            {
               try
               {
                  // A display copy is built with trailing line breaks trimmed from the notes and
                  // the small image attached. An entry with a null field throws and is left out,
                  // without stopping the rest.
                  textinfo.Add(new Globals.cacheAB(vone.Number, vone.Name, vone.Category, vone.Email, vone.Notes.TrimEnd('\r').Trim('\n'), vone.Rowguid, Globals.getCachedImageExtended(vone.Number, vone.Name, Globals.smallImages)));
               }
               catch { }
            }
            // ItemsSource was set to null first, so assigning a new list always rebinds the view.
            myabLV.ItemsSource = textinfo;
         }
         catch { }
      }

      /// <summary>
      /// Builds the distinct category names from the cache in sorted order. It then restores the
      /// last used category, or selects the first one when none is stored.
      /// </summary>
      private void loadMyABCategories()
      {
         try
         {
            myabCat.Items.Clear();
            foreach (Globals.cacheAB vone in Globals.cdMyAB.OrderBy(p => p.Category))
            {
               try
               {
                  if (!myabCat.Items.Contains(vone.Category))
                  {
                     myabCat.Items.Add(vone.Category);
                  }
               }
               catch { }
            }
            if (!String.IsNullOrEmpty(BReg.GetKey("LastCategory")))
            {
               try
               {
                  myabCat.SelectedItem = BReg.GetKey("LastCategory");
               }
               catch { }
            }
            else
            {
               try
               {
                  myabCat.SelectedIndex = 0;
               }
               catch { }
            }
         }
         catch { }
      }

      private void getMyABCategory(string tofind)
      {
         try
         {
            myabLV.ItemsSource = null;
            List<ClassGlobals.Globals.cacheAB> textinfo = new List<ClassGlobals.Globals.cacheAB>();
            // Category matching ignores case, so "Sales" and "SALES" list the same entries.
            foreach (Globals.cacheAB vone in Globals.cdMyAB.Where(p => p.Category.ToUpper().Equals(tofind.ToUpper())).OrderBy(p => p.Name))
            {
               try
               {
                  textinfo.Add(new Globals.cacheAB(vone.Number, vone.Name, vone.Category, vone.Email, vone.Notes.TrimEnd('\r').Trim('\n'), vone.Rowguid, Globals.getCachedImageExtended(vone.Number, vone.Name, Globals.smallImages)));
               }
               catch { }
            }
            myabLV.ItemsSource = textinfo;
         }
         catch { }
      }

      /// <summary>
      /// Debounce. Every keystroke restarts the stopwatch, and each background task sleeps 260 ms
      /// and then searches only if more than 250 ms have passed. An earlier task sees a freshly
      /// restarted stopwatch and does nothing, so only the last keystroke searches.
      /// </summary>
      private void searchBox_TextChanged(object sender, TextChangedEventArgs e)
      {
         try
         {
            stopwatch.Restart();
            // An emptied box returns to the category view. A single character triggers neither the
            // category view nor a search.
            if (searchBox.Text.Length == 0)
            {
                  SearchString = "";
               try
               {
                  getMyABCategory(myabCat.SelectedItem.ToString());
               }
               catch { }
            }
            if (searchBox.Text.Length > 1)
            {
               System.Threading.Tasks.Task.Factory.StartNew(() =>
               {
                  System.Threading.Thread.Sleep(260);
                  if (stopwatch.ElapsedMilliseconds > 250)
                  {
                     // The search touches controls, so it is marshalled back to the UI thread.
                     Dispatcher.Invoke(new Action(() =>
                     {
                        getMyABSearch(searchBox.Text.Replace("'", ""));
                        SearchString = searchBox.Text.Replace("'", "");
                     }));
                  }
               });
            }
         }
         catch { }
      }

      Stopwatch stopwatch = new Stopwatch();

      private void wmsearchBox_TextChanged(object sender, TextChangedEventArgs e)
      {
         try
         {
            loadext(wmsearchBox.Text);
         }
         catch { }
      }

      /// <summary>
      /// Copies the selected category to another extension. The fields are read by column position:
      /// 2 number, 3 category, 4 notes, 5 name, 6 email. A change to the table's column order would
      /// shift these values. A NULL column throws and ends the copy at that row.
      /// </summary>
      private void exportToUser(string ext)
      {
         SqlConnection thisConnection = new SqlConnection(BData.DBConnString);
         try
         {
            thisConnection.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = thisConnection;
            cmd.CommandText = "select * from speeddial_table where exten=@exten and category=@category";
            cmd.Parameters.AddWithValue("@exten", BReg.GetKey("Extension") ?? "");
            cmd.Parameters.AddWithValue("@category", myabCat.SelectedItem.ToString());
            SqlDataReader reader = null;
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
               inserttoOther(ext, reader.GetString(2).ToString(), reader.GetString(3).ToString(), reader.GetString(5).ToString(), reader.GetString(4).ToString(), reader.GetString(6).ToString());
            }
            thisConnection.Close();
         }
         catch (Exception ex)
         {
            StackTrace sTrace = new StackTrace(ex, true);
            string sErrorMes = "LoadDevices: An Error was trapped in Contoso Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n";
            sErrorMes = sErrorMes + sTrace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
            sErrorMes = sErrorMes + "Line: " + sTrace.GetFrame(0).GetFileLineNumber().ToString();
            sErrorMes = sErrorMes + "Column: " + sTrace.GetFrame(0).GetFileColumnNumber().ToString();
            BError.report_error(sErrorMes);
         }
         finally
         {
            thisConnection.Dispose();
         }
      }

      private void exportAllToUser(string ext)
      {
         SqlConnection thisConnection = new SqlConnection(BData.DBConnString);
         try
         {
            thisConnection.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = thisConnection;
            // Copies every category except "Exchange Contacts".
            cmd.CommandText = "select * from speeddial_table where exten=@exten and category<>'Exchange Contacts'";
            cmd.Parameters.AddWithValue("@exten", BReg.GetKey("Extension") ?? "");
            SqlDataReader reader = null;
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
               inserttoOther(ext, reader.GetString(2).ToString(), reader.GetString(3).ToString(), reader.GetString(5).ToString(), reader.GetString(4).ToString(), reader.GetString(6).ToString());
            }
            thisConnection.Close();
         }
         catch (Exception ex)
         {
            StackTrace sTrace = new StackTrace(ex, true);
            string sErrorMes = "LoadDevices: An Error was trapped in Contoso Operator Console." + "\r\n" + ex.Source.ToString() + "\r\n";
            sErrorMes = sErrorMes + sTrace.GetFrame(0).GetMethod().Name + "\r\n" + ex.Message.ToString() + "\r\n";
            sErrorMes = sErrorMes + "Line: " + sTrace.GetFrame(0).GetFileLineNumber().ToString();
            sErrorMes = sErrorMes + "Column: " + sTrace.GetFrame(0).GetFileColumnNumber().ToString();
            BError.report_error(sErrorMes);
         }
         finally
         {
            thisConnection.Dispose();
         }
      }

      /// <summary>
      /// The matching entry (same extension, category, number and name) is deleted before the
      /// insert, so copying the same contacts again replaces them rather than duplicating them.
      /// </summary>
      private void inserttoOther(string exten, string number, string category, string name, string notes, string email)
      {
         try
         {
            string cmd1 = "delete from speeddial_table where exten=@exten and category=@category and number=@number and name=@name";
            string cmd2 = "insert into speeddial_table(exten,number,category,name,notes,email) values (@exten,@number,@category,@name,@notes,@email)";
            executeSpeeddialCommand(cmd1, new SqlParameter("@exten", exten), new SqlParameter("@category", category), new SqlParameter("@number", number), new SqlParameter("@name", name));
            executeSpeeddialCommand(cmd2, new SqlParameter("@exten", exten), new SqlParameter("@number", number), new SqlParameter("@category", category), new SqlParameter("@name", name), new SqlParameter("@notes", notes), new SqlParameter("@email", email));
         }
         catch { }
      }

      /// <summary>
      /// Opens a new connection for each statement. Errors are reported and not rethrown, so
      /// callers carry on even when a statement fails.
      /// </summary>
      private static void executeSpeeddialCommand(string commandText, params SqlParameter[] parameters)
      {
         try
         {
            using (SqlConnection thisConnection = new SqlConnection(BData.DBConnString))
            using (SqlCommand cmd = new SqlCommand(commandText, thisConnection))
            {
               cmd.Parameters.AddRange(parameters);
               thisConnection.Open();
               cmd.ExecuteNonQuery();
            }
         }
         catch (Exception ex)
         {
            BError.report_error(ex.Message.ToString());
         }
      }

      private void copycatButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            if (!String.IsNullOrEmpty(phonesLB.SelectedItem.ToString()))
            {
               if (MessageBox.Show(this, SydaTix.Properties.Resources.lblCopyCat, SydaTix.Properties.Resources.lblConfirm, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
               {
                  // The extension is taken from between the last parentheses of the "Name (Ext)"
                  // item text built in loadext, so brackets inside the name are skipped.
                  string itemText = phonesLB.SelectedItem.ToString();
                  string[] extParts = Globals.GetStringInBetween("(", ")", itemText.Substring(itemText.LastIndexOf("(")), false, false);
                  exportToUser(extParts[0]);
                  MessageBox.Show(this, SydaTix.Properties.Resources.lblCopyComplete);
               }
            }
            else
            {
               MessageBox.Show(this, SydaTix.Properties.Resources.lblDestinationMissing);
            }
         }
         catch { }
      }

      /// <summary>
      /// With no extension selected, SelectedItem is null and the missing-destination message is
      /// shown.
      /// </summary>
      private void copyButton_Click(object sender, RoutedEventArgs e)
      {
         if (!String.IsNullOrEmpty(Convert.ToString(phonesLB.SelectedItem)))
         {
            if (MessageBox.Show(this, SydaTix.Properties.Resources.lblCopyAllAB, SydaTix.Properties.Resources.lblConfirm, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
               string itemText = phonesLB.SelectedItem.ToString();
               string[] extParts = Globals.GetStringInBetween("(", ")", itemText.Substring(itemText.LastIndexOf("(")), false, false);
               exportAllToUser(extParts[0]);
               MessageBox.Show(this, SydaTix.Properties.Resources.lblCopyComplete);
            }
         }
         else
         {
            MessageBox.Show(this, SydaTix.Properties.Resources.lblDestinationMissing);
         }
      }

      /// <summary>
      /// Removes every entry for this extension, both in the cache and in the database.
      /// </summary>
      private void removeAllButton_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            if (MessageBox.Show(this, SydaTix.Properties.Resources.lblConfirmDelete, SydaTix.Properties.Resources.lblConfirm, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
               Globals.cdMyAB.Clear();
               executeSpeeddialCommand("delete from speeddial_table where exten=@exten", new SqlParameter("@exten", BReg.GetKey("Extension")));
               loadMyABCategories();
               loadext("");
            }
         }
         catch { }
      }

      /// <summary>
      /// Clicking the row's "..." button does not select the row, so the row is selected first and
      /// the edit then opens for the row that holds the button.
      /// </summary>
      private void myabEditButton_Click(object sender, RoutedEventArgs e)
      {
         // Select cliked item
         try
         {
            ListViewItem item = GetAncestorByType(e.OriginalSource as DependencyObject, typeof(ListViewItem)) as ListViewItem;
            if (item != null)
            {
               myabLV.SelectedIndex = myabLV.ItemContainerGenerator.IndexFromContainer(item);
            }
         }
         catch { }
         // call edit method
         try
         {
            try
            {
               ClassGlobals.Globals.cacheAB selectedab = ((ClassGlobals.Globals.cacheAB)myabLV.SelectedItems[0]);
               AddEditMYAB editabentry = new AddEditMYAB(selectedab.Number, selectedab.Name, selectedab.Category, selectedab.Email, selectedab.Notes, selectedab.Rowguid, true);
               editabentry.ShowDialog();
               loadMyABCategories();
            }
            catch { }
         }
         catch { }
      }

      /// <summary>
      /// Walks up the visual tree until an element of exactly this type is found, so subclasses do
      /// not match. Returns null when the root is reached without a match.
      /// </summary>
      public static DependencyObject GetAncestorByType(DependencyObject element, Type type)
      {
         if (element == null)
         {
            return null;
         }
         else if (element.GetType() == type)
         {
            return element;
         }
         else
         {
            return GetAncestorByType(VisualTreeHelper.GetParent(element), type);
         }
      }

   }
}
