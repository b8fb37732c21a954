/*
 * Holds the parameters of a directory search: a continuation token for paging, type, directory and
 * sort lists, a results format, name and profile field filters, a metadata map and a boolean
 * query.
 */
using System.Collections.Generic;

namespace TT.Win.SDK.Model
{
    public class SearchParams
    {
        public virtual string continuation { get; set; }

        public virtual IList<string> type { get; set; }

        public virtual IList<string> directory { get; set; }

        public virtual IList<string> sort { get; set; }

        public virtual string results_format { get; set; }

        public virtual string display_name { get; set; }

        public virtual string first_name { get; set; }

        public virtual string last_name { get; set; }

        public virtual string group_name { get; set; }

        public virtual string department { get; set; }

        public virtual string title { get; set; }

        public virtual string username { get; set; }

        public virtual string account_status { get; set; }

        public virtual IDictionary<string, string> metadata { get; set; }

        /// <summary>
        /// The @ lets the keyword bool serve as the property name, so the property is named "bool".
        /// </summary>
        public virtual BooleanQuery @bool { get; set; }
    }
}
