using System;
using System.IO;
using System.Linq;
using DradeRix;
using Microsoft.Crm.Sdk.Samples;
using Microsoft.Xrm.Sdk;
using Xunit;

// DradeRixClass as 002 builds it, against the in-memory organization of the CRM stand-in. The store is shared, so
// every test runs in this one class, one after another, on an emptied store.
public class CrmTests
{
    private readonly DradeRixClass crm = new DradeRixClass("https://crm.test", "Desk", "https://crm.test/XRMServices/2011/Discovery.svc",
        "https://crm.test/Desk/XRMServices/2011/Organization.svc", "agent", "corp", "pw", "ActiveDirectory");

    public CrmTests()
    {
        lock (ServerConnection.Store) ServerConnection.Store.Clear();
    }

    private static Guid Put(string entity, params object[] nameValues)
    {
        Guid id = Guid.NewGuid();
        Entity e = new Entity(entity, id) { [entity + "id"] = id };
        for (int i = 0; i < nameValues.Length; i += 2)
            e[(string)nameValues[i]] = nameValues[i + 1];
        lock (ServerConnection.Store) ServerConnection.Store[id] = e;
        return id;
    }

    private static Guid Party(PhoneCall call, bool to) => (to ? call.To : call.From).Single().PartyId.Id;

    [Fact]
    public void AddedCallsLinkTheCallerAndTheUserByDirection()
    {
        Guid contact = Put("contact", "fullname", "Jane Doe"), account = Put("account", "name", "Acme"), lead = Put("lead", "lastname", "Lee");
        Guid user = ServerConnection.CurrentUserId, older = Put("phonecall", "createdon", DateTime.UtcNow.AddDays(-1));
        Func<Guid, bool, string, string, Guid>[] adds =
        {
            (id, o, d, p) => crm.AddPhoneCall(id, o, d, false, p, "out", 1), (id, o, d, p) => crm.AddPhoneCallInbound(id, o, d, false, p, "in", 1),
            (id, o, d, p) => crm.AddPhoneCallAccount(id, o, d, false, p, "out", 1), (id, o, d, p) => crm.AddPhoneCallAccountInbound(id, o, d, false, p, "in", 1),
            (id, o, d, p) => crm.AddPhoneCallLead(id, o, d, false, p, "out", 1), (id, o, d, p) => crm.AddPhoneCallLeadInbound(id, o, d, false, p, "in", 1),
        };
        Guid[] callers = { contact, contact, account, account, lead, lead };
        for (int i = 0; i < adds.Length; i++)
        {
            PhoneCall call = crm.getPhoneCall(adds[i](callers[i], i % 2 == 0, "call " + i, "0201"));
            Assert.Equal("call " + i, call.Description);
            Assert.Equal(PhoneCallState.Open, call.StateCode);
            Assert.Equal(i % 2 == 0 ? new[] { callers[i], user } : new[] { user, callers[i] }, new[] { Party(call, true), Party(call, false) });
        }
        Assert.Equal(7, crm.getPhoneCallAll().Count);
        Assert.Equal(older, crm.getPhoneCallAll()[6].Id);
    }

    [Fact]
    public void HistoryCallPutsTheCallerInFrom()
    {
        Guid contact = Put("contact", "firstname", "Jane", "telephone1", "+15555550100");
        crm.SetConfigXML();
        new ServerConnectionEx().DoInOrganizationServiceProxyContext(DradeRixClass.SampleCrmConfiguration, proxy => DradeRixClass.AddPhoneHistoryContact("+15555550100", proxy));
        PhoneCall call = crm.getPhoneCallAll().Single();
        Assert.Equal(new[] { ServerConnection.CurrentUserId, contact }, new[] { Party(call, true), Party(call, false) });
    }

