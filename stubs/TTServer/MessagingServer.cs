// Stand-in for the messaging service that 005_TT's SDK calls: a small HTTP server on this machine that keeps
// everything in memory. It serves the SDK's routes under Url: login, logout, events, message, message/{id},
// message/{id}/attachment/{n}, message/status, user, user/{address}, user/{address}/organization[/{token}],
// confirm_email, roster, search and metadata/{token}. Accounts and organizations are added with AddUser/AddOrganization.
// Run: TTServer.exe port user password [user password ...]  (then pass http://127.0.0.1:port/v2/ as the SDK's apiBaseUrl).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TTServer
{
    public class MessagingServer : IDisposable
    {
        private class Account
        {
            public string Password;
            public JObject User;
            public byte[] Avatar;
            public readonly BlockingCollection<string> Inbox = new BlockingCollection<string>();
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private readonly List<JObject> messages = new List<JObject>();
        private readonly Dictionary<string, List<Tuple<string, byte[]>>> attachments = new Dictionary<string, List<Tuple<string, byte[]>>>();
        private readonly List<Tuple<JObject, List<string>>> organizations = new List<Tuple<JObject, List<string>>>();
        private readonly Dictionary<string, Dictionary<string, string>> metadata = new Dictionary<string, Dictionary<string, string>>();
        public string Url { get; }

        public MessagingServer(int port = 0)
        {
            if (port == 0)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/v2/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>Adds an account that can log in; answers its token.</summary>
        public string AddUser(string username, string password, string displayName)
        {
            string token = NewToken();
            lock (sync)
                accounts.Add(new Account { Password = password, User = new JObject { ["token"] = token, ["username"] = username, ["display_name"] = displayName, ["status"] = "ACTIVE", ["emails"] = new JArray(), ["phones"] = new JArray() } });
            return token;
        }

        /// <summary>Adds an organization with the given members (user tokens); answers its token.</summary>
        public string AddOrganization(string name, params string[] memberTokens)
        {
            string token = NewToken();
            lock (sync)
                organizations.Add(Tuple.Create(new JObject { ["token"] = token, ["name"] = name, ["paid"] = false, ["pending"] = false, ["settings"] = new JArray() }, memberTokens.ToList()));
            return token;
        }

        private static string NewToken() => Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch { return; }
            try
            {
                string[] path = ctx.Request.Url.AbsolutePath.Substring(new Uri(Url).AbsolutePath.Length).Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                byte[] body;
                using (MemoryStream ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); body = ms.ToArray(); }
                if (path[0] == "login") { Reply(ctx, Login(ctx.Request.Headers["Authorization"])); return; }
                Account me;
                lock (sync) sessions.TryGetValue((ctx.Request.Headers["Authorization"] ?? "").Replace("Basic ", ""), out me);
                if (me == null) { Reply(ctx, Fail("Not authorized.", "auth"), 401); return; }
                if (path[0] == "events") { Task.Factory.StartNew(() => Listen(ctx, me), TaskCreationOptions.LongRunning); return; }
                lock (sync)
                    Route(ctx, me, ctx.Request.HttpMethod, path, body);
            }
            catch (Exception e)
            {
                Reply(ctx, Fail(e.Message, "bad_request"), 400);
            }
        }

        private void Route(HttpListenerContext ctx, Account me, string method, string[] path, byte[] body)
        {
            string route = path[0];
            if (path[0] == "user" && path.Length > 1) route += path.Length > 2 ? "/{}/organization" : "/{}";
            if (path[0] == "message" && path.Length > 1) route += path[1] == "status" ? "/status" : path.Length > 2 ? "/{}/attachment" : "/{}";
            switch (method + " " + route)
            {
                case "POST logout": sessions.Remove(ctx.Request.Headers["Authorization"].Replace("Basic ", "")); Reply(ctx, Success(null)); break;
                case "POST message": SendMessage(ctx, me, body); break;
                case "GET message/{}":
                    JObject message = messages.FirstOrDefault(m => (string)m["client_id"] == path[1] && Involves(m, me));
                    Reply(ctx, message == null ? Fail("Message not found.", "not_found") : Success(message), message == null ? 404 : 200);
                    break;
                case "GET message/{}/attachment":
                    List<Tuple<string, byte[]>> files;
                    int n = int.Parse(path[3]);
                    if (!messages.Any(m => (string)m["client_id"] == path[1] && Involves(m, me)) || !attachments.TryGetValue(path[1], out files) || n < 1 || n > files.Count)
                    { Reply(ctx, Fail("Attachment not found.", "not_found"), 404); break; }
                    ctx.Response.ContentType = files[n - 1].Item1;
                    ctx.Response.OutputStream.Write(files[n - 1].Item2, 0, files[n - 1].Item2.Length);
                    ctx.Response.Close();
                    break;
                case "POST message/status":
                    List<string> ids = JObject.Parse(Text(body))["tokens"].Values<string>().ToList();
                    foreach (JObject read in messages.Where(m => ids.Contains((string)m["client_id"]) && (string)m["recipient"] == Token(me)))
                    {
                        read["status"] = "Read";
                        Post(Find((string)read["sender"]), "solnoren:iq:message:status", new JObject { ["status"] = "Read", ["client_id"] = read["client_id"], ["account_id"] = Token(me) });
                    }
                    Reply(ctx, Success(null));
                    break;
                case "GET user/{}": Account user = Find(path[1]); Reply(ctx, user == null ? Fail("User not found.", "not_found") : Success(user.User), user == null ? 404 : 200); break;
                case "POST user": UpdateUser(ctx, me, body); break;
                case "POST confirm_email":
                    JObject confirm = JObject.Parse(Text(body));
                    JToken email = Find((string)confirm["accountToken"])?.User["emails"].FirstOrDefault(e => string.Equals((string)e["address"], (string)confirm["email"], StringComparison.OrdinalIgnoreCase));
                    if (email != null) email["verified"] = true;
                    Reply(ctx, email == null ? Fail("E-mail not found.", "not_found") : Success(null), email == null ? 404 : 200);
                    break;
                case "GET user/{}/organization":
                    Reply(ctx, Success(new JArray(organizations.Where(o => o.Item2.Contains(Token(Find(path[1])))).Select(o => { JObject org = (JObject)o.Item1.DeepClone(); org["members"] = o.Item2.Count; return org; }))));
                    break;
                case "DELETE user/{}/organization":
                    Tuple<JObject, List<string>> from = organizations.FirstOrDefault(o => (string)o.Item1["token"] == path[3]);
                    bool removed = from != null && from.Item2.Remove(Token(Find(path[1])));
                    Reply(ctx, removed ? Success(null) : Fail("Not a member.", "not_found"), removed ? 200 : 404);
                    break;
                case "GET roster":
                    Reply(ctx, Success(new JArray(messages.Where(m => Involves(m, me))
                        .GroupBy(m => (string)m[(string)m["sender"] == Token(me) ? "recipient" : "sender"])
                        .Select(g => new JObject { ["token"] = g.Key, ["organization_key"] = g.Last()["recipient_organization"], ["sort_number"] = g.Last()["sort_number"], ["messages"] = new JArray(g) })
                        .OrderByDescending(r => (int)r["sort_number"]))));
                    break;
                case "POST search": Search(ctx, JObject.Parse(Text(body))); break;
                case "GET metadata": Reply(ctx, new JObject { ["version"] = "2", ["reply"] = JObject.FromObject(Metadata(path[1])) }); break;
                case "POST metadata":
                    foreach (var pair in JObject.Parse(Text(body)).Properties())
                        Metadata(path[1])[pair.Name] = (string)pair.Value;
                    Reply(ctx, Success(null));
                    break;
                default: Reply(ctx, Fail("Unknown call " + method + " " + string.Join("/", path), "not_found"), 404); break;
            }
        }

        private JObject Login(string authorization)
        {
            string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Replace("XMPP-Simple ", ""))).Split(new[] { ':' }, 3);
            Account account;
            lock (sync)
            {
                account = accounts.FirstOrDefault(a => parts.Length == 3 && (string)a.User["username"] == parts[1] && a.Password == parts[2]);
                if (account == null)
                    return Fail("Invalid username or password.", "auth");
                string key = NewToken(), secret = Guid.NewGuid().ToString("N");
                sessions[Convert.ToBase64String(Encoding.UTF8.GetBytes(key + ":" + secret))] = account;
                return Success(new JObject { ["user"] = account.User, ["auth"] = new JObject { ["key"] = key, ["secret"] = secret }, ["pending"] = new JObject { ["messages"] = account.Inbox.Count } });
            }
        }

        // Streams the account's events, one "data:" line each; waiting events are sent first, then the end of the replay.
        private void Listen(HttpListenerContext ctx, Account me)
        {
            ctx.Response.SendChunked = true;
            ctx.Response.ContentType = "text/event-stream";
            string line = null;
            try
            {
                using (StreamWriter writer = new StreamWriter(ctx.Response.OutputStream, new UTF8Encoding(false)))
                {
                    writer.AutoFlush = true;
                    while (me.Inbox.TryTake(out line))
                        writer.WriteLine(line);
                    writer.WriteLine(Event("solnoren:iq:client_advisory", new JObject { ["advisory"] = "replay_stop" }));
                    while (true)
                        writer.WriteLine(line = me.Inbox.TryTake(out line, 250) ? line : "");
                }
            }
            // The connection is gone: an event whose write failed waits for the next listener.
            catch { if (!string.IsNullOrEmpty(line)) me.Inbox.Add(line); }
            finally { ctx.Response.Abort(); }
        }

        private static string Event(string type, JObject data) => "data:" + new JObject { ["event"] = new JObject { [type] = data } }.ToString(Formatting.None);

        private static void Post(Account to, string type, JObject data) => to?.Inbox.Add(Event(type, data));

        private void SendMessage(HttpListenerContext ctx, Account me, byte[] body)
        {
            List<Tuple<string, byte[]>> files = new List<Tuple<string, byte[]>>();
            JObject fields = Fields(ctx.Request.ContentType, body, files);
            Account to = Find((string)fields["recipient"]);
            if (to == null) { Reply(ctx, Fail("Recipient not found.", "not_found"), 404); return; }
            string id = NewToken();
            fields["client_id"] = id;
            fields["message_id"] = id;
            fields["sender"] = Token(me);
            fields["recipient"] = Token(to);
            fields["status"] = "Delivered";
            fields["sort_number"] = messages.Count + 1;
            fields["created_time"] = DateTime.UtcNow;
            fields["attachments"] = new JArray(files.Select(f => new JObject { ["mime_type"] = f.Item1 }));
            messages.Add(fields);
            attachments[id] = files;
            Post(to, "solnoren:iq:message", fields);
            ctx.Response.AddHeader("TT-X-Message-Id", id);
            Reply(ctx, Success(null));
        }

        private void UpdateUser(HttpListenerContext ctx, Account me, byte[] body)
        {
            List<Tuple<string, byte[]>> files = new List<Tuple<string, byte[]>>();
            JObject fields = Fields(ctx.Request.ContentType, body, files);
            Account account = Find((string)fields["token"]) ?? me;
            if (account != me) { Reply(ctx, Fail("Only your own account can be changed.", "forbidden"), 403); return; }
            foreach (JProperty field in fields.Properties().ToList())
            {
                if (field.Name == "password") account.Password = (string)field.Value;
                else if (field.Name == "emails" || field.Name == "phones")
                {
                    string key = field.Name == "emails" ? "address" : "phone";
                    IEnumerable<string> values = field.Value.Type == JTokenType.Array ? field.Value.Values<string>() : ((string)field.Value).Split(',');
                    account.User[field.Name] = new JArray(values.Select(v => new JObject { [key] = v, ["verified"] = account.User[field.Name].Any(o => (string)o[key] == v && (bool)o["verified"]) }));
                }
                else if (field.Name != "token" && field.Name != "avatar")
                    account.User[field.Name] = field.Name == "dnd" || field.Name == "delete_on_read" ? (JToken)bool.Parse((string)field.Value) : field.Value;
            }
            if (files.Count > 0) account.Avatar = files[0].Item2;
            ctx.Response.AddHeader("PRIDALIN-X-User-Token", Token(account));
            Reply(ctx, Success(null));
        }

        // Answers the accounts whose fields hold each given value (ignoring case); keys that are no account field are
        // looked up in the account's metadata.
        private void Search(HttpListenerContext ctx, JObject query)
        {
            string[] control = { "type", "directory", "sort", "results_format", "continuation", "bool" };
            List<JObject> results = accounts.Where(a => query.Properties().Where(q => !control.Contains(q.Name)).All(q =>
            {
                string have = a.User[q.Name == "account_status" ? "status" : q.Name] != null ? (string)a.User[q.Name == "account_status" ? "status" : q.Name] : Metadata(Token(a)).TryGetValue(q.Name, out string m) ? m : null;
                return have != null && have.IndexOf((string)q.Value, StringComparison.OrdinalIgnoreCase) >= 0;
            })).Select(a => new JObject { ["type"] = "account", ["token"] = Token(a), ["entity"] = a.User }).ToList();
            Reply(ctx, new JObject { ["reply"] = new JObject { ["results"] = new JArray(results), ["metadata"] = new JObject { ["total_hits"] = results.Count, ["first_hit"] = 0 } } });
        }

        // The fields of a JSON body, or of a multipart form whose file parts go to files.
        private static JObject Fields(string contentType, byte[] body, List<Tuple<string, byte[]>> files)
        {
            if (!contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                return JObject.Parse(Text(body));
            JObject fields = new JObject();
            string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"');
            foreach (string part in Latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None).Where(s => s.Contains("\r\n\r\n")))
            {
                int split = part.IndexOf("\r\n\r\n");
                string head = part.Substring(0, split);
                byte[] data = Latin1.GetBytes(part.Substring(split + 4, part.Length - split - 6));
                string name = head.Substring(head.IndexOf("name=") + 5).Split(';', '\r')[0].Trim('"');
                string type = head.Split('\n').Select(h => h.Trim()).FirstOrDefault(h => h.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase));
                if (name == "attachment" || name == "avatar")
                    files.Add(Tuple.Create(type?.Substring(13).Trim(), data));
                else
                    fields[name] = Encoding.UTF8.GetString(data);
            }
            return fields;
        }

        private static string Text(byte[] body) => Encoding.UTF8.GetString(body);

        private Dictionary<string, string> Metadata(string token)
        {
            if (!metadata.ContainsKey(token)) metadata[token] = new Dictionary<string, string>();
            return metadata[token];
        }

        private Account Find(string address) =>
            address == null ? null : accounts.FirstOrDefault(a => Token(a) == address || (string)a.User["username"] == address || a.User["emails"].Any(e => (string)e["address"] == address));

        private static string Token(Account a) => (string)a?.User["token"];

        private static bool Involves(JObject message, Account me) => (string)message["sender"] == Token(me) || (string)message["recipient"] == Token(me);

        private static JObject Success(JToken reply) => new JObject { ["status"] = "success", ["reply"] = reply };

        private static JObject Fail(string message, string type) => new JObject { ["status"] = "fail", ["error"] = new JObject { ["message"] = message, ["type"] = type } };

        private static void Reply(HttpListenerContext ctx, JObject answer, int status = 200)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public void Dispose() => listener.Close();

        public static void Main(string[] args)
        {
            using (MessagingServer server = new MessagingServer(int.Parse(args[0])))
            {
                for (int i = 1; i + 1 < args.Length; i += 2)
                    server.AddUser(args[i], args[i + 1], args[i]);
                Console.WriteLine("Messaging service stand-in at " + server.Url + "; Enter stops it.");
                Console.ReadLine();
            }
        }
    }
}
