/*
 * Describes one sound effect. The constructor checks for its file in the media folder's sound
 * subfolder. When the file is found it keeps a media-relative Path such as sound/beep.wav;
 * otherwise Path stays null and a warning is logged.
 */
using System.IO;
using game.common;
using game.logger;
using game.util;

namespace game.sound
{
  public class SoundFx
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof(SoundFx));

    private readonly string _path;
    private readonly string _name;
    private readonly string _fileName;
    private bool _isExisting;
    /// <summary>
    /// Starts at 1.0 and changes only through the MaxVolume setter.
    /// </summary>
    private float _maxVolume = 1.0f;

    public SoundFx (string name, string fileName)
    {
      _name = name;
      _fileName = fileName;
      string fileTestPath = System.IO.Path.Combine (string.Format (SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory),
        SoundMusicComponent.FOLDER_SOUND, _fileName);
      if (FileUtil.FileExists(fileTestPath, logNotExisting: true))
      {
        _isExisting = true;
        // Joined with a literal forward slash rather than Path.Combine, so the separator is / on
        // every platform.
        _path = SoundMusicComponent.FOLDER_SOUND + "/"+_fileName;
      }
      else
      {
        _path = null;
        Logger.Warn ("Sound file {0} is not existing at path {1}", name, fileTestPath);
      }
    }

    public string Path { get { return _path; } }
    public string FileName { get { return _fileName; } }
    public string Name { get { return _name; } }
    public bool IsExisting { get { return _isExisting;}}
    public float MaxVolume { get { return _maxVolume; } set { _maxVolume = value; } }

    public override string ToString ()
    {
      return string.Format ("{0} - {1}", _name, _path);
    }
  }
}
