using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading;
using PRIDALIN.Win.SDK.Api;
using TT.Win.SDK;
using TT.Win.SDK.Api;
using TT.Win.SDK.Model;
using TTServer;
using Xunit;

// Each test runs the SDK's own calls against the messaging service stand-in. The SDK's state is static, so the
// tests stay in one class and run one after another.
public class SdkTests : IDisposable
{
    private readonly MessagingServer server = new MessagingServer();
    private readonly string ann, bob;

    public SdkTests()
    {
        ann = server.AddUser("ann", "pw-a", "Ann Agent");
        bob = server.AddUser("bob", "pw-b", "Bob Boss");
        Global.Init("desk", "1.0", "3", "pc1", null, null, server.Url);
    }

    public void Dispose()
    {
        Events.StopListening();
        server.Dispose();
    }

    private static T Wait<T>(Func<T> value) where T : class
    {
        for (int i = 0; i < 100 && value() == null; i++)
            Thread.Sleep(50);
        return value();
    }

    [Fact]
    public void LoginUnlocksTheCallsUntilLogout()
    {
        LoginReplyData reply = Authentication.Login("ann", "pw-a");
        Assert.Equal(ann, reply.user.token);
        Assert.Equal("Ann Agent", User.GetUser(ann).display_name);
        Authentication.Logout();
        Assert.Throws<HttpRequestException>(() => User.GetUser(ann));
    }

    [Fact]
    public void LoginAsyncRefusesAWrongPassword()
    {
        var refused = Assert.ThrowsAsync<SecurityException>(() => Authentication.LoginAsync("ann", "wrong")).Result;
        Assert.Contains("Invalid username or password", refused.Message);
    }

    [Fact]
    public void InitWithTokenOrKeyAndSecretReachesTheServer()
    {
        AccessTokenData auth = Authentication.Login("ann", "pw-a").auth;
        string token = Global.AUTH_Token;
        Global.Init("other", "key", "http://127.0.0.1:1/");
        Global.Init(auth.key, auth.secret, server.Url);
        Assert.Equal(token, Global.AUTH_Token);
        Assert.Equal(bob, User.GetUser("bob").token);
        Global.Init("desk", "1.0", "3", "pc1", null, token, server.Url);
        Assert.Equal(bob, User.GetUser("bob").token);
    }

    [Fact]
    public void ListenerReceivesMessagesUntilStopped()
    {
        Authentication.Login("ann", "pw-a");
        Message.SendMessage("waiting for you", "bob");
        Authentication.Login("bob", "pw-b");
        var received = new List<MessageEventData>();
        EventHandler<TT.Win.SDK.Events.MessageEventArgs> onMessage = (s, e) => { lock (received) received.Add(e.MessageData); };
        Events.MessageReceivedEvent += onMessage;
        try
        {
            Events.StartListening();
            Assert.NotNull(Wait(() => received.FirstOrDefault()));
            Assert.Equal("waiting for you", received[0].body);
            Assert.Equal(ann, received[0].sender_token);
            Events.StopListening();
            Thread.Sleep(4000); // the stopped listener drops its stream at the next keep-alive line
            Authentication.Login("ann", "pw-a");
            Message.SendMessage("too late", bob);
            Thread.Sleep(1500);
            Assert.Single(received);
            Authentication.Login("bob", "pw-b");
            Events.StartListening();
            Assert.Equal("too late", Wait(() => received.Skip(1).FirstOrDefault())?.body);
        }
        finally { Events.MessageReceivedEvent -= onMessage; }
    }

    [Fact]
    public void SentMessageCanBeFetchedById()
    {
        Authentication.Login("ann", "pw-a");
        MessageEventData sent = Message.SendMessage("call back 4711", "bob");
        Assert.Equal("Sent", sent.status);
        MessageEventData stored = Message.GetMessage(sent.message_id);
        Assert.Equal("call back 4711", stored.body);
        Assert.Equal(ann, stored.sender);
        Assert.Equal(bob, stored.recipient);
    }

    [Fact]
    public void MessageWithOrganizationCarriesItsAttachment()
    {
        string org = server.AddOrganization("Front desk", ann, bob);
        Authentication.Login("ann", "pw-a");
        byte[] file = { 67, 97, 108, 108, 32, 48, 50, 48, 49, 13, 10 };
        MessageEventData sent = Message.SendMessage("see notes", bob, org, new List<AttachedFile> { new AttachedFile { FullFileName = "notes.txt", FileContents = file } });
        Assert.Equal("text/plain", sent.attachmentMimeType);
        Assert.True(sent.IsSenderSelf);
        Assert.Equal(org, Message.GetMessage(sent.message_id).recipient_organization);
        Assert.Equal(file, Message.GetAttachmentAsync(sent.message_id).Result);
    }

