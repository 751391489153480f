/*
 * Singleton that turns text keys into display strings from .properties bundles in three tiers: the
 * user's locale, its language-only fallback such as "fr" for "fr_CH", and English defaults.
 * InitBundles builds the tiers from a fixed list of bundle identifiers. GetTextBundle reads each
 * (locale, bundle) file once and caches it, adding every key it sees to a shared key set. GetText
 * reloads the tiers whenever the settings locale differs from the one loaded, searches them in
 * order, and falls back to a default or the key. It then expands $variable, $inventory and $input
 * placeholders, the first and last by calling GetText again, and finally strips backslashes.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.persistence;
using game.setting;
using Microsoft.Xna.Framework;
using Tuple = System.Tuple;

namespace game.text
{
    public class TextManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TextManager));

        /// <summary>
        /// Placeholder openers; each placeholder ends at the first "}" after its opener.
        /// </summary>
        private static readonly string Input = "$input{";
        private static readonly string Variable = "$variable{";
        private static readonly string Inventory = "$inventory{";

        private static readonly string Move = "MOVE";

        private static readonly Lazy<TextManager> Lazy =
            new Lazy<TextManager>(() => new TextManager());

        public static TextManager Instance => Lazy.Value;

        /// <summary>
        /// Computed once when the singleton is created, from the content directory at that time.
        /// </summary>
        private readonly string _basePath = $"{SettingsGlobal.ContentDirectory}/string";

        private List<TextBundle> _localizedBundles;
        private List<TextBundle> _fallbackBundles;
        private List<TextBundle> _defaultBundles;

        /// <summary>
        /// Union of keys from every bundle loaded so far in any locale; it is only added to, so
        /// keys from an earlier locale remain.
        /// </summary>
        private HashSet<string> _keys;

        /// <summary>
        /// Starts empty so the first GetText or InitBundles treats any non-empty locale as a change
        /// and loads the localized tier.
        /// </summary>
        private string _currentLanguage = "";

        /// <summary>
        /// Keyed by (locale, bundle name); an entry is stored before its file is read, so a missing
        /// or unreadable file stays cached as an empty or partial bundle and is not read again.
        /// </summary>
        private Dictionary<Tuple<string, string>, TextBundle> _bundlesCache;


        // lazy singleton constructor
        private TextManager()
        {
            _bundlesCache = new Dictionary<Tuple<string, string>, TextBundle>();
            _keys = new HashSet<string>();
        }

        /// <summary>
        /// Init default english text bundle 
        /// </summary>
        public void InitBundles()
        {
            Logger.Info("Initializing text bundles.");

            List<string> bundlesIdentifiers = new List<string>();

            // find bundles names
            try
            {
                string[] bundlesNames = {
                    "1stDlc_en.properties",
                    "Achievements_en.properties",
                    "GameUiResources_en.properties",
                    "ItemResources_en.properties",
                    "MapResources_en.properties",
                    "QuestResources_en.properties",
                    "TextResources_en.properties",
                    "CR_en.properties"
                };

                foreach (var bundleName in bundlesNames)
                {
                    Logger.Debug($"- {bundleName}");
                    string bundleFileName = System.IO.Path.GetFileName(bundleName);

                    Logger.Debug($"- filename : {bundleFileName}");
                    if (bundleFileName.EndsWith("_en.properties"))
                    {
                        // Stripping the English suffix gives the identifier used for every locale,
                        // e.g. "ItemResources_en.properties" becomes "ItemResources".
                        bundlesIdentifiers.Add(bundleFileName.Replace("_en.properties", ""));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to find bundles");
            }

            Logger.Info($"Found {bundlesIdentifiers.Count} text bundles");

            // load default bundles
            Logger.Info("Default english text bundles loading :");
            // English defaults are loaded only once and kept across locale changes.
            if (_defaultBundles == null)
            {
                _defaultBundles = new List<TextBundle>(bundlesIdentifiers.Count);
                foreach (string bundleIdentifier in bundlesIdentifiers)
                {
                    try
                    {
                        _defaultBundles.Add(GetTextBundle("en", bundleIdentifier));
                        Logger.Info($"- {bundleIdentifier}");
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"Error while initializing default bundles");
                    }
                }
                Logger.Info("Default english text bundles loaded");
            }
            else
            {
                Logger.Info("Default english text bundles already loaded");
            }

            // load user locale bundle
            Logger.Info("Localized text bundles loading :");
            // The same locale as last time skips both the localized and fallback tiers, so the
            // fallback tier is only rebuilt together with a locale change.
            if (SettingsManager.Instance.Locale != _currentLanguage)
            {
                _currentLanguage = SettingsManager.Instance.Locale;
                // A bundle that throws is logged and left out, so the list can hold fewer bundles
                // than there are identifiers.
                _localizedBundles = new List<TextBundle>(bundlesIdentifiers.Count);
                foreach (string bundleIdentifier in bundlesIdentifiers)
                {
                    try
                    {
                        _localizedBundles.Add(GetTextBundle(_currentLanguage, bundleIdentifier));
                        Logger.Info($"- User locale {_currentLanguage} text bundle {bundleIdentifier} loaded");
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, $"Error while initializing localized bundles");
                    }
                }
                
                // load user locale fallback bundle if needed e.g. : user locale is fr_CH, fallback is fr
                Logger.Info("Localized fallback text bundles loading :");
                // The fallback is the text before the first underscore: "fr_CH" gives index 2 and
                // fallback "fr", while "fr" has no underscore and gets no fallback tier.
                int index = _currentLanguage.IndexOf("_", StringComparison.Ordinal);
                if (index != -1)
                {
                    string localeFallback = _currentLanguage.Substring(0, index);
                    Logger.Info($" - Fallback locale is {localeFallback}");
                    _fallbackBundles = new List<TextBundle>(bundlesIdentifiers.Count);
                    foreach (string bundleIdentifier in bundlesIdentifiers)
                    {
                        try
                        {
                            _fallbackBundles.Add(GetTextBundle(localeFallback, bundleIdentifier));
                            Logger.Info($"- User fallback locale {localeFallback} text bundle {bundleIdentifier} loaded");
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, $"Error while initializing localized fallback bundles");
                        }
                    }
                }
                else
                {
                    Logger.Info("No localization fallback this locale");
                    // Bundles from an earlier locale that had an underscore are dropped, so
                    // missing texts fall back to English.
                    _fallbackBundles = null;
                    return;
                }
            }
            else
            {
                Logger.Info("Localized text bundles and fallback already loaded");
            }
        }

        /// <summary>
        /// Get a specified bundle in locale 
        /// </summary>
        /// <param name="locale"></param>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public TextBundle GetTextBundle(string locale, string bundleName)
        {

            Logger.Info($"Getting bundle {bundleName} with locale {locale}");

            // A repeated request for the same pair returns the same bundle object from the cache
            // without reading the file.
            var cachedBundleIdentifier = new Tuple<string, string>(locale, bundleName);
            if (!_bundlesCache.TryGetValue(cachedBundleIdentifier, out TextBundle textBundle))
            {
                // slow read bundle file
                Logger.Info(" - creating bundle");
                textBundle = new TextBundle();
                _bundlesCache.Add(cachedBundleIdentifier, textBundle);

                // For bundle "ItemResources" and locale "fr" the file is
                // "ItemResources_fr.properties" under _basePath.
                string fileName = $"{bundleName}_{locale}.properties";
                string path = System.IO.Path.Combine(_basePath, fileName);

                if (game.util.FileUtil.FileExists(path, true))
                {
                    try
                    {
                        // TitleContainer opens the file from the game's title storage.
                        using (var reader =
                               new System.IO.StreamReader(TitleContainer.OpenStream(path)))
                        {
                            while (reader.Peek() >= 0)
                            {
                                // A literal backslash-n in the file becomes a real line break in
                                // the value.
                                string line = reader.ReadLine()?.Replace("\\n", Environment.NewLine);

                                if (line != null)
                                {
                                    // Only the first "=" splits the line, so "a=b=c" gives key "a"
                                    // and value "b=c". Keys and values are not trimmed, and lines
                                    // without "=" are ignored.
                                    int index = line.IndexOf("=", StringComparison.Ordinal);
                                    if (index != -1)
                                    {
                                        try
                                        {
                                            string key = line.Substring(0, index);
                                            var value = line.Substring(index + 1);
                                            // If Add throws, the catch logs it and that key is not
                                            // added to _keys; reading continues with the next
                                            // line.
                                            textBundle.Add(key, value);
                                            _keys.Add(key);
                                        }
                                        catch (Exception e)
                                        {
                                            // not a problem
                                            Logger.Warn(e, "Error while getting bundle line {0}", line);
                                        }
                                    }
                                }
                            }
                        }

                        Logger.Info(" - created bundle of {0} lines", textBundle.Count);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while parsing bundle");
                    }
                }
                else
                {
                    Logger.Info(" - bundle not found at path {0}",path);
                }
            }
            else
            {
                Logger.Info(" - bundle in cache");
            }
            
            return textBundle;
        }
        
        public string GetText(string name, string defaultValue = null, bool throwExIfNotFound = false, bool raw = false)
        {
            if (LogManager.IsTrace) Logger.Trace("Looking for text with key '{0}', defaulting to '{1}' if not found", name, defaultValue ?? name);

            // check if locale has changed
            if (SettingsManager.Instance.Locale != _currentLanguage)
            {
                // reload bundles 
                InitBundles();
            }

            string value = name;
            
            bool found = false;
            
            // search in localized bundles
            foreach (var bundle in _localizedBundles)
            {
                // A miss overwrites value through the out parameter, so value no longer holds name
                // here; the not-found branch below sets it again.
                found = bundle.TryGetValue(name, out value);
                if (found)
                {
                    break;
                }
            }
            
            // search in fallback bundles
            if (!found && _fallbackBundles != null && _fallbackBundles.Count > 0)
            {
                Logger.Debug("text not found in localized bundles - looking in fallback bundles");
                foreach (var bundle in _fallbackBundles)
                {
                    found = bundle.TryGetValue(name, out value);
                    if (found)
                    {
                        break;
                    }
                }
            }

            // search in default bundles
            if (!found)
            {
                Logger.Debug("text not found in localized and fallback bundles - looking in default bundles");
                foreach (var bundle in _defaultBundles)
                {
                    found = bundle.TryGetValue(name, out value);
                    if (found)
                    {
                        break;
                    }
                }
            }
            
            // not found set default
            if (!found)
            {
                // With throwExIfNotFound the exception is thrown before defaultValue is
                // considered.
                if (throwExIfNotFound)
                {
                    throw new KeyNotFoundException();
                }
                
                // With no default the key itself is returned, so an unknown "story.intro" displays
                // as "story.intro".
                if (defaultValue == null)
                {
                    Logger.Debug("text not found, default is null, using key - {0}", name);
                    value = name;
                }
                else
                {
                    Logger.Debug("text not found, using default - {0}", defaultValue);
                    value = defaultValue;
                }
            }

            // handle variable and input marks
            if (!raw)
            {
                // handle $variable{varName}
                while (value.Contains(Variable))
                {
                    try
                    {
                        // get index of key
                        int varIndex = value.IndexOf(Variable, StringComparison.Ordinal);

                        // get closing index
                        int varEndIndex = value.IndexOf("}", varIndex, StringComparison.Ordinal);

                        // get key text to replace
                        string keyText = value.Substring(varIndex + Variable.Length, varEndIndex - (varIndex + Variable.Length));

                        // text to replace
                        var replace = Variable + keyText + "}";

                        
                        // retrieve variable value
                        var varValue = keyText;
                        
                        // An undefined variable keeps its own name, which is then looked up as a
                        // text key. For "Hello $variable{hero}" where hero holds "names.hero", the
                        // text for "names.hero" replaces the placeholder.
                        if (PersistenceManager.Instance.VariablePersistenceManager.IsVarExist(keyText))
                        {
                            varValue = PersistenceManager.Instance.VariablePersistenceManager.GetVarString(keyText);
                        }
                        
                        // reference to another bundle value
                        if (!String.IsNullOrEmpty(varValue))
                        {
                            varValue = GetText(varValue, null, false, false);
                        }
                        
                        // Replace swaps every occurrence of this exact placeholder at once. A
                        // missing "}" makes Substring throw, and the catch then stops expansion
                        // and leaves the rest as written.
                        value = value.Replace(replace, varValue);
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Error while trying to resolve dynamic variable text for key {0}", name);
                        break;
                    }
                }

                // handle $inventory{itemName}
                while (value.Contains(Inventory))
                {
                    try
                    {
                        // get index
                        int invIndex = value.IndexOf(Inventory, StringComparison.Ordinal);
            
                        // get closing index
                        int invEndIndex = value.IndexOf("}", invIndex, StringComparison.Ordinal);
            
                        // item Id
                        string itemId = value.Substring(invIndex + Inventory.Length, invEndIndex - (invIndex + Inventory.Length));
            
                        // replace key
                        string replace = $"{Inventory}{itemId}}}";
            
                        // get item's count
                        int itemCount = PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(itemId);

                        value = value.Replace(replace, itemCount.ToString() ?? "");
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Error while trying to resolve dynamic variable text for key {0}", name);
                        break;
                    }
                }

                // handle $input{gameInput}
                while (value.Contains(Input))
                {
                    try
                    {
                        // get index of key
                        int inputIndex = value.IndexOf(Input, StringComparison.Ordinal);

                        // get closing index
                        int inputEndIndex = value.IndexOf("}", inputIndex, StringComparison.Ordinal);

                        // input name
                        string inputName = value.Substring(inputIndex + Input.Length, inputEndIndex - (inputIndex + Input.Length));

                        // replace key
                        var replace = Input + inputName + "}";

                        // The binding text is itself looked up through GetText, so an input
                        // without a text entry becomes an empty string.
                        string replaceWith = GetButtonBindingText(inputName);  // prompt text to replace

                        value = value.Replace(replace, replaceWith);
                    }
                    catch (Exception e)
                    {
                        Logger.Warn(e, "Error while trying to resolve dynamic input text for key {0}", name);
                        break;
                    }
                }
            }

            // remove escape char
            value = value.Replace("\\","");
            
            return value;
        }

        /// <summary>
        /// Filters the shared key set, covering all locales loaded so far; each call returns a new
        /// set.
        /// </summary>
        public HashSet<string> GetKeys(Predicate<String> predicate)
        {
            var setOfKeys  = new HashSet<string>();

            foreach (var key in _keys)
            {
                if (predicate.Invoke(key))
                {
                    setOfKeys.Add(key);
                }
            }

            return setOfKeys;
        }

        /// <summary>
        /// With a gamepad the key comes from GamepadManager's binding for the lower-cased input
        /// name. Without one it is built directly, e.g. "Jump" gives "input.gamepad.jump.virtual".
        /// Either key is then resolved through GetText with an empty default.
        /// </summary>
        private string GetButtonBindingText(string input)
        {
            string keyEffectiveName;
            if (game.input.GamepadManager.Instance.HasGamepad)
            {
                keyEffectiveName = game.input.GamepadManager.Instance.GetButtonBindingText(input.ToLowerInvariant());
            }
            else
            {
                keyEffectiveName = $"input.gamepad.{input.ToLowerInvariant()}.virtual";
            }

            return GetText(keyEffectiveName, "");
        }
    }
}
