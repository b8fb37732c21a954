// Stand-in for the CRM SDK sample helper ServerConnection/Configuration and for the CRM server itself:
// the organization proxy it hands out keeps records in an in-memory store on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Description;
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.Query;
using Microsoft.Xrm.Sdk.Messages;

namespace Microsoft.Crm.Services.Utility
{
	public static class DeviceIdManager
	{
		public static ClientCredentials LoadOrRegisterDevice() { return new ClientCredentials(); }
	}
}

namespace Microsoft.Crm.Sdk.Samples
{
	public class ServerConnection
	{
		public class Configuration
		{
			public string ServerAddress, OrganizationName, UserPrincipalName;
			public Uri DiscoveryUri, OrganizationUri, HomeRealmUri;
			public AuthenticationProviderType EndpointType;
			public ClientCredentials Credentials, DeviceCredentials;
		}

		protected Configuration config;

		/// <summary>The records of the in-memory organization, shared by every proxy.</summary>
		public static readonly Dictionary<Guid, Entity> Store = new Dictionary<Guid, Entity>();
		/// <summary>The user WhoAmI reports.</summary>
		public static Guid CurrentUserId = Guid.NewGuid();

		public virtual Configuration GetServerConfiguration() { return config ?? new Configuration { OrganizationUri = new Uri("http://localhost/org") }; }

		public static InMemoryProxy GetOrganizationProxy(Configuration configuration) { return new InMemoryProxy(); }

		protected DiscoveryServiceProxy GetDiscoveryProxy() { return null; }

		protected OrganizationDetailCollection DiscoverOrganizations(IDiscoveryService service)
		{
			return new OrganizationDetailCollection();
		}

		protected AuthenticationProviderType RetrieveAuthenticationType(string authType)
		{
			AuthenticationProviderType t;
			return Enum.TryParse(authType, true, out t) ? t : AuthenticationProviderType.ActiveDirectory;
		}

		public class InMemoryProxy : OrganizationServiceProxy
		{
			public InMemoryProxy() : base(new LocalConfiguration(), new ClientCredentials()) { }

			Dictionary<string, Type> proxyTypes = new Dictionary<string, Type>();

			/// <summary>As the SDK's EnableProxyTypes (which needs a configuration read from a live server): records are
			/// handed out as the early-bound classes of the loaded proxy types assemblies.</summary>
			public new void EnableProxyTypes()
			{
				proxyTypes = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.IsDefined(typeof(ProxyTypesAssemblyAttribute), false))
					.SelectMany(a => a.GetTypes()).Where(t => t.IsDefined(typeof(EntityLogicalNameAttribute), false))
					.GroupBy(t => ((EntityLogicalNameAttribute)t.GetCustomAttributes(typeof(EntityLogicalNameAttribute), false)[0]).LogicalName)
					.ToDictionary(g => g.Key, g => g.First());
			}

			Entity Typed(Entity e)
			{
				Type t;
				if (!proxyTypes.TryGetValue(e.LogicalName, out t)) return e;
				var c = (Entity)Activator.CreateInstance(t);
				c.Id = e.Id;
				foreach (var a in e.Attributes) c[a.Key] = a.Value;
				return c;
			}

