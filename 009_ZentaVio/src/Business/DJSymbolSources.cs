/*
 * Stores DJSymbolSource objects grouped by exchId and then by source id, so the tool services can
 * register sources and fetch them by exchange and id.
 */
using System.Collections.Generic;
using System.Text;

namespace ZentaVio.Business
{
    public class DJSymbolSources
    {
        //exchId,(id,DJSymbolSource)
        Dictionary<string, Dictionary<string, DJSymbolSource>> m_sources = new Dictionary<string, Dictionary<string, DJSymbolSource>>();

        /// <summary>
        /// Exposes the live nested dictionary, not a copy.
        /// </summary>
        public Dictionary<string, Dictionary<string, DJSymbolSource>> Source {
            get 
            {
                return m_sources;
            }
        }

        /// <summary>
        /// Returns the live inner dictionary, or a new empty one for an unknown exchange.
        /// </summary>
        public Dictionary<string, DJSymbolSource> GetSources(string exchId)
        {
            Dictionary<string, DJSymbolSource> dirids = new Dictionary<string,DJSymbolSource>();
            if (m_sources.ContainsKey(exchId))
            {
                dirids = m_sources[exchId];
            }
            return dirids;
        }

        /// <summary>
        /// Returns null when either the exchId or the id is absent.
        /// </summary>
        public DJSymbolSource GetSource(string exchId, string id)
        {
            DJSymbolSource dailyInfo = null;
            if (m_sources.ContainsKey(exchId) && m_sources[exchId].ContainsKey(id))
            {
                dailyInfo = m_sources[exchId][id];
            }
            return dailyInfo;
        }

        public void Add(string exchId, DJSymbolSource source)
        {
            if (!m_sources.ContainsKey(exchId))
            {
                m_sources[exchId] = new Dictionary<string, DJSymbolSource>();
            }
            // A source whose Id is already registered under this exchId is ignored, so the first
            // one stays.
            if (!m_sources[exchId].ContainsKey(source.Id))
            {
                m_sources[exchId][source.Id] = source;
            }
        }

        /// <summary>
        /// Writes each source's info inside one Dailys element, in dictionary enumeration order.
        /// </summary>
        public void GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<Dailys>");
            foreach (KeyValuePair<string, Dictionary<string, DJSymbolSource>> pair in m_sources)
            {
                foreach (KeyValuePair<string, DJSymbolSource> pair1 in pair.Value)
                {
                    pair1.Value.GetCommInfo(mesg, type);
                }
            }
            mesg.AppendFormat("</Dailys>");

        }
    }
}
