using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ZentaVio;
using LitJson;

namespace CyreLia
{
    /// <summary>
    /// OAuth 1.0a client of the broker's REST API. Config: the agent's "OAuth" node
    /// (url, authorizeUrl, wsUrl, consumerKey, consumerSecret, realm, callback, userAgent, timeout).
    /// Token requests are signed HMAC-SHA256 with "consumerSecret&amp;tokenSecret"; API requests with
    /// the live session token. Methods return the response body, empty on any failure.
    /// </summary>
    public class TalteVelOAuth
    {
        public class TickleBundle
        {
            public bool isOk = false;
            public string session = string.Empty;
            public bool authenticated = false;
            public string response = string.Empty;
        }

        public class AccessTokenBundle
        {
            public bool isOk = false;
            public bool is_paper = false;
            public string access_token = string.Empty;
            public string access_token_secret = string.Empty;
        }

        public class LiveSessionTokenBundle
        {
            public bool isOk = false;
            public string live_session_token = string.Empty;
            public long ExpireTick = 0;
        }

        private string m_url = string.Empty;
        private string m_authorizeUrl = string.Empty;
        private string m_webSocketUrl = string.Empty;
        private string m_consumerKey = string.Empty;
        private string m_consumerSecret = string.Empty;
        private string m_realm = string.Empty;
        /// <summary>
        /// "oob" is the OAuth 1.0a out-of-band callback, used when no callback is configured.
        /// </summary>
        private string m_callback = "oob";
        private string m_userAgent = string.Empty;
        private int m_timeout = 20000;
        private Dictionary<string, string> m_requestTokenSecrets = new Dictionary<string, string>();

        public TalteVelServer Server { get; set; }
        public TalteVelAgent Agent { get; set; }

        public string WebSocketUrl { get { return m_webSocketUrl; } }
        public string UserAgent { get { return m_userAgent; } }

        public void Init()
        {
            XmlNode node = Agent.Config.ConfNode.SelectSingleNode("OAuth");
            // The trailing '/' is trimmed because every path passed to Send starts with '/'.
            m_url = FenroDex.GetDataValue(node, "url", m_url).TrimEnd('/');
            m_authorizeUrl = FenroDex.GetDataValue(node, "authorizeUrl", m_authorizeUrl);
            m_webSocketUrl = FenroDex.GetDataValue(node, "wsUrl", m_webSocketUrl);
            m_consumerKey = FenroDex.GetDataValue(node, "consumerKey", m_consumerKey);
            m_consumerSecret = FenroDex.GetDataValue(node, "consumerSecret", m_consumerSecret);
            m_realm = FenroDex.GetDataValue(node, "realm", m_realm);
            m_callback = FenroDex.GetDataValue(node, "callback", m_callback);
            m_userAgent = FenroDex.GetDataValue(node, "userAgent", m_userAgent);
            // HttpWebRequest.Timeout is in milliseconds, so the default 20000 is 20 s.
            m_timeout = FenroDex.GetDataValueInt(node, "timeout", m_timeout.ToString());

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TalteVelOAuth::Init OK (url:{0})(authorizeUrl:{1})(wsUrl:{2})", m_url, m_authorizeUrl, m_webSocketUrl);
            Server.LogInfoMessage(sb.ToString(), "oauth", 10, "agent\\" + Agent.AgentName);
        }

        #region OAuth

        public string OAuthRequestToken()
        {
            string rs = string.Empty;
            Dictionary<string, string> ps = new Dictionary<string, string>();
            ps["oauth_callback"] = m_callback;
            int status;
            // No token yet, so Send adds no oauth_token and the key is consumerSecret + "&" with
            // an empty token secret.
            string response = Send("POST", "/oauth/request_token", null, null, ps, string.Empty, m_consumerSecret + "&", out status);
            JsonData json = Parse(response);
            string token = Server.GetJsonDataString(json, "oauth_token");
            if (!string.IsNullOrEmpty(token))
            {
                lock (m_requestTokenSecrets)
                {
                    // The secret is kept under its request token so OAuthAccessToken can build the
                    // signing key. Entries are never removed here.
                    m_requestTokenSecrets[token] = Server.GetJsonDataString(json, "oauth_token_secret");
                }
                rs = token;
            }
            return rs;
        }