			/// <summary>Describes the organization service on this machine; the proxy never opens a channel to it.</summary>
			class LocalConfiguration : IServiceConfiguration<IOrganizationService>, IEndpointSwitch
			{
				public Uri AlternateEndpoint { get { return null; } }
				public Uri PrimaryEndpoint { get { return null; } }
				public bool IsPrimaryEndpoint { get { return true; } }
				public bool EndpointAutoSwitchEnabled { get; set; }
				public event EventHandler<EndpointSwitchEventArgs> EndpointSwitched { add { } remove { } }
				public event EventHandler<EndpointSwitchEventArgs> EndpointSwitchRequired { add { } remove { } }
				public bool CanSwitch(Uri currentUri) { return false; }
				public bool HandleEndpointSwitch() { return false; }
				public void SwitchEndpoint() { }
				public AuthenticationProviderType AuthenticationType { get { return AuthenticationProviderType.ActiveDirectory; } }
				public System.ServiceModel.Description.ServiceEndpoint CurrentServiceEndpoint { get; set; } =
					new System.ServiceModel.Description.ServiceEndpoint(System.ServiceModel.Description.ContractDescription.GetContract(typeof(IOrganizationService)));
				public CrossRealmIssuerEndpointCollection CrossRealmIssuerEndpoints { get { return new CrossRealmIssuerEndpointCollection(); } }
				public IssuerEndpoint CurrentIssuer { get; set; }
				public IssuerEndpointDictionary IssuerEndpoints { get { return new IssuerEndpointDictionary(); } }
				public PolicyConfiguration PolicyConfiguration { get { return null; } }
				public ServiceEndpointDictionary ServiceEndpoints { get { return new ServiceEndpointDictionary(); } }
				public SecurityTokenResponse Authenticate(ClientCredentials clientCredentials) { return null; }
				public SecurityTokenResponse Authenticate(ClientCredentials clientCredentials, SecurityTokenResponse deviceSecurityToken) { return null; }
				public SecurityTokenResponse Authenticate(System.IdentityModel.Tokens.SecurityToken securityToken) { return null; }
				public SecurityTokenResponse AuthenticateCrossRealm(ClientCredentials clientCredentials, string appliesTo, Uri crossRealmSts) { return null; }
				public SecurityTokenResponse AuthenticateCrossRealm(System.IdentityModel.Tokens.SecurityToken securityToken, string appliesTo, Uri crossRealmSts) { return null; }
				public SecurityTokenResponse AuthenticateDevice(ClientCredentials clientCredentials) { return null; }
				public System.ServiceModel.ChannelFactory<IOrganizationService> CreateChannelFactory() { throw new NotSupportedException(); }
				public System.ServiceModel.ChannelFactory<IOrganizationService> CreateChannelFactory(ClientAuthenticationType clientAuthenticationType) { throw new NotSupportedException(); }
				public System.ServiceModel.ChannelFactory<IOrganizationService> CreateChannelFactory(ClientCredentials clientCredentials) { throw new NotSupportedException(); }
				public System.ServiceModel.ChannelFactory<IOrganizationService> CreateChannelFactory(TokenServiceCredentialType endpointType) { throw new NotSupportedException(); }
				public IdentityProvider GetIdentityProvider(string userPrincipalName) { return null; }
			}

			static Entity Copy(Entity e, string name = null)
			{
				var c = new Entity(name ?? e.LogicalName) { Id = e.Id };
				foreach (var a in e.Attributes) c[a.Key] = a.Value;
				return c;
			}

			protected override Guid CreateCore(Entity entity)
			{
				var c = Copy(entity);
				if (c.Id == Guid.Empty) c.Id = Guid.NewGuid();
				c[c.LogicalName + "id"] = c.Id;
				if (!c.Contains("createdon")) c["createdon"] = DateTime.UtcNow;
				if (entity.LogicalName == "phonecall" || entity.LogicalName == "task" || entity.LogicalName == "email") c["activityid"] = c.Id;
				lock (Store) Store[c.Id] = c;
				return c.Id;
			}

			protected override Entity RetrieveCore(string entityName, Guid id, ColumnSet columnSet)
			{
				lock (Store)
					if (Store.TryGetValue(id, out var e) && e.LogicalName == entityName) return Typed(Copy(e));
				throw new InvalidOperationException(entityName + " With Id = " + id + " Does Not Exist");
			}

			protected override void UpdateCore(Entity entity)
			{
				lock (Store)
				{
					if (!Store.TryGetValue(entity.Id, out var e)) throw new InvalidOperationException(entity.LogicalName + " With Id = " + entity.Id + " Does Not Exist");
					foreach (var a in entity.Attributes) e[a.Key] = a.Value;
				}
			}

			protected override OrganizationResponse ExecuteCore(OrganizationRequest request)
			{
				if (request is WhoAmIRequest)
				{
					var r = new WhoAmIResponse();
					r.Results["UserId"] = CurrentUserId; r.Results["OrganizationId"] = Guid.Empty; r.Results["BusinessUnitId"] = Guid.Empty;
					return r;
				}
				if (request is RetrieveMultipleRequest rm) { var r = new RetrieveMultipleResponse(); r.Results["EntityCollection"] = RetrieveMultipleCore(rm.Query); return r; }
				if (request is CreateRequest cr) { var r = new CreateResponse(); r.Results["id"] = CreateCore(cr.Target); return r; }
				if (request is UpdateRequest ur) { UpdateCore(ur.Target); return new UpdateResponse(); }
				if (request is RetrieveRequest rr) { var r = new RetrieveResponse(); r.Results["Entity"] = RetrieveCore(rr.Target.LogicalName, rr.Target.Id, rr.ColumnSet); return r; }
				throw new NotSupportedException(request.RequestName);
			}

