/*
 * Builds post-event handlers from a configuration section. These handlers look up a script's
 * document by its app, user and script ids, but only for a user-level config. Create builds the
 * object through the private constructor and then attaches one such handler. Each qualifying
 * SyncDLL element under PostEvent attaches one more handler that performs the same lookup, so a
 * single event can repeat the lookup several times.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using BrideVo.Script;
using System.Linq;
using static BrideVo.Util.Utils;

namespace BrideVo.Common.Event
{
    public class ScriptEvents : EventBase<ScriptEvents>, IConfigurationSectionHandler
    {
        /// <summary>
        /// Create runs the private constructor first, so any handlers from SyncDLL elements run
        /// before the handler added here.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            var obj = new ScriptEvents(section);
            obj.PostEvent += (config, script) =>
            {
                if (GlobalConfig.USERLEVEL.User != config.UserLevel)
                {
                    return;
                }
                config.ScriptDocHelper.FindScriptDocByGUID(script.AppID, script.UserID, string.Empty, script.ID, script.Scripttype);
            };

            return obj;
        }

        /// <summary>
        /// This parameterless constructor is what EventBase's new T() uses. An instance made this
        /// way has no handlers.
        /// </summary>
        public ScriptEvents()
        {
        }

        private ScriptEvents(XmlNode section)
        {
            HandlePreEvents(section);
            HandlePostEvents(section);
        }

        private void HandlePreEvents(XmlNode node)
        {
            var Pre = node.SelectSingleNode("PreEvent");
        }
        private void HandlePostEvents(XmlNode node)
        {
            var Post = node.SelectSingleNode("PostEvent");
            // A section without a PostEvent node leaves only the handler that Create adds.
            if (Post == null)
            {
                return;
            }
            // Only element child nodes are read; comment and text nodes are skipped.
            foreach (XmlElement ev in Post.ChildNodes.OfType<XmlElement>())
            {
                // Element names are compared ordinally and case-sensitively, so an element named
                // syncdll does not match.
                if (ev.Name.Equals("SyncDLL"))
                {
                    if (ev.HasAttribute("XSFolder"))
                    {
                        var DLLDirectory = ev.Attributes["XSFolder"].Value;
                        if (!string.IsNullOrEmpty(DLLDirectory))
                        {
                            // A handler is attached only when DirectoryHelper.CompareDirectories
                            // judges the folder to differ from the program's starting directory.
                            if (!DirectoryHelper.CompareDirectories(GlobalConfig.StartingDirectory, DLLDirectory))
                            {
                                DLLDirectory = DLLDirectory.Replace('/', '\\');
                                if (DLLDirectory.Last().Equals('\\'))
                                {
                                    DLLDirectory.Remove(DLLDirectory.Length - 1);
                                }

                                PostEvent += (config, script) =>
                                {
                                    // The user level is checked again when the handler is invoked,
                                    // so a config at any other level is ignored.
                                    if (GlobalConfig.USERLEVEL.User != config.UserLevel)
                                    {
                                        return;
                                    }
                                    config.ScriptDocHelper.FindScriptDocByGUID(script.AppID, script.UserID, string.Empty, script.ID, script.Scripttype);
                                };
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// These are multicast delegate fields. Handlers are combined with += and run in the order
        /// they were added.
        /// </summary>
        public ScriptOperateCallback PreEvent;
        public ScriptOperateCallback PostEvent;
    }
}
