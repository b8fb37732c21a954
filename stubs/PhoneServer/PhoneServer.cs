// Stand-in for the phone server (PBX) that the main program controls calls through: it listens on this machine,
// takes one "<BOC><COMMAND><TAG>value</TAG>..." message per connection, logs it, keeps the calls in memory and
// answers: LISTCALLS with one "CALL|channel|extension|line|callerid|name|state|privilege|linked|seconds|dnis|id|context|account"
// line per call, STARTSUPERVISEDTRANSFER with the new call's <CHANNEL>, LISTLICENSECOUNT with no licences.
// Run: PhoneServer.exe port  (then set the SocketIP/SocketPort settings to 127.0.0.1 and that port).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PhoneServer
{
    public class PbxServer : IDisposable
    {
        public class Call
        {
            public string Channel, Extension, Dial, State;
            public DateTime Started = DateTime.Now;
        }

        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private int next;
        /// <summary>Every message received, in order.</summary>
        public readonly List<string> Log = new List<string>();
        public readonly List<Call> Calls = new List<Call>();
        public int Port { get; }

        public PbxServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(() => Serve());
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    string message = new StreamReader(stream, Encoding.UTF8).ReadToEnd().Trim();
                    byte[] reply;
                    lock (Calls) reply = Encoding.UTF8.GetBytes(Answer(message));
                    stream.Write(reply, 0, reply.Length);
                }
            }
        }

        private static string Field(string message, string tag)
        {
            Match m = Regex.Match(message, "<" + tag + ">(.*?)</" + tag + ">");
            return m.Success ? m.Groups[1].Value : "";
        }

        private Call Find(string message) { return Calls.FirstOrDefault(c => c.Channel == Field(message, "CHANNEL")); }

        private Call NewCall(string ext, string dial, string state)
        {
            Call call = new Call { Channel = "SIP/" + ext + "-" + (++next).ToString("x8"), Extension = ext, Dial = dial, State = state };
            Calls.Add(call);
            return call;
        }

        private string Answer(string message)
        {
            Log.Add(message);
            Match command = Regex.Match(message, "^<BOC><([A-Z]+)>");
            Call call = Find(message);
            switch (command.Success ? command.Groups[1].Value : "")
            {
                case "LISTCALLS":
                    return string.Join("\n", Calls.Select(c => string.Join("|", "CALL", c.Channel, c.Extension, c.Extension, c.Dial, "", c.State, "", "",
                        ((int)(DateTime.Now - c.Started).TotalSeconds).ToString(), c.Dial, c.Channel, "default", "")));
                case "LISTLICENSECOUNT": return "<LICENSECOUNT>0</LICENSECOUNT>";
                case "MAKECALL": return Tag("CHANNEL", NewCall(Field(message, "EXT"), Field(message, "DIAL"), "RING").Channel);
                case "STARTSUPERVISEDTRANSFER":
                    if (call == null) return "<ERROR>no such call</ERROR>";
                    call.State = "HOLD";
                    return Tag("CHANNEL", NewCall(call.Extension, Field(message, "DIAL"), "RING").Channel);
                case "ENDSUPERVISEDTRANSFER":
                    if (call == null) return "<ERROR>no such call</ERROR>";
                    Calls.RemoveAll(c => c.Channel == Field(message, "ATTENDED"));
                    call.Extension = Field(message, "DIAL");
                    call.State = "TALK";
                    return "<OK>";
                case "ADDPARTICIPANT": NewCall(Field(message, "EXT"), Field(message, "NUM"), "CONFERENCE"); return "<OK>";
            }
            if (call == null) return "<ERROR>no such call</ERROR>";
            switch (command.Groups[1].Value)
            {
                case "ANSWERCALL": case "UNHOLDCALL": call.State = "TALK"; break;
                case "HOLDCALL": call.State = "HOLD"; break;
                case "PARKCALL": call.State = "PARKED"; break;
                case "HANGUPCALL": Calls.Remove(call); break;
                case "TRANSFERCALL": case "REDIRECTCALL": call.Extension = Field(message, "DIAL"); call.State = "RING"; break;
                default: return "<ERROR>unknown command</ERROR>";
            }
            return "<OK>";
        }

        private static string Tag(string name, string value) { return "<" + name + ">" + value + "</" + name + ">"; }

        public void Dispose() { listener.Stop(); }

        public static void Main(string[] args)
        {
            using (PbxServer server = new PbxServer(int.Parse(args[0])))
            {
                Console.WriteLine("Phone server stand-in on 127.0.0.1:" + server.Port + "; Enter stops it.");
                Console.ReadLine();
                server.Log.ForEach(Console.WriteLine);
            }
        }
    }
}
