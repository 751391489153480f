/*
 * Abstract base for a pressable UI item that turns mouse and touch input into OnUse calls, which
 * play the use sound and run Callback. Listeners route enter, press, release and exit into
 * handlers that track _down and _hover, and normally releasing a pressed button fires OnUse once.
 * With Repeat on, release fires nothing. Instead, Update fires OnUse as soon as the button is down
 * and then once per RepeatSpeed milliseconds while held. It also polls touches each frame to press
 * or release the button as a finger enters or leaves it.
 */
using Microsoft.Xna.Framework.Input.Touch;
using game.input;
using game.sound;
using game.sprite;
using game.manager;
using System;

namespace game.ui {
    public abstract class Button : UiItem {
        
        private static readonly int RepeatSpeed = 100;

        private readonly int _repeatSpeed;
        private bool _repeat;
        private int _repeatCount;
        private int _timer;
        private bool _down;
        private bool _hover;
        private bool _downWithTouch;
        private bool _silent;
        private SoundFx _soundHover;
        private SoundFx _soundUse;
        private Action _callback;

        protected Button(string id, int x, int y, int z, int width, int height) : base(id, x, y, z, width, height, 1, false) {
            _repeatSpeed = RepeatSpeed;
            BroadcastEventsToChildren = false;
            MouseListener = new MouseAdapter() {
                MouseReleasedAction = e => OnReleased(),
                MousePressedAction = e => OnPressed(),
                MouseEnteredAction = e => OnEnter(),
                MouseExitedAction = e => OnExit()
            };
            // A touch has no hover phase, so a press also enters and a release also exits; outside
            // Repeat mode a tap fires OnUse once.
            TouchListener = new TouchAdapter() {
                TouchPressedAction = touchEvent => {
                    OnEnter();
                    OnPressed();
                },
                TouchReleasedAction = touchEvent => {
                    OnReleased();
                    OnExit();
                }
            };
        }

        public override void Update(int elapsedMilliseconds) {
            base.Update(elapsedMilliseconds);
            if (_repeat) {
                if (Visible && Inputable) {
                    bool lastDownWithTouch = _downWithTouch;
                    _downWithTouch = false;
                    if (TouchManager.Instance.TouchState.Count > 0) {
                        for (var index = 0;
                             index < TouchManager.Instance.TouchState.Count;
                             index++) {
                            TouchLocation touchLocation = TouchManager.Instance.TouchState[index];
                            var touchX = (int) touchLocation.Position.X;
                            // Touch Y is flipped against the window height so it is measured from
                            // the window's bottom, the way InputRectangle is compared.
                            var touchY = DisplayManager.Instance.WindowFrame.Height - (int) touchLocation.Position.Y;
                            if (InputRectangle.Contains(touchX, touchY)) {
                                _downWithTouch = true;
                                break;
                            }
                        }
                    }

                    // Acts only on a change, so a held finger presses once, and lifting it or
                    // sliding off releases once.
                    if (lastDownWithTouch != _downWithTouch) {
                        if (_downWithTouch) {
                            OnEnter();
                            OnPressed();
                        }
                        else {
                            _repeatCount = 0;
                            OnReleased();
                            OnExit();
                        }
                    }
                }
                else {
                    _downWithTouch = false;
                }

                // The first OnUse comes on the first frame the button is down, then one more per
                // full RepeatSpeed. A 250 ms first frame gives one at once plus two from the timer
                // (250, 150, 50), leaving 50 for the next frame.
                if (_down) {
                    if (_repeatCount == 0) {
                        _repeatCount++;
                        OnUse();
                    }

                    _timer += elapsedMilliseconds;
                    while (_timer > _repeatSpeed) {
                        _repeatCount++;
                        _timer -= _repeatSpeed;
                        OnUse();
                    }
                }
                else {
                    // Releasing resets the timer, so the next press starts with an immediate
                    // OnUse.
                    _timer = 0;
                    _repeatCount = 0;
                }
            }
        }

        public virtual void OnPressed() {
            _down = true;
        }

        public virtual void OnReleased() {
            // In Repeat mode the uses already fired while the button was held, so release adds
            // none.
            if (_down && !_repeat) {
                OnUse();
            }

            _down = false;
        }

        public bool IsMouseOver() {
            return _hover;
        }

        public virtual void OnUse() {
            if (!_silent && _soundUse != null) {
                SoundMusicComponent.Instance.Play(_soundUse);
            }

            // Haptic feedback only accompanies a callback.
            if (_callback != null) {
                _callback();
                TouchManager.Instance.Haptic();
            }
        }

        public virtual void OnEnter() {
            _hover = true;
            if (!_silent && _soundHover != null) {
                SoundMusicComponent.Instance.Play(_soundHover);
            }
        }

        public virtual void OnExit() {
            // Leaving clears _down, so a press released outside the button does not fire OnUse.
            _down = false;
            _hover = false;
        }

        public Action Callback {
            get {
                return _callback;
            }
            set {
                _callback = value;
            }
        }

        /// <summary>
        /// Disabling or hiding clears press and hover, so the button never comes back already
        /// pressed; Visible below does the same.
        /// </summary>
        public override bool Inputable {
            get {
                return base.Inputable;
            }
            set {
                _down = false;
                _hover = false;
                base.Inputable = value;
            }
        }

        public override bool Visible {
            get {
                return base.Visible;
            }
            set {
                _down = false;
                _hover = false;
                base.Visible = value;
            }
        }

        public bool Repeat {
            get {
                return _repeat;
            }
            set {
                _repeat = value;
            }
        }

        public SoundFx SoundHover {
            get {
                return _soundHover;
            }
            set {
                _soundHover = value;
            }
        }

        public SoundFx SoundUse {
            get {
                return _soundUse;
            }
            set {
                _soundUse = value;
            }
        }

        public bool Silent {
            get {
                return _silent;
            }
            set {
                _silent = value;
            }
        }
    }
}
