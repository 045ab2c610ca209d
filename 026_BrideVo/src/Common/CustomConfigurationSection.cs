/*
 * Binds a compile-event section from .NET configuration: an enable attribute plus PreEvents and
 * PostEvents lists, each holding Event entries that carry a required Cmd and an optional Dst.
 * CompileEventSection exposes the two lists as EventsElement collections, which create
 * EventElement children while loading and key them by their Cmd text.
 */
using System.Configuration;

namespace BrideVo.Common
{
    /// <summary>
    /// 編譯前後的事件區段
    /// </summary>
    class CompileEventSection : ConfigurationSection
    {
        /// <summary>
        /// Read as raw text, not a bool, so callers decide which values count as on; the getter
        /// gives null when the value is not a string.
        /// </summary>
        [ConfigurationProperty("enable")]
        public string enable
        {
            get { return this["enable"] as string; }
            set { this["enable"] = value; }
        }

        [ConfigurationProperty("PreEvents")]
        [ConfigurationCollection(typeof(EventsElement), AddItemName = "Event")]
        public EventsElement PreEvents
        {
            get { return this["PreEvents"] as EventsElement; }
            set { this["PreEvents"] = value; }
        }

        [ConfigurationProperty("PostEvents")]
        [ConfigurationCollection(typeof(EventsElement), AddItemName = "Event")]
        public EventsElement PostEvents
        {
            get { return this["PostEvents"] as EventsElement; }
            set { this["PostEvents"] = value; }
        }
    }
    class EventsElement : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new EventElement();
        }

        /// <summary>
        /// Cmd is the collection key, so the string indexer below finds an event by its exact
        /// command text.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return (element as EventElement).Cmd;
        }

        public new EventElement this[int index]
        {
            get { return BaseGet(index) as EventElement; }
            // Replaces the entry at this position: any existing element there is removed first,
            // then the new one is inserted at the same index.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        public new EventElement this[string name]
        {
            get { return BaseGet(name) as EventElement; }
        }
    }
    class EventElement : ConfigurationElement
    {
        [ConfigurationProperty("Cmd", IsRequired = true)]
        public string Cmd
        {
            get { return this["Cmd"] as string; }
            set { this["Cmd"] = value; }
        }

        [ConfigurationProperty("Dst")]
        public string Dst
        {
            get { return this["Dst"] as string; }
            set { this["Dst"] = value; }
        }
    }
}
