// Early-bound CRM entity classes for the entities and attributes this library reads and sets, in the shape the
// CRM SDK's LINQ provider expects (logical names on the class and each property).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

[assembly: ProxyTypesAssembly]

namespace DradeRix
{
	public enum PhoneCallState { Open = 0, Completed = 1 }
	public enum TaskState { Open = 0, Completed = 1 }
	public enum OpportunityState { Open = 0 }
	public enum IncidentState { Active = 0 }
	public enum EntitlementState { Active = 0 }

	/// <summary>Base of the entity classes: typed access to attributes by logical name.</summary>
	public abstract class CrmEntity : Entity
	{
		protected CrmEntity(string logicalName) : base(logicalName) { }

		protected T Get<T>(string name) { return GetAttributeValue<T>(name); }
		protected void Set(string name, object value) { this[name] = value; }
		protected TEnum? GetState<TEnum>() where TEnum : struct
		{
			OptionSetValue o = GetAttributeValue<OptionSetValue>("statecode");
			return o == null ? (TEnum?)null : (TEnum)Enum.ToObject(typeof(TEnum), o.Value);
		}
		protected void SetState(object value) { this["statecode"] = value == null ? null : new OptionSetValue(Convert.ToInt32(value)); }
		protected IEnumerable<ActivityParty> GetParties(string name)
		{
			EntityCollection c = GetAttributeValue<EntityCollection>(name);
			return c == null ? null : c.Entities.Select(e => e.ToEntity<ActivityParty>()).ToList();
		}
		protected void SetParties(string name, IEnumerable<ActivityParty> value) { this[name] = value == null ? null : new EntityCollection(value.Cast<Entity>().ToList()); }
		protected T Related<T>(string relationship) where T : Entity { return GetRelatedEntity<T>(relationship, null); }
		protected void SetId(string name, Guid value) { base.Id = value; this[name] = value; }
	}

	[EntityLogicalName("activityparty")]
	public class ActivityParty : CrmEntity
	{
		public ActivityParty() : base("activityparty") { }
		[AttributeLogicalName("partyid")] public EntityReference PartyId { get { return Get<EntityReference>("partyid"); } set { Set("partyid", value); } }
	}

	[EntityLogicalName("account")]
	public class Account : CrmEntity
	{
		public Account() : base("account") { }
		[AttributeLogicalName("accountid")] public override Guid Id { get { return base.Id; } set { SetId("accountid", value); } }
		[AttributeLogicalName("accountid")] public Guid? AccountId { get { return Get<Guid?>("accountid"); } set { SetId("accountid", value ?? Guid.Empty); } }
		[AttributeLogicalName("name")] public string Name { get { return Get<string>("name"); } set { Set("name", value); } }
		[AttributeLogicalName("telephone1")] public string Telephone1 { get { return Get<string>("telephone1"); } set { Set("telephone1", value); } }
		[AttributeLogicalName("telephone2")] public string Telephone2 { get { return Get<string>("telephone2"); } set { Set("telephone2", value); } }
		[AttributeLogicalName("telephone3")] public string Telephone3 { get { return Get<string>("telephone3"); } set { Set("telephone3", value); } }
		[AttributeLogicalName("fax")] public string Fax { get { return Get<string>("fax"); } set { Set("fax", value); } }
	}

