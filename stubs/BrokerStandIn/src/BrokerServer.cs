// Stand-in for the broker's REST and WebSocket server: a small HTTP/1.1 server on 127.0.0.1 that
// checks each request's OAuth 1.0a HMAC-SHA256 signature and answers the paths the agent calls
// from the in-memory BrokerAccount. The WebSocket asks for the session, then streams subscribed
// market data and heartbeats.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace BrokerStandIn
{
    public class BrokerServer
    {
        public const string ApiPrefix = "/v1/api";

        private readonly object m_lock = new object();
        private TcpListener m_listener;
        private volatile bool m_running;

        public BrokerAccount Account { get; private set; }
        public int Port { get; private set; }
        public TextWriter Log { get; set; }
        /// <summary>Requests refused for their signature or token, in order.</summary>
        public List<string> Refusals { get; private set; }

        public BrokerServer(BrokerAccount account)
        {
            Account = account;
            Refusals = new List<string>();
        }

        public void Start(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            m_running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "BrokerStandIn" }.Start();
        }

        public void Stop()
        {
            m_running = false;
            m_listener.Stop();
        }

        private void AcceptLoop()
        {
            while (m_running)
            {
                TcpClient client;
                try { client = m_listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Trace(string text)
        {
            TextWriter log = Log;
            if (log != null) { lock (log) { log.WriteLine(text); } }
        }

        #region HTTP

        private class Request
        {
            public string Method;
            public string Path;
            public Dictionary<string, string> Query = new Dictionary<string, string>();
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string Body = string.Empty;
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    Request request = ReadRequest(stream);
                    if (request == null) { return; }
                    string upgrade;
                    if (request.Headers.TryGetValue("Upgrade", out upgrade) && upgrade.Equals("websocket", StringComparison.OrdinalIgnoreCase))
                    {
                        ServeWebSocket(stream, request);
                        return;
                    }
                    int status;
                    string contentType = "application/json";
                    string location = null;
                    string body = Route(request, out status, ref contentType, ref location);
                    Trace(string.Format("{0} {1} -> {2}", request.Method, request.Path, status));
                    WriteResponse(stream, status, contentType, location, body);
                }
                catch (IOException) { }
                catch (Exception ex) { Trace("error: " + ex); }
            }
        }

        private static string ReadLine(Stream stream)
        {
            List<byte> line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                if (b == '\n') { break; }
                if (b != '\r') { line.Add((byte)b); }
            }
            return (b < 0 && line.Count == 0) ? null : Encoding.UTF8.GetString(line.ToArray());
        }

        private static Request ReadRequest(Stream stream)
        {
            string first = ReadLine(stream);
            if (string.IsNullOrEmpty(first)) { return null; }
            string[] parts = first.Split(' ');
            Request request = new Request { Method = parts[0] };
            string target = parts.Length > 1 ? parts[1] : "/";
            int q = target.IndexOf('?');
            request.Path = q >= 0 ? target.Substring(0, q) : target;
            if (q >= 0) { request.Query = ParseForm(target.Substring(q + 1)); }
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) { request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim(); }
            }
            string lengthText;
            int length;
            // Only a Content-Length body is read. A chunked request body, which HTTP/1.1 allows,
            // is left unread, and Body stays empty.
            if (request.Headers.TryGetValue("Content-Length", out lengthText) && int.TryParse(lengthText, out length) && length > 0)
            {
                byte[] body = new byte[length];
                int read = 0;
                while (read < length)
                {
                    int n = stream.Read(body, read, length - read);
                    if (n <= 0) { break; }
                    read += n;
                }
                request.Body = Encoding.UTF8.GetString(body, 0, read);
            }
            return request;
        }

        private static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString((eq >= 0 ? pair.Substring(0, eq) : pair).Replace('+', ' '));
                values[key] = eq >= 0 ? Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' ')) : string.Empty;
            }
            return values;
        }

        private static void WriteResponse(Stream stream, int status, string contentType, string location, string body)
        {
            byte[] payload = Encoding.UTF8.GetBytes(body ?? string.Empty);
            StringBuilder head = new StringBuilder();
            head.AppendFormat("HTTP/1.1 {0} {1}\r\n", status, status == 200 ? "OK" : status == 302 ? "Found" : status == 401 ? "Unauthorized" : status == 404 ? "Not Found" : "Bad Request");
            head.AppendFormat("Content-Type: {0}; charset=utf-8\r\n", contentType);
            head.AppendFormat("Content-Length: {0}\r\n", payload.Length);
            if (location != null) { head.AppendFormat("Location: {0}\r\n", location); }
            // Every reply closes the connection after a single request, whereas plain HTTP/1.1
            // keeps a connection open by default for further requests.
            head.Append("Connection: close\r\n\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        #endregion

        #region OAuth

        private static Dictionary<string, string> ParseAuthorization(Request request)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string header;
            if (!request.Headers.TryGetValue("Authorization", out header) || !header.StartsWith("OAuth ")) { return values; }
            foreach (string part in header.Substring(6).Split(','))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) { continue; }
                values[part.Substring(0, eq).Trim()] = Uri.UnescapeDataString(part.Substring(eq + 1).Trim().Trim('"'));
            }
            return values;
        }

        /// <summary>OAuth 1.0a HMAC-SHA256 over METHOD, the URL the client asked for and the sorted parameters.</summary>
        public static string Signature(string method, string url, IEnumerable<KeyValuePair<string, string>> parameters, string key)
        {
            // Form-encoded body parameters are left out of the base string here. OAuth 1.0a (RFC
            // 5849) includes them when the body is application/x-www-form-urlencoded.
            List<string> pairs = parameters.Where(p => p.Key != "oauth_signature" && p.Key != "realm")
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)).ToList();
            pairs.Sort(string.CompareOrdinal);
            string baseString = method.ToUpperInvariant() + "&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(string.Join("&", pairs));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)));
            }
        }

        /// <summary>True when the consumer key is known, the timestamp is recent and the signature matches key.</summary>
        private bool Verify(Request request, Dictionary<string, string> oauth, string key)
        {
            string consumerKey, signature, timestamp;
            oauth.TryGetValue("oauth_consumer_key", out consumerKey);
            oauth.TryGetValue("oauth_signature", out signature);
            oauth.TryGetValue("oauth_timestamp", out timestamp);
            long ts;
            string reason = null;
            if (consumerKey != Account.ConsumerKey) { reason = "unknown consumer"; }
            else if (!long.TryParse(timestamp, out ts) || Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - ts) > 300) { reason = "stale timestamp"; }
            else
            {
                string host;
                request.Headers.TryGetValue("Host", out host);
                // The Host header is used as sent. RFC 5849 lowercases scheme and host and drops a
                // default port before signing, so a client following it signs "LOCALHOST:80"
                // differently.
                string url = "http://" + host + request.Path;
                string expected = Signature(request.Method, url, request.Query.Concat(oauth), key);
                if (expected != signature) { reason = "invalid signature"; }
            }
            if (reason != null)
            {
                lock (m_lock) { Refusals.Add(request.Path + ": " + reason); }
                Trace("refused " + request.Path + ": " + reason);
            }
            return reason == null;
        }

        #endregion

        private string Route(Request request, out int status, ref string contentType, ref string location)
        {
            status = 200;
            string path = request.Path;
            if (path == "/authorize")
            {
                contentType = "text/html";
                return Authorize(request, out status, ref location);
            }
            if (path == "/callback")
            {
                contentType = "text/html";
                return "<html><body>Signed in.</body></html>";
            }
            if (!path.StartsWith(ApiPrefix))
            {
                status = 404;
                return "{\"error\":\"not found\"}";
            }
            path = path.Substring(ApiPrefix.Length);
            Dictionary<string, string> oauth = ParseAuthorization(request);
            lock (m_lock)
            {
                switch (path)
                {
                    case "/oauth/request_token": return RequestToken(request, oauth, out status);
                    case "/oauth/access_token": return AccessToken(request, oauth, out status);
                    case "/oauth/live_session_token": return LiveSessionToken(request, oauth, out status);
                }
                string accessToken;
                oauth.TryGetValue("oauth_token", out accessToken);
                Session session = Account.FindByAccessToken(accessToken);
                if (session == null || session.LiveSessionToken == null || !Verify(request, oauth, session.LiveSessionToken))
                {
                    if (session == null) { Refusals.Add(request.Path + ": unknown token"); }
                    status = 401;
                    return "{\"error\":\"not authorized\"}";
                }
                if (DateTime.UtcNow > session.LiveSessionExpiresUtc)
                {
                    Refusals.Add(request.Path + ": live session token expired");
                    status = 401;
                    return "{\"error\":\"live session token expired\"}";
                }
                return Api(request, path, session, out status);
            }
        }

        private string Authorize(Request request, out int status, ref string location)
        {
            status = 200;
            Dictionary<string, string> form = request.Method == "POST" ? ParseForm(request.Body) : request.Query;
            string token;
            form.TryGetValue("oauth_token", out token);
            lock (m_lock)
            {
                string[] pending;
                if (token == null || !Account.RequestTokens.TryGetValue(token, out pending))
                {
                    status = 400;
                    return "<html><body>Unknown request token.</body></html>";
                }
                string user, password;
                form.TryGetValue("username", out user);
                form.TryGetValue("password", out password);
                if (request.Method == "POST" && user == Account.UserName && password == Account.Password)
                {
                    pending[2] = BrokerAccount.NewToken(12);
                    string callback = pending[1];
                    status = 302;
                    location = string.Format("{0}{1}oauth_token={2}&oauth_verifier={3}", callback, callback.Contains("?") ? "&" : "?", Uri.EscapeDataString(token), Uri.EscapeDataString(pending[2]));
                    return string.Empty;
                }
                string error = request.Method == "POST" ? "<p>Wrong user name or password.</p>" : string.Empty;
                return "<html><body>" + error + "<form method='post' action='/authorize'>" +
                    "<input type='hidden' name='oauth_token' value='" + WebUtility.HtmlEncode(token) + "'/>" +
                    "<input name='username'/><input name='password' type='password'/><input type='submit'/></form></body></html>";
            }
        }

        private string RequestToken(Request request, Dictionary<string, string> oauth, out int status)
        {
            if (!Verify(request, oauth, Account.ConsumerSecret + "&"))
            {
                status = 401;
                return "{\"error\":\"invalid consumer\"}";
            }
            status = 200;
            string token = BrokerAccount.NewToken(16);
            string secret = BrokerAccount.NewToken(16);
            string callback;
            oauth.TryGetValue("oauth_callback", out callback);
            string host;
            request.Headers.TryGetValue("Host", out host);
            if (string.IsNullOrEmpty(callback) || callback == "oob") { callback = "http://" + host + "/callback"; }
            Account.RequestTokens[token] = new[] { secret, callback, null };
            return new JObject { ["oauth_token"] = token, ["oauth_token_secret"] = secret, ["oauth_callback_confirmed"] = true }.ToString();
        }

        private string AccessToken(Request request, Dictionary<string, string> oauth, out int status)
        {
            string token, verifier;
            string[] pending;
            oauth.TryGetValue("oauth_token", out token);
            oauth.TryGetValue("oauth_verifier", out verifier);
            if (token == null || !Account.RequestTokens.TryGetValue(token, out pending) || pending[2] == null || pending[2] != verifier)
            {
                Refusals.Add(request.Path + ": bad verifier");
                status = 401;
                return "{\"error\":\"bad verifier\"}";
            }
            if (!Verify(request, oauth, Account.ConsumerSecret + "&" + pending[0]))
            {
                status = 401;
                return "{\"error\":\"invalid signature\"}";
            }
            Account.RequestTokens.Remove(token);
            Session session = new Session { AccessToken = BrokerAccount.NewToken(16), AccessTokenSecret = BrokerAccount.NewToken(24), SelectedAccount = Account.Accounts[0] };
            Account.Sessions[session.AccessToken] = session;
            status = 200;
            return new JObject { ["oauth_token"] = session.AccessToken, ["oauth_token_secret"] = session.AccessTokenSecret, ["is_paper"] = Account.IsPaper }.ToString();
        }

        private string LiveSessionToken(Request request, Dictionary<string, string> oauth, out int status)
        {
            string token;
            oauth.TryGetValue("oauth_token", out token);
            Session session = Account.FindByAccessToken(token);
            if (session == null || !Verify(request, oauth, Account.ConsumerSecret + "&" + session.AccessTokenSecret))
            {
                if (session == null) { Refusals.Add(request.Path + ": unknown token"); }
                status = 401;
                return "{\"error\":\"invalid signature\"}";
            }
            session.LiveSessionToken = BrokerAccount.NewToken(32);
            session.LiveSessionExpiresUtc = DateTime.UtcNow.Add(Account.LiveSessionLifetime);
            session.SessionId = BrokerAccount.NewToken(16);
            session.Authenticated = false;
            status = 200;
            return new JObject
            {
                ["live_session_token"] = session.LiveSessionToken,
                ["live_session_token_expiration"] = new DateTimeOffset(session.LiveSessionExpiresUtc).ToUnixTimeMilliseconds(),
            }.ToString();
        }

        #region API

        private static string D(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private string Api(Request request, string path, Session session, out int status)
        {
            status = 200;
            string[] seg = path.Trim('/').Split('/');
            switch (path)
            {
                case "/iserver/auth/ssodh/init":
                    session.Authenticated = true;
                    return new JObject { ["authenticated"] = true, ["connected"] = true, ["competing"] = false }.ToString();
                case "/tickle":
                    return new JObject
                    {
                        ["session"] = session.SessionId,
                        ["iserver"] = new JObject { ["authStatus"] = new JObject { ["authenticated"] = session.Authenticated, ["connected"] = true } },
                    }.ToString();
                case "/logout":
                    Account.Sessions.Remove(session.AccessToken);
                    return "{\"status\":true}";
                case "/iserver/accounts":
                    return new JObject { ["accounts"] = new JArray(Account.Accounts.Concat(new[] { "All" })), ["selectedAccount"] = session.SelectedAccount, ["isPaper"] = Account.IsPaper }.ToString();
                case "/iserver/account/subscriptions":
                    return new JObject { ["subscriptions"] = new JArray(Account.Subscriptions) }.ToString();
                case "/portfolio/accounts":
                case "/portfolio/subaccounts":
                    return new JArray(Account.Accounts.Select(a => new JObject { ["id"] = a, ["accountId"] = a, ["type"] = "INDIVIDUAL", ["currency"] = "USD" })).ToString();
                case "/iserver/account":
                    {
                        string aid = (string)JObject.Parse(request.Body)["acctId"];
                        if (!Account.Accounts.Contains(aid)) { status = 400; return "{\"error\":\"unknown account\"}"; }
                        session.SelectedAccount = aid;
                        return new JObject { ["set"] = true, ["acctId"] = aid }.ToString();
                    }
                case "/iserver/account/trades":
                    return new JArray(Account.Trades.Where(t => t.Account == session.SelectedAccount).Select(TradeJson)).ToString();
                case "/trsrv/secdef":
                    return new JObject { ["secdef"] = new JArray(Conids(request).Select(c => ContractJson(c))) }.ToString();
                case "/iserver/secdef/search":
                    {
                        string symbol = Get(request, "symbol").ToUpperInvariant();
                        string secType = Get(request, "secType");
                        return new JArray(Account.Contracts.Values.Where(c => c.Symbol.StartsWith(symbol) && (secType == string.Empty || c.SecType == secType))
                            .Select(c => new JObject { ["conid"] = c.ConId, ["symbol"] = c.Symbol, ["companyName"] = c.Name, ["secType"] = c.SecType })).ToString();
                    }
                case "/iserver/secdef/info":
                    {
                        string issuer = Get(request, "issuerId");
                        return new JArray(Account.Contracts.Values.Where(c => c.IssuerId == issuer).Select(c => ContractJson(c))).ToString();
                    }
                case "/iserver/marketdata/snapshot":
                case "/md/snapshot":
                    {
                        string fields = Get(request, path == "/md/snapshot" ? "columns" : "fields");
                        return new JArray(Conids(request).Select(c => Quote(c, fields.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), 0))).ToString();
                    }
                case "/iserver/marketdata/history":
                    return History(request, out status);
                case "/iserver/marketdata/unsubscribe":
                    {
                        long conid = (long)JObject.Parse(request.Body)["conid"];
                        if (!Account.Contracts.ContainsKey(conid)) { status = 400; return "{\"error\":\"unknown conid\"}"; }
                        return "{\"success\":true}";
                    }
                case "/iserver/marketdata/unsubscribeall":
                    return "{\"unsubscribed\":true}";
            }
            if (seg.Length == 4 && seg[0] == "iserver" && seg[1] == "contract" && seg[3] == "info-and-rules")
            {
                Contract c;
                if (!Account.Contracts.TryGetValue(long.Parse(seg[2]), out c)) { status = 400; return "{\"error\":\"unknown conid\"}"; }
                return new JObject { ["conid"] = c.ConId, ["symbol"] = c.Symbol, ["increment"] = c.Increment, ["isBuy"] = Get(request, "isBuy") == "true" }.ToString();
            }
            if (seg.Length == 4 && seg[0] == "portfolio" && (seg[2] == "positions" || seg[2] == "position"))
            {
                const int pageSize = 100;
                IEnumerable<Position> positions = Account.Positions.Where(p => p.Account == seg[1]);
                positions = (seg[2] == "position") ? positions.Where(p => p.ConId.ToString() == seg[3]) : positions.Skip(int.Parse(seg[3]) * pageSize).Take(pageSize);
                return new JArray(positions.Select(p => PositionJson(p, pageSize))).ToString();
            }
            status = 404;
            return "{\"error\":\"not found\"}";
        }

        private static string Get(Request request, string name)
        {
            string value;
            return request.Query.TryGetValue(name, out value) ? value : string.Empty;
        }

        private IEnumerable<Contract> Conids(Request request)
        {
            foreach (string id in Get(request, "conids").Split(','))
            {
                long conid;
                Contract c;
                if (long.TryParse(id, out conid) && Account.Contracts.TryGetValue(conid, out c)) { yield return c; }
            }
        }

        private JObject TradeJson(Trade t)
        {
            Contract c = Account.Contracts[t.ConId];
            return new JObject
            {
                ["account"] = t.Account, ["conid"] = t.ConId, ["symbol"] = c.Symbol, ["company_name"] = c.Name, ["sec_type"] = c.SecType,
                ["exchange"] = c.Exchange, ["currency"] = c.Currency, ["side"] = t.Side, ["size"] = D(t.Size), ["price"] = D(t.Price),
                ["commission"] = D(t.Commission), ["net_amount"] = D(t.Size * t.Price),
                ["trade_time"] = t.TimeUtc.ToString("yyyyMMdd-HH:mm:ss", CultureInfo.InvariantCulture),
            };
        }

        private JObject PositionJson(Position p, int pageSize)
        {
            Contract c = Account.Contracts[p.ConId];
            return new JObject
            {
                ["acctId"] = p.Account, ["conid"] = p.ConId, ["contractDesc"] = c.Symbol, ["name"] = c.Name, ["assetClass"] = c.SecType,
                ["listingExchange"] = c.Exchange, ["currency"] = c.Currency, ["position"] = p.Quantity, ["avgPrice"] = p.AvgPrice,
                ["mktPrice"] = c.Price, ["mktValue"] = p.Quantity * c.Price, ["unrealizedPnl"] = p.Quantity * (c.Price - p.AvgPrice), ["pageSize"] = pageSize,
            };
        }

        private static JObject ContractJson(Contract c)
        {
            JObject json = new JObject
            {
                ["conid"] = c.ConId, ["name"] = c.Symbol, ["fullName"] = c.Name, ["currency"] = c.Currency,
                ["assetClass"] = c.SecType, ["listingExchange"] = c.Exchange, ["issuerId"] = c.IssuerId,
            };
            if (c.SecType == "BOND")
            {
                json["bondName"] = c.Name;
                json["bond"] = new JObject { ["principalValue"] = 1000, ["si"] = new JArray(new JObject { ["is"] = "ISIN", ["id"] = "US91282CJJ18" }), ["bondContract"] = new JArray(new JObject { ["hb"] = new JArray(new JObject { ["mt"] = 1 }) }) };
            }
            return json;
        }

        /// <summary>Field 31 last, 84 bid, 86 ask, 55 symbol; the price moves one increment per tick.</summary>
        private static JObject Quote(Contract c, string[] fields, int tick)
        {
            decimal last = c.Price + c.Increment * (tick % 5);
            JObject json = new JObject { ["conid"] = c.ConId, ["conidEx"] = c.ConId.ToString() };
            foreach (string field in fields)
            {
                switch (field)
                {
                    case "31": json["31"] = D(last); break;
                    case "84": json["84"] = D(last - c.Increment); break;
                    case "86": json["86"] = D(last + c.Increment); break;
                    case "55": json["55"] = c.Symbol; break;
                }
            }
            return json;
        }

        /// <summary>Daily bars ending today, "period" like "5d" (bars only for days before today are closes of the stored price).</summary>
        private string History(Request request, out int status)
        {
            status = 200;
            long conid;
            Contract c;
            if (!long.TryParse(Get(request, "conid"), out conid) || !Account.Contracts.TryGetValue(conid, out c)) { status = 400; return "{\"error\":\"unknown conid\"}"; }
            int days;
            if (!int.TryParse(new string(Get(request, "period").TakeWhile(char.IsDigit).ToArray()), out days) || days <= 0) { days = 1; }
            JArray data = new JArray();
            for (int i = days - 1; i >= 0; i--)
            {
                decimal close = c.Price - c.Increment * i;
                data.Add(new JObject
                {
                    ["t"] = new DateTimeOffset(DateTime.UtcNow.Date.AddDays(-i)).ToUnixTimeMilliseconds(),
                    ["o"] = close - c.Increment, ["h"] = close + c.Increment, ["l"] = close - 2 * c.Increment, ["c"] = close, ["v"] = 1000 + 10 * i,
                });
            }
            return new JObject { ["symbol"] = c.Symbol, ["data"] = data }.ToString();
        }

        #endregion

        #region WebSocket

        private void ServeWebSocket(NetworkStream stream, Request request)
        {
            string key = request.Headers["Sec-WebSocket-Key"];
            string accept;
            using (SHA1 sha = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(head, 0, head.Length);
            Trace("websocket open");

            object writeLock = new object();
            Dictionary<long, string[]> topics = new Dictionary<long, string[]>();
            Session session = null;
            bool open = true;
            Action<string> send = text => { lock (writeLock) { WriteFrame(stream, text); } };
            send("{\"message\":\"waiting for session\"}");

            Thread pusher = new Thread(() =>
            {
                int tick = 0;
                while (open && m_running)
                {
                    Thread.Sleep(500);
                    tick++;
                    try
                    {
                        if (tick % 4 == 0) { send("{\"topic\":\"system\",\"hb\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "}"); }
                        KeyValuePair<long, string[]>[] current;
                        lock (topics) { current = topics.ToArray(); }
                        foreach (KeyValuePair<long, string[]> topic in current)
                        {
                            JObject quote = Quote(Account.Contracts[topic.Key], topic.Value, tick);
                            quote["topic"] = "smd+" + topic.Key;
                            send(quote.ToString(Newtonsoft.Json.Formatting.None));
                        }
                    }
                    catch (Exception) { open = false; }
                }
            }) { IsBackground = true };
            pusher.Start();

            try
            {
                string text;
                while ((text = ReadFrame(stream)) != null)
                {
                    Trace("websocket recv " + text);
                    if (session == null)
                    {
                        JObject auth = null;
                        try { auth = JObject.Parse(text); } catch (Exception) { }
                        lock (m_lock) { session = Account.FindBySessionId(auth == null ? null : (string)auth["session"]); }
                        send(new JObject { ["topic"] = "sts", ["args"] = new JObject { ["authenticated"] = session != null } }.ToString(Newtonsoft.Json.Formatting.None));
                        if (session == null) { lock (m_lock) { Refusals.Add("/ws: unknown session"); } break; }
                        continue;
                    }
                    // "smd+CONID+{"fields":[...]}" subscribes, "umd+CONID+{}" unsubscribes
                    string[] parts = text.Split(new[] { '+' }, 3);
                    long conid;
                    if (parts.Length >= 2 && long.TryParse(parts[1], out conid) && Account.Contracts.ContainsKey(conid))
                    {
                        if (parts[0] == "smd")
                        {
                            string[] fields = new[] { "31", "84", "86" };
                            try { fields = JObject.Parse(parts.Length > 2 ? parts[2] : "{}")["fields"]?.ToObject<string[]>() ?? fields; } catch (Exception) { }
                            lock (topics) { topics[conid] = fields; }
                        }
                        else if (parts[0] == "umd")
                        {
                            lock (topics) { topics.Remove(conid); }
                        }
                    }
                }
            }
            catch (IOException) { }
            open = false;
            Trace("websocket closed");
        }

        private static string ReadFrame(Stream stream)
        {
            StringBuilder message = new StringBuilder();
            while (true)
            {
                int b0 = stream.ReadByte(), b1 = stream.ReadByte();
                if (b0 < 0 || b1 < 0) { return null; }
                int opcode = b0 & 0x0F;
                long length = b1 & 0x7F;
                if (length == 126) { length = (stream.ReadByte() << 8) | stream.ReadByte(); }
                else if (length == 127) { length = 0; for (int i = 0; i < 8; i++) { length = (length << 8) | (uint)stream.ReadByte(); } }
                byte[] mask = new byte[4];
                if ((b1 & 0x80) != 0) { ReadExactly(stream, mask); }
                byte[] payload = new byte[length];
                ReadExactly(stream, payload);
                if ((b1 & 0x80) != 0) { for (int i = 0; i < payload.Length; i++) { payload[i] ^= mask[i % 4]; } }
                // A close frame ends reading without a close frame being sent back, although RFC
                // 6455 has an endpoint answer one.
                if (opcode == 8) { return null; }
                // Pings are dropped without a pong here, whereas RFC 6455 has an endpoint answer
                // each ping with a pong.
                if (opcode == 9 || opcode == 10) { continue; }
                message.Append(Encoding.UTF8.GetString(payload));
                if ((b0 & 0x80) != 0) { return message.ToString(); }
            }
        }

        private static void ReadExactly(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) { throw new IOException("closed"); }
                read += n;
            }
        }

        private static void WriteFrame(Stream stream, string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text);
            List<byte> frame = new List<byte> { 0x81 };
            if (payload.Length < 126) { frame.Add((byte)payload.Length); }
            else { frame.Add(126); frame.Add((byte)(payload.Length >> 8)); frame.Add((byte)payload.Length); }
            frame.AddRange(payload);
            stream.Write(frame.ToArray(), 0, frame.Count);
            stream.Flush();
        }

        #endregion
    }
}
