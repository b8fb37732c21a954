/*
 * Holds one page of search results together with the paging metadata for that page.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TT.Win.SDK.Model
{
    public class SearchReplyData
    {
        public virtual List<SearchResultItem> results { get; set; }
        public virtual SearchReplyMetadata metadata { get; set; }
    }
}