    [Fact]
    public void ReadMessagesReportTheirStatusToTheSender()
    {
        Authentication.Login("ann", "pw-a");
        string id = Message.SendMessage("please read", "bob").message_id;
        Authentication.Login("bob", "pw-b");
        Message.SetMessgesToReadAsync(new List<string> { id }).Wait();
        Assert.Equal("Read", Message.GetMessage(id).status);

        Authentication.Login("ann", "pw-a");
        MessageEventData status = null;
        EventHandler<TT.Win.SDK.Events.MessageEventArgs> onStatus = (s, e) => status = e.MessageData;
        Events.MessageStatusChangedEvent += onStatus;
        try
        {
            Events.StartListening();
            Assert.NotNull(Wait(() => status));
            Assert.Equal(id, status.message_id);
            Assert.Equal(bob, status.recipient);
        }
        finally { Events.MessageStatusChangedEvent -= onStatus; }
    }

    [Fact]
    public void UserLeavesAnOrganization()
    {
        string org = server.AddOrganization("Front desk", ann, bob);
        Authentication.Login("ann", "pw-a");
        OrganizationData listed = Assert.Single(UserOrgs.GetOrganizations("ann"));
        Assert.Equal("Front desk", listed.name);
        Assert.Equal(2, listed.members);
        Assert.True(UserOrgs.RemoveUserFromOrganization("ann", org));
        Assert.Empty(UserOrgs.GetOrganizations("ann"));
        Assert.Throws<HttpRequestException>(() => UserOrgs.RemoveUserFromOrganization("ann", org));
    }

    [Fact]
    public void UpdatedUserIsFoundByItsNewEmailAndConfirmed()
    {
        Authentication.Login("ann", "pw-a");
        UserData me = User.GetUser(ann);
        me.title = "Team lead";
        me.emails = new List<UserEmail> { new UserEmail { address = "ann@desk.test" } };
        Assert.Equal(ann, User.UpdateUser(me));
        Assert.Equal("Team lead", User.GetUser("ann@desk.test").title);
        Assert.Equal(ann, User.GetUser(ann).unique_id);
        Assert.True(User.ConfirmEmail("ann@desk.test", null, ann));
        Assert.True(User.GetUser(ann).emails.Single().verified);
    }

    [Fact]
    public void CachedUserIsFetchedOnce()
    {
        Authentication.Login("bob", "pw-b");
        UserData first = User.GetCachedUser(ann);
        Authentication.Login("ann", "pw-a");
        UserData me = User.GetUser(ann);
        me.display_name = "Ann Renamed";
        User.UpdateUser(me);
        Assert.Same(first, User.GetCachedUser(ann));
        Assert.Equal("Ann Agent", User.GetCachedUser(ann).display_name);
    }

    [Fact]
    public void RosterGroupsMessagesByContactAndMatchesAMessage()
    {
        Authentication.Login("ann", "pw-a");
        Message.SendMessage("one", "bob");
        MessageEventData last = Message.SendMessage("two", "bob");
        Authentication.Login("bob", "pw-b");
        RosterData withAnn = Assert.Single(Roster.GetRosterData());
        Assert.Equal(ann, withAnn.token);
        Assert.Equal(new[] { "one", "two" }, withAnn.messages.Select(m => m.body));
        Assert.Equal(ann, Roster.GetMatchingRosterAsync(Message.GetMessage(last.message_id)).Result.token);
    }

    [Fact]
    public void SearchMatchesFieldsAndMetadata()
    {
        Authentication.Login("ann", "pw-a");
        Assert.True(Metadata.UpdateMetadata(bob, new Dictionary<string, string> { { "extension", "4711" } }));
        Assert.Equal("4711", Metadata.GetMetadata(bob)["extension"]);
        SearchReplyData byName = Search.Execute(new SearchParams { display_name = "ann" });
        Assert.Equal(ann, Assert.Single(byName.results).token);
        SearchReplyData byMetadata = Search.Execute(new SearchParams { metadata = new Dictionary<string, string> { { "extension", "4711" } } });
        Assert.Equal("Bob Boss", Assert.Single(byMetadata.results).GetEntity<UserData>().display_name);
    }
}
