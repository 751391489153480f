/*
 * Shows a full-screen credits roll: lines of credits scroll downward through a centered panel,
 * framed by a title box, a back button and an optional gamepad legend. Display reads lines from
 * the localized credits text and from a sound credits file into a string queue. It then places up
 * to 32 of them as text items at decreasing Y positions. Update moves the panel's content items
 * down one pixel per 16 ms step, drops each one that passes the panel's bottom and places the next
 * queued line above the others. The screen returns to the extras menu when the last line leaves,
 * or when a back or confirm key or button is pressed.
 */
using game.common;
using game.font;
using game.input;
using game.layer;
using game.ninepatch;
using game.sound;
using game.sprite;
using game.text;
using game.texture;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.IO;

namespace game.ui
{
    public class CreditsScreen : UiItem
    {
        private static readonly int DefaultZ = 1;
        /// <summary>
        /// MenuHeight is also the Y past which a scrolling line is removed, and MenuWidth minus 8
        /// is the wrap width of each credits line.
        /// </summary>
        private static readonly int MenuWidth = 300;
        private static readonly int MenuHeight = 200;

        private static readonly int ButtonWidth = 160;
        private static readonly int ButtonSeparate = 2;

        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly Ninepatch _menu;
        private readonly Ninepatch _title;

        /// <summary>
        /// Holds credit lines not yet turned into text items; _latestBitmapText is the most
        /// recently placed item, the anchor that each new line is stacked above.
        /// </summary>
        private readonly Queue<string> _textToDisplayQueue;
        private readonly Queue<BitmapText> _bitmapTextQueue;
        private BitmapText _latestBitmapText;
        private readonly TextButton _closeButton;

        /// <summary>
        /// Number of lines placed when Display starts.
        /// </summary>
        private readonly int _queueSize = 32;

        /// <summary>
        /// Milliseconds gathered toward the next 16 ms scroll step.
        /// </summary>
        private int _elapsedTime;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;

        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;



