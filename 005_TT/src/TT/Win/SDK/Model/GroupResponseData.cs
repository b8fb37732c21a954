using System.Linq;

namespace TT.Win.SDK.Model
{
    /// <summary>
    /// Code/data used to handle responses from requests to join / leave groups.
    /// </summary>
    public class GroupResponseData
    {
        /// <summary>
        /// Reply and error share one envelope; which one is filled depends on the status.
        /// </summary>
        public string status { get; set; }

        public GroupEventData reply { get; set; }

        public ErrorData error { get; set; }

    }
}
