/*
 * Describes one ambient track. The constructor checks that its file exists in the ambient
 * subfolder of the content media folder. If it does, the constructor keeps a path relative to the
 * media folder. If not, Path stays null, IsExisting stays false and a warning is logged.
 */
using System.IO;
using game.common;
using game.logger;
using game.util;

namespace game.sound
{
  public class Ambient
  {
    private static readonly Logger Logger = LogManager.GetLogger (typeof (Ambient));

    private readonly string _path;
    private readonly string _name;
    private readonly string _fileName;
    private bool _isExisting;

    public Ambient (string name, string fileName)
    {
      _name = name;
      _fileName = fileName;
      // Example with / as separator: ContentDirectory "Content" and file "rain.ogg" give the
      // checked path Content/media/ambient/rain.ogg, while the stored Path is ambient/rain.ogg.
      string fileTestPath = System.IO.Path.Combine (string.Format (SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory),
                                          SoundMusicComponent.FOLDER_AMBIENT, _fileName);
      if (FileUtil.FileExists(fileTestPath, logNotExisting: true)) {
        _isExisting = true;
        _path = System.IO.Path.Combine (SoundMusicComponent.FOLDER_AMBIENT, _fileName);
      } else {
        _path = null;
        Logger.Warn ("Ambient file {0} is not existing at path {1}", name, fileTestPath);
      }
    }

    public string Path { get { return _path; } }
    public string FileName { get { return _fileName; } }
    public string Name { get { return _name; } }
    public bool IsExisting { get { return _isExisting;}}

    public override string ToString ()
    {
      return string.Format ("{0} - {1}", _name, _path);
    }


  }
}
