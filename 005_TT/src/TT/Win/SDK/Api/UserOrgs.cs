/*
 * Lists a user's organizations and removes a user from one through the HTTP API at
 * Global.API_Base_Url. Each async method sends one request with a Basic header from
 * Global.AUTH_Token on a per-call HttpClient. A blocking twin passes that task to SyncTask's
 * RunAsyncTaskAsSync.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TT.Win.SDK.Model;

namespace TT.Win.SDK.Api
{
	public class UserOrgs
	{
		public static List<OrganizationData> GetOrganizations(String userAddress)
		{
			return new SyncTask<List<OrganizationData>>().RunAsyncTaskAsSync(GetOrganizationsAsync(userAddress));
		}

		public static async Task<List<OrganizationData>> GetOrganizationsAsync(String userAddress)
		{
			OrganizationResponseData result = null;
			using (var client = new HttpClient(new HttpClientHandler()))
			using (var request = new HttpRequestMessage(HttpMethod.Get, Global.API_Base_Url + String.Format("user/{0}/organization", userAddress)))
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
				using (var response = await client.SendAsync(request).ConfigureAwait(false))
				{
					var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					// The reply arrives inside an envelope carrying status, error and reply, so
					// the list is only unwrapped after the status check.
					result = JsonConvert.DeserializeObject<OrganizationResponseData>(json);
				}
			}
			// ToLower makes the check case-insensitive, so "Success" also passes; any other status
			// becomes an exception carrying the error's message and type.
			if(result.status.ToLower() != "success")
			{
				throw new Exception(String.Format("Message:{0}; Type:{1}", result.error.message, result.error.type));
			}
			else
			{
				return result.reply;
			}
		}

		public static Boolean RemoveUserFromOrganization(String userAddress, String organizationToken)
		{
			return new SyncTask<Boolean>().RunAsyncTaskAsSync(RemoveUserFromOrganizationAsync(userAddress, organizationToken));
		}

		public static async Task<Boolean> RemoveUserFromOrganizationAsync(String userAddress, String organizationToken)
		{
			using (var client = new HttpClient(new HttpClientHandler()))
			using (var request = new HttpRequestMessage(HttpMethod.Delete, Global.API_Base_Url + String.Format("user/{0}/organization/{1}", userAddress, organizationToken)))
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);
				using (var response = await client.SendAsync(request).ConfigureAwait(false))
				{
					// This throws HttpRequestException on a non-2xx status, so the method never
					// returns false.
					response.EnsureSuccessStatusCode();
					return true;
				}
			}
		}
	}
}
