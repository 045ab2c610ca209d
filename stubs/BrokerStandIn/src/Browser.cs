// Stands in for the login form's browser step (WebView2 has no runtime here): the user signs in on
// the broker's authorize page, which redirects to the callback with oauth_token and oauth_verifier.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using TalteVelUI;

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

        /// <summary>
        /// The browser step inside the agent's login form: waits for the open TalteVelLoginForm, signs in
        /// on its page and hands the redirect to the form's NavigationCompletedCallback, as the form does
        /// when its WebView2 completes that navigation; returns once the form is closed (by the agent's
        /// step, or here on a refused sign-in, as the user would). Returns the redirect, or null.
        /// </summary>
        public static NameValueCollection SignInOnLoginForm(string userName, string password, int timeoutMs)
        {
            Application.ThreadException -= WebViewPaintError;
            Application.ThreadException += WebViewPaintError;
            TalteVelLoginForm form;
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while ((form = Application.OpenForms.OfType<TalteVelLoginForm>().FirstOrDefault(f => f.IsHandleCreated && f.IsClose == 0)) == null)
            {
                if (DateTime.Now > end) { return null; }
                Thread.Sleep(50);
            }
            NameValueCollection redirect = SignIn(form.LoginUrl, userName, password);
            form.Invoke((MethodInvoker)(() =>
            {
                if (redirect == null) { form.DJUIFormClosed(); }
                else { form.NavigationCompletedCallback(redirect.ToString(), redirect["oauth_token"], redirect["oauth_verifier"]); }
            }));
            while (form.IsClose == 0 && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            return redirect;
        }

        // The WebView2 control paints through user32, which Mono lacks: that error is dropped so the
        // form's loop runs on; any other ends the loop as Mono does without a handler.
        private static void WebViewPaintError(object sender, ThreadExceptionEventArgs e)
        {
            if (e.Exception is EntryPointNotFoundException && e.Exception.StackTrace.Contains("WebView2")) { return; }
            Console.WriteLine(e.Exception);
            Application.Exit();
        }
    }
}
