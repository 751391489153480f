/*
 * Shows one subtitle as centred text over a background strip, with a black copy of the text one
 * pixel off as a shadow. Setup stores the string and whether input may dismiss it. Display copies
 * that string into both texts and sizes them, and Update re-lays everything out each frame against
 * the parent's size. Key, gamepad and touch presses only set a flag through OnAction; the next
 * Update turns that flag into HandleAction, which first ends a running reveal and otherwise runs
 * the close callback. Input is held off for a short time after each Display, and again briefly
 * after each handled press.
 */
using System;
using game.font;
using game.input;
using game.logger;
using game.texture;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class SubtitleDialog : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SubtitleDialog));
        /// <summary>
        /// Milliseconds; Display blocks input for twice this, 200 ms.
        /// </summary>
        private static readonly int INPUT_BLOCK_TIME = 100;
        private static readonly int DEFAULT_Z = 1;
        /// <summary>
        /// Number of text lines the background strip is sized for in Display.
        /// </summary>
        private static readonly int DEFAULT_LINE_COUNT = 3;
        private static readonly int DIALOG_HEIGHT_OFFSET = 0;
        private static readonly int DEFAULT_BORDER_OFFSET = 16;

        private readonly Image _container;

        private readonly BitmapText _textBitmapText;
        private readonly BitmapText _textShadowBitmapText;

        /// <summary>
        /// Set by Setup but copied into both texts only in Display, so a later Setup shows nothing
        /// new until Display runs again.
        /// </summary>
        private string _text;

        /// <summary>
        /// Raised by OnAction from the input handlers and cleared by the next Update, which then
        /// calls HandleAction.
        /// </summary>
        private bool _inputActionFlag;

        private Action _closeCallback;
        private Action _displayCallback;

        /// <summary>
        /// Counts down in Update while Inputable is false; reaching zero or below makes the dialog
        /// inputable again.
        /// </summary>
        private int _timeBeforeInputable;
        /// <summary>
        /// When false, as SubtitlePlayer sets it, all three input handlers ignore presses.
        /// </summary>
        private bool _respondToUserAction;

        public SubtitleDialog() : base("subtitle-container", 0, 100, DEFAULT_Z, UiComponent.Instance.ScreenUiWidth, UiComponent.Instance.ScreenUiHeight, 1, false)
        {
            // Hidden and deaf to input until Display runs.
            Visible = false;
            Inputable = false;

            var texture = TextureManager.Instance.GetTexture("ui_subtitle_background");
            _container = new Image("container", texture, 0, 0, 0, texture.Width, texture.Height);
            AddChildComponent(_container);

            // The shadow copy is added before the main text and coloured black; Update keeps it
            // one pixel right of and one pixel above the main text.
            _textShadowBitmapText = new BitmapText("text-dialog", BitmapFontsManager.Instance.GetFont(), "", 0, 0, DEFAULT_Z);
            _textShadowBitmapText.SetAlignCenter();
            _textShadowBitmapText.ColorSet(Color.Black);
            AddChildComponent(_textShadowBitmapText);

            _textBitmapText = new BitmapText("text-dialog", BitmapFontsManager.Instance.GetFont(), "", 0, 0, DEFAULT_Z);
            _textBitmapText.SetAlignCenter();
            AddChildComponent(_textBitmapText);

            UpdateGeometry(0);

            KeyListener = new KeyAdapter()
            {
                KeyPressedAction = e =>
                {
                    // Auto-repeated keys and keys already consumed by another listener are
                    // ignored.
                    if (_respondToUserAction && Inputable && !e.Consumed && !e.AutoRepeat)
                    {
                        if (e.Key == Microsoft.Xna.Framework.Input.Keys.Escape
                            || e.Key == Microsoft.Xna.Framework.Input.Keys.Space
                            || e.Key == Microsoft.Xna.Framework.Input.Keys.Enter
                            || e.Key == Microsoft.Xna.Framework.Input.Keys.Back
                            || InputComponent.KEY_INTERACT.IsTriggeredFor(e))
                        {
                            OnAction();
                            e.Consumed = true;
                        }

                        // Clearing Inputable after a handled key stops a second key press before
                        // the next Update; that Update turns it back on, since the countdown is
                        // already at zero and only drops further.
                        if (e.Consumed)
                        {
                            Inputable = false;
                        }
                    }
                }
            };

            GamepadListener = new GamepadAdapter()
            {
                ButtonPressedAction = (gamepadEvent) =>
                {
                    // Unlike the key handler, this path checks neither Inputable nor an earlier
                    // consumption, only the dialog's flag and auto-repeat.
                    if (_respondToUserAction && !gamepadEvent.AutoRepeat)
                    {
                        var consumed = false;

                        if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_MENU.IsTriggeredFor(gamepadEvent))
                        {
                            OnAction();
                            consumed = true;
                        }

                        if (consumed)
                        {
                            Inputable = false;
                        }
                    }
                }
            };

            TouchListener = new TouchAdapter()
            {
                TouchPressedAction = evnt =>
                {
                    // Any touch counts as the action here, with no key or button filter.
                    if (_respondToUserAction)
                    {
                        OnAction();
                        Inputable = false;
                    }
                }
            };
        }

        /// <summary>
        /// Must come before Display, which is where the text reaches the BitmapTexts.
        /// </summary>
        public void Setup(string text, bool respondToUserAction)
        {
            _text = text;
            _respondToUserAction = respondToUserAction;
        }

        public override void Display()
        {
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            Y = 0;

            _container.Width = Width + 2;
            // Strip height is three font lines plus 8; with a UiHeight of 12 it is 3 * 12 + 8 =
            // 44.
            _container.Height = DEFAULT_LINE_COUNT * _textBitmapText.Font.UiHeight + 8;
            _container.X = 0;
            _container.Y = DIALOG_HEIGHT_OFFSET;

            // Updatable stays off while the texts are reloaded and is turned back on only after
            // base.Display and the display callback.
            Updatable = false;

            _textBitmapText.Text = _text;
            _textBitmapText.Height = _container.Height;
            _textBitmapText.Width = (int)(_container.Width * .9f);
            _textBitmapText.Update(0);

            // StopReveal after Update(0) so the new text appears at once rather than being
            // revealed.
            _textBitmapText.StopReveal();

            _textShadowBitmapText.Text = _text;
            _textShadowBitmapText.Height = _container.Height;
            _textShadowBitmapText.Width = (int)(_container.Width * .9f);
            _textShadowBitmapText.Update(0);

            _textShadowBitmapText.StopReveal();

            base.Display();

            if (_displayCallback != null)
            {
                _displayCallback();
            }

            Updatable = true;
            Inputable = false;
            // Example of the block: at 16 ms a frame, 200 ms takes 13 Updates, since 200 - 13 * 16
            // = -8 is the first value at or below zero.
            _timeBeforeInputable = INPUT_BLOCK_TIME * 2;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (!Inputable)
            {
                _timeBeforeInputable -= elapsedMilliseconds;
                if (_timeBeforeInputable <= 0)
                {
                    _timeBeforeInputable = 0;
                    Inputable = true;
                }
            }

            Width = ParentItem.Width;
            Height = ParentItem.Height;

            // Layout is redone each frame so the strip follows the parent's size. Example: a
            // parent 320 wide gives a 322-wide strip, text width (int)(322 * .9) = 289 and X =
            // (322 - 289) / 2 = 16.
            _container.Width = Width + 2;

            _textBitmapText.Width = (int)(_container.Width * .9f);
            _textBitmapText.X = (_container.Width - _textBitmapText.Width) / 2;
            _textBitmapText.Height = _container.Height;
            // Y is the first line's; lines go down from it, so the block of lines is centred in the
            // strip whatever their count. Example: strip 44 high, 2 lines of 12, Y = 34 - 12 = 22.
            _textBitmapText.Y = (_container.Height + _textBitmapText.GetTextHeight()) / 2 - _textBitmapText.Font.UiHeight;

            _textShadowBitmapText.Width = _textBitmapText.Width;
            _textShadowBitmapText.X = _textBitmapText.X + 1;
            _textShadowBitmapText.Height = _textBitmapText.Height;
            _textShadowBitmapText.Y = _textBitmapText.Y - 1;


            // The deferred action runs here, after layout and before base.Update.
            if (_inputActionFlag)
            {
                _inputActionFlag = false;
                HandleAction();
            }


            base.Update(elapsedMilliseconds);
        }

        public void OnAction()
        {
            _inputActionFlag = true;
        }

        /// <summary>
        /// Public, so a direct call skips the flag and runs at once. The first action on a text
        /// that is still revealing only finishes the reveal; the close callback needs a second
        /// action.
        /// </summary>
        public void HandleAction()
        {
            if (_textBitmapText != null)
            {
                if (_textBitmapText.IsRevealing())
                {
                    _textBitmapText.StopReveal();
                }
                else if (_closeCallback != null)
                {
                    Logger.Debug("executing callback of message ");
                    _closeCallback();
                }
            }
        }

        public override void Hide()
        {
            // Input is turned off before hiding so no press reaches a hidden dialog.
            Inputable = false;
            base.Hide();
        }

        public Action CloseCallback { get => _closeCallback; set => _closeCallback = value; }

        public Action DisplayCallback { get => _displayCallback; set => _displayCallback = value; }

        public BitmapText TextBitmapText => _textBitmapText;

        public BitmapText TextShadowBitmapText => _textShadowBitmapText;

        /// <summary>
        /// Atlas comes from the background image.
        /// </summary>
        public override TextureAtlas TextureAtlas => _container.TextureAtlas;
    }
}
