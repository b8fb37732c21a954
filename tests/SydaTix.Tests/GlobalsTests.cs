using System;
using System.Linq;
using System.Windows;
using PhoneServer;
using SydaTix.ClassGlobals;
using Xunit;

// Call control through Globals as the windows call it, against the phone server stand-in on this machine.
[Collection("Globals")]
public class GlobalsTests : IDisposable
{
    private readonly PbxServer pbx = new PbxServer();

    public GlobalsTests()
    {
        Globals.SocketIP = "127.0.0.1";
        Globals.SocketPort = pbx.Port.ToString();
        BReg.SetKey("Extension", "201");
    }

    public void Dispose() => pbx.Dispose();

    private Globals.CallsClass Only()
    {
        Globals.buildAllCallsSocket();
        return Assert.Single(Globals.allCalls);
    }

    [Fact]
    public void CallIsMadeHeldResumedAndHungUp()
    {
        Globals.makecall("+49 (40) 555-12");
        Globals.CallsClass call = Only();
        Assert.Equal("201", call.Extension);
        Assert.Equal("+494055512", call.Callerid);
        Assert.Equal("<BOC><MAKECALL><EXT>201</EXT><DIAL>+494055512</DIAL>", pbx.Log[0]);
        Globals.holdcall(call.Channel, call.Extension, "201");
        Assert.Equal("HOLD", Only().State);
        Globals.unholdcall(call.Channel, call.Extension, "201");
        Assert.Equal("TALK", Only().State);
        Globals.hangupcall(call.Channel, call.Extension, "201");
        Globals.buildAllCallsSocket();
        Assert.Empty(Globals.allCalls);
    }

    [Fact]
    public void BlindTransferAndRedirectMoveTheCall()
    {
        Globals.makecall("0201");
        string channel = Only().Channel;
        Globals.blindtransfer(channel, "305", "201", "201");
        Assert.Equal("305", Only().Extension);
        Assert.Equal("<BOC><TRANSFERCALL><CHANNEL>" + channel + "</CHANNEL><EXT>201</EXT><DIAL>305</DIAL><SEP></SEP>", pbx.Log.Last(m => m.Contains("TRANSFERCALL")));
        Globals.redirectcall(channel, "305", "410");
        Assert.Equal("410", Only().Extension);
        Assert.EndsWith("<DIAL>410</DIAL><SEP></SEP>", pbx.Log.Last(m => m.Contains("REDIRECTCALL")));
    }

    [Fact]
    public void SupervisedTransferHoldsTheCallerUntilItEnds()
    {
        Globals.makecall("0201");
        string channel = Only().Channel;
        Globals.beginattendedtransfer(channel, "305", "201", "201");
        Assert.NotEqual("", Globals.AttendedTransferChannel);
        Globals.buildAllCallsSocket();
        Assert.Equal("HOLD", Globals.allCalls.Single(c => c.Channel == channel).State);
        Assert.Contains(Globals.allCalls, c => c.Channel == Globals.AttendedTransferChannel && c.Callerid == "305");
        Globals.endattendedtransfer(channel, "305", "201", "201");
        Assert.Equal("", Globals.AttendedTransferChannel);
        Globals.CallsClass moved = Only();
        Assert.Equal(new[] { channel, "305", "TALK" }, new[] { moved.Channel, moved.Extension, moved.State });
    }

    [Theory]
    [InlineData(MessageBoxResult.No, "201")]
    [InlineData(MessageBoxResult.Yes, "305")]
    public void SupervisedTransferToAContactLeavesOnlyTheCallerTalking(MessageBoxResult answer, string talkingTo)
    {
        Globals.makecall("0201");
        Globals.SocketanswerCall(Only().Channel);
        Globals.selectedCall = Only();
        Globals.AttendedTransferChannel = "";
        var window = new SydaTix.MainWindow();
        window.globalLV.SelectedItems.Add(AddressBookTests.Contact("305"));
        MessageBox.Answer = answer;
        window.Raise("SupTransferCallGlobalMobileCommandBinding_Executed");
        Globals.CallsClass call = Only();
        Assert.Equal(new[] { Globals.selectedCall.Channel, talkingTo, "TALK" }, new[] { call.Channel, call.Extension, call.State });
    }