        public string GetOAuthAuthorizeUrl(string requestToken)
        {
            // The request token is escaped because it goes into the query string.
            return string.Format("{0}?oauth_token={1}", m_authorizeUrl, Uri.EscapeDataString(requestToken));
        }

        public AccessTokenBundle OAuthAccessToken(string oauth_token, string oauth_verifier)
        {
            AccessTokenBundle bundle = new AccessTokenBundle();
            string secret = string.Empty;
            lock (m_requestTokenSecrets)
            {
                // On a miss TryGetValue sets secret to null, and the key becomes consumerSecret +
                // "&", as for the request token step.
                m_requestTokenSecrets.TryGetValue(oauth_token, out secret);
            }
            Dictionary<string, string> ps = new Dictionary<string, string>();
            ps["oauth_verifier"] = oauth_verifier;
            int status;
            string response = Send("POST", "/oauth/access_token", null, null, ps, oauth_token, m_consumerSecret + "&" + secret, out status);
            JsonData json = Parse(response);
            bundle.access_token = Server.GetJsonDataString(json, "oauth_token");
            bundle.access_token_secret = Server.GetJsonDataString(json, "oauth_token_secret");
            bundle.is_paper = Server.GetJsonDataBool(json, "is_paper");
            // Both the token and its secret are needed to sign the live session token request.
            bundle.isOk = !string.IsNullOrEmpty(bundle.access_token) && !string.IsNullOrEmpty(bundle.access_token_secret);
            return bundle;
        }

        public LiveSessionTokenBundle OAuthLiveSessionToken(string accessToken, string accessTokenSecret)
        {
            LiveSessionTokenBundle bundle = new LiveSessionTokenBundle();
            int status;
            string response = Send("POST", "/oauth/live_session_token", null, null, null, accessToken, m_consumerSecret + "&" + accessTokenSecret, out status);
            JsonData json = Parse(response);
            bundle.live_session_token = Server.GetJsonDataString(json, "live_session_token");
            long expiration = Server.GetJsonDataLong(json, "live_session_token_expiration");
            if (expiration > 0)
            {
                // The expiration is in Unix milliseconds and is stored as local DateTime ticks. A
                // missing or zero value leaves ExpireTick at 0.
                bundle.ExpireTick = DateTimeOffset.FromUnixTimeMilliseconds(expiration).LocalDateTime.Ticks;
            }
            bundle.isOk = !string.IsNullOrEmpty(bundle.live_session_token);
            return bundle;
        }

        #endregion

        #region Session

        /// <summary>
        /// 1 authenticated, 0 answered but not authenticated, -1 no answer.
        /// </summary>
        public int SessionSSODHInit(string compete, string liveSessionToken, string accessToken)
        {
            // Any value other than the exact string "true" sends "compete":false.
            string body = string.Format("{{\"publish\":true,\"compete\":{0}}}", compete == "true" ? "true" : "false");
            string response = Api("POST", "/iserver/auth/ssodh/init", null, body, liveSessionToken, accessToken);
            if (string.IsNullOrEmpty(response))
            {
                return -1;
            }
            JsonData json = Parse(response);
            // Also 0 when the body is not valid JSON, because Parse then returns null and the bool
            // helper gives false.
            return Server.GetJsonDataBool(json, "authenticated") ? 1 : 0;
        }