	[EntityLogicalName("contact")]
	public class Contact : CrmEntity
	{
		public Contact() : base("contact") { }
		[AttributeLogicalName("contactid")] public override Guid Id { get { return base.Id; } set { SetId("contactid", value); } }
		[AttributeLogicalName("contactid")] public Guid? ContactId { get { return Get<Guid?>("contactid"); } set { SetId("contactid", value ?? Guid.Empty); } }
		[AttributeLogicalName("accountid")] public EntityReference AccountId { get { return Get<EntityReference>("accountid"); } set { Set("accountid", value); } }
		[AttributeLogicalName("firstname")] public string FirstName { get { return Get<string>("firstname"); } set { Set("firstname", value); } }
		[AttributeLogicalName("lastname")] public string LastName { get { return Get<string>("lastname"); } set { Set("lastname", value); } }
		[AttributeLogicalName("fullname")] public string FullName { get { return Get<string>("fullname"); } set { Set("fullname", value); } }
		[AttributeLogicalName("telephone1")] public string Telephone1 { get { return Get<string>("telephone1"); } set { Set("telephone1", value); } }
		[AttributeLogicalName("telephone2")] public string Telephone2 { get { return Get<string>("telephone2"); } set { Set("telephone2", value); } }
		[AttributeLogicalName("telephone3")] public string Telephone3 { get { return Get<string>("telephone3"); } set { Set("telephone3", value); } }
		[AttributeLogicalName("mobilephone")] public string MobilePhone { get { return Get<string>("mobilephone"); } set { Set("mobilephone", value); } }
		[AttributeLogicalName("business2")] public string Business2 { get { return Get<string>("business2"); } set { Set("business2", value); } }
		[AttributeLogicalName("home2")] public string Home2 { get { return Get<string>("home2"); } set { Set("home2", value); } }
		[AttributeLogicalName("fax")] public string Fax { get { return Get<string>("fax"); } set { Set("fax", value); } }
	}

	[EntityLogicalName("lead")]
	public class Lead : CrmEntity
	{
		public Lead() : base("lead") { }
		[AttributeLogicalName("leadid")] public override Guid Id { get { return base.Id; } set { SetId("leadid", value); } }
		[AttributeLogicalName("firstname")] public string FirstName { get { return Get<string>("firstname"); } set { Set("firstname", value); } }
		[AttributeLogicalName("lastname")] public string LastName { get { return Get<string>("lastname"); } set { Set("lastname", value); } }
		[AttributeLogicalName("telephone1")] public string Telephone1 { get { return Get<string>("telephone1"); } set { Set("telephone1", value); } }
		[AttributeLogicalName("telephone2")] public string Telephone2 { get { return Get<string>("telephone2"); } set { Set("telephone2", value); } }
		[AttributeLogicalName("telephone3")] public string Telephone3 { get { return Get<string>("telephone3"); } set { Set("telephone3", value); } }
		[AttributeLogicalName("mobilephone")] public string MobilePhone { get { return Get<string>("mobilephone"); } set { Set("mobilephone", value); } }
		[AttributeLogicalName("fax")] public string Fax { get { return Get<string>("fax"); } set { Set("fax", value); } }
	}

	[EntityLogicalName("systemuser")]
	public class SystemUser : CrmEntity
	{
		public SystemUser() : base("systemuser") { }
		[AttributeLogicalName("systemuserid")] public override Guid Id { get { return base.Id; } set { SetId("systemuserid", value); } }
		[AttributeLogicalName("lastname")] public string LastName { get { return Get<string>("lastname"); } set { Set("lastname", value); } }
	}

	[EntityLogicalName("team")]
	public class Team : CrmEntity
	{
		public Team() : base("team") { }
		[AttributeLogicalName("teamid")] public override Guid Id { get { return base.Id; } set { SetId("teamid", value); } }
		[AttributeLogicalName("name")] public string Name { get { return Get<string>("name"); } set { Set("name", value); } }
	}

	[EntityLogicalName("teammembership")]
	public class TeamMembership : CrmEntity
	{
		public TeamMembership() : base("teammembership") { }
		[AttributeLogicalName("teammembershipid")] public override Guid Id { get { return base.Id; } set { SetId("teammembershipid", value); } }
		[AttributeLogicalName("teamid")] public Guid? TeamId { get { return Get<Guid?>("teamid"); } set { Set("teamid", value); } }
	}

