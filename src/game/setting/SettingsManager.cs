/*
 * Keeps the general options in the shared Setting objects of SettingsGeneral and moves them to and
 * from one stored file of id-to-text records. ReadSettings first sets the locale default from the
 * device language and the text bundles in the content folder, then resets every setting and
 * applies any stored value, and finally drops a stored locale the game has no texts for.
 * SaveSettings writes every setting's current value, defaults included. The typed properties read
 * and write those same Setting objects, clamping volumes and falling back to the default locale.
 */
using System;
using System.Collections.Generic;
using System.IO;
using game.common;
using game.logger;
using game.manager;
using game.persistence;
using game.persistence.pojo.datasource;

namespace game.setting
{
    /// <summary>
    /// The user's settings (general options), read from and saved to
    /// SETTINGS_FILE through the StorageManager as id → text records. A setting missing from the
    /// file, or every setting when there is no file, keeps its default value.
    /// </summary>
    public class SettingsManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SettingsManager));

        public const string DEFAULT_LOCALE = "en";

        public static readonly string SETTINGS_FILE = "settings.dbx";

        /// <summary>
        /// Set by the constructor; null until a manager is created.
        /// </summary>
        public static SettingsManager Instance { get; private set; }

        /// <summary>
        /// Filled on first use of AvailableLocales and kept, so bundles added to the folder
        /// afterwards are not seen.
        /// </summary>
        private List<string> _availableLocales;

        public SettingsManager()
        {
            // The last manager created replaces any earlier one.
            Instance = this;
        }

        public void ReadSettings()
        {
            Logger.Info("Reading settings");
            // Must run before the loop, since a Reset below falls back to this default.
            SettingsGeneral.LOCALE.DefaultValue = GetDefaultLocale();

            // Null both when there is no file and when it could not be read.
            Records<string> records = StorageDataSource.Load<Records<string>>(SETTINGS_FILE);
            foreach (Setting setting in SettingsGeneral.ALL)
            {
                // Clears any value from an earlier read, so a setting missing from the file goes
                // back to its default.
                setting.Reset();
                if (records != null && records.Contains(setting.Id))
                {
                    setting.Value = records[setting.Id];
                }

                Logger.Info(" - {0}", setting);
            }

            // A locale whose texts are gone (or a garbled one) would break the language option.
            if (!AvailableLocales.Contains(SettingsGeneral.LOCALE.Value))
            {
                Logger.Info("Saved locale {0} is not available, using {1}", SettingsGeneral.LOCALE.Value, SettingsGeneral.LOCALE.DefaultValue);
                SettingsGeneral.LOCALE.Reset();
            }

            if (records == null)
            {
                Logger.Info("No settings saved, using defaults");
            }
        }

        public bool SaveSettings()
        {
            Logger.Info("Saving settings");
            Records<string> records = new Records<string>();
            foreach (Setting setting in SettingsGeneral.ALL)
            {
                // Value returns the default when nothing was set, so defaults are written too.
                records[setting.Id] = setting.Value;
            }

            return StorageDataSource.Save(SETTINGS_FILE, records);
        }

        /// <summary>
        /// The text locale, e.g. "en" or "fr_CH"; never empty.
        /// </summary>
        public string Locale
        {
            get
            {
                string locale = SettingsGeneral.LOCALE.Value;
                return string.IsNullOrWhiteSpace(locale) ? DEFAULT_LOCALE : locale;
            }
            set => SettingsGeneral.LOCALE.Value = value;
        }

        /// <summary>
        /// 0..99
        /// </summary>
        public int SoundVolume
        {
            // IntValue falls back to the default when the text is not a number: "150" gives 99,
            // "abc" gives 80.
            get => Math.Clamp(SettingsGeneral.SOUND_VOLUME.IntValue, 0, 99);
            set => SettingsGeneral.SOUND_VOLUME.Value = Math.Clamp(value, 0, 99).ToString();
        }

        /// <summary>
        /// 0..99
        /// </summary>
        public int MusicVolume
        {
            get => Math.Clamp(SettingsGeneral.MUSIC_VOLUME.IntValue, 0, 99);
            set => SettingsGeneral.MUSIC_VOLUME.Value = Math.Clamp(value, 0, 99).ToString();
        }

        public bool LimitFlash
        {
            get => SettingsGeneral.LIMIT_FLASH.BoolValue;
            // BoolValue also accepts "1", but this only ever writes "true" or "false".
            set => SettingsGeneral.LIMIT_FLASH.Value = value ? "true" : "false";
        }

        /// <summary>
        /// The locales the game has texts for: the suffixes of the text bundles found in the content
        /// folder (a bundle "X_en.properties" names the bundle "X"; "X_fr_CH.properties" then gives
        /// "fr_CH"), the default locale first, then by name.
        /// </summary>
        public List<string> AvailableLocales
        {
            get
            {
                if (_availableLocales == null)
                {
                    _availableLocales = FindLocales();
                }

                return _availableLocales;
            }
        }

        private static List<string> FindLocales()
        {
            SortedSet<string> locales = new SortedSet<string>(StringComparer.Ordinal);
            try
            {
                string folder = Path.Combine(AppContext.BaseDirectory, SettingsGlobal.ContentDirectory, "string");
                if (Directory.Exists(folder))
                {
                    string defaultSuffix = "_" + DEFAULT_LOCALE + ".properties";
                    string[] files = Directory.GetFiles(folder, "*.properties");
                    // Only bundles that have a file for the default locale count, so a bundle
                    // without one adds no locale.
                    List<string> bundles = new List<string>();
                    foreach (string file in files)
                    {
                        string name = Path.GetFileName(file);
                        if (name.EndsWith(defaultSuffix, StringComparison.Ordinal))
                        {
                            // The trailing underscore keeps "ui_" from matching a file such as
                            // "uix_fr".
                            bundles.Add(name.Substring(0, name.Length - defaultSuffix.Length) + "_");
                        }
                    }

                    foreach (string file in files)
                    {
                        string name = Path.GetFileNameWithoutExtension(file);
                        foreach (string bundle in bundles)
                        {
                            // With ui_en, ui_fr_CH and menu_de files, "ui_en" gives "en",
                            // "ui_fr_CH" gives "fr_CH", and "menu_de" is skipped because there is
                            // no menu_en. The length test rejects an empty suffix.
                            if (name.StartsWith(bundle, StringComparison.Ordinal) && name.Length > bundle.Length)
                            {
                                locales.Add(name.Substring(bundle.Length));
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while listing the available locales");
            }

            // Removing then inserting puts the default first exactly once, even when the folder is
            // missing or listing failed; the rest stay in ordinal order.
            locales.Remove(DEFAULT_LOCALE);
            List<string> result = new List<string>(locales.Count + 1) { DEFAULT_LOCALE };
            result.AddRange(locales);
            Logger.Info("Available locales : {0}", string.Join(", ", result));
            return result;
        }

        /// <summary>
        /// The device language when the game has texts for it ("fr_CH", else "fr"), else "en".
        /// </summary>
        private string GetDefaultLocale()
        {
            string language = null;
            try
            {
                language = NativeManager.Instance.GetLanguage();
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Error while getting the device language");
            }

            if (string.IsNullOrWhiteSpace(language))
            {
                return DEFAULT_LOCALE;
            }

            // A device value of "fr-CH" becomes "fr_CH", matched ignoring case; failing that,
            // "fr"; failing that, the default.
            language = language.Replace('-', '_');
            foreach (string locale in AvailableLocales)
            {
                if (string.Equals(locale, language, StringComparison.OrdinalIgnoreCase))
                {
                    return locale;
                }
            }

            int index = language.IndexOf('_');
            // index > 0 keeps the whole text when an underscore is its first character or there is
            // none.
            string shortLanguage = index > 0 ? language.Substring(0, index) : language;
            foreach (string locale in AvailableLocales)
            {
                if (string.Equals(locale, shortLanguage, StringComparison.OrdinalIgnoreCase))
                {
                    return locale;
                }
            }

            return DEFAULT_LOCALE;
        }
    }
}
