/*
 * Reads subtitle entries from an XML descriptor into a list the caller supplies. Each "subtitle"
 * element met by the SAX parser becomes a Subtitle built from its time_start and time_end,
 * converted by GetIntFromTime, and its text attribute; other elements are skipped.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class SubtitleParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SubtitleParser));

        /// <summary>
        /// Appends to the given list without clearing it. A missing file only logs a warning. Parse
        /// errors, whether reported through onError or thrown, are logged and leave any entries
        /// already added in the list.
        /// </summary>
        public void Parse(List<Subtitle> subtitles, string subtitleDescriptorPath)
        {
            Logger.Info(" - descriptor path : {0}", subtitleDescriptorPath);

            if (util.FileUtil.FileExists(subtitleDescriptorPath, true))
            {
                try
                {
                    Action<Xmlnode> onNodeParsed = (node) =>
                    {
                        if (node.Name == "subtitle")
                        {
                            string timeStart = node.GetAttribute("time_start", null);
                            string timeEnd = node.GetAttribute("time_end", null);
                            // A missing attribute comes back as null and is passed on unchanged.
                            string text = node.GetAttribute("text", null);

                            Subtitle subtitle = new Subtitle(util.MathUtils.GetIntFromTime(timeStart), util.MathUtils.GetIntFromTime(timeEnd), text);
                            subtitles.Add(subtitle);
                        }
                    };
                    XmlSaxParser.Parse(TitleContainer.OpenStream(subtitleDescriptorPath), onEnter: onNodeParsed
                    , onError: (s, exception) =>
                    {
                        Logger.Error(exception, s);
                    }
                    );
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while parsing subtitle descriptor");
                }
            }
            else
            {
                Logger.Warn("Descriptor not existing at specified path");
            }
        }
    }
}