	[EntityLogicalName("opportunity")]
	public class Opportunity : CrmEntity
	{
		public Opportunity() : base("opportunity") { }
		[AttributeLogicalName("opportunityid")] public override Guid Id { get { return base.Id; } set { SetId("opportunityid", value); } }
		[AttributeLogicalName("accountid")] public EntityReference AccountId { get { return Get<EntityReference>("accountid"); } set { Set("accountid", value); } }
		[AttributeLogicalName("contactid")] public EntityReference ContactId { get { return Get<EntityReference>("contactid"); } set { Set("contactid", value); } }
		[AttributeLogicalName("estimatedclosedate")] public DateTime? EstimatedCloseDate { get { return Get<DateTime?>("estimatedclosedate"); } set { Set("estimatedclosedate", value); } }
		[AttributeLogicalName("statecode")] public OpportunityState? StateCode { get { return GetState<OpportunityState>(); } set { SetState(value); } }
	}

	[EntityLogicalName("quote")]
	public class Quote : CrmEntity
	{
		public Quote() : base("quote") { }
		[AttributeLogicalName("quoteid")] public override Guid Id { get { return base.Id; } set { SetId("quoteid", value); } }
		[AttributeLogicalName("accountid")] public EntityReference AccountId { get { return Get<EntityReference>("accountid"); } set { Set("accountid", value); } }
		[AttributeLogicalName("createdon")] public DateTime? CreatedOn { get { return Get<DateTime?>("createdon"); } }
	}

	[EntityLogicalName("incident")]
	public class Incident : CrmEntity
	{
		public Incident() : base("incident") { }
		[AttributeLogicalName("incidentid")] public override Guid Id { get { return base.Id; } set { SetId("incidentid", value); } }
		[AttributeLogicalName("accountid")] public EntityReference AccountId { get { return Get<EntityReference>("accountid"); } set { Set("accountid", value); } }
		[AttributeLogicalName("createdon")] public DateTime? CreatedOn { get { return Get<DateTime?>("createdon"); } }
		[AttributeLogicalName("statecode")] public IncidentState? StateCode { get { return GetState<IncidentState>(); } set { SetState(value); } }
	}

	[EntityLogicalName("entitlement")]
	public class Entitlement : CrmEntity
	{
		public Entitlement() : base("entitlement") { }
		[AttributeLogicalName("entitlementid")] public override Guid Id { get { return base.Id; } set { SetId("entitlementid", value); } }
		[AttributeLogicalName("accountid")] public EntityReference AccountId { get { return Get<EntityReference>("accountid"); } set { Set("accountid", value); } }
		[AttributeLogicalName("customerid")] public EntityReference CustomerId { get { return Get<EntityReference>("customerid"); } set { Set("customerid", value); } }
		[AttributeLogicalName("createdon")] public DateTime? CreatedOn { get { return Get<DateTime?>("createdon"); } }
		[AttributeLogicalName("statecode")] public EntitlementState? StateCode { get { return GetState<EntitlementState>(); } set { SetState(value); } }
	}

