/*
 * Holds a request's original and resolved address parts. CreateUrl joins Schema, two slashes, Host
 * and PathAndQuery, so Schema must already include its trailing colon.
 */
namespace ZentaVio
{
    public class DJUrlInfo
    {
        public string OrgHosts = string.Empty;
        public string OrgUrl = string.Empty;
        public string OrgHost = string.Empty;
        public string Hosts = string.Empty;
        public string Url = string.Empty;
        public string Schema = string.Empty;
        public string Host = string.Empty;
        public string PathAndQuery = string.Empty;
        public string CreateUrl()
        {
            string result = string.Empty;
            result = string.Format("{0}//{1}{2}", Schema, Host, PathAndQuery);
            return result;
        }
    }
}