        /// <summary>
        /// Starts hidden at a placeholder size of 1000 by 1000; each Update step resizes it to
        /// match the parent.
        /// </summary>
        public CreditsScreen() : base("credits-container", 0, 0, DefaultZ, 1000, 1000, 1)
        {
            Visible = false;
            _textToDisplayQueue = new Queue<string>();
            _bitmapTextQueue = new Queue<BitmapText>(_queueSize);

            // Backgrounds and panels
            NinepatchData menuBackgroundData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            NinepatchData titleBackgroundData = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            NinepatchData buttonUpData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            NinepatchData buttonHoverData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            // Fonts
            BitmapFontData bitmapFont = BitmapFontsManager.Instance.GetFont();
            BitmapFontData bitmapFontBold = BitmapFontsManager.Instance.GetBoldFont();

            // Images
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            // A white box tinted black, stretched to the full screen in Update so it covers
            // whatever lies behind.
            _blackBackgroundImage.ColorSet(Microsoft.Xna.Framework.Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            // Panels
            _menu = new Ninepatch("menu-ninepatch", menuBackgroundData, 0, 0, DefaultZ, MenuWidth, MenuHeight);
            AddChildComponent(_menu);

            Label creditsTitle = new Label("title-text", bitmapFontBold, TextManager.Instance.GetText("button.credits").ToUpperInvariant(), 0, 0, 0);
            creditsTitle.ColorSet(UiItem.Blue);

            Image iconHogi = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_credits"), 0, 0, 0);

            int titlePadding = 2;
            // Example: an icon 16 wide and a title 60 wide give 16 + 60 + 12 + 6 = 94 pixels.
            int titleWidth = iconHogi.Width + creditsTitle.Width + 12 + titlePadding * 3;
            int titleHeight = bitmapFontBold.UiHeight + titleBackgroundData.SourceInsetTop + titleBackgroundData.SourceInsetBottom;

            _title = new Ninepatch("title-container", titleBackgroundData, 0, 0, 0, titleWidth, titleHeight);

            AddChildComponent(_title);
            _title.AddChildComponent(creditsTitle);
            _title.AddChildComponent(iconHogi);

            int creditsX = iconHogi.Width + titlePadding * 2;

            // Centers the title text in the space right of the icon. Continuing the example,
            // creditsX is 20, so X = 20 + (94 - 20 - 60) / 2 = 27.
            creditsTitle.X = creditsX + (_title.Width - creditsX - creditsTitle.Width) / 2;
            creditsTitle.Y = 0;

            iconHogi.X = titlePadding;
            iconHogi.Y = (_title.Height - iconHogi.Height) / 2;

            // Buttons
            string buttonText = "<   " + TextManager.Instance.GetText("button.back");
            // This label only measures the text to size the back button: its width plus 8 pixels
            // of padding.
            Label backLabel = new Label("dummy", bitmapFont, buttonText, 0, 0, 0);

            _closeButton = new TextButton("back", buttonUpData, buttonHoverData, buttonText, bitmapFont, Microsoft.Xna.Framework.Color.White, UiItem.Blue, 0, 0, 0, backLabel.Width + titlePadding * 4, bitmapFont.UiHeight + buttonUpData.InsetBottom + buttonUpData.InsetTop);
            _closeButton.Callback = () => { UiComponent.Instance.ShowExtrasMenu(); };
            AddChildComponent(_closeButton);

            // Sounds
            SoundFx buttonHoverSound = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            SoundFx buttonUseSound = SoundMusicComponent.Instance.GetSound("fx_ui_accept");

            _closeButton.SoundHover = buttonHoverSound;
            _closeButton.SoundUse = buttonUseSound;


            // Gamepad buttons
            BitmapFontData smallFont = BitmapFontsManager.Instance.GetFont();

            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonOk);

            _gamepadTextOk = new Label("legend_ok_text", smallFont, " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
            _gamepadTextOk.ColorSet(UiItem.LegendTextColor);
            _gamepadTextOk.SetShadow(UiItem.LegendTextShadowColor);
            AddChildComponent(_gamepadTextOk);

            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonCancel);

            _gamepadTextCancel = new Label("legend_cancel_text", smallFont, TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
            _gamepadTextCancel.ColorSet(UiItem.LegendTextColor);
            _gamepadTextCancel.SetShadow(UiItem.LegendTextShadowColor);
            AddChildComponent(_gamepadTextCancel);

            // Multiplatform
            if (GamepadManager.Instance.HasGamepad)
            {
                // The OK legend stays hidden in both branches; only the back legend depends on
                // whether a gamepad is present.
                _gamepadButtonOk.Visible = false;
                _gamepadTextOk.Visible = false;

                _gamepadButtonCancel.Visible = true;
                _gamepadTextCancel.Visible = true;
            }
            else
            {
                _gamepadButtonOk.Visible = false;
                _gamepadTextOk.Visible = false;

                _gamepadButtonCancel.Visible = false;
                _gamepadTextCancel.Visible = false;
            }

            // Escape, Backspace, Enter or the interact binding each close the screen. Repeats from
            // a held key are ignored, so one press closes once, and the event is marked consumed.
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = (KeyEvent e) =>
                {
                    if (!e.AutoRepeat)
                    {
                        if (e.Key == Keys.Escape || e.Key == Keys.Back || e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e))
                        {
                            _closeButton.OnUse();

                            e.Consumed = true;
                        }
                    }
                }
            };