	[EntityLogicalName("phonecall")]
	public class PhoneCall : CrmEntity
	{
		public PhoneCall() : base("phonecall") { }
		[AttributeLogicalName("activityid")] public override Guid Id { get { return base.Id; } set { SetId("activityid", value); } }
		[AttributeLogicalName("subject")] public string Subject { get { return Get<string>("subject"); } set { Set("subject", value); } }
		[AttributeLogicalName("description")] public string Description { get { return Get<string>("description"); } set { Set("description", value); } }
		[AttributeLogicalName("phonenumber")] public string PhoneNumber { get { return Get<string>("phonenumber"); } set { Set("phonenumber", value); } }
		[AttributeLogicalName("actualdurationminutes")] public int? ActualDurationMinutes { get { return Get<int?>("actualdurationminutes"); } set { Set("actualdurationminutes", value); } }
		[AttributeLogicalName("directioncode")] public bool? DirectionCode { get { return Get<bool?>("directioncode"); } set { Set("directioncode", value); } }
		[AttributeLogicalName("leftvoicemail")] public bool? LeftVoiceMail { get { return Get<bool?>("leftvoicemail"); } set { Set("leftvoicemail", value); } }
		[AttributeLogicalName("createdon")] public DateTime? CreatedOn { get { return Get<DateTime?>("createdon"); } }
		[AttributeLogicalName("statecode")] public PhoneCallState? StateCode { get { return GetState<PhoneCallState>(); } set { SetState(value); } }
		[AttributeLogicalName("to")] public IEnumerable<ActivityParty> To { get { return GetParties("to"); } set { SetParties("to", value); } }
		[AttributeLogicalName("from")] public IEnumerable<ActivityParty> From { get { return GetParties("from"); } set { SetParties("from", value); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Account_Phonecalls")] public Account Account_Phonecalls { get { return Related<Account>("Account_Phonecalls"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Contact_Phonecalls")] public Contact Contact_Phonecalls { get { return Related<Contact>("Contact_Phonecalls"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Opportunity_Phonecalls")] public Opportunity Opportunity_Phonecalls { get { return Related<Opportunity>("Opportunity_Phonecalls"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Incident_Phonecalls")] public Incident Incident_Phonecalls { get { return Related<Incident>("Incident_Phonecalls"); } }
	}

	[EntityLogicalName("task")]
	public class Task : CrmEntity
	{
		public Task() : base("task") { }
		[AttributeLogicalName("activityid")] public override Guid Id { get { return base.Id; } set { SetId("activityid", value); } }
		[AttributeLogicalName("subject")] public string Subject { get { return Get<string>("subject"); } set { Set("subject", value); } }
		[AttributeLogicalName("description")] public string Description { get { return Get<string>("description"); } set { Set("description", value); } }
		[AttributeLogicalName("regardingobjectid")] public EntityReference RegardingObjectId { get { return Get<EntityReference>("regardingobjectid"); } set { Set("regardingobjectid", value); } }
		[AttributeLogicalName("scheduledstart")] public DateTime? ScheduledStart { get { return Get<DateTime?>("scheduledstart"); } set { Set("scheduledstart", value); } }
		[AttributeLogicalName("scheduledend")] public DateTime? ScheduledEnd { get { return Get<DateTime?>("scheduledend"); } set { Set("scheduledend", value); } }
		[AttributeLogicalName("statecode")] public TaskState? StateCode { get { return GetState<TaskState>(); } set { SetState(value); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Account_Tasks")] public Account Account_Tasks { get { return Related<Account>("Account_Tasks"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Contact_Tasks")] public Contact Contact_Tasks { get { return Related<Contact>("Contact_Tasks"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Opportunity_Tasks")] public Opportunity Opportunity_Tasks { get { return Related<Opportunity>("Opportunity_Tasks"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Incident_Tasks")] public Incident Incident_Tasks { get { return Related<Incident>("Incident_Tasks"); } }
	}

	[EntityLogicalName("email")]
	public class Email : CrmEntity
	{
		public Email() : base("email") { }
		[AttributeLogicalName("activityid")] public override Guid Id { get { return base.Id; } set { SetId("activityid", value); } }
		[AttributeLogicalName("actualend")] public DateTime? ActualEnd { get { return Get<DateTime?>("actualend"); } set { Set("actualend", value); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Account_Emails")] public Account Account_Emails { get { return Related<Account>("Account_Emails"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Contact_Emails")] public Contact Contact_Emails { get { return Related<Contact>("Contact_Emails"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Opportunity_Emails")] public Opportunity Opportunity_Emails { get { return Related<Opportunity>("Opportunity_Emails"); } }
		[AttributeLogicalName("regardingobjectid"), RelationshipSchemaName("Incident_Emails")] public Incident Incident_Emails { get { return Related<Incident>("Incident_Emails"); } }
	}
}
