/*
 * Shapes a response made of a version and a string-to-string reply map.
 */
using System.Collections.Generic;

namespace TT.Win.SDK.Model
{
    public class MetadataResponseData
    {
        public string version { get; set; }

        public Dictionary<string, string> reply { get; set; }
    }
}
