/*
 * Lets a user load contacts from Cisco XML exports or CSV files into three grids (dbMyAB, dbEG,
 * dbGAB), remove unwanted rows, and then write each remaining row to the database and to the
 * matching Globals cache. Button_Click sends the load buttons to parsers, and each parser fills a
 * List for its grid and binds it as ItemsSource. importButton_Click sends the delete and import
 * buttons to their actions. Deletes edit those backing lists and rebind the grid, while imports
 * walk the grid's Items, so the row type an import casts to must match what the last load bound.
 * Each import shows one success or failure message and closes the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using SydaTix.ClassGlobals;
using Microsoft.Win32;

namespace SydaTix;

public partial class ImportData : Window
{
    /// <summary>
    /// DataType records which row type dbMyAB holds: "CISCO" for CiscoData or "CSV" for
    /// CSVDataMyAB. addMyAB and delfromMyAB branch on it to pick both the cast and the backing
    /// list.
    /// </summary>
    string DataType = "CISCO";
    /// <summary>
    /// DataTypeEG and DataTypeGAB are constants, so the EG grid is always handled as CiscoData rows
    /// and the GAB grid as Globals.cachGlobalAB rows.
    /// </summary>
    const string DataTypeEG = "CISCO";
    const string DataTypeGAB = "CSV";
    /// <summary>
    /// Backing list for dbMyAB after an XML load; delfromMyAB removes rows from it and rebinds the
    /// grid.
    /// </summary>
    List<CiscoData> tCiscoData = new List<CiscoData>();
    /// <summary>
    /// Backing list for dbEG; it holds only rows whose phone passed Globals.isExt when they were
    /// loaded.
    /// </summary>
    List<CiscoData> tCiscoDataEG = new List<CiscoData>();
    /// <summary>
    /// Backing list for dbMyAB after a CSV load.
    /// </summary>
    List<CSVDataMyAB> tCSVDataMyAB = new List<CSVDataMyAB>();
    /// <summary>
    /// Backing list for dbGAB, filled by loadCSVGAB with a fresh rowguid for each line.
    /// </summary>
    List<Globals.cachGlobalAB> tGlobalAB = new List<Globals.cachGlobalAB>();

    public ImportData()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, so O'Neil becomes
    /// O''Neil. Null comes back as null, which string concatenation turns into empty text, so a
    /// null field is written as ''.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// Each setting is applied in its own try, so a missing or unreadable setting leaves the others
    /// in place. The font size and font family share one try, so if the size fails to convert, the
    /// family is not set either.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            if (BReg.GetKey("AlwaysOnTop") == "1") { base.Topmost = true; }
        }
        catch { }
        try { this.FontSize = Convert.ToDouble(BReg.GetKey("CustomFontSize")); this.FontFamily = new System.Windows.Media.FontFamily(BReg.GetKey("CustomFontFamily")); } catch { }
        try
        { // disable global imports if there are no access privs
            // importButton3 runs addGAB, so without Globals.HasGlobalEditPermission the GAB grid
            // can be filled and pruned but never written.
            if (!Globals.HasGlobalEditPermission) { importButton3.IsEnabled = false; }
        }
        catch { }
    }
    /// <summary>
    /// Shared handler for the import and delete buttons. It picks the action by the Name of the
    /// clicked button, and any other name does nothing. Exceptions thrown by the action are
    /// swallowed here.
    /// </summary>
    private void importButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            Button b = e.OriginalSource as Button;
            if (b == null) { return; }
            switch (b.Name)
            {
                case "importButton": addMyAB(); break;
                case "importButton2": addEG(); break;
                case "importButton3": addGAB(); break;
                case "deleteButton": delfromMyAB(); break;
                case "deleteButton2": delfromEG(); break;
                case "deleteButton3": delfromGAB(); break;
            }
        }
        catch { }
    }
    /// <summary>
    /// Inserts each row shown in dbMyAB into speeddial_table under the extension read through
    /// BReg.GetKey("Extension"). Each row gets a new Guid, used both as rowguid and as the key of
    /// its entry in Globals.cdMyAB.
    /// </summary>
    private void addMyAB()
    {
        bool saved = true;
        Guid g = new Guid();
        try
        {
            // The foreach cast depends on DataType matching the grid's rows. A mismatch throws at
            // the first item, and the outer catch ends the import before any row is written.
            if (DataType == "CISCO")
            {
                // XML rows carry no email, so both the email column and the cache entry's email
                // are written as empty text. The cacheAB arguments run phone, name, category,
                // email, notes, rowguid, which is not the column order of the insert.
                foreach (CiscoData i in dbMyAB.Items)
                {
                    // A row whose statement throws is skipped by this catch without clearing
                    // saved; only a false return from RunSQLScript marks the import as failed.
                    try
                    {
                        // A new Guid per row keeps the table row and its cache entry on the same
                        // key.
                        g = Guid.NewGuid();
                        // The row is added to the cache only when its insert succeeded.
                        if (Globals.RunSQLScript("insert into speeddial_table(rowguid,exten,number,category,name,notes,email) values ('" + g.ToString() + "','" + SqlText(BReg.GetKey("Extension")) + "','" + SqlText(i.Phone) + "','" + SqlText(i.Category) + "','" + SqlText(i.Name) + "','" + SqlText(i.Notes) + "','')", true))
                        { Globals.cdMyAB.Add(new Globals.cacheAB(i.Phone, i.Name, i.Category, "", i.Notes, g.ToString(), null)); }
                        else { saved = false; }
                    }
                    catch { }
                }
                // Clearing ItemsSource empties the grid before the message box appears.
                dbMyAB.ItemsSource = null;
            }
            if (DataType == "CSV")
            {
                foreach (CSVDataMyAB i in dbMyAB.Items)
                {
                    try
                    {
                        g = Guid.NewGuid();
                        // CSV rows also carry an email, which goes through SqlText like the phone
                        // because CSVDataMyAB keeps quotes in both.
                        if (Globals.RunSQLScript("insert into speeddial_table(rowguid,exten,number,category,name,notes,email) values ('" + g.ToString() + "','" + SqlText(BReg.GetKey("Extension")) + "','" + SqlText(i.Phone) + "','" + SqlText(i.Category) + "','" + SqlText(i.Name) + "','" + SqlText(i.Notes) + "','" + SqlText(i.Email) + "')", true))
                        { Globals.cdMyAB.Add(new Globals.cacheAB(i.Phone, i.Name, i.Category, i.Email, i.Notes, g.ToString(), null)); }
                        else { saved = false; }
                    }
                    catch { }
                }
                dbMyAB.ItemsSource = null;
            }
        }
        catch { }
        // The window closes either way; the message tells whether every insert succeeded.
        System.Windows.MessageBox.Show(this, saved ? Properties.Resources.lblImportSuccessful : Properties.Resources.lblSQLFail);
        this.Close();
    }
    /// <summary>
    /// Registers each row's phone as a local extension under its category through
    /// Globals.InsertLocalExt. On success it adds a cacheGroup entry tagged "LOCAL" to
    /// Globals.cdGroup.
    /// </summary>
    private void addEG()
    {
        bool saved = true;
        try
        {
            if (DataTypeEG == "CISCO")
            {
                foreach (CiscoData i in dbEG.Items)
                {
                    try
                    {
                        Guid g = Guid.NewGuid();
                        // Rows whose phone fails Globals.isExt are passed over without clearing
                        // saved. The EG loaders already drop such rows, so this check normally
                        // passes.
                        if (Globals.isExt(i.Phone))
                        {
                            if (Globals.InsertLocalExt(i.Phone, i.Category))
                            { Globals.cdGroup.Add(new Globals.cacheGroup(i.Phone, i.Category, "LOCAL")); }
                            else { saved = false; }
                        }
                    }
                    catch { }
                }
                dbMyAB.ItemsSource = null;
            }
        }
        catch { }
        System.Windows.MessageBox.Show(this, saved ? Properties.Resources.lblImportSuccessful : Properties.Resources.lblSQLFail);
        this.Close();
    }
    /// <summary>
    /// Writes each dbGAB row to globalab_table using the rowguid made by loadCSVGAB, and adds the
    /// row itself to Globals.cdGlobalAB when its insert succeeds.
    /// </summary>
    private void addGAB()
    {
        bool saved = true;
        try
        {
            if (DataTypeGAB == "CSV")
            {
                foreach (Globals.cachGlobalAB i in dbGAB.Items)
                {
                    // As in addMyAB, a row that throws is skipped here without clearing saved.
                    try
                    {
                        // The updated column is always written as 1. Fields using Replace("'", "")
                        // lose their quotes, while SqlText fields keep them doubled. A null field
                        // throws, and that row is skipped.
                        if (Globals.RunSQLScript("insert into globalab_table(rowguid,primaryphone,name,category,company,email,email2,addr1,addr2,city,state,zip,country,firstname,lastname,title,department,ipphone,mobile,home,pager,fax,manager,office,location,notes,custom1,custom2,custom3,custom4,custom5,custom6,custom7,custom8,custom9,custom10,updated) values \r\n                                ('" + SqlText(i.Rowguid) + "','" + i.Primayphone.Replace("'", "") + "','" + i.Name.Replace("'", "") + "','" + i.Category.Replace("'", "") + "','" + i.Company.Replace("'", "") + "','" + SqlText(i.Email) + "','" + SqlText(i.Email2) + "','" + i.Address1.Replace("'", "") + "','" + i.Address2.Replace("'", "") + "','" + i.City.Replace("'", "") + "','" + SqlText(i.State) + "','" + SqlText(i.Zip) + "','" + SqlText(i.Country) + "','" + i.Firstname.Replace("'", "") + "','" + i.Lastname.Replace("'", "") + "','" + i.Title.Replace("'", "") + "','" + i.Department.Replace("'", "") + "','" + SqlText(i.Ipphone) + "','" + SqlText(i.Mobile) + "','" + SqlText(i.Home) + "','" + SqlText(i.Pager) + "','" + SqlText(i.Fax) + "','" + i.Manager.Replace("'", "") + "','" + i.Office.Replace("'", "") + "','" + i.Location.Replace("'", "") + "','" + i.Notes.Replace("'", "") + "','" + i.Custom1.Replace("'", "") + "','" + i.Custom2.Replace("'", "") + "','" + i.Custom3.Replace("'", "") + "','" + i.Custom4.Replace("'", "") + "','" + i.Custom5.Replace("'", "") + "','" + i.Custom6.Replace("'", "") + "','" + i.Custom7.Replace("'", "") + "','" + i.Custom8.Replace("'", "") + "','" + i.Custom9.Replace("'", "") + "','" + i.Custom10.Replace("'", "") + "',1)", true))
                        { Globals.cdGlobalAB.Add(i); }
                        else { saved = false; }
                    }
                    catch { }
                }
                // Clearing the source empties dbGAB, though tGlobalAB still holds the rows.
                dbGAB.ItemsSource = null;
            }
        }
        catch { }
        System.Windows.MessageBox.Show(this, saved ? Properties.Resources.lblImportSuccessful : Properties.Resources.lblSQLFail);
        this.Close();
    }
    /// <summary>
    /// Shared handler for the file-load buttons, routed by button Name. Buttons ending in 1 fill
    /// dbMyAB, csvButton2 fills dbGAB, and the XML buttons ending in 2 fill dbEG.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            Button b = e.OriginalSource as Button;
            if (b == null) { return; }
            switch (b.Name)
            {
                // Only the personal tab takes two formats. Its flag, DataType, is set where its
                // grid is filled, so a cancelled load leaves it as it was.
                case "xml4Button1": load4xmlMyAB(); break;
                case "xml7Button1": load7xmlMyAB(); break;
                case "csvButton1": loadCSVMyAB(); break;
                case "csvButton2": loadCSVGAB(); break;
                case "xml4Button2": load4xmlEG(); break;
                case "xml7Button2": load7xmlEG(); break;
            }
        }
        catch { }
    }
    /// <summary>
    /// Parses a Cisco 4x attendant console export. Each SpeedDialGroup under the
    /// AttendantConsoleUserSettings root is a category, and each child node becomes one CiscoData
    /// row built from its Name, Notes and TelephoneNumber elements.
    /// </summary>
    private void load4xmlMyAB()
    {
        try
        {
            // These locals keep their last value across groups and children. The fallbacks below
            // reset name, notes and phone for each child, but nothing resets category.
            string category = "";
            string name = "";
            string notes = "";
            string phone = "";
            OpenFileDialog dg = new OpenFileDialog();
            dg.Title = "Select the XML File";
            dg.Filter = "Cisco 4x XML File|*.xml";
            // A cancelled dialog leaves tCiscoData, DataType and the grid unchanged.
            if (dg.ShowDialog() == true)
            {
                tCiscoData = new List<CiscoData>();
                XmlDocument d = new XmlDocument();
                d.LoadXml(Globals.GetFileContents(dg.FileName));
                foreach (XmlNode a in d.SelectNodes("/AttendantConsoleUserSettings/SpeedDialGroup"))
                {
                    try
                    {
                        try
                        {
                            // The group's first attribute is taken as its category. If the group
                            // has no attribute the read throws, and category keeps the previous
                            // group's value, or empty text for the first group.
                            category = a.Attributes[0].Value;
                            // Categories that Globals.IsCustomGlobal accepts get a "-LOCAL"
                            // suffix, added only once; a value already containing "-LOCAL" is left
                            // as it is.
                            if (Globals.IsCustomGlobal(category) && !category.Contains("-LOCAL")) category += "-LOCAL";
                        }
                        catch { }
                        foreach (XmlNode b in a.ChildNodes)
                        {
                            try
                            {
                                // A missing element makes the indexer return null, so InnerText
                                // throws and the fallback applies: "None Found" for the name,
                                // empty text for notes and phone. So every child node yields a
                                // row, even one with none of the three elements.
                                try { name = b["Name"].InnerText; } catch { name = "None Found"; }
                                try { notes = b["Notes"].InnerText; } catch { notes = ""; }
                                try { phone = b["TelephoneNumber"].InnerText; } catch { phone = ""; }
                                // The category is title-cased for each child, so "sales team"
                                // becomes "Sales Team"; repeating it on an already title-cased
                                // value changes nothing.
                                try { category = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(category); } catch { }
                                tCiscoData.Add(new CiscoData(category, name, notes, phone));
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
                DataType = "CISCO";
                // The grid is bound to the new list object, which delfromMyAB later edits in
                // place.
                dbMyAB.ItemsSource = tCiscoData;
            }
        }
        catch { }
    }
    /// <summary>
    /// Same as load4xmlMyAB, but for the 7x export. There the root is SpeedDialUsers, groups are G
    /// elements, and a child's name, notes and number are its N, O and T elements.
    /// </summary>
    private void load7xmlMyAB()
    {
        try
        {
            string category = "";
            string name = "";
            string notes = "";
            string phone = "";
            OpenFileDialog dg = new OpenFileDialog();
            dg.Title = "Select the XML File";
            dg.Filter = "Cisco 7x XML File|*.xml";
            if (dg.ShowDialog() == true)
            {
                tCiscoData = new List<CiscoData>();
                XmlDocument d = new XmlDocument();
                // Rewriting SpeedDialUsers to AttendantConsoleUserSettings in the raw text lets
                // the 4x root path be reused. The replacement hits every occurrence in the file,
                // including any inside names or notes.
                d.LoadXml(Globals.GetFileContents(dg.FileName).Replace("SpeedDialUsers", "AttendantConsoleUserSettings"));
                try
                {
                    foreach (XmlNode a in d.SelectNodes("/AttendantConsoleUserSettings/G"))
                    {
                        try
                        {
                            try
                            {
                                category = a.Attributes[0].Value;
                                if (Globals.IsCustomGlobal(category) && !category.Contains("-LOCAL")) category += "-LOCAL";
                            }
                            catch { }
                            foreach (XmlNode b in a.ChildNodes)
                            {
                                try
                                {
                                    try { name = b["N"].InnerText; } catch { name = "None Found"; }
                                    try { notes = b["O"].InnerText; } catch { notes = ""; }
                                    try { phone = b["T"].InnerText; } catch { phone = ""; }
                                    try { category = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(category); } catch { }
                                    tCiscoData.Add(new CiscoData(category, name, notes, phone));
                                }
                                catch { }
                            }
                        }
                        catch { }
                    }
                }
                catch { }
                DataType = "CISCO";
                dbMyAB.ItemsSource = tCiscoData;
            }
        }
        catch { }
    }
    /// <summary>
    /// Reads one contact per line in the column order Name, Number, Category, Email, Notes, the
    /// order shown by Button_Click_1.
    /// </summary>
    private void loadCSVMyAB()
    {
        try
        {
            OpenFileDialog dg = new OpenFileDialog();
            dg.Title = "Select the CSV File";
            dg.Filter = "CSV File|*.csv";
            if (dg.ShowDialog() == true)
            {
                tCSVDataMyAB = new List<CSVDataMyAB>();
                foreach (var line in System.IO.File.ReadAllLines(dg.FileName))
                {
                    try
                    {
                        // Each line, a header line included, is split on commas and treated as
                        // data. A line with fewer than five fields throws at the indexing and is
                        // skipped.
                        string[] a = line.Split(',');
                        // The constructor takes phone, name, category, notes, email, so the
                        // indexes are reordered: a[1] is the phone, a[0] the name, a[2] the
                        // title-cased category, a[4] the notes and a[3] the email.
                        tCSVDataMyAB.Add(new CSVDataMyAB(a[1], a[0], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(a[2]), a[4], a[3]));
                    }
                    catch { }
                }
                DataType = "CSV";
                dbMyAB.ItemsSource = tCSVDataMyAB;
            }
        }
        catch { }
    }
    /// <summary>
    /// After a Yes to the confirmation, removes the selected rows from whichever list backs dbMyAB,
    /// chosen by DataType. With nothing selected, no prompt appears.
    /// </summary>
    private void delfromMyAB()
    {
        try
        {
            if (dbMyAB.SelectedItems.Count > 0 && System.Windows.MessageBox.Show(this, Properties.Resources.lblDeleteItemQuestion, Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (DataType == "CISCO")
                {
                    foreach (CiscoData a in dbMyAB.SelectedItems)
                    {
                        try
                        {
                            if (tCiscoData.Contains(a)) tCiscoData.Remove(a);
                        }
                        catch { }
                    }
                    // A List does not notify the grid of removals, so the source is cleared and
                    // set again to make the grid redraw without the deleted rows.
                    dbMyAB.ItemsSource = null;
                    dbMyAB.ItemsSource = tCiscoData;
                }
                if (DataType == "CSV")
                {
                    foreach (CSVDataMyAB a in dbMyAB.SelectedItems)
                    {
                        try
                        {
                            if (tCSVDataMyAB.Contains(a)) tCSVDataMyAB.Remove(a);
                        }
                        catch { }
                    }
                    dbMyAB.ItemsSource = null;
                    dbMyAB.ItemsSource = tCSVDataMyAB;
                }
            }
        }
        catch { }
    }
    /// <summary>
    /// EG version of load4xmlMyAB. It keeps only rows whose phone Globals.isExt accepts and leaves
    /// the category as written, with no title-casing.
    /// </summary>
    private void load4xmlEG()
    {
        try
        {
            string category = "";
            string name = "";
            string notes = "";
            string phone = "";
            OpenFileDialog dg = new OpenFileDialog();
            dg.Title = "Select the XML File";
            dg.Filter = "Cisco 4x XML File|*.xml";
            if (dg.ShowDialog() == true)
            {
                tCiscoDataEG = new List<CiscoData>();
                XmlDocument d = new XmlDocument();
                d.LoadXml(Globals.GetFileContents(dg.FileName));
                foreach (XmlNode a in d.SelectNodes("/AttendantConsoleUserSettings/SpeedDialGroup"))
                {
                    try
                    {
                        try
                        {
                            category = a.Attributes[0].Value;
                            if (Globals.IsCustomGlobal(category) && !category.Contains("-LOCAL")) category += "-LOCAL";
                        }
                        catch { }
                        foreach (XmlNode b in a.ChildNodes)
                        {
                            try
                            {
                                try { name = b["Name"].InnerText; } catch { name = "None Found"; }
                                try { notes = b["Notes"].InnerText; } catch { notes = ""; }
                                try { phone = b["TelephoneNumber"].InnerText; } catch { phone = ""; }
                                // Because phone falls back to empty text, a child with no
                                // TelephoneNumber element is kept only if Globals.isExt accepts
                                // empty text.
                                if (Globals.isExt(phone)) tCiscoDataEG.Add(new CiscoData(category, name, notes, phone));
                            }
                            catch { }
                        }
                    }
                    catch { }
                }
            }
            // This bind sits outside the dialog check, so a cancelled dialog just rebinds the
            // current tCiscoDataEG.
            dbEG.ItemsSource = tCiscoDataEG;
        }
        catch { }
    }
    /// <summary>
    /// EG version of load7xmlMyAB, with the same root rewrite as that method and the same isExt
    /// filter as load4xmlEG.
    /// </summary>
    private void load7xmlEG()
    {
        try
        {
            string category = "";
            string name = "";
            string notes = "";
            string phone = "";
            OpenFileDialog dg = new OpenFileDialog();
            dg.Title = "Select the XML File";
            dg.Filter = "Cisco 7x XML File|*.xml";
            if (dg.ShowDialog() == true)
            {
                tCiscoDataEG = new List<CiscoData>();
                XmlDocument d = new XmlDocument();
                // The same whole-text rewrite as in load7xmlMyAB lets the
                // AttendantConsoleUserSettings path match the 7x root.
                d.LoadXml(Globals.GetFileContents(dg.FileName).Replace("SpeedDialUsers", "AttendantConsoleUserSettings"));
                try
                {
                    foreach (XmlNode a in d.SelectNodes("/AttendantConsoleUserSettings/G"))
                    {
                        try
                        {
                            try
                            {
                                category = a.Attributes[0].Value;
                                if (Globals.IsCustomGlobal(category) && !category.Contains("-LOCAL")) category += "-LOCAL";
                            }
                            catch { }
                            foreach (XmlNode b in a.ChildNodes)
                            {
                                try
                                {
                                    try { name = b["N"].InnerText; } catch { name = "None Found"; }
                                    try { notes = b["O"].InnerText; } catch { notes = ""; }
                                    try { phone = b["T"].InnerText; } catch { phone = ""; }
                                    if (Globals.isExt(phone)) tCiscoDataEG.Add(new CiscoData(category, name, notes, phone));
                                }
                                catch { }
                            }
                        }
                        catch { }
                    }
                }
                catch { }
                dbEG.ItemsSource = tCiscoDataEG;
            }
        }
        catch { }
    }
    /// <summary>
    /// Same confirm, remove and rebind sequence as delfromMyAB, applied to dbEG and tCiscoDataEG.
    /// </summary>
    private void delfromEG()
    {
        try
        {
            if (dbEG.SelectedItems.Count > 0 && System.Windows.MessageBox.Show(this, Properties.Resources.lblDeleteItemQuestion, Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (DataTypeEG == "CISCO")
                {
                    foreach (CiscoData a in dbEG.SelectedItems)
                    {
                        try
                        {
                            if (tCiscoDataEG.Contains(a)) tCiscoDataEG.Remove(a);
                        }
                        catch { }
                    }
                    dbEG.ItemsSource = null;
                    dbEG.ItemsSource = tCiscoDataEG;
                }
                if (DataTypeEG == "CSV")
                {
                    foreach (CSVDataMyAB a in dbEG.SelectedItems)
                    {
                        try
                        {
                            if (tCSVDataMyAB.Contains(a)) tCSVDataMyAB.Remove(a);
                        }
                        catch { }
                    }
                    dbEG.ItemsSource = null;
                    dbEG.ItemsSource = tCSVDataMyAB;
                }
            }
        }
        catch { }
    }
    /// <summary>
    /// Builds one Globals.cachGlobalAB per CSV line with a new Guid as its rowguid. Every field is
    /// trimmed, the ten custom fields are set to empty text and the final argument to null.
    /// </summary>
    private void loadCSVGAB()
    {
        try
        {
            OpenFileDialog dg = new OpenFileDialog();
            dg.Title = "Select the CSV File";
            dg.Filter = "CSV File|*.csv";
            if (dg.ShowDialog() == true)
            {
                Guid g = new Guid();
                tGlobalAB = new List<Globals.cachGlobalAB>();
                foreach (var line in System.IO.File.ReadAllLines(dg.FileName))
                {
                    try
                    {
                        string[] a = line.Split(',');
                        g = Guid.NewGuid();
                        // Column 17 of the CSV, Company, is passed fifth, ahead of columns 3 to 16
                        // and 18 to 24, so CSV order and constructor order differ. A
                        // line with fewer than 25 fields throws and is skipped by the catch, so
                        // short rows vanish without notice.
                        tGlobalAB.Add(new Globals.cachGlobalAB(g.ToString(), a[0].Trim(), a[1].Trim(), a[2].Trim(), a[17].Trim(), a[3].Trim(), a[4].Trim(), a[5].Trim(), a[6].Trim(),
                            a[7].Trim(), a[8].Trim(), a[9].Trim(), a[10].Trim(), a[11].Trim(), a[12].Trim(), a[13].Trim(), a[14].Trim(), a[15].Trim(), a[16].Trim(),
                            a[18].Trim(), a[19].Trim(), a[20].Trim(), a[21].Trim(), a[22].Trim(), a[23].Trim(), a[24].Trim(), "", "", "", "", "", "", "", "", "", "", null));
                    }
                    catch { }
                }
                // addGAB later reads the rows from dbGAB.Items, not from this list directly.
                dbGAB.ItemsSource = tGlobalAB;
            }
        }
        catch { }
    }
    /// <summary>
    /// Same sequence as delfromMyAB for dbGAB, whose rows are always cachGlobalAB.
    /// </summary>
    private void delfromGAB()
    {
        try
        {
            if (dbGAB.SelectedItems.Count > 0 && System.Windows.MessageBox.Show(this, Properties.Resources.lblDeleteItemQuestion, Properties.Resources.lblConfirmDelete, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (DataTypeGAB == "CSV")
                {
                    foreach (Globals.cachGlobalAB a in dbGAB.SelectedItems)
                    {
                        try
                        {
                            if (tGlobalAB.Contains(a)) tGlobalAB.Remove(a);
                        }
                        catch { }
                    }
                    dbGAB.ItemsSource = null;
                    dbGAB.ItemsSource = tGlobalAB;
                }
            }
        }
        catch { }
    }
    /// <summary>
    /// Row type for both XML-loaded grids. The constructor strips single quotes from category, name
    /// and notes, so "O'Brien" is stored as "OBrien"; the phone keeps its quotes and is escaped by
    /// SqlText at insert. A null category, name or notes throws in the constructor.
    /// </summary>
    public class CiscoData
    {
        private string category;
        private string name;
        private string notes;
        private string phone;
        public CiscoData(string category, string name, string notes, string phone)
        {
            Category = category.Replace("'", "");
            Name = name.Replace("'", "");
            Notes = notes.Replace("'", "");
            Phone = phone;
        }
        public string Category
        {
            get { return category; }
            set { category = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }
        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }
    }
    /// <summary>
    /// Row type for a CSV-loaded dbMyAB. Name, category and notes lose their single quotes in the
    /// constructor, while phone and email keep them and go through SqlText when addMyAB inserts
    /// them.
    /// </summary>
    public class CSVDataMyAB
    {
        private string phone;
        private string name;
        private string category;
        private string notes;
        private string email;
        public CSVDataMyAB(string phone, string name, string category, string notes, string email)
        {
            Phone = phone;
            Name = name.Replace("'", "");
            Category = category.Replace("'", "");
            Notes = notes.Replace("'", "");
            Email = email;
        }
        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Category
        {
            get { return category; }
            set { category = value; }
        }
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }
        public string Email
        {
            get { return email; }
            set { email = value; }
        }
    }

    /// <summary>
    /// Shows the expected CSV column orders for both address books. The orders listed match the
    /// indexes that loadCSVMyAB and loadCSVGAB read.
    /// </summary>
    private void Button_Click_1(object sender, RoutedEventArgs e)
    {
        try
        {
            string t = "CSV Files Should Be Formatted in This Manor\r\n\r\nMy Address Book\r\nName,Number,Category,Email,Notes\r\n\r\nGlobal Address Book\r\nPrimary_Phone,Name,Category,Email,Email2,Address1,Address2,City,State,Zip,Country,Firstname,Lastname,Title,Department,IP_Phone,Mobile,Company,Homephone,Pager,Fax,Manager,Office,Location,Notes";
            System.Windows.MessageBox.Show(this, t);
        }
        catch { }
    }
}
