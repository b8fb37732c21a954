using System;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using SydaTix;
using SydaTix.ClassGlobals;
using SydaTix.Properties;
using Xunit;

// The windows that save contacts and notes, driven through their own handlers.
[Collection("Globals")]
public class AddressBookTests : IDisposable
{
    private const string GlobalCsv = "0201,Ann,Sales,,,,,,,,,,,,,,0170,Acme,0301,0401,,,,,";
    private readonly string file = Path.GetTempFileName();
    private readonly ImportData import = new ImportData();

    public AddressBookTests()
    {
        SqlStandIn.Run.Clear();
        MessageBox.Shown = null;
        MessageBox.Answer = MessageBoxResult.Yes;
        Globals.cdMyAB.Clear();
        Globals.cdGlobalAB.Clear();
        Globals.cdGroup.Clear();
        Globals.cdExt = new[] { new Globals.cacheExt("305", "Bob", "", "", 0, "", "", "") }.ToList();
    }

    public void Dispose()
    {
        SqlStandIn.Refused = null;
        File.Delete(file);
    }

    internal static Globals.cachGlobalAB Contact(string mobile)
    {
        return new Globals.cachGlobalAB(Guid.NewGuid().ToString(), "", "Ann", "Sales", "", "", "", "", "", "", "", "", "", "", "", "", "", "", mobile,
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", null);
    }

    private static string Xml(params string[] numbers)
    {
        return "<AttendantConsoleUserSettings><SpeedDialGroup name='Sales'>"
            + string.Concat(numbers.Select(n => "<Entry><TelephoneNumber>" + n + "</TelephoneNumber></Entry>")) + "</SpeedDialGroup></AttendantConsoleUserSettings>";
    }

    private void Load(string button, string contents)
    {
        File.WriteAllText(file, contents);
        OpenFileDialog.Picked = contents == null ? null : file;
        import.Raise("Button_Click", button);
    }

    [Fact]
    public void AnEditedContactKeepsItsId()
    {
        Globals.cachGlobalAB contact = Contact("0170");
        var window = new AddEditGAB(contact);
        window.txtNewCategory.Text = "Sales";
        window.Raise("SaveButton_Click");
        Assert.StartsWith("insert into globalab_table(rowguid,", SqlStandIn.Run.Last().CommandText);
        Assert.Equal(contact.Rowguid, SqlStandIn.Run.Last().Parameters["@rowguid"].Value);
        Assert.Equal(contact.Rowguid, Assert.Single(Globals.cdGlobalAB).Rowguid);
        Assert.True(window.IsClosed);
    }

    [Theory]
    [InlineData("delete")]
    [InlineData("insert")]
    public void AContactThatIsNotSavedStaysOpen(string refused)
    {
        var window = new AddEditGAB(Contact("0170"));
        window.txtNewCategory.Text = "Sales";
        SqlStandIn.Refused = refused;
        window.Raise("SaveButton_Click");
        Assert.False(window.IsClosed);
        Assert.Equal(Resources.lblSQLFail, MessageBox.Shown);
    }

    [Fact]
    public void AContactThatIsNotDeletedStaysListed()
    {
        var window = new MainWindow();
        Globals.cdGlobalAB.Add(Contact("0170"));
        window.globalLV.SelectedItems.Add(Globals.cdGlobalAB[0]);
        SqlStandIn.Refused = "delete";
        window.Raise("DeleteGlobalCommandBinding_Executed");
        Assert.Single(Globals.cdGlobalAB);
        Assert.Equal(Resources.lblSQLFail, MessageBox.Shown);
    }

    [Theory]
    [InlineData("delete from notes_table")]
    [InlineData("insert into pnotes_table")]
    public void NotesStayOpenUntilTheyAreSaved(string refused)
    {
        var window = new EditNotes("305", "Bob");
        window.notesText.Text = window.pnotesText.Text = "Back at two";
        SqlStandIn.Refused = refused;
        window.Raise("SaveButton_Click");
        Assert.False(window.IsClosed);
        Assert.Equal(Resources.lblSQLFail, MessageBox.Shown);
        SqlStandIn.Refused = null;
        window.Raise("SaveButton_Click");
        Assert.True(window.IsClosed);
    }

    [Fact]
    public void AGlobalCsvIsReadInTheDocumentedOrder()
    {
        Load("csvButton2", GlobalCsv);
        import.Raise("importButton_Click", "importButton3");
        Globals.cachGlobalAB contact = Assert.Single(Globals.cdGlobalAB);
        Assert.Equal(new[] { "0170", "Acme", "0301", "0401" }, new[] { contact.Mobile, contact.Company, contact.Home, contact.Pager });
        Assert.Equal(Resources.lblImportSuccessful, MessageBox.Shown);
    }

    [Fact]
    public void EachTabKeepsItsOwnRowsAndFormat()
    {
        Load("xml4Button1", Xml("0201", "0202"));
        Load("xml4Button2", Xml("305"));
        import.dbMyAB.SelectedItems.Add(import.dbMyAB.Items[0]);
        import.Raise("importButton_Click", "deleteButton");
        Assert.Equal("0202", Assert.Single(import.dbMyAB.Items.Cast<ImportData.CiscoData>()).Phone);
        Load("csvButton2", GlobalCsv);
        Load("csvButton1", null);
        import.Raise("importButton_Click", "importButton");
        Assert.Equal("0202", Assert.Single(Globals.cdMyAB).Number);
        import.Raise("importButton_Click", "importButton2");
        Assert.Equal("305", Assert.Single(Globals.cdGroup).Ext);
    }

    [Theory]
    [InlineData("xml4Button1", "importButton", null)]
    [InlineData("csvButton1", "importButton", "Ann,0201,Sales,,")]
    [InlineData("xml4Button2", "importButton2", null)]
    [InlineData("csvButton2", "importButton3", GlobalCsv)]
    public void ARefusedImportIsNotShownAsSuccess(string loadButton, string importButton, string csv)
    {
        Load(loadButton, csv ?? Xml("305"));
        SqlStandIn.Refused = "insert";
        import.Raise("importButton_Click", importButton);
        Assert.Equal(Resources.lblSQLFail, MessageBox.Shown);
        Assert.Equal(0, Globals.cdMyAB.Count + Globals.cdGroup.Count + Globals.cdGlobalAB.Count);
    }
}
