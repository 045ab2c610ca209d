using System.Collections;

namespace ZentaVio
{
    /// <summary>
    /// Event processor for XML messages: the head's Mesg is read by DJXmlSaxParse into the item
    /// map (attributes, TagName, cdata) next to the content body and object, then handed to
    /// ProcessEvent(head, itemMap).
    /// </summary>
    public class DJEventParseXmlProcessor : DJEventProcessor
    {
        private DJXmlSaxParse m_parse = new DJXmlSaxParse();

        public override void ProcessEvent(DJEventContent content)
        {
            Hashtable itemMap = new Hashtable();
            string mesg = content.Head.Mesg;
            if (!string.IsNullOrEmpty(mesg) && mesg.TrimStart().StartsWith("<"))
            {
                m_parse.Serialize(mesg, ref itemMap);
            }
            Hashtable contentMap = FenroDex.GetDJEventItemMap(content);
            foreach (DictionaryEntry entry in contentMap)
            {
                itemMap[entry.Key] = entry.Value;
            }
            ProcessEvent(content.Head, itemMap);
        }
    }
}