        public TickleBundle SessionTickle(string liveSessionToken, string accessToken)
        {
            TickleBundle bundle = new TickleBundle();
            bundle.response = Api("POST", "/tickle", null, string.Empty, liveSessionToken, accessToken);
            JsonData json = Parse(bundle.response);
            if (json != null)
            {
                bundle.session = Server.GetJsonDataString(json, "session");
                // The chained helpers give null or false at any missing level, so a missing
                // "iserver" reads as not authenticated.
                JsonData authStatus = Server.GetJsonDataJData(Server.GetJsonDataJData(json, "iserver"), "authStatus");
                bundle.authenticated = Server.GetJsonDataBool(authStatus, "authenticated");
                // isOk depends only on a non-empty session, not on authenticated.
                bundle.isOk = !string.IsNullOrEmpty(bundle.session);
            }
            return bundle;
        }

        public bool Logout(string liveSessionToken, string accessToken)
        {
            string response = Api("POST", "/logout", null, string.Empty, liveSessionToken, accessToken);
            return !string.IsNullOrEmpty(response);
        }

        public string SessionAccounts(string liveSessionToken, string accessToken)
        {
            return Api("GET", "/iserver/accounts", null, null, liveSessionToken, accessToken);
        }

        /// <summary>
        /// "ERROR" when the broker answers with an error status.
        /// </summary>
        public string SessionSubscriptions(string liveSessionToken, string accessToken)
        {
            int status;
            string response = Send("GET", "/iserver/account/subscriptions", null, null, null, accessToken, liveSessionToken, out status);
            // Only statuses of 300 and above give "ERROR". A transport failure leaves status 0 and
            // returns the empty body.
            return (status >= 300) ? "ERROR" : response;
        }

        public string GetPortfolioAccounts(string liveSessionToken, string accessToken)
        {
            return Api("GET", "/portfolio/accounts", null, null, liveSessionToken, accessToken);
        }

        public string GetPortfolioSubAccounts(string liveSessionToken, string accessToken)
        {
            return Api("GET", "/portfolio/subaccounts", null, null, liveSessionToken, accessToken);
        }

        public int SwitchAccount(string aid, string liveSessionToken, string accessToken)
        {
            string body = string.Format("{{\"acctId\":\"{0}\"}}", aid);
            string response = Api("POST", "/iserver/account", null, body, liveSessionToken, accessToken);
            // A 2xx answer with an empty body also counts as -1.
            return string.IsNullOrEmpty(response) ? -1 : 1;
        }

        #endregion

        #region Data

        public string Trades(string liveSessionToken, string accessToken)
        {
            return Api("GET", "/iserver/account/trades", null, null, liveSessionToken, accessToken);
        }

        public string GetPosition(string aid, string conid, string liveSessionToken, string accessToken)
        {
            return Api("GET", string.Format("/portfolio/{0}/position/{1}", aid, conid), null, null, liveSessionToken, accessToken);
        }

        public string GetPositions(string aid, string pageId, string liveSessionToken, string accessToken)
        {
            return Api("GET", string.Format("/portfolio/{0}/positions/{1}", aid, pageId), null, null, liveSessionToken, accessToken);
        }

        public string ContractRuleByConId(string conid, string isBuy, string liveSessionToken, string accessToken)
        {
            return Api("GET", string.Format("/iserver/contract/{0}/info-and-rules", conid), Query("isBuy", isBuy), null, liveSessionToken, accessToken);
        }

        public string MarkDataSymbolInfoByConId(string conid, string liveSessionToken, string accessToken)
        {
            return Api("GET", "/trsrv/secdef", Query("conids", conid), null, liveSessionToken, accessToken);
        }

        public string MarkDataSymbolSearch(string symbol, string secType, string liveSessionToken, string accessToken)
        {
            return Api("GET", "/iserver/secdef/search", Query("symbol", symbol, "secType", secType), null, liveSessionToken, accessToken);
        }

        public string MarkDataSymbolInfo(string issuerId, string sectype, string liveSessionToken, string accessToken)
        {
            return Api("GET", "/iserver/secdef/info", Query("issuerId", issuerId, "sectype", sectype), null, liveSessionToken, accessToken);
        }