    [Fact]
    public void CallMinutesAndCompletionAreSaved()
    {
        Guid contact = Put("contact", "fullname", "Jane Doe");
        Guid first = crm.AddPhoneCall(contact, true, "", false, "0201", "s", 1), second = crm.AddPhoneCall(contact, true, "", false, "0201", "s", 1);
        crm.updatePhoneCallMinutes(first, 12);
        crm.updatePhoneCallCompleted(second);
        Assert.Equal(12, crm.getPhoneCall(first).ActualDurationMinutes);
        Assert.Equal(PhoneCallState.Completed, crm.getPhoneCall(first).StateCode);
        Assert.Equal(1, crm.getPhoneCall(second).ActualDurationMinutes);
        Assert.Equal(PhoneCallState.Completed, crm.getPhoneCall(second).StateCode);
    }

    [Fact]
    public void CallsAreFoundByWhatTheyRegard()
    {
        Guid account = Put("account", "name", "Acme"), contact = Put("contact", "fullname", "Jane"), opportunity = Put("opportunity"), incident = Put("incident");
        Put("phonecall", "phonenumber", "0201", "regardingobjectid", new EntityReference("account", account));
        Put("phonecall", "phonenumber", "+49 40 555", "regardingobjectid", new EntityReference("contact", contact));
        Put("phonecall", "phonenumber", "0301", "regardingobjectid", new EntityReference("opportunity", opportunity));
        Put("phonecall", "phonenumber", "0401", "regardingobjectid", new EntityReference("incident", incident));
        Assert.Equal("0201", crm.getPhoneCallByActivityId(account).Single().PhoneNumber);
        Assert.Equal(2, crm.getPhoneCallByActivityId(account, "555").Count);
        Assert.Equal("+49 40 555", crm.getPhoneCallByContactId(contact).Single().PhoneNumber);
        Assert.Equal("0301", crm.getPhoneCallByOpportunityId(opportunity).Single().PhoneNumber);
        Assert.Equal("0401", crm.getPhoneCallByIncidentId(incident).Single().PhoneNumber);
    }

    [Fact]
    public void ContactsAreFoundByPhoneNameAccountAndId()
    {
        Guid acme = Put("account", "name", "Acme");
        Guid jane = Put("contact", "fullname", "Jane Doe", "firstname", "Jane", "lastname", "Doe", "mobilephone", "+49 170 4711", "accountid", new EntityReference("account", acme));
        Put("contact", "fullname", "Bob Able", "firstname", "Bob", "lastname", "Able", "telephone1", "0201");
        Assert.Equal(jane, crm.getContactsFromPhone("4711").Single().Id);
        Assert.Equal(new[] { "Able", "Doe" }, crm.getContactsAll().Select(c => c.LastName));
        Assert.Equal("Jane Doe", crm.getContactsBySearch("Jan").Single().FullName);
        Assert.Equal(jane, crm.getContactsByAccountId(acme).Single().Id);
        Assert.Equal("Doe", crm.getContactsByGuid(jane).Single().LastName);
        DradeRixClass.ContactAccount pair = crm.GetContactsAll2().Single();
        Assert.Equal("Acme", pair.myaccount.Name);
        Assert.Equal(jane, crm.GetContactsAccountLetter("J").Single().mycontact.Id);
        Assert.Empty(crm.GetContactsAccountLetter("B"));
    }

    [Fact]
    public void ContactPhonesAreReplaced()
    {
        Guid jane = Put("contact", "fullname", "Jane Doe", "telephone1", "0201", "fax", "0209");
        crm.updateContactPhones(jane, "0301", null, "", "0170", "0302", "0303", null);
        Contact saved = crm.getContactsByGuid(jane).Single();
        Assert.Equal(new[] { "0301", null, "", "0170", "0302", "0303", null },
            new[] { saved.Telephone1, saved.Telephone2, saved.Telephone3, saved.MobilePhone, saved.Business2, saved.Home2, saved.Fax });
        Assert.Equal(jane, crm.getContactsFromPhone("0303").Single().Id);
    }

