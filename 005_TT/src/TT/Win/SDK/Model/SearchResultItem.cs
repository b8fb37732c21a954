/*
 * Holds one search hit: its type, organization_id, token and raw entity JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TT.Win.SDK.Model
{
    public class SearchResultItem
    {
        public virtual string type { get; set; }

        public virtual string organization_id { get; set; }

        public virtual string token { get; set; }

        public virtual JObject entity { get; set; }

        public T GetEntity<T>()
        {
            // The entity is turned back into text and deserialized as T; a null entity throws
            // here.
            return JsonConvert.DeserializeObject<T>(entity.ToString());
        }
    }
}