        public string MarkDataSnapshot(string conids, string fields, string liveSessionToken, string accessToken)
        {
            return Api("GET", "/iserver/marketdata/snapshot", Query("conids", conids, "fields", fields), null, liveSessionToken, accessToken);
        }

        public string MarkDataSnapshotBeta(string conids, string fields, string liveSessionToken, string accessToken)
        {
            return Api("GET", "/md/snapshot", Query("conids", conids, "columns", fields), null, liveSessionToken, accessToken);
        }

        public string MarkDataHistory(string conid, string exchange, string period, string bar, string outsideRth, string liveSessionToken, string accessToken)
        {
            return Api("GET", "/iserver/marketdata/history", Query("conid", conid, "exchange", exchange, "period", period, "bar", bar, "outsideRth", outsideRth), null, liveSessionToken, accessToken);
        }

        public int MarkDataCancelSingle(string conid, string liveSessionToken, string accessToken)
        {
            // conid is written as a JSON number, not a quoted string.
            string body = string.Format("{{\"conid\":{0}}}", FenroDex.GetDataValueLong(conid, "0"));
            string response = Api("POST", "/iserver/marketdata/unsubscribe", null, body, liveSessionToken, accessToken);
            return string.IsNullOrEmpty(response) ? -1 : 1;
        }

        public int MarkDataCancelAll(string liveSessionToken, string accessToken)
        {
            string response = Api("GET", "/iserver/marketdata/unsubscribeall", null, null, liveSessionToken, accessToken);
            return string.IsNullOrEmpty(response) ? -1 : 1;
        }

        #endregion

        #region Request