    [Fact]
    public void UnknownNumbersAndIdsFindNothing()
    {
        Put("contact", "fullname", "Jane Doe", "telephone1", "0201");
        Assert.Empty(crm.getContactsFromPhone("999"));
        Assert.Null(crm.getPhoneCall(Guid.NewGuid()).Subject);
        crm.updateContactPhones(Guid.NewGuid(), "1", "2", "3", "4", "5", "6", "7");
        Assert.Equal("0201", crm.getContactsAll().Single().Telephone1);
    }

    [Fact]
    public void LeadsAreFoundByPhoneAndTheirPhonesReplaced()
    {
        Guid lee = Put("lead", "lastname", "Lee", "telephone2", "+1 555 0100");
        Put("lead", "lastname", "Adams", "telephone1", "0201");
        Assert.Equal(lee, crm.getLeadsFromPhone("0100").Single().Id);
        crm.updateLeadPhones(lee, "0777", null, null, null, "0778");
        Assert.Empty(crm.getLeadsFromPhone("0100"));
        Lead saved = crm.getLeadsFromPhone("0777").Single();
        Assert.Equal("0778", saved.Fax);
        Assert.Equal(new[] { "Adams", "Lee" }, crm.getAllLeads().Select(l => l.LastName));
    }

    [Fact]
    public void AccountsAreFoundByNamePhoneAndIdAndTheirPhonesReplaced()
    {
        Guid acme = Put("account", "name", "Acme", "telephone3", "040 4711");
        Put("account", "name", "Beta", "telephone1", "0201");
        Assert.Equal(acme, crm.getAccountsBySearch("Ac").Single().Id);
        Assert.Equal(acme, crm.getAccountsByPhone("4711").Single().Id);
        crm.updateAccountPhones(acme, "0301", null, null, "0309");
        Account saved = crm.getAccountsById(acme).Single();
        Assert.Equal(new[] { "0301", null, "0309" }, new[] { saved.Telephone1, saved.Telephone3, saved.Fax });
        Assert.Equal(new[] { "Acme", "Beta" }, crm.getAccountsAll().Select(a => a.Name));
        Assert.Equal(acme, crm.getAccountsAll()[0].AccountId);
        Assert.Equal("0201", crm.getAccountsAllFields()[1].Telephone1);
    }

    [Fact]
    public void UsersTeamsAndTheCurrentUser()
    {
        Guid me = ServerConnection.CurrentUserId;
        lock (ServerConnection.Store) ServerConnection.Store[me] = new Entity("systemuser", me) { ["systemuserid"] = me, ["lastname"] = "Agent" };
        Put("systemuser", "lastname", "Boss");
        Guid team = Put("team", "name", "Front desk");
        Put("teammembership", "teamid", team, "systemuserid", me);
        Put("teammembership", "teamid", Guid.NewGuid(), "systemuserid", me);
        Assert.Equal(new[] { "Agent", "Boss" }, crm.getUsersAll().Select(u => u.LastName));
        Assert.Equal("Agent", crm.getUserById(me).Single().LastName);
        Assert.Equal("Front desk", crm.getTeamAll().Single().Name);
        Assert.Equal(team, crm.getTeamMembersforId(team).Single().TeamId);
        Guid current = Guid.Empty;
        new ServerConnectionEx().DoInOrganizationServiceProxyContext(DradeRixClass.SampleCrmConfiguration, proxy => current = proxy.GetCurrentUser().UserId);
        Assert.Equal(me, current);
    }

