/*
 * Builds an extras menu with one button per valid entry of the links descriptor, each opening its
 * url through the OS when used. The constructor reads the descriptor once and stacks the buttons
 * at a fixed spacing. It registers them with the menu and the navigator, and keeps them so Display
 * can make them inputable each time the screen is shown. A descriptor that cannot be read, or a
 * page that cannot be opened, is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.sound;
using game.text;
using game.ui.control.menu;
using game.util;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// The social links of the extras: one button per link of the links descriptor, which opens
    /// the link's page in the browser.
    /// Descriptor {ContentDirectory}/data/links, read as XML:
    /// <code>
    /// &lt;links&gt;
    ///   &lt;link name="link.website" url="https://example.org/"/&gt;
    /// &lt;/links&gt;
    /// </code>
    /// name is a text key (the button text), url the page opened.
    /// </summary>
    public class LinkScreen : MenuScreen
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LinkScreen));

        public static readonly string DescriptorPath = "{0}/data/links";

        private static readonly int MenuWidth = 220;
        private static readonly int MenuHeight = 200;
        private static readonly int ButtonSeparation = 4;

        /// <summary>
        /// Only the buttons made from links, kept apart from CloseButton so Display resets just
        /// these.
        /// </summary>
        private readonly List<TextButton> _linkButtons = new List<TextButton>();

        public LinkScreen() : base("link-container", "button.social", "ui_ico_menu", "ui_start_background_extras", MenuWidth, MenuHeight)
        {
            var soundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            // Each button is one UI text line tall plus the top and bottom insets of the pink box.
            int buttonHeight = SimpleFont.UiHeight + BoxPink.InsetTop + BoxPink.InsetBottom;
            int y = ContentAreaTop - buttonHeight;

            foreach (var link in ReadLinks())
            {
                // Copied to a local so each button's callback captures its own link's url.
                var url = link.Value;
                // The label comes from the link's name used as a text key; ContentPadding + 1 and
                // y place the button, and it spans the content area's width.
                var button = new TextButton("link-" + link.Key, BoxPink, BoxBlue, TextManager.Instance.GetText(link.Key), SimpleFont,
                    Color.White, Blue, ContentPadding + 1, y, 0, ContentAreaWidth, buttonHeight);
                button.Callback = () => OpenLink(url);
                button.SoundHover = soundHover;
                button.SoundUse = soundUse;
                Menu.AddChildComponent(button);
                Navigator.Add(button);
                _linkButtons.Add(button);
                // Each next button moves down in y by its height plus ButtonSeparation: with a
                // buttonHeight of 20, y goes ContentAreaTop - 20, then ContentAreaTop - 44, then
                // ContentAreaTop - 68.
                y -= buttonHeight + ButtonSeparation;
            }

            // Registered only after the loop, so the close button follows the last link in the
            // navigator.
            Navigator.Add(CloseButton);
        }

        private static void OpenLink(string url)
        {
            // Any exception from opening the page is logged with the url and swallowed, so a
            // failing link leaves the menu usable.
            Logger.Info("Opening link {0}", url);
            try
            {
                OSUtil.OpenWebpage(url);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while opening link {0}", url);
            }
        }

        /// <summary>
        /// Pairs of text key and url, in the order of the descriptor; none when it is missing.
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadLinks()
        {
            var links = new List<KeyValuePair<string, string>>();
            // The content directory fills the placeholder: "Content" gives "Content/data/links".
            var path = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
            try
            {
                // Nodes are handled in document order. Only link elements whose name and url are
                // both non-empty are kept, and duplicates are kept too. Errors reported through
                // the last callback are logged. An exception ends the read, and the links gathered
                // before it are still returned.
                XmlParser.Parse(path, node =>
                {
                    if (node.Name == "link")
                    {
                        var name = node.GetAttribute("name", null);
                        var url = node.GetAttribute("url", null);
                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(url))
                        {
                            links.Add(new KeyValuePair<string, string>(name, url));
                        }
                    }
                }, null, (s, exception) => Logger.Error(exception, s));
            }
            catch (Exception e)
            {
                Logger.Warn("No links descriptor at {0} : {1}", path, e.Message);
            }

            return links;
        }

        /// <summary>
        /// The link buttons are made inputable again every time the screen is shown, before the
        /// base menu displays it.
        /// </summary>
        public override void Display()
        {
            foreach (var button in _linkButtons)
            {
                button.Inputable = true;
            }

            base.Display();
        }
    }
}
