using System;

namespace ZentaVio
{
    /// <summary>
    /// Head of an event. A struct of public fields like DJConnConfigStruct: a DJEventContent copies
    /// it, and a new content already carries an empty head whose fields can be set in place.
    /// On a socket the fields travel in the order written by FenroDex.ProcessorSocketEventSend:
    /// Kind, Mode, Type as network-order Int32, then ID, Cookie, Token1, Token2, Token3, Urgent,
    /// TTL, Filter as single bytes, then the key; Value and Mesg go in the (filtered) body.
    /// EventName is not sent: the receiver takes it from ID (FenroDex.GetHeadEventName).
    /// </summary>
    public struct DJEventHead
    {
        public int Kind;
        public int Mode;
        public int Type;

        public byte ID;
        public byte Cookie;
        public byte Token1;
        public byte Token2;
        public byte Token3;
        public byte Urgent;
        public byte TTL;
        public byte Filter;

        public string Key;
        public string Value;
        public string Mesg;

        public string EventName;

        /// <summary>
        /// DateTime ticks of the moment the event was raised; 0 leaves the waiting-time check of
        /// DJEventProcessor.CheckMaxCost off.
        /// </summary>
        public long TickBegin;
    }
}
