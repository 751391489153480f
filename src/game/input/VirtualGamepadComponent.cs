/*
 * Draws an on-screen gamepad for touch input and turns touches into game actions. One shared
 * instance, created on first use, builds a direction pad and five buttons in Initialize. Resize
 * then lays them out in a virtual space whose origin is the bottom-left corner, with y growing
 * upward, so Initialize must run before Resize and Update. Each Update decides whether the pad is
 * shown and maps every active touch into that space. Each control tests each touch, the buttons
 * turn press and release changes into actions written to InputComponent, and the pad writes
 * MoveAction. The visible controls are rebuilt into a batch every frame, and Draw renders that
 * batch in screen space.
 */
using game.action;
using game.action.predefined.spawn;
using game.batch;
using game.common;
using game.effect;
using game.input.haptic;
using game.manager;
using game.util;
using game.ui;
using game.component;
using game.logger;
using game.sprite;
using game.texture;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using XnaRectangle = Microsoft.Xna.Framework.Rectangle;
using System;
using Coroutine;

namespace game.input
{
    public class VirtualGamepadComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VirtualGamepadComponent));
        #region attributes
        /// <summary>
        /// Default delay, in milliseconds, before the pad reappears once it may be shown again.
        /// </summary>
        public static readonly int DefaultTimedShowTime = 500;
        /// <summary>
        /// With the private constructor, this Lazy makes Instance the only instance; it is created
        /// on first access.
        /// </summary>
        private static readonly Lazy<VirtualGamepadComponent> Lazy = new Lazy<VirtualGamepadComponent>(() => { return new VirtualGamepadComponent(); });
        #endregion

        #region Methods
        public static VirtualGamepadComponent Instance => Lazy.Value;
        #endregion

        #region instance attributes
        BaseEffect _effect;
        Matrix _worldMatrix = Matrix.Identity;
        Matrix _projectionMatrix = Matrix.Identity;
        Matrix _viewMatrix = Matrix.Identity;
        Batches _batches;
        VirtualDPad _dpad;
        VirtualButton _buttonRun;
        VirtualButton _buttonInteract;
        VirtualButton _buttonLight;
        VirtualButton _buttonInventory;
        VirtualButton _buttonMenu;
        /// <summary>
        /// _timedShowElapsed counts down from _timedShowTime while the pad is allowed to show but
        /// is still held hidden.
        /// </summary>
        int _timedShowTime = DefaultTimedShowTime;
        int _timedShowElapsed;

        /// <summary>
        /// Written by the direction pad during Update and cleared at the start of each Update, so
        /// it is null on any frame without a touch on the pad.
        /// </summary>
        public GameAction MoveAction { get; set; }
        public bool ForceHide;
        #endregion

        private VirtualGamepadComponent()
        {
            Enabled = true;
        }

        public override void Initialize()
        {
            _effect = EffectManager.Instance.GetStandardEffect();
            _batches = new Batches("VirtualGamepadComponent", 16, 512, false, false, false);

            // On phones the controls are created at double scale; the dpad's dead and extra zones
            // are scaled with it.
            float scale = OSUtil.IsPhone() ? 2f : 1f;
            _dpad = new VirtualDPad(scale); 
            
            // Interact, inventory, menu and light act only on a short tap (see
            // VirtualButton.Update). Interact also clears ActivatePressed, which Update sets while
            // the button is held.
            _buttonInteract = new VirtualButton("interact", "ui_gamepad_virtual_action_interact", scale, releasedAction: () =>
            {
                InputComponent.Instance.ActionToDispatch = GameAction.ActivateObjectAction;
                InputComponent.Instance.ActivatePressed = false;
            });

            _buttonInventory = new VirtualButton("inventory", "ui_gamepad_virtual_inventory", scale, releasedAction: () =>
            {
                InputComponent.Instance.ActionUiToDispatch = InputComponent.GameActionUI.INVENTORY;
            });
            
            _buttonMenu = new VirtualButton("menu","ui_gamepad_virtual_menu", scale, releasedAction: () =>
            {
                InputComponent.Instance.ActionUiToDispatch = InputComponent.GameActionUI.INGAME_MENU;
            });
            
            _buttonLight = new VirtualButton("light","ui_gamepad_virtual_action_light", scale, releasedAction: () =>
            {
                InputComponent.Instance.ActionToDispatch = GameAction.NextObject1Action;
            });
            
            // Run has no actions; its state is read through ButtonRunTouched.
            _buttonRun = new VirtualButton("run","ui_gamepad_virtual_action_run", scale);
        }
        
        public override void Resize(XnaRectangle windowRectangle)
        {
            base.Resize(windowRectangle);

            // Size of the virtual space: window size divided by the display scale, so a 1920x1080
            // window at scale 2 gives 960x540 units. The projection maps y 0 to the bottom edge,
            // so y grows upward, and Update flips touch positions to match.
            int w = DisplayManager.Instance.WindowFrame.Width / DisplayManager.Instance.Scale;
            int h = DisplayManager.Instance.WindowFrame.Height / DisplayManager.Instance.Scale;
            Logger.Debug("reshape to size {0}x{1}", w, h);
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, w, 0, h, 0f, 100000f);
            
            int vw = DisplayManager.Instance.WindowFrame.Width / DisplayManager.Instance.Scale;
            int vh = DisplayManager.Instance.WindowFrame.Height / DisplayManager.Instance.Scale;

            // The pad sits 16 units from the bottom-left corner. It is updated with 0 ms before
            // its RectDraw is used to place the buttons.
            _dpad.X = 16;
            _dpad.Y = 16;
            _dpad.Update(0);
            
            // The right-hand buttons mirror the pad horizontally: vw minus a pad x value reflects
            // it across the screen. Interact and inventory center on the reflected pad center, run
            // starts at the reflected right edge, and light sits one interact-button width left of
            // the reflected left edge.
            _buttonInteract.X = vw - _dpad.RectDraw.CenterX - _buttonInteract.Width / 2;
            _buttonInteract.Y = _dpad.RectDraw.Bottom;
            _buttonInteract.Update(0);

            _buttonRun.X = vw - _dpad.RectDraw.Right;
            _buttonRun.Y = _dpad.RectDraw.CenterY - _buttonRun.Height / 2;
            _buttonRun.Update(0);
            
            _buttonLight.X = vw - _dpad.RectDraw.Left - _buttonInteract.Width;
            _buttonLight.Y = _dpad.RectDraw.CenterY - _buttonLight.Height / 2;
            _buttonLight.Update(0);

            _buttonInventory.X = vw - _dpad.RectDraw.CenterX - _buttonInventory.Width / 2;
            _buttonInventory.Y = _dpad.RectDraw.Top - _buttonInventory.Height;
            _buttonInventory.Update(0);

            // Menu goes in the top-right corner with the same 16-unit margin; since y grows
            // upward, vh - 16 - height is near the top.
            _buttonMenu.X = vw - 16 - _buttonMenu.Width;
            _buttonMenu.Y = vh - 16 - _buttonMenu.Height;
            _buttonMenu.Update(0);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;
            MoveAction = null;

            // The pad is wanted only when there is no physical gamepad, no forced hide, input is
            // accepted, no UI component is open and no screen fade is running.
            bool show = !GamepadManager.Instance.HasGamepad && !ForceHide && InputComponent.Instance.Inputable && !UiComponent.Instance.HasCurrentUiComponent() && !ScreenFaderComponent.Instance.HasFadeOngoing();
            // While hidden the countdown is reset, so each time the conditions return the pad
            // stays hidden for another _timedShowTime: 500 ms is about 30 frames at 60 frames a
            // second.
            if (!show)
            {
                _timedShowElapsed = _timedShowTime;
            }
            else if (_timedShowElapsed > 0)
            {
                show = false;
                _timedShowElapsed -= elapsedMilliseconds;
            }

            if (show)
            {
                // Each control's per-frame touched flag is cleared before the touches are tested.
                // A control therefore counts as touched only if a current touch lands on it.
                _dpad.Reset();
                _buttonInteract.Reset();
                _buttonRun.Reset();
                _buttonLight.Reset();
                _buttonInventory.Reset();
                _buttonMenu.Reset();

                // Every touch is offered to every control, so the pad and a button can be held at
                // the same time. Only Pressed and Moved touches count, so lifting a finger
                // releases its control.
                for (int indexTouch = 0; indexTouch < TouchManager.Instance.TouchState.Count; indexTouch++)
                {
                    TouchLocation item = TouchManager.Instance.TouchState[indexTouch];
                    if (item.State == TouchLocationState.Pressed || item.State == TouchLocationState.Moved)
                    {
                        int touchXInVirtual = (int)item.Position.X / DisplayManager.Instance.Scale;
                        // Touch y runs downward from the top of the window, while the virtual
                        // space runs upward, so y is flipped before scaling. With window height
                        // 1080, scale 2 and touch y 1000, the result is (1080 - 1000) / 2 = 40.
                        int touchYInVirtual = (DisplayManager.Instance.WindowFrame.Height - (int)item.Position.Y) / DisplayManager.Instance.Scale;

                        _dpad.UpdateState(touchXInVirtual, touchYInVirtual);
                        _buttonInteract.UpdateState(touchXInVirtual, touchYInVirtual);
                        _buttonRun.UpdateState(touchXInVirtual, touchYInVirtual);
                        _buttonLight.UpdateState(touchXInVirtual, touchYInVirtual);
                        _buttonInventory.UpdateState(touchXInVirtual, touchYInVirtual);
                        _buttonMenu.UpdateState(touchXInVirtual, touchYInVirtual);
                    }
                }

                // Pressed still holds the result of the previous Update, because the Update calls
                // below are what set it. On the frame a tap ends it is still true here, and the
                // interact release action run by Update afterwards sets ActivatePressed back to
                // false.
                if (_buttonInteract.Pressed)
                {
                    InputComponent.Instance.ActivatePressed = true;
                }
            
                // These Update calls turn this frame's touches into press and release changes and
                // run the button actions.
                _buttonInteract.Update(elapsedMilliseconds);
                _buttonRun.Update(elapsedMilliseconds);
                _buttonLight.Update(elapsedMilliseconds);
                _buttonInventory.Update(elapsedMilliseconds);
                _buttonMenu.Update(elapsedMilliseconds);
            }
            
            // The batch is emptied every frame and Finish is always called, so a hidden pad leaves
            // it with nothing and Draw skips rendering.
            _batches.Clear();
            if (show)
            {
                _batches.AddQuad(_dpad, false);
                _batches.AddQuad(_buttonInteract, false);
                _batches.AddQuad(_buttonInventory, false);
                _batches.AddQuad(_buttonMenu, false);
                _batches.AddQuad(_buttonLight, false);
                _batches.AddQuad(_buttonRun, false);
            }
            
            _batches.Finish();
        }

        /// <summary>
        /// False before Initialize has created the run button, and while the component is disabled.
        /// </summary>
        public bool ButtonRunTouched => Enabled && _buttonRun != null && _buttonRun.Pressed;
        
        public override void Draw(GameTime gameTime)
        {
            if (_batches.HasData())
            {
                _effect.WorldMatrix = _worldMatrix;
                _effect.ProjectionMatrix = _projectionMatrix;
                _effect.ViewMatrix = _viewMatrix;
                // A camera position of zero, together with the orthographic projection from
                // Resize, puts the controls in screen space, independent of the game camera.
                _effect.CameraPosition = Vector2.Zero;

                // No depth test, straight (non-premultiplied) alpha blending for the partly
                // transparent vertex colors, and point sampling without filtering.
                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                GraphicsDevice.BlendState = BlendState.NonPremultiplied;
                GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

                _batches.Draw(GraphicsDevice, _effect);
            }
        }

        public override void Reset()
        {

        }
        
        /// <summary>
        /// The new delay applies the next time the pad becomes hidden; a countdown already running
        /// keeps its value.
        /// </summary>
        public int TimedShowTime
        {
            get => _timedShowTime;
            set => _timedShowTime = value;
        }
    }

    /// <summary>
    /// A round touch button drawn as a sprite. Each frame the owner calls Reset, then UpdateState
    /// for each touch, then Update. Update compares this frame's touch flag with the held state to
    /// detect press and release.
    /// </summary>
    public class VirtualButton : Sprite
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VirtualButton));

        private readonly Action _pressedAction;
        private readonly Action _releasedAction;
        
        private bool _pressed;
        private bool _pressedDuringThisFrame;
        private ulong _pressTime;
        /// <summary>
        /// Vertex colors: alpha 0.5 at rest and 0.4 while touched.
        /// </summary>
        private Color _color = new Color(1f, 1f, 1f, 0.5f);
        private Color _colorPressed = new Color(1f, 1f, 1f, 0.4f);
        private int _inputRadius;
        private int _inputRadiusPow2;

        public VirtualButton(string id, string texture, float scale, Action pressedAction = null, Action releasedAction = null) : 
            base(0f, 0f, 0f, TextureManager.Instance.GetTexture(texture), scale)
        {
            this.Id = id;
            this._pressedAction = pressedAction;
            this._releasedAction = releasedAction;
            // The hit circle's radius is the sprite's full width, so its diameter is twice the
            // width. For example, width 32 gives radius 32 and a squared radius of 1024.
            this._inputRadius = (int)(Width * 1f);
            this._inputRadiusPow2 = (int)Math.Pow(_inputRadius, 2);
        }

        public void Reset()
        {
            _pressedDuringThisFrame = false;
            SetVerticesColor(_color);
        }
        
        /// <summary>
        /// Marks the button touched on the first touch that hits it this frame and returns true
        /// only for that touch. Later touches return false, even when they also hit it.
        /// </summary>
        public virtual bool UpdateState(int touchX, int touchY)
        {
            if (!_pressedDuringThisFrame && Contains(touchX, touchY))
            {
                _pressedDuringThisFrame = true;
                SetVerticesColor(_colorPressed);
                return true;
            }
            return false;
        }

        protected virtual bool Contains(int touchX, int touchY)
        {
            // Compares the squared distance from the draw rectangle's center with the squared
            // radius, avoiding a square root. With radius 32, an offset of (20, 20) gives 800 <
            // 1024, which is a hit.
            float diffX = touchX - RectDraw.CenterX;
            float diffY = touchY - RectDraw.CenterY;
            return Math.Pow(diffX, 2) + Math.Pow(diffY, 2) < _inputRadiusPow2;
        }

        public override void Update(int elapsedMilliseconds)
        {
            // Press edge: touched now but not held before. The press time is recorded, the press
            // action runs and haptic feedback is requested.
            if (_pressedDuringThisFrame && !_pressed)
            {
                _pressed = true;
                _pressTime = GameTimer.TotalMilliseconds;
                _pressedAction?.Invoke();
                TouchManager.Instance.Haptic();
            }

            // Release edge: the release action runs only when the hold lasted under 200 ms, so
            // only taps trigger it. Pressed at 10000 and released at 10150 fires it; a hold of 200
            // ms or more does not.
            if (!_pressedDuringThisFrame && _pressed)
            {
                _pressed = false;
                if (GameTimer.TotalMilliseconds - _pressTime < 200) {
                    _releasedAction?.Invoke();
                }
            }
            
            base.Update(elapsedMilliseconds);
        }

        public bool Pressed
        {
            get => _pressed;
            set => _pressed = value;
        }
    }
    
    /// <summary>
    /// Direction pad: any touch inside its enlarged rectangle presses it, and the touch position
    /// relative to the center becomes MoveAction.
    /// </summary>
    public class VirtualDPad : VirtualButton
    {
        private readonly int _touchDeadzone;
        private readonly int _touchExtrazone;
        
        public VirtualDPad(float scale) : base("dpad", "ui_gamepad_virtual_crosshair_02", scale)
        {
            // Both zones grow with scale: 6 and 16 units at scale 1, 12 and 32 at scale 2.
            _touchDeadzone = (int)(6f * scale);
            _touchExtrazone = (int)(16f * scale);
        }

        protected override bool Contains(int touchX, int touchY)
        {
            // A rectangle test replaces the base circle and is widened by the extra zone on all
            // sides. Bottom is the lower y value here, since y grows upward.
            return touchX >= RectDraw.Left - _touchExtrazone &&
                   touchX <= RectDraw.Right + _touchExtrazone &&
                   touchY >= RectDraw.Bottom - _touchExtrazone &&
                   touchY <= RectDraw.Top + _touchExtrazone;
        }

        public override bool UpdateState(int touchX, int touchY)
        {
            bool touched = base.UpdateState(touchX, touchY);
            if (touched)
            {
                // A touch outside the dead zone around the center counts toward that side; inside
                // it on an axis, that axis gives no direction.
                bool left = touchX < RectDraw.CenterX - _touchDeadzone;
                bool right = touchX > RectDraw.CenterX + _touchDeadzone;
                bool down = touchY < RectDraw.CenterY - _touchDeadzone;
                bool up = touchY > RectDraw.CenterY + _touchDeadzone;
                // When both axes are outside the dead zone, the directions are recomputed from the
                // touch's fraction across the rectangle. Only the outer 30% on each side counts,
                // so a diagonal needs a touch near a corner. Example: with left 16 and width 64, x
                // 20 gives 0.0625 (left), while x 40 gives 0.375 (neither), leaving only the
                // vertical direction, if any.
                if ((left || right) && (down || up))
                {
                    float ptx = (float)(touchX - RectDraw.Left) / RectDraw.Width;
                    left = ptx < 0.3f;
                    right = ptx > 0.7f;
                    
                    float pty = (float)(touchY - RectDraw.Bottom) / RectDraw.Height;
                    down = pty < 0.3f;
                    up = pty > 0.7f;
                }

                // Written only when this touch was the first to hit the pad this frame; on frames
                // without such a touch, MoveAction stays null because Update clears it.
                VirtualGamepadComponent.Instance.MoveAction = InputComponent.ComputeMoveKeys(down, up, left, right);
            }
            return touched;
        }
    }
}
