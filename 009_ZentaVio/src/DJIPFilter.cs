/*
 * Data holder for an Id, an IsPrivate flag and a list of IP strings.
 */
using System.Collections.Generic;

namespace ZentaVio
{
    public class DJIPFilter
    {
        public string Id = string.Empty;
        public int IsPrivate;
        public List<string> IPs = new List<string>();
    }
}