            // Gamepad select and back both close the screen; unlike the key handler, this one does
            // not mark the event consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = (GamepadEvent gamepadEvent) =>
                {
                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                }
            };
        }

        public override void Display()
        {
            // Resetting first lets Display run again after an earlier roll: old lines, queued text
            // and the stacking anchor are all discarded.
            _latestBitmapText = null;
            _textToDisplayQueue.Clear();
            _bitmapTextQueue.Clear();
            _menu.ContentItem.RemoveAllChildComponent();

            // Read credits text
            String text = TextManager.Instance.GetText("text.credits.ui");
            // Any IOException while splitting the text is ignored, leaving whatever lines were
            // already queued.
            try
            {
                using StringReader textReader = new StringReader(text);
                //read line by line
                while (textReader.Peek() >= 0)
                {
                    string line = textReader.ReadLine();
                    if (line != null)
                    {
                        _textToDisplayQueue.Enqueue(line);
                    }
                }
            }
            catch (IOException)
            {
            }

            // The sound credits follow the main credits in the queue. Any failure opening or
            // reading the file is swallowed, and the roll then shows only the main text.
            try
            {
                using StreamReader reader = new StreamReader(TitleContainer.OpenStream(String.Format("{0}/string/sound_credits.txt", SettingsGlobal.ContentDirectory)));
                //read line by line
                while (reader.Peek() >= 0)
                {
                    string line = reader.ReadLine();
                    if (line != null)
                    {
                        _textToDisplayQueue.Enqueue(line);
                    }
                }
            }
            catch (Exception)
            {
            }

            // The first line goes at Y -20 and each of the next 31 calls stacks one line above the
            // last. Since each later removal adds at most one line, at most 32 items exist at
            // once, and the rest wait in the string queue.
            QueueText(-20);

            for (int i = 0; i < _queueSize - 1; ++i)
            {
                QueueText();
            }

            Update(0);
            base.Display();

            Inputable = true;

            UiComponent.Instance.SetEffectCrt();
            _elapsedTime = 0;
        }

        public override void Update(int elapsedMilliseconds)
        {
            _elapsedTime += elapsedMilliseconds;

            // At most one step runs per call, and leftover time stays in _elapsedTime. A call that
            // arrives before 16 ms have gathered skips layout and base.Update entirely.
            if (_elapsedTime < 16)
            {
                return;
            }

            _elapsedTime -= 16;

            // Layout is recomputed on every step, so the screen follows any resize of its parent.
            Width = ParentItem.Width;
            Height = ParentItem.Height;

            X = 0;
            Y = 0;

            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;

            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            // Center menu
            _menu.X = (Width - _menu.Width) / 2;
            _menu.Y = (Height - _menu.Height) / 2; 
            
            // Atualiza posicao dos elementos
            for (int i = _menu.ContentItem.Children.Count - 1; i >= 0; i--)
            {
                UiItem textItem = _menu.ContentItem.Children[i];
     
                // One pixel per 16 ms step, about 62 pixels per second when updates keep pace.
                textItem.Y += 1;
                textItem.PositionChanged = true;

                // Removing out of area texts
                if (textItem.Y > MenuHeight)
                {
                    _menu.ContentItem.RemoveChildComponent(textItem);
                    QueueText();

                    // The children only run out once the string queue is empty, since each removal
                    // otherwise adds a replacement; the roll then ends as if back had been
                    // pressed.
                    if (_menu.ContentItem.Children.Count == 0)
                    {
                        _closeButton.OnUse();
                    }
                }
            }

            _title.X = _menu.X + 8;
            // The title box sits 8 pixels in from the panel's left edge and 4 pixels above its
            // bottom.
            _title.Y = _menu.Y + _menu.Height - _title.Height - 4;

            _closeButton.X = _menu.X + 8;
            // The back button sits level with the top of the panel's content area.
            _closeButton.Y = _menu.Y + _menu.ContentItem.Y;


            // Gamepad buttons

            int gamepadY = _menu.Y - _gamepadButtonOk.Height - ButtonSeparate;

            // The legend row sits above the panel, with a 2 pixel gap. The OK pair is aligned to
            // the panel's left edge and the back pair to its right edge, with the back text placed
            // left of its icon.
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = gamepadY;

            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = gamepadY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = _gamepadButtonOk.Y;

            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;



            base.Update(elapsedMilliseconds);
        }

        public override void Hide()
        {
            // Mirrors Display: input is turned off and the CRT effect removed before hiding.
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            base.Hide();
        }


        private BitmapText QueueText(int extraOffset = 0)
        {
            // Adds one pixel of spacing to the regular font's line height.
            int lineHeight = BitmapFontsManager.Instance.GetFont().LineHeight + 1;

            if (_textToDisplayQueue.Count > 0) 
            {
                string fieldText = _textToDisplayQueue.Dequeue();

                // The new line goes above the latest one by the larger of the latest item's real
                // (wrapped) height and lineHeight. Example: LineHeight 9 gives lineHeight 10. If
                // the latest item is at Y -20 and 10 tall, the new line goes at -30; if it wrapped
                // to 20 tall, the new line goes at -40. With no latest item, Y is just
                // extraOffset.
                int y = extraOffset + (_latestBitmapText != null ? _latestBitmapText.Y - (_latestBitmapText.GetRealTextHeight() > lineHeight ? _latestBitmapText.GetRealTextHeight() : lineHeight) : 0);
                bool isKey = false;

                // A leading underscore marks a heading: it is stripped and the line is drawn in
                // the bold font.
                if (fieldText.StartsWith("_")) 
                {
                    fieldText = fieldText.Substring(1);
                    isKey = true;
                }
                
                BitmapFontData fontData = isKey ? BitmapFontsManager.Instance.GetBoldFont() : BitmapFontsManager.Instance.GetFont();
                // Each line wraps at MenuWidth - 8 = 292 pixels and is centered.
                BitmapText text = new BitmapText("credits-line", fontData, fieldText, 0, y, 0, MenuWidth - 8, MenuHeight, true);
                text.SetAlignCenter();
                text.Update(0);
                _menu.AddChildComponent(text);
                // This item becomes the anchor for the next line's position.
                _latestBitmapText = text;
            }

            return null;
        }

        /// <summary>
        /// The whole screen draws from the shared UI atlas.
        /// </summary>
        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
