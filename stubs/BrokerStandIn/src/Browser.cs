// Stands in for the login form's browser step (WebView2 has no runtime here): the user signs in on
// the broker's authorize page, which redirects to the callback with oauth_token and oauth_verifier.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace BrokerStandIn
{
    public static class Browser
    {
        /// <summary>
        /// Posts the sign-in form of authUrl and returns the query of the address it redirects to
        /// (oauth_token, oauth_verifier), or null when the page answers without a redirect.
        /// </summary>
        public static NameValueCollection SignIn(string authUrl, string userName, string password)
        {
            Uri uri = new Uri(authUrl);
            string token = HttpUtility.ParseQueryString(uri.Query)["oauth_token"];
            byte[] form = Encoding.UTF8.GetBytes(string.Format("oauth_token={0}&username={1}&password={2}",
                Uri.EscapeDataString(token ?? string.Empty), Uri.EscapeDataString(userName), Uri.EscapeDataString(password)));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri.GetLeftPart(UriPartial.Path));
            request.Method = "POST";
            request.AllowAutoRedirect = false;
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = form.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(form, 0, form.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) { response = (HttpWebResponse)ex.Response; }
            using (response)
            {
                string location = response.Headers["Location"];
                return (response.StatusCode == HttpStatusCode.Found && location != null) ? HttpUtility.ParseQueryString(new Uri(location).Query) : null;
            }
        }
    }
}
