/*
 * Shapes an organization response: a status, an error, and a list of organizations, each with its
 * token, member count, flags, settings and roster.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TT.Win.SDK.Model
{
    public class OrgSetting
    {
        public virtual string name { get; set; }
        /// <summary>
        /// Typed as object so a setting can hold whatever JSON value it has, not only strings.
        /// </summary>
        public virtual object value { get; set; }
        public virtual string source { get; set; }
        public virtual bool locked { get; set; }
    }

    public class OrganizationData
    {
        public virtual string token { get; set; }
        public virtual int members { get; set; }
        public virtual string name { get; set; }
        public virtual bool paid { get; set; }
        public virtual bool pending { get; set; }
        public virtual List<OrgSetting> settings { get; set; }
        public virtual Collection<RosterData> Roster { get; set; }        
    }

    public class OrganizationResponseData
    {
        public string status { get; set; }

        public List<OrganizationData> reply { get; set; }

        public ErrorData error { get; set; }
    }
}
