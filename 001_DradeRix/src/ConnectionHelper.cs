/*
 * Turns an XML connection description into a Configuration, looks up the organization service
 * address by discovery when only a name is given, and runs caller code against an organization
 * service proxy that is disposed afterwards. Parse reads the settings, builds credentials that
 * match the endpoint type, stores the result in the shared config field and only then calls
 * GetOrganizationInfo, which reads and updates that same field. The string overload of
 * DoInOrganizationServiceProxyContext chains Parse into the static overload, which enables proxy
 * types before invoking the action. GetCurrentUser turns a WhoAmI response into a CrmUser.
 */
using Microsoft.Crm.Sdk.Messages;
using Microsoft.Crm.Sdk.Samples;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Discovery;
using Microsoft.Xrm.Sdk.WebServiceClient;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.ServiceModel.Description;
using System.Xml.Linq;

namespace DradeRix
{
	/// <summary>
	/// Holds the three identifiers returned by a WhoAmI request; the setters are internal, so only
	/// this assembly fills them.
	/// </summary>
	public class CrmUser
	{
		public System.Guid BusinessUnitId
		{
			get;
			internal set;
		}
		public System.Guid OrganizationId
		{
			get;
			internal set;
		}
		public System.Guid UserId
		{
			get;
			internal set;
		}
	}
	public static class OrganizationServiceProxyExtentions
	{
		public static CrmUser GetCurrentUser(this OrganizationServiceProxy proxy)
		{
			var response = (WhoAmIResponse)proxy.Execute(new WhoAmIRequest());

			return new CrmUser()
			{
				UserId = response.UserId,
				OrganizationId = response.OrganizationId,
				BusinessUnitId = response.BusinessUnitId,
			};
		}
	}
	public class ServerConnectionEx : ServerConnection
	{
		public Configuration Parse(string xml)
		{
			// Only the first child node of the root is read, so the settings must sit in the first
			// element inside the root, e.g. the inner element of a wrapper such as
			// <Configurations><Configuration>...</Configuration></Configurations>.
			var node = XElement.Parse(xml).Nodes().First() as XElement;

			// Create a new instance of the Configuration class.
			var serverConfig = new Configuration();

			// ServerAddress
			var xmlField = node.Element("ServerAddress");
			if (xmlField != null && !string.IsNullOrEmpty(xmlField.Value))
			{
				serverConfig.ServerAddress = xmlField.Value;
			}

			// OrganizationName
			xmlField = node.Element("OrganizationName");
			if (xmlField != null && !string.IsNullOrEmpty(xmlField.Value))
			{
				serverConfig.OrganizationName = xmlField.Value;
			}

			// DiscoveryUri
			xmlField = node.Element("DiscoveryUri");
			if (xmlField != null && !string.IsNullOrEmpty(xmlField.Value))
			{
				serverConfig.DiscoveryUri = new Uri(xmlField.Value);
			}

			// OrganizationUri
			xmlField = node.Element("OrganizationUri");
			if (xmlField != null && !string.IsNullOrEmpty(xmlField.Value))
			{
				serverConfig.OrganizationUri = new Uri(xmlField.Value);
			}

			// HomeRealmUri
			xmlField = node.Element("HomeRealmUri");
			if (xmlField != null && !string.IsNullOrEmpty(xmlField.Value))
			{
				serverConfig.HomeRealmUri = new Uri(xmlField.Value);
			}

			// EndpointType
			xmlField = node.Element("EndpointType");
			// Unlike the other settings, an EndpointType element is passed to
			// RetrieveAuthenticationType even when its text is empty.
			if (xmlField != null)
			{
				serverConfig.EndpointType = RetrieveAuthenticationType(xmlField.Value);
			}

			// Credentials
			xmlField = node.Element("Credentials");
			if (xmlField != null && xmlField.HasElements)
			{
				// Credentials are parsed after EndpointType because the endpoint type decides
				// between Windows and user-name credentials.
				serverConfig.Credentials = ParseInCredentials(node.Element("Credentials"), serverConfig.EndpointType);
			}

			// DeviceCredentials only for LiveId
			if (serverConfig.EndpointType == AuthenticationProviderType.LiveId)
			{
				serverConfig.DeviceCredentials = Microsoft.Crm.Services.Utility.DeviceIdManager.LoadOrRegisterDevice();
			}

			// UserPrincipalName (use for Intune support)
			xmlField = node.Element("UserPrincipalName");
			if (xmlField != null && !string.IsNullOrWhiteSpace(xmlField.Value))
			{
				serverConfig.UserPrincipalName = xmlField.Value;
			}
			// config must be set before GetOrganizationInfo, which reads OrganizationName from it
			// and writes the discovered OrganizationUri back; since config and serverConfig are
			// the same object, the returned value carries those changes.
			config = serverConfig;

			// An explicit OrganizationUri skips discovery entirely; without it, OrganizationName
			// is required.
			if (serverConfig.OrganizationUri == null)
			{
				if (string.IsNullOrEmpty(serverConfig.OrganizationName))
				{
					throw new ApplicationException("At least one of OrganizationUri and OrganizationName must be spesified in the xml configuration.");
				}
				GetOrganizationInfo();
			}

			return serverConfig;
		}
		public static void DoInOrganizationServiceProxyContext(Configuration configuration, Action<OrganizationServiceProxy> action)
		{
			using (var serviceProxy = GetOrganizationProxy(configuration))
			{
				// Enabling proxy types before the action lets the proxy work with early-bound
				// entity classes.
				serviceProxy.EnableProxyTypes();

				action.Invoke(serviceProxy);
			}
		}
		public void DoInOrganizationServiceProxyContext(string configXml, Action<OrganizationServiceProxy> action)
		{
			DoInOrganizationServiceProxyContext(Parse(configXml), action);
		}
		protected void GetOrganizationInfo()
		{
			using (var discoveryProxy = GetDiscoveryProxy())
			{
				if (discoveryProxy != null)
				{
					//Obtain information about the organizations that the system user belongs to.
					var orgs = (Collection<OrganizationDetail>)DiscoverOrganizations(discoveryProxy);
					if (orgs.Count == 0)
					{
						throw new ApplicationException("User does not belong to any organizations on the specified server");
					}

					// Find the specified organization in the discover info.  At that point we can get 
					// the url for the organization service.
					foreach (OrganizationDetail org in orgs)
					{
						// Matching ignores case and accepts either the unique or the friendly
						// name, and the first match wins; e.g. the name "contoso" matches a
						// FriendlyName of "Contoso", and OrganizationName is then replaced with
						// that friendly name.
						if (string.Equals(org.UniqueName, config.OrganizationName, StringComparison.OrdinalIgnoreCase) ||
							string.Equals(org.FriendlyName, config.OrganizationName, StringComparison.OrdinalIgnoreCase))
						{

							config.OrganizationUri = new Uri(org.Endpoints[EndpointType.OrganizationService]);
							config.OrganizationName = org.FriendlyName;

							// We found what we wanted, done
							return;
						}
					}

					throw new ApplicationException("Couldn't find the " + config.OrganizationName + "organization");
				}
				else
				{
					throw new ApplicationException("An invalid server name was specified.");
				}
			}
		}
		protected static ClientCredentials ParseInCredentials(XElement credentials, AuthenticationProviderType endpointType)
		{
			ClientCredentials clientCredentials = null;

			// A Credentials element without children yields null instead of an empty credentials
			// object.
			if (credentials.HasElements)
			{
				clientCredentials = new ClientCredentials();

				// For Active Directory use Windows otherwise use UserName
				switch (endpointType)
				{
					// Each of UserName, Domain and Password must be present as a child element,
					// since Value is read directly from the result of Element.
					case AuthenticationProviderType.ActiveDirectory:
						clientCredentials.Windows.ClientCredential = new NetworkCredential
						{
							UserName = credentials.Element("UserName").Value,
							Domain = credentials.Element("Domain").Value,
							Password = credentials.Element("Password").Value
						};
						break;
					case AuthenticationProviderType.Federation:
					// Endpoint types not listed here return a non-null ClientCredentials with
					// nothing filled in.
					case AuthenticationProviderType.LiveId:
					case AuthenticationProviderType.OnlineFederation:
						clientCredentials.UserName.UserName = credentials.Element("UserName").Value;
						clientCredentials.UserName.Password = credentials.Element("Password").Value;
						break;
				}
			}
			return clientCredentials;
		}
	}
}
