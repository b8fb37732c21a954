/*
 * Wraps the search reply returned by the service.
 */
using Newtonsoft.Json;

namespace TT.Win.SDK.Model
{
    public class SearchResponseData
    {
        public virtual SearchReplyData reply { get; set; }
    }
}