    [Fact]
    public void TasksAreAddedFoundAndCompleted()
    {
        Guid contact = Put("contact", "fullname", "Jane Doe"), account = Put("account"), opportunity = Put("opportunity"), incident = Put("incident");
        DateTime due = new DateTime(2027, 1, 4, 9, 0, 0);
        Guid task = crm.AddTaskContact(contact, "ring back", "Call Jane", due, "High");
        Assert.Equal(due, crm.getTaskById(task).Single().ScheduledEnd);
        Assert.Equal(task, crm.getTaskByContactId(contact).Single().Id);
        Put("task", "subject", "a", "regardingobjectid", new EntityReference("account", account));
        Put("task", "subject", "o", "regardingobjectid", new EntityReference("opportunity", opportunity));
        Put("task", "subject", "i", "regardingobjectid", new EntityReference("incident", incident));
        Assert.Equal("a", crm.getTaskByAccountId(account).Single().Subject);
        Assert.Equal("o", crm.getTaskByOpportunityId(opportunity).Single().Subject);
        Assert.Equal("i", crm.getTaskByIncidentId(incident).Single().Subject);
        crm.updateTaskCompleted(task);
        Assert.Empty(crm.getTaskById(task));
    }

    [Fact]
    public void OpportunitiesAndQuotesOfAnAccountOrContact()
    {
        Guid account = Put("account"), contact = Put("contact");
        EntityReference acc = new EntityReference("account", account);
        Put("opportunity", "accountid", acc, "contactid", new EntityReference("contact", contact), "statecode", new OptionSetValue(0), "estimatedclosedate", new DateTime(2027, 3, 1));
        Put("opportunity", "accountid", acc, "statecode", new OptionSetValue(0), "estimatedclosedate", new DateTime(2027, 2, 1));
        Put("opportunity", "accountid", acc, "statecode", new OptionSetValue(1));
        Put("quote", "accountid", acc);
        Assert.Single(crm.getOpportunityByContactId(contact, OpportunityState.Open));
        Assert.Equal(new DateTime(2027, 2, 1), crm.getOpportunityByAccountId(account, OpportunityState.Open).First().EstimatedCloseDate);
        Assert.Equal(3, crm.getOpportunityByAccountIdAll(account).Count);
        Assert.Single(crm.getQuoteByAccountId(account));
    }

    [Fact]
    public void EmailsAreFoundByWhatTheyRegard()
    {
        Guid account = Put("account"), contact = Put("contact"), opportunity = Put("opportunity"), incident = Put("incident");
        Guid[] regarding = { account, contact, opportunity, incident };
        string[] names = { "account", "contact", "opportunity", "incident" };
        for (int i = 0; i < 4; i++)
            Put("email", "actualend", new DateTime(2027, 1, i + 1), "regardingobjectid", new EntityReference(names[i], regarding[i]));
        Assert.Equal(new DateTime(2027, 1, 1), crm.getEmailByActivityId(account).Single().ActualEnd);
        Assert.Equal(new DateTime(2027, 1, 2), crm.getEmailByContactId(contact).Single().ActualEnd);
        Assert.Equal(new DateTime(2027, 1, 3), crm.getEmailByOpportunityId(opportunity).Single().ActualEnd);
        Assert.Equal(new DateTime(2027, 1, 4), crm.getEmailByIncidentId(incident).Single().ActualEnd);
    }

    [Fact]
    public void CasesAndEntitlementsOfAnAccountByState()
    {
        Guid account = Put("account");
        EntityReference acc = new EntityReference("account", account);
        Put("incident", "accountid", acc, "statecode", new OptionSetValue(0));
        Put("incident", "accountid", acc, "statecode", new OptionSetValue(1));
        Put("entitlement", "customerid", acc, "statecode", new OptionSetValue(0));
        Put("entitlement", "accountid", acc, "statecode", new OptionSetValue(2));
        Assert.Single(crm.getIncidentByAccountId(account, IncidentState.Active));
        Assert.Equal(2, crm.getIncidentByAccountIdAll(account).Count);
        Assert.Single(crm.getEntitlementByAccountId(account, EntitlementState.Active));
    }

    [Fact]
    public void ReportedErrorsAreWrittenAndNeverThrown()
    {
        TextWriter console = Console.Out;
        StringWriter written = new StringWriter();
        Console.SetOut(written);
        try { DradeRixClass.report_error("lookup failed"); }
        finally { Console.SetOut(console); }
        Assert.Contains("lookup failed", written.ToString());
    }
}
