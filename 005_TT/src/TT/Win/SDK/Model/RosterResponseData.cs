/*
 * Shapes a roster response: a status, a list of roster entries and an error.
 */
using System.Collections.Generic;

namespace TT.Win.SDK.Model
{
    public class RosterResponseData
    {
        public string status { get; set; }

        public List<RosterData> reply { get; set; }

        public ErrorData error { get; set; }
    }
}
