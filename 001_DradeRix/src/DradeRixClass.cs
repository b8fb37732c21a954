/*
 * Wraps a CRM organization service for reading phone calls, contacts, leads, accounts, users,
 * teams, tasks, opportunities, quotes, emails, incidents and entitlements, and for creating or
 * updating phone calls, tasks and phone fields. Every instance method first calls SetConfigXML,
 * which renders the instance's settings into the per-thread SampleCrmConfiguration string. It then
 * passes that XML and a callback to ServerConnectionEx.DoInOrganizationServiceProxyContext, and
 * the callback works through the proxy it is given, handing results out only through captured
 * locals. Query and update methods catch any exception, send a message to report_error and return
 * the default they started with, while the six AddPhoneCall methods swallow failures and return
 * Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Messages;
using Microsoft.Xrm.Sdk.Query;
using System.Text;

namespace DradeRix
{
	/// <summary>
	/// Holds no connection between calls: each method builds a new ServerConnectionEx and a new
	/// query context, so two calls on one instance share only the eight settings and the per-thread
	/// configuration string.
	/// </summary>
	public class DradeRixClass
	{

		/// <summary>
		/// The eight settings here are read again by SetConfigXML on every call, so changing one
		/// after construction takes effect on the next request without rebuilding the object.
		/// </summary>
		public string _ServerAddress { get; set; }
		public string _OrganizationName { get; set; }
		public string _DiscoveryUri { get; set; }
		public string _OrganizationUri { get; set; }
		public string _UserName { get; set; }
		public string _Domain { get; set; }
		public string _Password { get; set; }
		public string _EndpointType { get; set; }

		/// <summary>
		/// Copies each argument into the matching property without checks; a null or empty value
		/// only shows up later, as an empty element in the generated configuration XML.
		/// </summary>
		public DradeRixClass(string ServerAddress, string OrganizationName, string DiscoveryUri, string Organizationuri, string UserName, string Domain, string Password, string EndpointType)
		{
			_ServerAddress = ServerAddress;
			_OrganizationName = OrganizationName;
			_DiscoveryUri = DiscoveryUri;
			_OrganizationUri = Organizationuri;
			_UserName = UserName;
			_Domain = Domain;
			_Password = Password;
			_EndpointType = EndpointType;

		}


		/// <summary>
		/// This per-thread static field is overwritten by SetConfigXML before each request. Each
		/// thread holds its own copy, used by the instances and static connect helpers on that thread.
		/// The empty template is the starting value only on the thread that first uses this class;
		/// on any other thread the field is null until SetConfigXML runs there.
		/// </summary>
		[ThreadStatic]
		public static string SampleCrmConfiguration = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Configurations><Configuration><ServerAddress></ServerAddress><OrganizationName></OrganizationName><DiscoveryUri></DiscoveryUri><OrganizationUri></OrganizationUri><HomeRealmUri /><Credentials><UserName></UserName><Domain></Domain><Password></Password></Credentials><EndpointType></EndpointType><UserPrincipalName /></Configuration></Configurations>";


		///
		/// Establishes a connection using the stored server configuration.
		///
		public static void ConnectUsingServerConnection()
		{
			// Builds the configuration through the ServerConnection helper rather than from this
			// class's settings, opens a proxy, turns on early-bound type mapping and disposes the
			// proxy when the using block ends, so the only effect is a connection that opens and
			// closes; any exception propagates to the caller.
			using (OrganizationServiceProxy serviceProxy = Microsoft.Crm.Sdk.Samples.ServerConnection.GetOrganizationProxy(new Microsoft.Crm.Sdk.Samples.ServerConnection().GetServerConfiguration()))
			{
				//Needed to support Organization Service proxy re-use scenarios.
				serviceProxy.EnableProxyTypes();
			}

		}

		///
		/// Establishes a connection using the CRM configuration held in SampleCrmConfiguration.
		///
		public static void ConnectUsingCustomServerConnection()
		{
			ServerConnectionEx svc = new ServerConnectionEx();
			// Parses whatever SampleCrmConfiguration holds on the calling thread at this moment,
			// so SetConfigXML on some instance must already have run on this same thread for the
			// parse to see real settings.
			using (OrganizationServiceProxy serviceProxy = Microsoft.Crm.Sdk.Samples.ServerConnection.GetOrganizationProxy(svc.Parse(SampleCrmConfiguration)))
			{
				//Needed to support Organization Service proxy re-use scenarios.
				serviceProxy.EnableProxyTypes();
			}


		}
		///
		/// Builds the CRM configuration from the properties of this instance, connects and adds a test phone call.
		///
		public void ConnectUsingCustomServerConnection2()
		{
			// Called first so the callback below connects with this instance's settings rather
			// than with whatever another instance last wrote to the shared per-thread string.
			SetConfigXML();
			ServerConnectionEx svc = new ServerConnectionEx();
			// The callback receives the proxy that the helper opens from the configuration XML,
			// and all the work of this method happens inside it.
			svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
			{
				var UserId = proxy.GetCurrentUser().UserId;
				Console.WriteLine(proxy.GetCurrentUser().UserId.ToString());

				// Runs inside the callback so the insert uses the same open proxy; it throws when
				// no contact carries that number in Telephone1, and nothing in this method catches
				// the exception.
				AddPhoneHistoryContact("+15555550100", proxy);

				// Blocks on console input before the callback returns, which keeps the proxy
				// context open until a key is read.
				Console.Read();
			});

		}
		//Proof of concept
		//This methed adds a phone call activity to the selected contact record.
		public static void AddPhoneHistoryContact(string tel, OrganizationServiceProxy proxy)
		{

			// Matches Telephone1 exactly and nothing else, so the other phone fields and partial
			// endings are not searched, unlike getContactsFromPhone.
			IQueryable<Contact> ti = new OrganizationServiceContext(proxy).CreateQuery<Contact>().Where(c => c.Telephone1 == tel);


			// Projects four columns, so each returned Contact carries only those values; ToList is
			// the point where the query is sent to the server.
			List<Contact> contacts = ti.Select(c => new Contact() { ContactId = c.ContactId, FirstName = c.FirstName, Telephone1 = c.Telephone1, LastName = c.LastName }).ToList();

			Console.Write("Contacts retrieved, ");
			// contacts[0] throws when no contact has this Telephone1, and nothing here catches it.
			// The caller must pass a number that exists.
			Console.Write(contacts[0].FirstName);

			// The cast unwraps the nullable ContactId into the plain Guid used for the contact
			// party.
			Guid telContact = (Guid)contacts[0].ContactId;
			Guid telUser;
			var request = new WhoAmIRequest();
			// WhoAmI returns the id of the user the proxy is signed in as, and that id becomes the
			// systemuser party.
			telUser = ((WhoAmIResponse)proxy.Execute(request)).UserId;

			// Party for the current user.
			ActivityParty toParty = new ActivityParty()
			{
				PartyId = new EntityReference("systemuser", telUser)
			};

			// Party for the contact.
			ActivityParty fromParty = new ActivityParty()
			{
				PartyId = new EntityReference("contact", telContact)
			};
			Console.WriteLine("Created activity parties.");

			// The contact goes into From and the current user into To, and DirectionCode marks
			// the call as incoming. The record is created already Completed with a fixed 10
			// minutes.
			PhoneCall phonecall = new PhoneCall()
			{
				To = new ActivityParty[] { toParty },
				From = new ActivityParty[] { fromParty },
				Description = "Test Description " + DateTime.Now,
				// DirectionCode takes a true for Outbound Phone Call or false for Incoming Phone Call.  
				DirectionCode = false,
				LeftVoiceMail = false,
				PhoneNumber = "+15555550100",
				Subject = "Incoming call : " + DateTime.Now,
				ActualDurationMinutes = 10,
				StateCode = PhoneCallState.Completed
			};
			// Sends the new activity to the server and discards the id that Create returns.
			proxy.Create(phonecall);
		}
		/// <summary>
		/// Rebuilds the whole configuration document from the eight properties, in a fixed element
		/// order, each time it runs, so the last call on a thread decides which server and
		/// credentials every later connection on that thread uses. A null property comes back null
		/// from Escape and concatenates as nothing, which gives an empty element. For example, a
		/// password of a&amp;b is written as a&amp;amp;b inside Password. HomeRealmUri and
		/// UserPrincipalName are always emitted empty.
		/// </summary>
		public void SetConfigXML()
		{
			try
			{
				// Every value is XML-escaped before it is pasted in, so a password or name
				// holding "<" or "&" still yields XML that parses.
				SampleCrmConfiguration = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Configurations><Configuration><ServerAddress>" + System.Security.SecurityElement.Escape(_ServerAddress) + "</ServerAddress><OrganizationName>" + System.Security.SecurityElement.Escape(_OrganizationName) + "</OrganizationName><DiscoveryUri>" + System.Security.SecurityElement.Escape(_DiscoveryUri) + "</DiscoveryUri><OrganizationUri>" + System.Security.SecurityElement.Escape(_OrganizationUri) + "</OrganizationUri><HomeRealmUri /><Credentials><UserName>" + System.Security.SecurityElement.Escape(_UserName) + "</UserName><Domain>" + System.Security.SecurityElement.Escape(_Domain) + "</Domain><Password>" + System.Security.SecurityElement.Escape(_Password) + "</Password></Credentials><EndpointType>" + System.Security.SecurityElement.Escape(_EndpointType) + "</EndpointType><UserPrincipalName /></Configuration></Configurations>";
			}
			catch { }
		}


		/// <summary>
		/// Returns the single phone call with this id. When no record matches, _lpc[0] throws, the
		/// exception is reported, and the method returns the blank PhoneCall created at the start,
		/// whose Id is Guid.Empty, so callers must check the Id to tell a miss from a hit.
		/// </summary>
		public PhoneCall getPhoneCall(Guid _telId)
		{

			PhoneCall lpc = new PhoneCall();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				// Declared outside the callback so the query result can still be read once
				// DoInOrganizationServiceProxyContext returns.
				List<PhoneCall> _lpc = new List<PhoneCall>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<PhoneCall> ti = os.CreateQuery<PhoneCall>().Where(c => c.Id == _telId);
					// Copies ten fields, including the To and From party lists, into new PhoneCall
					// objects; any field not listed here, such as CreatedOn, stays unset on the
					// result.
					_lpc = ti.Select(c => new PhoneCall() { Description = c.Description, ActualDurationMinutes = c.ActualDurationMinutes, Subject = c.Subject, PhoneNumber = c.PhoneNumber, StateCode = c.StateCode, To = c.To, From = c.From, DirectionCode = c.DirectionCode, LeftVoiceMail = c.LeftVoiceMail, Id = c.Id }).ToList();

				});

				// Indexes the list the callback filled; when no record matched, the list is empty
				// and this throws into the catch below.
				lpc = _lpc[0];

			}
			catch (Exception ex)
			{
				report_error("getPhoneCall: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
			return lpc;
		}

		/// <summary>
		/// Returns the phone calls that pass the filter as full entities, newest CreatedOn first;
		/// on failure it reports the error and returns the empty list created at the start.
		/// </summary>
		public List<PhoneCall> getPhoneCallAll()
		{
			List<PhoneCall> _lpc = new List<PhoneCall>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<PhoneCall> lpc = new List<PhoneCall>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<PhoneCall> ti = os.CreateQuery<PhoneCall>().Where(c => c.PhoneNumber != "209384209384209384234").OrderByDescending(c => c.CreatedOn);
					// There is no Select projection here, so each PhoneCall carries every
					// attribute the server returns, unlike the ten-field copy in getPhoneCall.
					lpc = ti.ToList();

				});
				// Copies the callback's list out; if the call above throws, this line is skipped
				// and _lpc remains the empty list.
				_lpc = lpc;

			}
			catch (Exception ex)
			{
				report_error("getPhoneCallAll: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
			return _lpc;
		}
		/// <summary>
		/// Compares _telId with the AccountId of the account linked through Account_Phonecalls, so
		/// the argument must be an account id whatever the method name says; results come newest
		/// first.
		/// </summary>
		public List<PhoneCall> getPhoneCallByActivityId(Guid _telId)
		{
			List<PhoneCall> _lpc = new List<PhoneCall>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<PhoneCall> lpc = new List<PhoneCall>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<PhoneCall> ti = os.CreateQuery<PhoneCall>().Where(c => c.Account_Phonecalls.AccountId == _telId).OrderByDescending(c => c.CreatedOn);
					lpc = ti.ToList();
				});

				_lpc = lpc;

			}
			catch (Exception ex)
			{
				report_error("getPhoneCallByActivityId: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
			return _lpc;
		}
		/// <summary>
		/// Widens the account match with a phone test: a call is kept when it is linked to the
		/// account, when its PhoneNumber equals _phone, or when it ends with _phone. For _phone
		/// 0199, a call logged as +14165550199 matches by its ending even with no account link.
		/// </summary>
		public List<PhoneCall> getPhoneCallByActivityId(Guid _telId, string _phone)
		{
			List<PhoneCall> _lpc = new List<PhoneCall>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<PhoneCall> lpc = new List<PhoneCall>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<PhoneCall> ti = os.CreateQuery<PhoneCall>().Where(c => (c.Account_Phonecalls.AccountId == _telId | c.PhoneNumber.EndsWith(_phone) | c.PhoneNumber == _phone)).OrderByDescending(c => c.CreatedOn);
					lpc = ti.ToList();
				});

				_lpc = lpc;

			}
			catch (Exception ex)
			{
				report_error("getPhoneCallByActivityId: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
			return _lpc;
		}
		/// <summary>
		/// Follows Opportunity_Phonecalls and keeps calls whose related record has an Id equal to
		/// _telId, newest CreatedOn first.
		/// </summary>
		public List<PhoneCall> getPhoneCallByOpportunityId(Guid _telId)
		{
			List<PhoneCall> _lpc = new List<PhoneCall>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<PhoneCall> lpc = new List<PhoneCall>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<PhoneCall> ti = os.CreateQuery<PhoneCall>().Where(c => (c.Opportunity_Phonecalls.Id == _telId)).OrderByDescending(c => c.CreatedOn);
					lpc = ti.ToList();
				});
				_lpc = lpc;

			}
			catch (Exception ex)
			{
				report_error("getPhoneCallByOpportunityId: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
			return _lpc;
		}
		/// <summary>
		/// Same shape as getPhoneCallByOpportunityId, but it follows Incident_Phonecalls to the
		/// related case record.
		/// </summary>
		public List<PhoneCall> getPhoneCallByIncidentId(Guid _telId)
		{
			List<PhoneCall> _lpc = new List<PhoneCall>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<PhoneCall> lpc = new List<PhoneCall>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<PhoneCall> ti = os.CreateQuery<PhoneCall>().Where(c => (c.Incident_Phonecalls.Id == _telId)).OrderByDescending(c => c.CreatedOn);
					lpc = ti.ToList();
				});
				_lpc = lpc;

			}
			catch (Exception ex)
			{
				report_error("getPhoneCallByIncidentId: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
			return _lpc;
		}
		/// <summary>
		/// Follows the Contact_Phonecalls relation and compares the related contact's Id with
		/// _telId, newest CreatedOn first.
		/// </summary>
		public List<PhoneCall> getPhoneCallByContactId(Guid _telId)
		{
			List<PhoneCall> _lpc = new List<PhoneCall>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<PhoneCall> lpc = new List<PhoneCall>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);


					IQueryable<PhoneCall> ti = os.CreateQuery<PhoneCall>().Where(c => c.Contact_Phonecalls.Id == _telId).OrderByDescending(c => c.CreatedOn);
					lpc = ti.ToList();


				});
				_lpc = lpc;

			}
			catch (Exception ex)
			{
				report_error("getPhoneCallByContactId: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
			return _lpc;
		}
		//This methed adds a phone call activity to the selected contact record.
		public Guid AddPhoneCall(Guid _contactId, bool _isOutbound, string _Description, bool _leftVM, string _Phone, string _Subject, int _Minutes)
		{
			// Records a call between the signed-in user and a contact and returns the new record's
			// id. The user is placed in From and the contact in To, but DirectionCode comes
			// straight from _isOutbound, so the caller sets the direction flag independently of
			// the party order. Any failure, from connecting to creating, is caught and discarded,
			// and the method returns Guid.Empty, which is the only sign that nothing was written.
			Guid _telephoneId = Guid.Empty;
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					Guid _userId;
					{
						var whoAmIRequest = new WhoAmIRequest();
						// WhoAmI yields the id of the identity the proxy authenticates as, so the
						// user party is whoever the configured credentials belong to.
						_userId = ((WhoAmIResponse)proxy.Execute((whoAmIRequest))).UserId;
					}

					// Party for the current user, the caller.
					ActivityParty _toParty = new ActivityParty()
					{
						PartyId = new EntityReference("systemuser", _userId)
					};

					// Party for the contact, the one called.
					ActivityParty _fromParty = new ActivityParty()
					{
						PartyId = new EntityReference("contact", _contactId)
					};
					Console.WriteLine("Created activity parties.");
					// The call is created Open with the given minutes; a later
					// updatePhoneCallMinutes or updatePhoneCallCompleted call closes it.
					PhoneCall phonecall = new PhoneCall()
					{
						To = new ActivityParty[] { _fromParty },
						From = new ActivityParty[] { _toParty },
						Description = _Description,
						// DirectionCode takes a true for Outbound Phone Call or false for Incoming Phone Call.  
						DirectionCode = _isOutbound,
						LeftVoiceMail = _leftVM,
						PhoneNumber = _Phone,
						Subject = _Subject,
						ActualDurationMinutes = _Minutes,
						StateCode = PhoneCallState.Open
					};
					// Create returns the id the server assigned, which leaves the callback through
					// the captured _telephoneId.
					_telephoneId = proxy.Create(phonecall);
				});

			}
			catch
			{
			}
			return _telephoneId;
		}
		/// <summary>
		/// Same as AddPhoneCall but with the parties reversed: the contact is the From party and
		/// the signed-in user the To party. DirectionCode still comes from _isOutbound, so a caller
		/// logging an incoming call must pass false itself. Failures return Guid.Empty without any
		/// report.
		/// </summary>
		public Guid AddPhoneCallInbound(Guid _contactId, bool _isOutbound, string _Description, bool _leftVM, string _Phone, string _Subject, int _Minutes)
		{
			Guid _telephoneId = Guid.Empty;
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					Guid _userId;
					{
						var whoAmIRequest = new WhoAmIRequest();
						_userId = ((WhoAmIResponse)proxy.Execute((whoAmIRequest))).UserId;
					}

					// Party for the contact, the caller.
					ActivityParty _fromParty = new ActivityParty()
					{
						PartyId = new EntityReference("contact", _contactId)
					};
					// Party for the current user, the one called.
					ActivityParty _toParty = new ActivityParty()
					{
						PartyId = new EntityReference("systemuser", _userId)
					};
					Console.WriteLine("Created activity parties.");
					PhoneCall phonecall = new PhoneCall()
					{
						To = new ActivityParty[] { _toParty },
						From = new ActivityParty[] { _fromParty },
						Description = _Description,
						// DirectionCode takes a true for Outbound Phone Call or false for Incoming Phone Call.  
						DirectionCode = _isOutbound,
						LeftVoiceMail = _leftVM,
						PhoneNumber = _Phone,
						Subject = _Subject,
						ActualDurationMinutes = _Minutes,
						StateCode = PhoneCallState.Open
					};
					_telephoneId = proxy.Create(phonecall);
				});

			}
			catch
			{
			}
			return _telephoneId;
		}
		/// <summary>
		/// Account version of AddPhoneCall: _contactId is sent as an account id, with the signed-in
		/// user in From and the account in To. If Create throws, the silent catch turns it into a
		/// Guid.Empty return.
		/// </summary>
		public Guid AddPhoneCallAccount(Guid _contactId, bool _isOutbound, string _Description, bool _leftVM, string _Phone, string _Subject, int _Minutes)
		{
			Guid _telephoneId = Guid.Empty;
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					Guid _userId;
					{
						var whoAmIRequest = new WhoAmIRequest();
						_userId = ((WhoAmIResponse)proxy.Execute((whoAmIRequest))).UserId;
					}

					// Party for the current user, the caller.
					ActivityParty _toParty = new ActivityParty()
					{
						PartyId = new EntityReference("systemuser", _userId)
					};

					// Party for the account, the one called.
					ActivityParty _fromParty = new ActivityParty()
					{
						PartyId = new EntityReference("account", _contactId)
					};
					Console.WriteLine("Created activity parties.");
					PhoneCall phonecall = new PhoneCall()
					{
						To = new ActivityParty[] { _fromParty },
						From = new ActivityParty[] { _toParty },
						Description = _Description,
						// DirectionCode takes a true for Outbound Phone Call or false for Incoming Phone Call.  
						DirectionCode = _isOutbound,
						LeftVoiceMail = _leftVM,
						PhoneNumber = _Phone,
						Subject = _Subject,
						ActualDurationMinutes = _Minutes,
						StateCode = PhoneCallState.Open
					};
					_telephoneId = proxy.Create(phonecall);
				});

			}
			catch
			{
			}
			return _telephoneId;
		}
		/// <summary>
		/// Account version of AddPhoneCallInbound: the account is the From party and the signed-in
		/// user the To party, and the direction is again taken from _isOutbound.
		/// </summary>
		public Guid AddPhoneCallAccountInbound(Guid _contactId, bool _isOutbound, string _Description, bool _leftVM, string _Phone, string _Subject, int _Minutes)
		{
			Guid _telephoneId = Guid.Empty;
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					Guid _userId;
					{
						var whoAmIRequest = new WhoAmIRequest();
						_userId = ((WhoAmIResponse)proxy.Execute((whoAmIRequest))).UserId;
					}

					// Party for the account, the caller.
					ActivityParty _fromParty = new ActivityParty()
					{
						PartyId = new EntityReference("account", _contactId)
					};
					// Party for the current user, the one called.
					ActivityParty _toParty = new ActivityParty()
					{
						PartyId = new EntityReference("systemuser", _userId)
					};
					Console.WriteLine("Created activity parties.");
					PhoneCall phonecall = new PhoneCall()
					{
						To = new ActivityParty[] { _toParty },
						From = new ActivityParty[] { _fromParty },
						Description = _Description,
						// DirectionCode takes a true for Outbound Phone Call or false for Incoming Phone Call.  
						DirectionCode = _isOutbound,
						LeftVoiceMail = _leftVM,
						PhoneNumber = _Phone,
						Subject = _Subject,
						ActualDurationMinutes = _Minutes,
						StateCode = PhoneCallState.Open
					};
					_telephoneId = proxy.Create(phonecall);
				});

			}
			catch
			{
			}
			return _telephoneId;
		}
		/// <summary>
		/// Lead version of AddPhoneCall: _contactId must be a lead id, the user goes into From and
		/// the lead into To.
		/// </summary>
		public Guid AddPhoneCallLead(Guid _contactId, bool _isOutbound, string _Description, bool _leftVM, string _Phone, string _Subject, int _Minutes)
		{
			Guid _telephoneId = Guid.Empty;
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					Guid _userId;
					{
						var whoAmIRequest = new WhoAmIRequest();
						_userId = ((WhoAmIResponse)proxy.Execute((whoAmIRequest))).UserId;
					}

					// Party for the current user, the caller.
					ActivityParty _toParty = new ActivityParty()
					{
						PartyId = new EntityReference("systemuser", _userId)
					};

					// Party for the lead, the one called.
					ActivityParty _fromParty = new ActivityParty()
					{
						PartyId = new EntityReference("lead", _contactId)
					};
					Console.WriteLine("Created activity parties.");
					PhoneCall phonecall = new PhoneCall()
					{
						To = new ActivityParty[] { _fromParty },
						From = new ActivityParty[] { _toParty },
						Description = _Description,
						// DirectionCode takes a true for Outbound Phone Call or false for Incoming Phone Call.  
						DirectionCode = _isOutbound,
						LeftVoiceMail = _leftVM,
						PhoneNumber = _Phone,
						Subject = _Subject,
						ActualDurationMinutes = _Minutes,
						StateCode = PhoneCallState.Open
					};
					_telephoneId = proxy.Create(phonecall);
				});

			}
			catch
			{
			}
			return _telephoneId;
		}
		/// <summary>
		/// Lead version of AddPhoneCallInbound: the lead is From and the user is To; like the other
		/// AddPhoneCall variants, it returns Guid.Empty on any failure.
		/// </summary>
		public Guid AddPhoneCallLeadInbound(Guid _contactId, bool _isOutbound, string _Description, bool _leftVM, string _Phone, string _Subject, int _Minutes)
		{
			Guid _telephoneId = Guid.Empty;
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					Guid _userId;
					{
						var whoAmIRequest = new WhoAmIRequest();
						_userId = ((WhoAmIResponse)proxy.Execute((whoAmIRequest))).UserId;
					}

					// Party for the lead, the caller.
					ActivityParty _fromParty = new ActivityParty()
					{
						PartyId = new EntityReference("lead", _contactId)
					};
					// Party for the current user, the one called.
					ActivityParty _toParty = new ActivityParty()
					{
						PartyId = new EntityReference("systemuser", _userId)
					};
					Console.WriteLine("Created activity parties.");
					PhoneCall phonecall = new PhoneCall()
					{
						To = new ActivityParty[] { _toParty },
						From = new ActivityParty[] { _fromParty },
						Description = _Description,
						// DirectionCode takes a true for Outbound Phone Call or false for Incoming Phone Call.  
						DirectionCode = _isOutbound,
						LeftVoiceMail = _leftVM,
						PhoneNumber = _Phone,
						Subject = _Subject,
						ActualDurationMinutes = _Minutes,
						StateCode = PhoneCallState.Open
					};
					_telephoneId = proxy.Create(phonecall);
				});

			}
			catch
			{
			}
			return _telephoneId;
		}
		/// <summary>
		/// Sets the duration and marks the call Completed in one save. First() throws when the id
		/// matches nothing. The error is written to the console and to the event
		/// log.
		/// </summary>
		public void updatePhoneCallMinutes(Guid _id, int _Minutes)
		{
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					using (var context = new OrganizationServiceContext(proxy))
					{
						// Loads the full record into this context so that UpdateObject below can
						// track it; the filter is on the primary key, so at most one row comes
						// back.
						var _PhoneHis =
												(from phonehis in context.CreateQuery<PhoneCall>()
												 where phonehis.Id == _id
												 select phonehis).First();
						_PhoneHis.ActualDurationMinutes = _Minutes;
						_PhoneHis.StateCode = PhoneCallState.Completed;
						// UpdateObject marks the tracked entity as changed and SaveChanges sends
						// the pending update to the server; without SaveChanges nothing would be
						// written.
						context.UpdateObject(_PhoneHis);
						context.SaveChanges();

					}

				});
			}
			catch (Exception ex)
			{
				// The message is written to the console here and again inside report_error, which
				// also prints what it receives.
				Console.WriteLine(ex.Message);
				report_error("updatePhoneCallMinutes: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
		}
		/// <summary>
		/// Marks the call Completed and leaves its duration unchanged. A missing id is written to the
		/// console and to the event log.
		/// </summary>
		public void updatePhoneCallCompleted(Guid _id)
		{
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					using (var context = new OrganizationServiceContext(proxy))
					{
						var _PhoneHis =
												(from phonehis in context.CreateQuery<PhoneCall>()
												 where phonehis.Id == _id
												 select phonehis).First();
						// Only StateCode is assigned before the save; ActualDurationMinutes is
						// never touched in this method.
						_PhoneHis.StateCode = PhoneCallState.Completed;
						context.UpdateObject(_PhoneHis);
						context.SaveChanges();

					}

				});
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				report_error("updatePhoneCallCompleted: An Error was trapped in RALTAVIO CRM Library.\r\n" + ex.Message);
			}
		}
		/// <summary>
		/// Overwrites seven phone and fax fields on one contact in a single save. Every field is
		/// assigned from its argument, so a field is replaced even when the caller only means to
		/// change another one, and a caller who wants to keep a stored number must pass it back.
		/// First() throws when no contact has _id, and the catch reports that.
		/// </summary>
		public void updateContactPhones(Guid _id, string _t1, string _t2, string _t3, String _mobile, String _b2, String _h2, String _f1)
		{
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					using (var context = new OrganizationServiceContext(proxy))
					{
						// Primary-key query, so First() either returns the one matching contact or
						// throws on an empty result.
						var _Phone =
												(from Phones in context.CreateQuery<Contact>()
												 where Phones.Id == _id
												 select Phones).First();

						_Phone.Telephone1 = _t1;
						_Phone.Telephone2 = _t2;
						_Phone.Telephone3 = _t3;
						_Phone.MobilePhone = _mobile;
						_Phone.Business2 = _b2;
						_Phone.Home2 = _h2;
						_Phone.Fax = _f1;
						context.UpdateObject(_Phone);
						context.SaveChanges();
					}

				});
			}
			catch (Exception ex)
			{
				// Walks each frame of the exception's stack trace, built with file information,
				// and appends the frame's method name, a line break, the exception message, then
				// its line, column and method name. The pieces are joined without separators, and
				// the message repeats once per frame, so an exception with three frames yields the
				// message three times. Line and column read 0 when no debug symbols are available.
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "updateContactPhones: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				// The assembled text goes to report_error, which also echoes it to the console.
				report_error(_errMsg);
			}
		}
		/// <summary>
		/// Get a list of contacts from a sub string
		/// </summary>
		/// <param name="tel">Start of the contact's full name.</param>
		/// <returns>Returns a list of contacts whose full name starts with the string, sorted by full name.</returns>
		public List<Contact> getContactsBySearch(String tel)
		{
			// Starts empty, so any failure, or a prefix that matches nothing, both return an empty
			// list; only the event log tells the two apart.
			List<Contact> contacts = new List<Contact>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Contact> ti = os.CreateQuery<Contact>().Where(c => c.FullName.StartsWith(tel)).OrderBy(c => c.FullName);
					contacts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getContactsBySearch: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;
		}
		/// <summary>
		/// Get a list of all contacts
		/// </summary>
		/// <returns>Returns all contacts sorted by last and first name.</returns>
		public List<Contact> getContactsAll()
		{
			List<Contact> contacts = new List<Contact>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Sorting by LastName then FirstName orders contacts that share a last name by
					// their first names.
					IQueryable<Contact> ti = os.CreateQuery<Contact>().Where(c => c.FullName != "Some Made Up Name Here").OrderBy(c => c.LastName).ThenBy(c => c.FirstName);
					contacts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getContactsAll: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;
		}

		/// <summary>
		/// Pairs a contact with the account its AccountId points to; both objects come from the
		/// join in GetContactsAll2 and GetContactsAccountLetter.
		/// </summary>
		public class ContactAccount
		{
			public Contact mycontact { get; set; }
			public Account myaccount { get; set; }
		}
		
		/// <summary>
		/// Returns contact and account pairs sorted by the contact's last name and then first name.
		/// Join is an inner join on AccountId, so a contact with no parent account does not appear
		/// at all.
		/// </summary>
		public List<ContactAccount> GetContactsAll2()
		{

			List<ContactAccount> contacts = new List<ContactAccount>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Contact> con = os.CreateQuery<Contact>();
					IQueryable<Account> acc = os.CreateQuery<Account>();
					// The key selectors compare contact.AccountId.Id with account.Id; the
					// anonymous pair keeps both sides so the filter and the sort can reach the
					// contact through h.c.
					var ti = con.Join(acc,
															contact => contact.AccountId.Id,
							account => account.Id,
							(c, a) => new { c, a }).Where(h => h.c.FullName != "Some Made Up Name Here").OrderBy(c => c.c.LastName).ThenBy(c => c.c.FirstName);
					// ToList runs the joined query, and each anonymous pair is then wrapped in a
					// ContactAccount.
					contacts = ti.Select(c => new ContactAccount() { mycontact = c.c, myaccount = c.a }).ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "GetContactsAll2: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;

		}

		/// <summary>
		/// Like GetContactsAll2 but keeps only pairs whose contact FullName starts with letter;
		/// letter may be longer than one character, since StartsWith compares the whole string.
		/// </summary>
		public List<ContactAccount> GetContactsAccountLetter(String letter)
		{


			List<ContactAccount> contacts = new List<ContactAccount>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Contact> con = os.CreateQuery<Contact>();
					IQueryable<Account> acc = os.CreateQuery<Account>();
					var ti = con.Join(acc,
															contact => contact.AccountId.Id,
							account => account.Id,
							(c, a) => new { c, a }).Where(h => h.c.FullName.StartsWith(letter)).OrderBy(c => c.c.LastName).ThenBy(c => c.c.FirstName);
					contacts = ti.Select(c => new ContactAccount() { mycontact = c.c, myaccount = c.a }).ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "GetContactsAccountLetter: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;

		}

		/// <summary>
		/// Get a list of contacts by contact guid. Should only be one legit answer.
		/// </summary>
		/// <param name="tel">Guid of the contact.</param>
		/// <returns>Returns a contact that matches the Guid.</returns>
		public List<Contact> getContactsByGuid(Guid tel)
		{
			// Primary-key match, so an id that matches nothing gives an empty list rather than an
			// error.
			List<Contact> contacts = new List<Contact>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Contact> ti = os.CreateQuery<Contact>().Where(c => c.Id == tel).OrderBy(c => c.LastName).ThenBy(c => c.FirstName);
					contacts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getContactsByGuid: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;
		}

		/// <summary>
		/// Get a list of contacts from a specific Account itself
		/// </summary>
		/// <param name="tel">Account id</param>
		/// <returns>Returns a list of contacts contained in that account.</returns>
		public List<Contact> getContactsByAccountId(Guid tel)
		{
			// Filters on the contact's AccountId reference, so only contacts whose parent account
			// is tel are listed, by last name and then first name.
			List<Contact> contacts = new List<Contact>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Contact> ti = os.CreateQuery<Contact>().Where(c => c.AccountId.Id == tel).OrderBy(c => c.LastName).ThenBy(c => c.FirstName);
					contacts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getContactsByAccountId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;
		}

		/// <summary>
		/// Get a list of contacts from a specific phone number
		/// </summary>
		/// <param name="tel">phone number as a string, most typically the Caller Id from the phone system. Must be in the format of +15555550123</param>
		/// <returns>Returns a list of contacts where phone number exactly matches one of the contact telephones, or ends with the string provided, which RALTAVIO can pass five digit extensions.</returns>
		public List<Contact> getContactsFromPhone(String tel)
		{
			List<Contact> contacts = new List<Contact>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Each of six phone fields is tested for equality and for ending with tel,
					// which makes twelve conditions joined by OR; Fax is not searched. For tel
					// 12345, a contact whose MobilePhone is +14165512345 matches through the
					// ending test. A contact that matches on several fields still appears once,
					// because the conditions filter rows and do not join them.
					IQueryable<Contact> ti = os.CreateQuery<Contact>().Where(c => (c.Telephone1 == tel | c.Telephone2 == tel | c.Telephone3 == tel | c.MobilePhone == tel | c.Business2 == tel | c.Home2 == tel | c.Telephone1.EndsWith(tel) | c.Telephone2.EndsWith(tel) | c.Telephone3.EndsWith(tel) | c.MobilePhone.EndsWith(tel) | c.Business2.EndsWith(tel) | c.Home2.EndsWith(tel)))
						.OrderBy(c => c.LastName).ThenBy(c => c.FirstName);
					contacts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getContactsFromPhone: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;
		}
		/// <summary>
		/// Get a list of leads from a specific phone number
		/// </summary>
		/// <param name="tel">phone number as a string, most typically the Caller Id from the phone system. Must be in the format of +15555550123</param>
		/// <returns>Returns a list of leads where phone number exactly matches one of the lead telephones, or ends with the string provided, which RALTAVIO can pass five digit extensions.</returns>
		public List<Lead> getLeadsFromPhone(String tel)
		{
			List<Lead> contacts = new List<Lead>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Lead version of the phone search: four fields instead of six, since
					// Business2 and Home2 are not tested, and each field is matched exactly or by
					// its ending.
					IQueryable<Lead> ti = os.CreateQuery<Lead>().Where(c => (c.Telephone1 == tel | c.Telephone2 == tel | c.Telephone3 == tel | c.MobilePhone == tel | c.Telephone1.EndsWith(tel) | c.Telephone2.EndsWith(tel) | c.Telephone3.EndsWith(tel) | c.MobilePhone.EndsWith(tel)))
						.OrderBy(c => c.LastName).ThenBy(c => c.FirstName);
					contacts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getLeadsFromPhone: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;
		}
		/// <summary>
		/// Lead counterpart of updateContactPhones covering Telephone1 to Telephone3, MobilePhone
		/// and Fax. Each is replaced from its argument in one save, and a missing lead makes
		/// First() throw into the report below.
		/// </summary>
		public void updateLeadPhones(Guid _id, string _t1, string _t2, string _t3, String _mobile, String _f1)
		{
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					using (var context = new OrganizationServiceContext(proxy))
					{
						var _Phone =
												(from Phones in context.CreateQuery<Lead>()
												 where Phones.Id == _id
												 select Phones).First();

						_Phone.Telephone1 = _t1;
						_Phone.Telephone2 = _t2;
						_Phone.Telephone3 = _t3;
						_Phone.MobilePhone = _mobile;
						_Phone.Fax = _f1;
						context.UpdateObject(_Phone);
						context.SaveChanges();
					}

				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "updateLeadPhones: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
		}
		/// <summary>
		/// Get a list of all leads
		/// </summary>
		/// <returns>Returns all leads sorted by last and first name.</returns>
		public List<Lead> getAllLeads()
		{
			// Returns full Lead entities ordered by last name and then first name; a failure
			// yields the empty list along with a report.
			List<Lead> contacts = new List<Lead>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Lead> ti = os.CreateQuery<Lead>().Where(c => c.Telephone1 != "23098230984230948234").OrderBy(c => c.LastName).ThenBy(c => c.FirstName);
					contacts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getAllLeads: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return contacts;
		}
		/// <summary>
		/// Get a list of accounts by partial string
		/// </summary>
		/// <param name="letter">Alphanumeric string</param>
		/// <returns>Returns a list of accounts where Name starts with the string.</returns>
		public List<Account> getAccountsBySearch(String letter)
		{
			List<Account> accounts = new List<Account>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Prefix match on Name, ordered by Name; a failure returns the empty list.
					IQueryable<Account> ti = os.CreateQuery<Account>().Where(c => c.Name.StartsWith(letter)).OrderBy(c => c.Name);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getAccountsBySearch: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		/// <summary>
		/// Get a list of accounts by single guid
		/// </summary>
		/// <param name="id">Guid</param>
		/// <returns>Returns a list of accounts where the id matches.</returns>
		public List<Account> getAccountsById(Guid id)
		{
			List<Account> accounts = new List<Account>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Primary-key match, so the result holds zero or one account.
					IQueryable<Account> ti = os.CreateQuery<Account>().Where(c => c.Id == id).OrderBy(c => c.Name);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getAccountsById: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}

		/// <summary>
		/// Get a list of accounts by exact or ending phone match
		/// </summary>
		/// <param name="tel">Phone number or its ending</param>
		/// <returns>Returns a list of accounts where phone matches Telephone1, 2 or 3.</returns>
		public List<Account> getAccountsByPhone(String tel)
		{
			List<Account> accounts = new List<Account>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Tests three account phone fields, each by equality or by ending, joined by
					// OR; Fax is not searched and the results come ordered by Name.
					IQueryable<Account> ti = os.CreateQuery<Account>().Where(c => (c.Telephone1 == tel | c.Telephone2 == tel | c.Telephone3 == tel | c.Telephone1.EndsWith(tel) | c.Telephone2.EndsWith(tel) | c.Telephone3.EndsWith(tel))).OrderBy(c => c.Name);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getAccountsByPhone: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		/// <summary>
		/// Replaces Telephone1 to Telephone3 and Fax on one account in a single save; no other
		/// field is assigned.
		/// </summary>
		public void updateAccountPhones(Guid _id, string _t1, string _t2, string _t3, String _f1)
		{
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					using (var context = new OrganizationServiceContext(proxy))
					{
						var _Phone =
												(from Phones in context.CreateQuery<Account>()
												 where Phones.Id == _id
												 select Phones).First();

						_Phone.Telephone1 = _t1;
						_Phone.Telephone2 = _t2;
						_Phone.Telephone3 = _t3;
						_Phone.Fax = _f1;
						context.UpdateObject(_Phone);
						context.SaveChanges();
					}
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "updateAccountPhones: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
		}
		public List<Account> getAccountsAll()
		{
			List<Account> accounts = new List<Account>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Account> ti = os.CreateQuery<Account>().Where(c => c.Name != "Not a real name search").OrderBy(c => c.Name);
					// Projects only Name, AccountId and Id, so callers get light Account objects;
					// getAccountsAllFields runs the same filter and order but returns full
					// entities.
					accounts = ti.Select(c => new Account() { Name = c.Name, AccountId = c.AccountId, Id = c.Id }).ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getAccountsAll: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<Account> getAccountsAllFields()
		{
			List<Account> accounts = new List<Account>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Account> ti = os.CreateQuery<Account>().Where(c => c.Name != "Not a real name search").OrderBy(c => c.Name);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getAccountAllFields: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<SystemUser> getUserById(Guid tel)
		{
			List<SystemUser> accounts = new List<SystemUser>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Matches by user id and returns zero or one SystemUser.
					IQueryable<SystemUser> ti = os.CreateQuery<SystemUser>().Where(c => c.Id == tel).OrderBy(c => c.LastName);
					accounts = ti.ToList();
				
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getUserById: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		/// <summary>
		/// Returns full SystemUser records sorted by LastName, or the empty list after a report
		/// when the query fails.
		/// </summary>
		public List<SystemUser> getUsersAll()
		{
			List<SystemUser> accounts = new List<SystemUser>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<SystemUser> ti = os.CreateQuery<SystemUser>().Where(c => c.LastName != "23098423234").OrderBy(c => c.LastName);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getUsersAll: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}

		/// <summary>
		/// Returns full Team records sorted by Name, or the empty list after a report when the
		/// query fails.
		/// </summary>
		public List<Team> getTeamAll()
		{
			List<Team> accounts = new List<Team>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Team> ti = os.CreateQuery<Team>().Where(c => c.Name != "23098423234").OrderBy(c => c.Name);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getTeamAll: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}

		public List<TeamMembership> getTeamMembersforId(Guid _tid)
		{
			List<TeamMembership> accounts = new List<TeamMembership>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Compares TeamMembership.TeamId with _tid; each returned row is one
					// membership link of that team.
					IQueryable<TeamMembership> ti = os.CreateQuery<TeamMembership>().Where(c => c.TeamId == _tid).OrderBy(c => c.TeamId);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getTeamMembersForId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<Task> getTaskById(Guid id)
		{
			List<Task> accounts = new List<Task>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Both conditions must hold, so a task with this id that is no longer Open
					// yields an empty list.
					IQueryable<Task> ti = os.CreateQuery<Task>().Where(c => c.Id == id & c.StateCode == TaskState.Open).OrderBy(c => c.ScheduledStart);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getTaskById: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<Task> getTaskByAccountId(Guid id)
		{
			List<Task> accounts = new List<Task>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Follows Account_Tasks to the related account and keeps tasks whose account
					// id matches, latest ScheduledStart first.
					IQueryable<Task> ti = os.CreateQuery<Task>().Where(c => c.Account_Tasks.AccountId == id).OrderByDescending(c => c.ScheduledStart);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getTaskByAccountId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<Task> getTaskByOpportunityId(Guid id)
		{
			List<Task> accounts = new List<Task>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Same shape as getTaskByAccountId, but it follows Opportunity_Tasks and
					// compares the related record's Id.
					IQueryable<Task> ti = os.CreateQuery<Task>().Where(c => c.Opportunity_Tasks.Id == id).OrderByDescending(c => c.ScheduledStart);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getTaskByOpportunityId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<Task> getTaskByIncidentId(Guid id)
		{
			List<Task> accounts = new List<Task>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Same shape again through Incident_Tasks, latest ScheduledStart first.
					IQueryable<Task> ti = os.CreateQuery<Task>().Where(c => c.Incident_Tasks.Id == id).OrderByDescending(c => c.ScheduledStart);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getTaskByIncidentId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<Task> getTaskByContactId(Guid id)
		{
			List<Task> accounts = new List<Task>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Follows Contact_Tasks and compares the related contact's Id with id, latest
					// ScheduledStart first.
					IQueryable<Task> ti = os.CreateQuery<Task>().Where(c => c.Contact_Tasks.Id == id).OrderByDescending(c => c.ScheduledStart);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getTaskByContactId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		/// <summary>
		/// Loads the task by id, sets it to Completed and saves it; a missing id makes First()
		/// throw, which is reported, and no change is written.
		/// </summary>
		public void updateTaskCompleted(Guid _id)
		{
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					using (var context = new OrganizationServiceContext(proxy))
					{
						var _Task =
												(from tasks in context.CreateQuery<Task>()
												 where tasks.Id == _id
												 select tasks).First();
						_Task.StateCode = TaskState.Completed;
						context.UpdateObject(_Task);
						context.SaveChanges();

					}

				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "updateTaskCompleted: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
		}

		/// <summary>
		/// Save a task to a contact
		/// </summary>
		/// <param name="_contactId">Guid of a contact in CRM</param>
		/// <param name="_Description">Description to be associated with the Task</param>
		/// <param name="_Subject">Subject to be associated with the Task (title)</param>
		/// <param name="_Due">DateTime that will be associated with ScheduledEnd</param>
		/// <param name="_Priority">Priority text; not applied to the Task</param>
		/// <returns>Returns a guid associated with new Task</returns>
		public Guid AddTaskContact(Guid _contactId, String _Description, String _Subject, DateTime _Due, String _Priority)
		{
			// Creates an Open task that regards the contact and returns its id, or returns
			// Guid.Empty when anything fails, in which case the failure is reported.
			Guid _taskId = Guid.Empty;
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					//Get WhoUser for Fromparty
					var UserId = proxy.GetCurrentUser().UserId;
					Guid _userId;
					{
						var whoAmIRequest = new WhoAmIRequest();
						_userId = ((WhoAmIResponse)proxy.Execute((whoAmIRequest))).UserId;
					}

					ActivityParty _fromParty = new ActivityParty()
					{
						PartyId = new EntityReference("systemuser", _userId)
					};
					ActivityParty _toParty = new ActivityParty()
					{
						PartyId = new EntityReference("contact", _contactId)
					};
					Console.WriteLine("Created Task.");
					// RegardingObjectId reuses the contact reference held in _toParty;
					// ScheduledStart is stamped with the local DateTime.Now at creation, while
					// ScheduledEnd takes _Due unchanged.
					Task _Task = new Task
					{
						RegardingObjectId = _toParty.PartyId, // The task regarding the Contact
						Description = _Description,
						Subject = _Subject,
						ScheduledEnd = _Due,
						ScheduledStart = DateTime.Now,
						StateCode = TaskState.Open
					};


					// Create returns the new task id, which leaves the callback through the
					// captured _taskId.
					_taskId = proxy.Create(_Task);
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "AddTaskContatGuid: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return _taskId;
		}
		/// <summary>
		/// Lists a contact's opportunities in one state, earliest EstimatedCloseDate first.
		/// </summary>
		public List<Opportunity> getOpportunityByContactId(Guid _id, OpportunityState _state)
		{
			List<Opportunity> accounts = new List<Opportunity>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					var toParty = new ActivityParty { PartyId = new EntityReference("contact", _id) };
					// The ActivityParty only carries an EntityReference to the contact, which the
					// filter compares with the opportunity's ContactId, and both conditions must
					// hold.
					IQueryable<Opportunity> ti = os.CreateQuery<Opportunity>().Where(c => c.ContactId == toParty.PartyId & c.StateCode == _state).OrderBy(c => c.EstimatedCloseDate);
					accounts = ti.ToList();

				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getOpportunityByContactId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		/// <summary>
		/// Account version: compares the opportunity's AccountId with a reference to the account
		/// and keeps only those in _state.
		/// </summary>
		public List<Opportunity> getOpportunityByAccountId(Guid _id, OpportunityState _state)
		{
			List<Opportunity> accounts = new List<Opportunity>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					var toParty = new ActivityParty { PartyId = new EntityReference("account", _id) };
					IQueryable<Opportunity> ti = os.CreateQuery<Opportunity>().Where(c => c.AccountId == toParty.PartyId & c.StateCode == _state).OrderBy(c => c.EstimatedCloseDate);
					accounts = ti.ToList();

				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getOpportunityByAccountId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		/// <summary>
		/// Same as getOpportunityByAccountId without the state filter, so opportunities in every
		/// state come back.
		/// </summary>
		public List<Opportunity> getOpportunityByAccountIdAll(Guid _id)
		{
			List<Opportunity> accounts = new List<Opportunity>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					var toParty = new ActivityParty { PartyId = new EntityReference("account", _id) };
					IQueryable<Opportunity> ti = os.CreateQuery<Opportunity>().Where(c => c.AccountId == toParty.PartyId).OrderBy(c => c.EstimatedCloseDate);
					accounts = ti.ToList();

				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getOpportunityByAccountIdAll: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}

		/// <summary>
		/// Returns quotes whose AccountId reference points at id, newest CreatedOn first.
		/// </summary>
		public List<Quote> getQuoteByAccountId(Guid id)
		{
			List<Quote> accounts = new List<Quote>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Quote> ti = os.CreateQuery<Quote>().Where(c => (c.AccountId.Id == id)).OrderByDescending(c => c.CreatedOn);
					accounts = ti.ToList();

				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getQuoteByAccountId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		/// <summary>
		/// Returns emails linked through Account_Emails to this account, most recent ActualEnd
		/// first. On success the list is returned from inside the try; the final return runs only
		/// after a caught failure and gives the empty list.
		/// </summary>
		public List<Email> getEmailByActivityId(Guid _telId)
		{
			List<Email> _lpc = new List<Email>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<Email> lpc = new List<Email>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					IQueryable<Email> ti = os.CreateQuery<Email>().Where(c => (c.Account_Emails.AccountId == _telId)).OrderByDescending(c => c.ActualEnd);
					lpc = ti.ToList();
				});
				_lpc = lpc;
				//Return records.
				return _lpc;

			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getEmailByActivityId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return _lpc;

		}
		public List<Email> getEmailByOpportunityId(Guid _telId)
		{
			List<Email> _lpc = new List<Email>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<Email> lpc = new List<Email>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Same pattern as getEmailByActivityId, but it follows Opportunity_Emails and
					// compares the related record's Id.
					IQueryable<Email> ti = os.CreateQuery<Email>().Where(c => (c.Opportunity_Emails.Id == _telId)).OrderByDescending(c => c.ActualEnd);
					lpc = ti.ToList();
				});
				_lpc = lpc;
				//Return records.
				return _lpc;

			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getEmailByOpportunityId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return _lpc;

		}
		public List<Email> getEmailByIncidentId(Guid _telId)
		{
			List<Email> _lpc = new List<Email>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<Email> lpc = new List<Email>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Follows Incident_Emails to the related case and compares its Id with _telId.
					IQueryable<Email> ti = os.CreateQuery<Email>().Where(c => (c.Incident_Emails.Id == _telId)).OrderByDescending(c => c.ActualEnd);
					lpc = ti.ToList();
				});
				_lpc = lpc;
				//Return records.
				return _lpc;

			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getEmailByIncidentId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return _lpc;

		}
		public List<Email> getEmailByContactId(Guid _telId)
		{
			List<Email> _lpc = new List<Email>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();

				List<Email> lpc = new List<Email>();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					// Follows Contact_Emails to the related contact and compares its Id with
					// _telId.
					IQueryable<Email> ti = os.CreateQuery<Email>().Where(c => (c.Contact_Emails.Id == _telId)).OrderByDescending(c => c.ActualEnd);
					lpc = ti.ToList();
				});
				_lpc = lpc;
				//Return records.
				return _lpc;

			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getEmailByContactId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return _lpc;

		}
		public List<Incident> getIncidentByAccountId(Guid _id, IncidentState _state)
		{
			List<Incident> accounts = new List<Incident>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					var toParty = new ActivityParty { PartyId = new EntityReference("account", _id) };
					// Keeps incidents whose AccountId references the account and whose state
					// equals _state, newest CreatedOn first.
					IQueryable<Incident> ti = os.CreateQuery<Incident>().Where(c => c.AccountId == toParty.PartyId & c.StateCode == _state).OrderByDescending(c => c.CreatedOn);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getIncidentByAccountId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}
		public List<Incident> getIncidentByAccountIdAll(Guid _id)
		{
			List<Incident> accounts = new List<Incident>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					var toParty = new ActivityParty { PartyId = new EntityReference("account", _id) };
					// Includes every state and orders by CreatedOn oldest first, the reverse of
					// the order used by getIncidentByAccountId.
					IQueryable<Incident> ti = os.CreateQuery<Incident>().Where(c => c.AccountId == toParty.PartyId).OrderBy(c => c.CreatedOn);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getIncidentByAccountIdAll: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}


		public List<Entitlement> getEntitlementByAccountId(Guid _id, EntitlementState _state)
		{
			List<Entitlement> accounts = new List<Entitlement>();
			try
			{
				SetConfigXML();
				ServerConnectionEx svc = new ServerConnectionEx();
				svc.DoInOrganizationServiceProxyContext(SampleCrmConfiguration, proxy =>
				{
					var UserId = proxy.GetCurrentUser().UserId;
					OrganizationServiceContext os = new OrganizationServiceContext(proxy);
					var toParty = new ActivityParty { PartyId = new EntityReference("account", _id) };
					// An entitlement is kept when either AccountId or CustomerId references the
					// account and its state equals _state; the inner parentheses make the OR apply
					// before the AND.
					IQueryable<Entitlement> ti = os.CreateQuery<Entitlement>().Where(c => (((c.AccountId == toParty.PartyId)|(c.CustomerId == toParty.PartyId)) & c.StateCode == _state)).OrderByDescending(c => c.CreatedOn);
					accounts = ti.ToList();
				});
			}
			catch (Exception ex)
			{
				StackTrace st = new StackTrace(ex, true);
				string _errMsg = "getEntitlementByAccountId: An Error was trapped in RALTAVIO CRM Library.\r\n";
				for (int i = 0; i < st.FrameCount; i++)
				{
					_errMsg = _errMsg + st.GetFrame(i).GetMethod().Name + "\r\n" + ex.Message.ToString();
					_errMsg = _errMsg + "Line: " + st.GetFrame(i).GetFileLineNumber().ToString();
					_errMsg = _errMsg + "Column: " + st.GetFrame(i).GetFileColumnNumber().ToString();
					_errMsg = _errMsg + "Method: " + st.GetFrame(i).GetMethod().Name;
				}
				report_error(_errMsg);
			}
			return accounts;
		}

		#region Helper Functions

		/// <summary>
		/// Helper methed to print an exception message and its inner exception message
		/// </summary>
		private static void WriteError(Exception ex)
		{
			StringBuilder msg = new StringBuilder(ex.Message);
			if (ex.InnerException != null)
				msg.Append(" [InnerException: ")
					.Append(ex.InnerException.Message)
					.Append("]");

			Console.Write(msg.ToString());

		}

		/// <summary>
		/// Writes msg to the console, then to the Application event log as a Warning under a fixed
		/// source name, creating that source first if it does not exist.
		/// </summary>
		public static void report_error(String msg)
		{
			try
			{
				// The console write comes first, so the message still appears when the event-log
				// steps throw.
				Console.WriteLine(msg);
				const string source = "RALTAVIO CRM Library";
				const string log = "Application";
				string message = msg;
				// Checking for and creating an event source can require administrative rights; any
				// exception from these steps is dropped by the empty catch, so reporting never
				// throws to the caller.
				if (!EventLog.SourceExists(source))
					EventLog.CreateEventSource(source, log);
				EventLog.WriteEntry(source, message, EventLogEntryType.Warning, 8675);
			}
			catch { }
		}
		#endregion
	}
}
