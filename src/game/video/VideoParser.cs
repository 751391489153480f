/*
 * Loads the video descriptor XML from the content directory into a dictionary of Video entries
 * keyed by lowercased name. Each "video" element supplies name, file, background color and
 * optional subtitles, and the audio file name is derived from the video file. Entries with the
 * same name overwrite earlier ones, and any exception escaping the parse is swallowed, leaving
 * whatever was added before it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using game.common;
using game.manager;
using game.util;
using game.logger;
using game.xml;

using Path = System.IO.Path;

namespace game.video
{
    public class VideoParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideoParser));

        /// <summary>
        /// Format string; the content directory is substituted for {0} in Parse.
        /// </summary>
        private readonly String _descriptorPath = @"{0}/data/media";

        public VideoParser() { }
        
        public void Parse(Dictionary<String, Video> videos) {
            String path = String.Format(_descriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info(" - descriptor path : {0}", path);

            try {
                Action<Xmlnode> itemLoader = (node) => {
                    if (node.Name == "video") {
                        String name = node.GetAttribute("name");
                        String file = node.GetAttribute("file");
                        Color backgroundColor = node.GetColorAttribute("background_color");
                        String subtitles = node.GetAttribute("subtitles");
                        // An empty subtitles attribute is normalized to null, which the player
                        // checks to skip subtitle and scroll setup.
                        if (string.IsNullOrEmpty(subtitles)) {
                            subtitles = null;
                        }
                        
                        // Directory and extension are dropped, so "intro.mp4" gives the video name
                        // "intro" and the audio file "intro.ogg".
                        String withoutExtension = Path.GetFileNameWithoutExtension(file);
                        String audioFile = withoutExtension + ".ogg";

                        var video = new Video(withoutExtension, audioFile, backgroundColor, subtitles);
                        
                        // Indexer assignment, so a duplicate name replaces the earlier entry
                        // instead of throwing.
                        videos[name.ToLowerInvariant()] = video;
                        Logger.Debug(" - listed video : {0}", name.ToLowerInvariant());
                    }
                };
                
                // Parse errors reported through the callback are logged with their message, while
                // exceptions thrown out of Parse are caught below and ignored.
                XmlParser.Parse(path, itemLoader, null, (s, e) => Logger.Error(e, s));
            } catch (Exception) {
                //Bad descriptor - Ignored
            }
        }
    }
}
