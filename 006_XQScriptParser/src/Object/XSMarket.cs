/*
 * Represents a market entry backed by an XML element. ID and Freqs read attributes of that element
 * on each access. Two markets are equal when their ID strings match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XQScriptParser;
using BrideVo.Common;

namespace XQScriptParser.Object
{
    class XSMarket : IEquatable<XSMarket>
    {
        public string ID
        {
            get
            {
                return Source.Attribute("ID").Value;
            }
        }

        public IEnumerable<XSFreq> Freqs
        {
            get
            {
                var freqsAttr = Source.Attribute("Freq");
                if (freqsAttr == null)
                {
                    // A missing Freq attribute gives null rather than an empty sequence.
                    return null;
                }

                // The attribute is parsed lazily, when the sequence is enumerated. For example,
                // "1;5" yields XSFreq 1 and 5, while a trailing ";" makes int.Parse throw
                // FormatException.
                return
                    from freq in freqsAttr.Value.Split(';')
                    select (XSFreq)int.Parse(freq);
            }
        }

        public XElement Source { get; set; }

        public XSMarket(XElement e)
        {
            Source = e;
        }

        public bool Equals(XSMarket other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            return ID.Equals(other.ID);
        }
    }
}
