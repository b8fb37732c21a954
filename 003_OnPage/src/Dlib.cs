// The project's own helper library DR.Dlib is not in the first commit; this holds the one member the paging window calls.
using System.Collections.Generic;

namespace DR
{
    public static class Dlib
    {
        /// <summary>
        /// Every text that stands between start and end in source, in order; empty when there is none.
        /// </summary>
        public static string[] GetStringInBetween(string start, string end, string source)
        {
            List<string> found = new List<string>();
            int from = source.IndexOf(start);
            while (from >= 0)
            {
                from += start.Length;
                int to = source.IndexOf(end, from);
                if (to < 0)
                    break;
                found.Add(source.Substring(from, to - from));
                from = source.IndexOf(start, to + end.Length);
            }
            return found.ToArray();
        }
    }
}
