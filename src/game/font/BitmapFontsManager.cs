using System;
using System.Collections.Generic;
using System.Linq;
using game.common;
using game.logger;
using game.setting;
using game.texture;
using game.xml;
using game.xml.node;
using Microsoft.Xna.Framework.Content;

namespace game.font
{
    /// <summary>
    /// Singleton holding the bitmap fonts and choosing one for the current language. The font list
    /// is the index Content/data/fonts:
    /// <code>
    /// &lt;fonts&gt;
    ///   &lt;font name="Fairfax"/&gt;
    ///   &lt;font name="FairfaxBold" bold="true"/&gt;
    ///   &lt;font name="cjk" locales="ja,zh"/&gt;
    ///   &lt;font name="Korean" locales="ko"/&gt;
    /// &lt;/fonts&gt;
    /// </code>
    /// Each font has its descriptor Content/fonts/&lt;name&gt; (see BitmapFontContentReader) and its
    /// page image Content/fonts/_&lt;name&gt;. The default font is the first one without locales and
    /// not bold; a language (the part of the locale before '_') listed in a font's locales uses that
    /// font instead. A missing bold font falls back to the regular one.
    /// </summary>
    public class BitmapFontsManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BitmapFontsManager));

        public static readonly string IndexPath = "{0}/data/fonts";
        public static readonly string DescriptorPath = "{0}/fonts/{1}";

        /// <summary>
        /// Names of the system typefaces used for native subtitles in Korean and in the other CJK
        /// languages.
        /// </summary>
        public const string KOREAN_FONT = "Korean";
        public const string CJK_FONT = "cjk";

        private static readonly string[] CjkLanguages = { "ja", "zh", "ko" };

        private static readonly Lazy<BitmapFontsManager> Lazy = new Lazy<BitmapFontsManager>(() => new BitmapFontsManager());

        public static BitmapFontsManager Instance => Lazy.Value;

        private readonly object _lock = new object();
        private readonly List<FontEntry> _entries = new List<FontEntry>();
        private readonly Dictionary<string, BitmapFontData> _fonts = new Dictionary<string, BitmapFontData>();

        private BitmapFontsManager()
        {
        }

        /// <summary>
        /// Reads the font index and returns the names of the fonts to load; an unreadable index
        /// gives no font.
        /// </summary>
        public string[] GetFontList()
        {
            var path = string.Format(IndexPath, SettingsGlobal.ContentDirectory);
            var entries = new List<FontEntry>();
            try
            {
                XmlParser.Parse(XmlManager.Instance.GetXml(path), node =>
                {
                    if (node.Name != "font")
                    {
                        return;
                    }

                    var name = node.GetAttribute("name", null);
                    if (string.IsNullOrEmpty(name))
                    {
                        Logger.Warn("Font without name in {0}: {1}", path, node);
                        return;
                    }

                    var locales = node.GetAttribute("locales", "");
                    entries.Add(new FontEntry
                    {
                        Name = name,
                        Bold = node.GetBoolAttribute("bold", false),
                        Languages = locales.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(locale => GetLanguage(locale.Trim())).ToArray()
                    });
                }, null, (message, exception) => Logger.Error(exception, message));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while reading the font list {0}", path);
            }

            lock (_lock)
            {
                _entries.Clear();
                _entries.AddRange(entries);
            }

            Logger.Info("Fonts: {0}", string.Join(", ", entries.Select(entry => entry.Name)));
            return entries.Select(entry => entry.Name).ToArray();
        }

        /// <summary>
        /// Reads the glyphs of a font; the page image is loaded apart, into the font's Atlas. A font
        /// that cannot be read is logged and comes back empty.
        /// </summary>
        public BitmapFontData LoadFontContent(ContentManager contentManager, string name)
        {
            var path = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory, name);
            Logger.Info("Loading font {0}", path);
            BitmapFontData font;
            try
            {
                lock (TextureManager.ContentLock)
                {
                    font = DescriptorLoader.Load(contentManager, path, node => BitmapFontContentReader.Parse(node, name));
                }
            }
            catch (Exception e)
            {
                // An empty font keeps the loader going; its text shows no glyph.
                Logger.Error(e, "Error while loading font {0}", path);
                font = new BitmapFontData(name, new TextureAtlas("_" + name, 0, 0, false));
            }

            lock (_lock)
            {
                _fonts[name] = font;
            }

            Logger.Info(" - font {0}", font);
            return font;
        }

        /// <summary>
        /// The regular font for the current language.
        /// </summary>
        public BitmapFontData GetFont()
        {
            return Find(GetCurrentLanguage(), false) ?? GetDefaultFont();
        }

        /// <summary>
        /// The bold font for the current language, else its regular font.
        /// </summary>
        public BitmapFontData GetBoldFont()
        {
            var language = GetCurrentLanguage();
            return Find(language, true) ?? Find(language, false) ?? GetDefaultBoldFont();
        }

        /// <summary>
        /// The regular font whatever the language (for digits and latin text).
        /// </summary>
        public BitmapFontData GetDefaultFont()
        {
            return Find(null, false) ?? AnyFont();
        }

        public BitmapFontData GetDefaultBoldFont()
        {
            return Find(null, true) ?? GetDefaultFont();
        }

        /// <summary>
        /// Whether the current language is written with CJK glyphs (Japanese, Chinese, Korean).
        /// </summary>
        public bool IsCJK()
        {
            return CjkLanguages.Contains(GetCurrentLanguage());
        }

        public bool IsKorean()
        {
            return GetCurrentLanguage() == "ko";
        }

        private BitmapFontData Find(string language, bool bold)
        {
            lock (_lock)
            {
                foreach (var entry in _entries)
                {
                    if (entry.Bold != bold)
                    {
                        continue;
                    }

                    bool matches = language == null ? entry.Languages.Length == 0 : entry.Languages.Contains(language);
                    if (matches && _fonts.TryGetValue(entry.Name, out var font))
                    {
                        return font;
                    }
                }
            }

            return null;
        }

        private BitmapFontData AnyFont()
        {
            lock (_lock)
            {
                return _fonts.Values.FirstOrDefault();
            }
        }

        private static string GetCurrentLanguage()
        {
            var locale = SettingsManager.Instance?.Locale;
            return string.IsNullOrEmpty(locale) ? "en" : GetLanguage(locale);
        }

        private static string GetLanguage(string locale)
        {
            var index = locale.IndexOfAny(new[] { '_', '-' });
            return (index > 0 ? locale.Substring(0, index) : locale).ToLowerInvariant();
        }

        private class FontEntry
        {
            public string Name;
            public bool Bold;
            public string[] Languages;
        }
    }
}
