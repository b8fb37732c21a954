using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using CustomExtensions;
using SydaTix.ClassGlobals;

namespace SydaTix
{
    /// <summary>
    /// The searches, lists and handlers of the main window that its other pieces call.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>Lists the extensions of the selected group whose name or number holds tofind (all of them when empty).</summary>
        private void getExtsSearch(string tofind)
        {
            SearchString = tofind ?? "";
            SearchGlobal = string.IsNullOrEmpty(SearchString);
            getExtsGroup(SelectedEG);
        }

        /// <summary>Shows the whole global address book, or the category chosen in gabCat.</summary>
        private void getGlobalAll()
        {
            string cat = gabCat.SelectedItem == null ? "" : gabCat.SelectedItem.ToString();
            showGlobal(Globals.cdGlobalAB.Where(p => cat == "" || p.Category == cat));
        }

        /// <summary>Shows the global address book entries whose name, numbers, company or e-mail hold tofind, ignoring case and accents.</summary>
        private void getGlobalSearch(string tofind)
        {
            string f = (tofind ?? "").RemoveDiacritics().ToUpper();
            showGlobal(Globals.cdGlobalAB.Where(p => new[] { p.Name, p.Primayphone, p.Ipphone, p.Mobile, p.Home, p.Company, p.Category, p.Email }
                .Any(v => (v ?? "").RemoveDiacritics().ToUpper().Contains(f))));
        }

        private void showGlobal(IEnumerable<Globals.cachGlobalAB> found)
        {
            try
            {
                List<Globals.cachGlobalAB> shown = found.OrderBy(p => p.Name).Select(c => new Globals.cachGlobalAB(c.Rowguid, c.Primayphone, c.Name, c.Category,
                    c.Company, c.Email, c.Email2, c.Address1, c.Address2, c.City, c.State, c.Zip, c.Country, c.Firstname, c.Lastname, c.Title, c.Department,
                    c.Ipphone, c.Mobile, c.Home, c.Pager, c.Fax, c.Manager, c.Office, c.Location, c.Notes, c.Custom1, c.Custom2, c.Custom3, c.Custom4,
                    c.Custom5, c.Custom6, c.Custom7, c.Custom8, c.Custom9, c.Custom10, Globals.getCachedImageExtended(c.Primayphone, c.Name, Globals.smallImages))).ToList();
                globalLV.ItemsSource = null;
                globalLV.ItemsSource = shown;
                globalTablbl.Text = Properties.Resources.lblGlobalAddressBook + " (" + globalLV.Items.Count + ")";
            }
            catch (Exception ex) { BError.report_error("showGlobal: " + ex.Message); }
        }

        /// <summary>Refills gabCat with the global address book's categories; the first, empty one stands for all.</summary>
        private void loadGABCat()
        {
            object last = gabCat.SelectedItem;
            gabCat.Items.Clear();
            gabCat.Items.Add("");
            foreach (string cat in Globals.cdGlobalAB.Select(p => p.Category).Where(p => !string.IsNullOrEmpty(p)).Distinct().OrderBy(p => p))
                gabCat.Items.Add(cat);
            gabCat.SelectedItem = last != null && gabCat.Items.Contains(last) ? last : "";
        }

        /// <summary>Shows the personal address book entries whose name, number, category or e-mail hold tofind.</summary>
        private void getMyABSearch(string tofind)
        {
            try
            {
                string f = (tofind ?? "").ToUpper();
                myabLV.ItemsSource = Globals.cdMyAB.Where(p => p.Name.RemoveDiacritics().ToUpper().Contains(f) | p.Number.ToUpper().Contains(f) | p.Category.RemoveDiacritics().ToUpper().Contains(f) | p.Email.ToUpper().Contains(f))
                    .OrderBy(p => p.Name).Select(v => new Globals.cacheAB(v.Number, v.Name, v.Category, v.Email, v.Notes, v.Rowguid, Globals.getCachedImageExtended(v.Number, v.Name, Globals.smallImages))).ToList();
            }
            catch { }
        }

        /// <summary>Refills myabCat with the personal address book's categories and selects the last used one.</summary>
        private void loadMyABCategories()
        {
            myabCat.Items.Clear();
            foreach (string cat in Globals.cdMyAB.Select(p => p.Category).Distinct().OrderBy(p => p))
                myabCat.Items.Add(cat);
            if (myabCat.Items.Contains(BReg.GetKey("LastCategory"))) myabCat.SelectedItem = BReg.GetKey("LastCategory");
            else if (myabCat.Items.Count > 0) myabCat.SelectedIndex = 0;
        }

        /// <summary>Fills the panel about this console's own extension: name, title, picture and status.</summary>
        private void loadMyInfo()
        {
            string ext = BReg.GetKey("Extension");
            Globals.cacheExt me = Globals.getCachedExt(ext);
            Globals.UserStatus status = Globals.getUserStatus(ext);
            dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                myInfo.Ext = ext;
                myInfo.Name = me.Name;
                myInfo.Title = me.Title;
                myInfo.Department = me.Department;
                myInfo.Photo = Globals.getCachedImageExtended(ext, me.Name, false);
                myInfo.Statusdesc = "Status: " + status.Status + "\r\nNotes: " + status.Notes + "\r\nReturn: " + status.ReturnDate;
            }));
        }

        /// <summary>Lists the extensions this console transfers to most, most used first, under the "Predictive Transfer" marker.</summary>
        private void newPredictiveTransfer()
        {
            Globals.getMostUsed();
            List<Globals.cacheExt> top = Globals.cdGroupOrder.OrderByDescending(g => g.Order).Select(g => Globals.getCachedExt(g.Ext)).ToList();
            dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                searchBox.Text = "Predictive Transfer";
                myExt.ExtObjects.Clear();
                foreach (Globals.cacheExt e in top)
                    myExt.ExtObjects.Add(new ClassCustom.extData { Ext = e.Ext, Name = e.Name, Title = e.Title, Department = e.Department, Email = e.Email, Upn = e.Upn,
                        Photo = Globals.getCachedImageExtended(e.Ext, e.Name, Globals.smallImages) });
            }));
        }

        /// <summary>Reloads the call history.</summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            ComboBox_SelectionChanged(sender, null);
        }

        /// <summary>A message from the messaging service goes into the chat list of this console, as the chat window shows them, with the chat sound.</summary>
        private void Events_MessageReceivedEvent(object sender, TT.Win.SDK.Events.MessageEventArgs e)
        {
            try
            {
                TT.Win.SDK.Model.MessageEventData m = e.MessageData;
                string from = m.sender_user != null && !string.IsNullOrEmpty(m.sender_user.display_name) ? m.sender_user.display_name : m.sender;
                Globals.Execute("insert into chat_table(toext, fromext, msg, msgread) values (@to, @from, @msg, 0)", "@to", BReg.GetKey("Extension"), "@from", from, "@msg", m.body);
                Globals.playSound("Sounds\\chat.wav");
            }
            catch (Exception ex) { BError.report_error("Events_MessageReceivedEvent: " + ex.Message); }
        }
    }
}