			protected override EntityCollection RetrieveMultipleCore(QueryBase query)
			{
				var q = (QueryExpression)query;
				List<Entity> rows;
				lock (Store) rows = Store.Values.Where(e => e.LogicalName == q.EntityName).Select(e => Copy(e)).ToList();
				foreach (var link in q.LinkEntities)
					rows = Join(rows, link);
				rows = rows.Where(e => Match(e, q.Criteria, null)).ToList();
				foreach (var o in q.Orders.Reverse())
					rows = (o.OrderType == OrderType.Ascending ? rows.OrderBy(e => Value(e, o.AttributeName)) : rows.OrderByDescending(e => Value(e, o.AttributeName))).ToList();
				if (q.TopCount.HasValue) rows = rows.Take(q.TopCount.Value).ToList();
				return new EntityCollection(rows.Select(Typed).ToList()) { EntityName = q.EntityName };
			}

			static List<Entity> Join(List<Entity> rows, LinkEntity link)
			{
				List<Entity> other;
				lock (Store) other = Store.Values.Where(e => e.LogicalName == link.LinkToEntityName).ToList();
				var result = new List<Entity>();
				foreach (var r in rows)
					foreach (var o in other.Where(o => Equals(Value(o, link.LinkToAttributeName), Value(r, link.LinkFromAttributeName)) && Match(o, link.LinkCriteria, null)))
					{
						var c = Copy(r);
						foreach (var a in o.Attributes) c[(link.EntityAlias ?? link.LinkToEntityName) + "." + a.Key] = new AliasedValue(o.LogicalName, a.Key, a.Value);
						result.Add(c);
					}
				return result;
			}

			static object Value(Entity e, string name)
			{
				if (!e.Attributes.TryGetValue(name, out var v)) return null;
				if (v is AliasedValue av) v = av.Value;
				if (v is EntityReference er) return er.Id;
				if (v is OptionSetValue os) return os.Value;
				return v;
			}

			static bool Match(Entity e, FilterExpression f, string alias)
			{
				if (f == null) return true;
				var results = f.Conditions.Select(c => Test(e, c)).Concat(f.Filters.Select(s => Match(e, s, alias)));
				return f.FilterOperator == LogicalOperator.And ? results.All(x => x) : !f.Conditions.Any() && !f.Filters.Any() || results.Any(x => x);
			}

			static bool Test(Entity e, ConditionExpression c)
			{
				var v = Value(e, c.EntityName == null ? c.AttributeName : c.EntityName + "." + c.AttributeName);
				var arg = c.Values.Count > 0 ? c.Values[0] : null;
				if (arg is EntityReference er) arg = er.Id;
				if (arg is OptionSetValue os) arg = os.Value;
				if (arg is Enum) arg = Convert.ToInt32(arg);
				var s = v as string; var a = arg as string;
				switch (c.Operator)
				{
					case ConditionOperator.Equal: return v != null && (s != null ? string.Equals(s, a, StringComparison.OrdinalIgnoreCase) : v.Equals(arg));
					case ConditionOperator.NotEqual: return v == null ? arg != null : !(s != null ? string.Equals(s, a, StringComparison.OrdinalIgnoreCase) : v.Equals(arg));
					case ConditionOperator.Null: return v == null;
					case ConditionOperator.NotNull: return v != null;
					case ConditionOperator.Like: return s != null && Like(s, a);
					case ConditionOperator.NotLike: return s == null || !Like(s, a);
					case ConditionOperator.BeginsWith: return s != null && s.StartsWith(a, StringComparison.OrdinalIgnoreCase);
					case ConditionOperator.EndsWith: return s != null && s.EndsWith(a, StringComparison.OrdinalIgnoreCase);
					case ConditionOperator.In: return c.Values.Any(x => Equals(x, v));
					default: throw new NotSupportedException(c.Operator.ToString());
				}
			}

			static bool Like(string s, string pattern)
			{
				var rx = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
				return System.Text.RegularExpressions.Regex.IsMatch(s, rx, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			}
		}
	}
}
