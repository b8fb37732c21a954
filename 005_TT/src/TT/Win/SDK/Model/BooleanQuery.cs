/*
 * Holds the must and must_not term maps of a search query; both start empty, so entries can be
 * added without null checks.
 */
using System.Collections.Generic;

namespace TT.Win.SDK.Model
{
    public class BooleanQuery
    {
        public virtual IDictionary<string, string> must { get; set; }

        public virtual IDictionary<string, string> must_not { get; set; }

        public BooleanQuery()
        {
            must = new Dictionary<string, string>();
            must_not = new Dictionary<string, string>();
        }
    }
}
