using System;
using System.Collections.Generic;
using game.logger;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.video
{
    /// <summary>
    /// Reads the scroll elements of a video's subtitle file (the same file as its subtitles) and
    /// appends them to the caller's list:
    /// <code>&lt;scroll time_start="00:01:05.000" time_end="00:02:10.000" text="credits.text"/&gt;</code>
    /// time_end may be left out (the text then scrolls until the video ends).
    /// </summary>
    public class ScrollerParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ScrollerParser));

        public void Parse(List<Scroll> scrolls, string scrollDescriptorPath)
        {
            Logger.Info(" - descriptor path : {0}", scrollDescriptorPath);

            if (!util.FileUtil.FileExists(scrollDescriptorPath, true))
            {
                Logger.Warn("Descriptor not existing at specified path");
                return;
            }

            try
            {
                Action<Xmlnode> onNodeParsed = (node) =>
                {
                    if (node.Name == "scroll")
                    {
                        string timeStart = node.GetAttribute("time_start", null);
                        string timeEnd = node.GetAttribute("time_end", null);
                        string text = node.GetAttribute("text", null);
                        if (timeStart == null || text == null)
                        {
                            Logger.Warn("Scroll without time_start or text ignored");
                            return;
                        }

                        scrolls.Add(new Scroll(util.MathUtils.GetIntFromTime(timeStart),
                            timeEnd != null ? util.MathUtils.GetIntFromTime(timeEnd) : 0, text));
                    }
                };
                XmlSaxParser.Parse(TitleContainer.OpenStream(scrollDescriptorPath), onEnter: onNodeParsed,
                    onError: (s, exception) => Logger.Error(exception, s));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while parsing scroll descriptor");
            }
        }
    }
}
