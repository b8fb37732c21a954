// Stand-in for the analytics helper the program reports screens and events to: it sends nothing and only keeps
// each call it was given, in order.
using System.Collections.Generic;

namespace BOC_GoogleAnalytics
{
    public static class GoogleApi
    {
        public static readonly List<string> Tracked = new List<string>();

        public static void TrackScreen(string screen, string application, string detail) { Track("screen", screen, application, detail); }
        public static void TrackEvent(string category, string action, string label) { Track("event", category, action, label); }
        public static void TrackPageview(string site, string page, string title) { Track("pageview", site, page, title); }

        private static void Track(string kind, string a, string b, string c) { lock (Tracked) Tracked.Add(kind + ": " + a + " | " + b + " | " + c); }
    }
}