        private static Dictionary<string, string> Query(params string[] pairs)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            // A trailing key without a value is ignored. Pairs with a null or empty value are
            // skipped, so optional parameters are simply omitted.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                if (!string.IsNullOrEmpty(pairs[i + 1]))
                {
                    query[pairs[i]] = pairs[i + 1];
                }
            }
            return query;
        }

        private JsonData Parse(string response)
        {
            JsonData json = null;
            // An empty response gives null without logging. Only malformed JSON is logged.
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    json = JsonMapper.ToObject(response);
                }
                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("TalteVelOAuth::Parse Error (response:{0})", response);
                    FenroDex.LogException(sb, ex);
                }
            }
            return json;
        }

        /// <summary>
        /// An API request signed with the live session token; empty unless the status is 2xx.
        /// </summary>
        private string Api(string method, string path, Dictionary<string, string> query, string body, string liveSessionToken, string accessToken)
        {
            int status;
            string response = Send(method, path, query, body, null, accessToken, liveSessionToken, out status);
            // Every non-2xx result, including status 0 from a transport failure, becomes empty,
            // and callers treat empty as failure.
            return (status >= 200 && status < 300) ? response : string.Empty;
        }

        private string Send(string method, string path, Dictionary<string, string> query, string body, Dictionary<string, string> oauthExtra, string token, string signingKey, out int status)
        {
            status = 0;
            string rs = string.Empty;
            // Init trims the trailing '/' from m_url, so paths starting with '/' join with a
            // single slash.
            string url = m_url + path;
            query = query ?? new Dictionary<string, string>();

            try
            {
                Dictionary<string, string> oauth = new Dictionary<string, string>();
                oauth["oauth_consumer_key"] = m_consumerKey;
                // Each call gets a fresh nonce and timestamp, so a signed request is never reused.
                oauth["oauth_nonce"] = Guid.NewGuid().ToString("N");
                oauth["oauth_signature_method"] = "HMAC-SHA256";
                oauth["oauth_timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                oauth["oauth_version"] = "1.0";
                // Token requests pass an empty token, so oauth_token is left out of both the
                // header and the signature.
                if (!string.IsNullOrEmpty(token))
                {
                    oauth["oauth_token"] = token;
                }
                if (oauthExtra != null)
                {
                    foreach (KeyValuePair<string, string> pair in oauthExtra)
                    {
                        oauth[pair.Key] = pair.Value;
                    }
                }
                // The signature must be computed after every oauth_* value, including the extras,
                // is in the dictionary, because it covers them. It is taken over the bare url, and
                // the query pairs are passed separately so they are signed too.
                oauth["oauth_signature"] = Sign(method, url, query, oauth, signingKey);

                // The query uses the same Uri.EscapeDataString encoding as Sign, so the sent pairs
                // match the signed pairs.
                string queryString = string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)).ToArray());
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.IsNullOrEmpty(queryString) ? url : url + "?" + queryString);
                request.Method = method;
                request.Timeout = m_timeout;
                request.UserAgent = m_userAgent;
                request.Accept = "application/json";
                StringBuilder header = new StringBuilder("OAuth ");
                // realm goes in the header but Sign excludes it from the base string.
                header.AppendFormat("realm=\"{0}\"", m_realm);
                foreach (KeyValuePair<string, string> pair in oauth)
                {
                    header.AppendFormat(", {0}=\"{1}\"", pair.Key, Uri.EscapeDataString(pair.Value));
                }
                request.Headers["Authorization"] = header.ToString();

                // Only POST sends a body, and a null body goes out as zero bytes. The JSON body is
                // not part of the signature base string.
                if (method == "POST")
                {
                    byte[] buffer = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    request.ContentType = "application/json";
                    request.ContentLength = buffer.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(buffer, 0, buffer.Length);
                    }
                }

                HttpWebResponse response = null;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException wex)
                {
                    // HttpWebRequest throws for non-2xx statuses, but the exception still carries
                    // the response, so its status and body are read like a success. With no
                    // response (timeout, DNS, connection failure) the exception is rethrown to the
                    // outer catch, and status stays 0.
                    response = wex.Response as HttpWebResponse;
                    if (response == null)
                    {
                        throw;
                    }
                }

                using (response)
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    status = (int)response.StatusCode;
                    rs = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("TalteVelOAuth::Send Error ({0} {1})", method, url);
                FenroDex.LogException(sb, ex);
            }

            StringBuilder mesg = new StringBuilder();
            // Every call is logged with its full response body, including the token responses.
            mesg.AppendFormat("TalteVelOAuth::Send ({0} {1})(status:{2})(response:{3})", method, url, status, rs);
            Server.LogInfoMessage(mesg.ToString(), "oauth", 10, "agent\\" + Agent.AgentName);

            return rs;
        }

        /// <summary>
        /// OAuth 1.0a signature: HMAC-SHA256 over "METHOD&amp;url&amp;sorted parameters", base64.
        /// </summary>
        private static string Sign(string method, string url, Dictionary<string, string> query, Dictionary<string, string> oauth, string signingKey)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in query.Concat(oauth))
            {
                if (pair.Key != "oauth_signature" && pair.Key != "realm")
                {
                    pairs.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
                }
            }
            // The pairs are sorted as encoded "key=value" strings with ordinal comparison. For
            // example, "conids=1" sorts before "oauth_consumer_key=...".
            pairs.Sort(string.CompareOrdinal);

            // Base string is METHOD&enc(url)&enc(joined pairs). Joining "a=1" and "b=2" gives
            // "a%3D1%26b%3D2" as the third part.
            string baseString = string.Format("{0}&{1}&{2}", method.ToUpperInvariant(), Uri.EscapeDataString(url), Uri.EscapeDataString(string.Join("&", pairs.ToArray())));
            // A null signing key is treated as empty. For token requests the key is
            // "consumerSecret&tokenSecret", and for API requests it is the live session token.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(signingKey ?? string.Empty)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseString)));
            }
        }

        #endregion
    }
}
