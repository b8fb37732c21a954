/*
 * Paging data of a search: the continuation token, total hits and first hit.
 */
namespace TT.Win.SDK.Model
{
    public class SearchReplyMetadata
    {
        public virtual string continuation { get; set; }

        public virtual int total_hits { get; set; }

        public virtual int first_hit { get; set; }
    }
}
