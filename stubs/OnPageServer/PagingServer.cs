// Stand-in for the paging service that 003_OnPage calls: a small HTTP server on this machine.
// POST {url}/authenticate (form user, password) checks the credentials it was started with and issues a token;
// POST {url}/page (JSON {token, message}) takes a page only with a token it issued, stores it and answers its id.
// Run: OnPageServer.exe port user password  (then point onpage.exe.config ServiceURL at http://127.0.0.1:port/v1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OnPageServer
{
    public class PagingServer : IDisposable
    {
        private readonly string user, password;
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> tokens = new HashSet<string>();
        /// <summary>The pages taken, in order; a page's messageId is its place here, from 1.</summary>
        public readonly List<JObject> Pages = new List<JObject>();
        public string Url { get; }

        public PagingServer(string user, string password, int port = 0)
        {
            this.user = user;
            this.password = password;
            if (port == 0)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/v1";
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch { return; }
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            var form = HttpUtility.ParseQueryString(body);
            JObject answer;
            lock (Pages)
                answer = path.EndsWith("/authenticate") ? Authenticate(form["user"], form["password"])
                       : path.EndsWith("/page") ? Page(body)
                       : new JObject { ["success"] = false, ["error"] = "unknown call " + path };
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private JObject Authenticate(string u, string p)
        {
            if (u != user || p != password)
                return new JObject { ["success"] = false, ["permissions"] = new JArray(), ["error"] = "invalid credentials" };
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return new JObject { ["success"] = true, ["token"] = token, ["permissions"] = new JArray("page") };
        }

        private JObject Page(string body)
        {
            JObject request;
            try { request = JObject.Parse(body); }
            catch (JsonException e) { return new JObject { ["success"] = false, ["error"] = "bad request: " + e.Message }; }
            if (!tokens.Contains((string)request["token"] ?? ""))
                return new JObject { ["success"] = false, ["error"] = "invalid token" };
            if (!(request["message"] is JObject message) || !(message["recipients"] is JArray recipients) || recipients.Count == 0)
                return new JObject { ["success"] = false, ["error"] = "no recipients" };
            Pages.Add(message);
            return new JObject { ["success"] = true, ["messageId"] = Pages.Count };
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using (PagingServer server = new PagingServer(args[1], args[2], int.Parse(args[0])))
            {
                Console.WriteLine("Paging service stand-in at " + server.Url + "; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
