/*
 * Reads the media descriptor XML at the content directory's data/media path and registers each
 * sound, music and ambient node with SoundMusicComponent. For every matching node it builds the
 * entry, whose constructor checks for the file on disk. The entry is stored under its lowercased
 * name even when the file is missing, and the result is logged at Trace when found or Debug when
 * not. Other node names are skipped, and parser errors are logged through the error callback.
 */
using System;
using game.logger;
using game.xml;

namespace game.sound
{
  public class SoundMusicParser
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof(SoundMusicParser));

    public static readonly string DescriptorPath = "{0}/data/media";

    public void Parse ()
    {
      string descriptorPath = string.Format(DescriptorPath, game.common.SettingsGlobal.ContentDirectory);
      Logger.Info (" - descriptor path : {0}", descriptorPath);

      Action<Xmlnode> onReadNode = node =>
      {
        if (node.Name == "sound")
        {
            // The name is lowercased here so the Get lookups, which lowercase their ids, can find
            // it. A later node with the same name replaces the earlier one.
            string soundName = node.GetAttribute ("name", null).ToLowerInvariant();
            string fileName = node.GetAttribute ("file", null);
            SoundFx fx = new SoundFx (soundName, fileName);
            SoundMusicComponent.Instance.Put (soundName.ToLowerInvariant (), fx);
            if (fx.IsExisting) {
              Logger.Trace ("- listed sound : {0} ( {1} )", soundName.ToLowerInvariant (), fileName);
            } else {
              Logger.Debug ("- listed sound : {0} ( {1} ) NOT EXISTING", soundName.ToLowerInvariant (), fileName);
            }
          } else if (node.Name == "music") {
            string musicName = node.GetAttribute ("name", null).ToLowerInvariant();
            string fileName = node.GetAttribute ("main_file", null);
            // intro_file defaults to null when absent, which gives a Music without an intro.
            string introFileName = node.GetAttribute ("intro_file", null);
            Music music = new Music (musicName, introFileName, fileName);
            SoundMusicComponent.Instance.Put (musicName, music);
            if (music.IsExisting) {
              Logger.Trace ("- listed music : {0} ( {1} )", musicName.ToLowerInvariant (), fileName);
            } else {
              Logger.Debug ("- listed music : {0} ( {1} ) NOT EXISTING", musicName.ToLowerInvariant (), fileName);
            }
          } else if (node.Name == "ambient") {
            string ambientName = node.GetAttribute ("name", null).ToLowerInvariant();
            string fileName = node.GetAttribute ("file", null);
            Ambient ambient = new Ambient(ambientName, fileName);
            SoundMusicComponent.Instance.Put (ambientName.ToLowerInvariant (), ambient);
            if (ambient.IsExisting) {
              Logger.Trace ("- listed ambient : {0} ( {1} )", ambientName.ToLowerInvariant (), fileName);
            } else {
              Logger.Debug ("- listed ambient : {0} ( {1} ) NOT EXISTING", ambientName.ToLowerInvariant (), fileName);
            }
          }
      };

      // The third argument is passed as null; the last one receives a message and an exception and
      // logs them as an error.
      XmlParser.Parse (descriptorPath, onReadNode, null, (s, exception) =>
      {
        Logger.Error (exception, s);
      });
    }
  }
}
