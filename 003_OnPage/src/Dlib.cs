// The project's own helper library DR.Dlib: this file holds the members that the paging window
// and the main program (002, which references this part) call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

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

        /// <summary>The UTF-8 bytes of text in Base64.</summary>
        public static string base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string GetFileContents(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>The body of a GET of url; a failed request throws.</summary>
        public static string GetPageContent(string url)
        {
            using (WebClient client = new WebClient())
                return client.DownloadString(url);
        }

        /// <summary>Seconds as hh:mm:ss.</summary>
        public static string timestringconv(int seconds)
        {
            return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss");
        }
    }
}
