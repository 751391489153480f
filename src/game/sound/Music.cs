/*
 * Describes one music entry with a main file and an optional intro. Both are looked up in the
 * media folder's music subfolder, or in forcedPath when one is given. For each file the
 * constructor first checks the given name, then the same name with a .dat extension, and keeps
 * whichever name it found. IsExisting is set when a checked file is found, and a warning is logged
 * when neither form exists.
 */
using System.IO;
using game.common;
using game.logger;
using game.util;

namespace game.sound
{
  public class Music
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof(Music));

    private string _name;
    private bool _isExisting;
    private string _forcedPath;
    private string _fileMainName;
    private readonly bool _hasIntro;
    private string _fileIntroName;
    private bool _obfuscated = false;



    /// <summary>
    /// forcedPath replaces only the music subfolder; the media root built from ContentDirectory is
    /// still prefixed.
    /// </summary>
    public Music(string name, string fileNameIntro, string fileName, string forcedPath = null)
    {
      _name = name;
      _forcedPath = forcedPath;
      _fileMainName = fileName;
      string fileTestPath = Path.Combine (string.Format (SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory),
                                            forcedPath != null ? forcedPath : SoundMusicComponent.FOLDER_MUSIC,
                                          _fileMainName);
      if(FileUtil.FileExists(fileTestPath, logNotExisting: true))
      {
        _isExisting = true;
      }
      else
      {
        // Example: if theme.ogg is missing but theme.dat exists, FileMainName becomes theme.dat.
        // Only this main-file fallback sets the extra boolean flag; the intro fallback does not.
        fileTestPath = Path.ChangeExtension(fileTestPath, "dat");
        if(FileUtil.FileExists(fileTestPath, logNotExisting: true))
        {
          _fileMainName = Path.GetFileName(fileTestPath);
          _isExisting = true;
          _obfuscated = true;
        }
        else
        {
          Logger.Warn("Music file {0} is not existing at path {1}", name, fileTestPath);
        }
      }

      // A null intro name means no intro: HasIntro is false and FileIntroName is null. Finding the
      // intro file also sets IsExisting.
      if(fileNameIntro != null)
      {
        _hasIntro = true;
        _fileIntroName = fileNameIntro;
        fileTestPath = Path.Combine (string.Format (SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory),
                                              forcedPath != null ? forcedPath : SoundMusicComponent.FOLDER_MUSIC,
                                     _fileIntroName);
        if(FileUtil.FileExists(fileTestPath, logNotExisting: true))
        {
          _isExisting = true;
        }
        else
        {
          fileTestPath = Path.ChangeExtension(fileTestPath, "dat");
          if(FileUtil.FileExists(fileTestPath, logNotExisting: true))
          {
            _fileIntroName = Path.GetFileName(fileTestPath);
            _isExisting = true;
          }
          else
          {
            Logger.Warn("Music intro file {0} is not existing at path {1}", _fileIntroName, fileTestPath);
          }
        }
      }
      else
      {
        _hasIntro = false;
        _fileIntroName = null;
      }
    }

    public string Name { get { return _name; } }
    public string FileMainName { get { return _fileMainName; } }
    public bool HasIntro { get { return _hasIntro; } }
    public string FileIntroName { get { return _fileIntroName; } }
    public bool IsExisting { get { return _isExisting; } }
    public string ForcedPath { get { return _forcedPath; } }
    public bool Obfuscated { get { return _obfuscated; } }

    /// <summary>
    /// Shows the main file name, which reflects a switch to the .dat name.
    /// </summary>
    public override string ToString ()
    {
      return string.Format ("{0} - {1}", _name, _fileMainName);
    }





  }
}