    [Fact]
    public void AStoppedPhoneServerMarksTheSocketBroken()
    {
        pbx.Dispose();
        Assert.Equal("", Globals.SendSocket("<BOC><LISTCALLS>"));
        Assert.True(Globals.SocketBroken);
        Globals.buildAllCallsSocket();
        Assert.Empty(Globals.allCalls);
    }

    [Fact]
    public void TextHelpersKeepOrDropTheMarksAndConvertTime()
    {
        Assert.Equal(new[] { "(201)", "(305)" }, Globals.GetStringInBetween("(", ")", "Ann (201) Bob (305)", true, true));
        Assert.Equal(new[] { "201" }, Globals.GetStringInBetween("(", ")", "Ann (201", false, false).Concat(Globals.GetStringInBetween("(", ")", "(201)", false, false)).ToArray());
        Assert.Equal("01:01:05", Globals.timestringconv(3665));
        Assert.Equal("secret pw", Globals.base64Decode(Globals.base64Encode("secret pw")));
        Assert.Equal("Licence 2027", Globals.ParsePage("<html><b>Licence</b> 2027</html>"));
    }

    [Fact]
    public void CacheLookupsFallBackToEmptyEntries()
    {
        Globals.cdExt = new[] { new Globals.cacheExt("201", "Ann", "", "", 0, "ann@desk.test", "", ""), new Globals.cacheExt("305", "Bob", "", "", 1, "", "", "") }.ToList();
        Globals.cdGroupRange = new[] { new Globals.cacheGroupRange("Sales", 300, 399) }.ToList();
        Globals.cdXMPP = new[] { new Globals.cacheXMPP("", "ann@desk.test", "", "ann@chat.test", "online", "") }.ToList();
        Assert.Equal("Ann", Globals.getCachedExt("201").Name);
        Assert.Equal("", Globals.getCachedExt("999").Name);
        Assert.Equal(new[] { "305" }, Globals.GetCachedGlobalRange("Sales"));
        Assert.Empty(Globals.GetCachedGlobalRange("Nobody"));
        Assert.Equal("ann@chat.test", Globals.getXMPP("201", "ann@desk.test", "").Jid);
        Assert.Null(Globals.getXMPP("305", "", ""));
    }

    [Fact]
    public void AnExportedListSettingIsImportedWhole()
    {
        string file = System.IO.Path.GetTempFileName();
        try
        {
            BReg.SetKey("ParkColumnWidths", "120,50,80");
            BReg.exportReg(file);
            BReg.SetKey("ParkColumnWidths", "");
            BReg.importReg(file);
            Assert.Equal("120,50,80", BReg.GetKey("ParkColumnWidths"));
        }
        finally { System.IO.File.Delete(file); }
    }

    [Fact]
    public void APasswordWithASemicolonStaysWholeInTheConnectionString()
    {
        BReg.SetKey("SQLIntegratedSecurity", "0");
        BReg.SetKey("SQLPort", "1433");
        BReg.SetKey("ServerUser", "operator");
        BReg.SetKey("ServerPassword", Globals.base64Encode("pa;ss=word"));
        BReg.buildSQLConnectionString("localhost");
        var built = new System.Data.SqlClient.SqlConnectionStringBuilder(SydaTix.ClassData.BData.DBConnString);
        Assert.Equal("pa;ss=word", built.Password);
    }

    [Fact]
    public void TaggedExtensionsAreSavedAndReadBackAfterNilEntriesAreRepaired()
    {
        string file = System.IO.Path.GetTempFileName();
        try
        {
            DR.XML.SerializeObject(new System.Collections.Generic.List<string> { "201", null, "305" }, file);
            Assert.Contains("xsi:nil=\"true\"", Globals.GetFileContents(file));
            Globals.FixXMLFile(file, "xsi:nil=\"true\"");
            Assert.Equal(new[] { "201", "", "305" }, DR.XML.DeSerializeObject<System.Collections.Generic.List<string>>(file));
        }
        finally { System.IO.File.Delete(file); }
    }
}
