/*
 * Polls the MonoGame mouse once per Update call and compares it with the state kept from the
 * previous call to raise press, release, click, double-click, long-press, move and scroll events
 * for every registered IMouseListener. Click and double-click are decided from per-button
 * timestamps taken from GameTimer.TotalMilliseconds. Hold state, time the pointer has stayed still
 * and a pending simulated move are kept between calls. Y coordinates handed to listeners are
 * flipped against the window height from DisplayManager, so zero is at the bottom. One shared
 * instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.manager;
using game.timer;
using Microsoft.Xna.Framework.Input;

#nullable enable

namespace game.input {
    public class MouseManager
    {
        /// <summary>
        /// The constructor does not set this, so it starts false and no mouse listener is called
        /// until it is switched on; timing and previous state still advance meanwhile.
        /// </summary>
        public Boolean Enabled { get; set; }

        public static MouseManager Instance => Lazy.Value;
        
        private readonly List<IMouseListener> _listeners = new(16);

        private MouseCursor? _cursor;
        /// <summary>
        /// State seen on the last Update; every change test compares the new poll against it, and
        /// it is replaced only at the very end of Update.
        /// </summary>
        private MouseState _previousMouseState;
        
        /// <summary>
        /// Thresholds in milliseconds: a release within 250 ms of its press is a click, a click
        /// within 400 ms of the previous click is a double click, and a left press held over 1000
        /// ms is a long press.
        /// </summary>
        private ulong TIME_CLICK = 250;
        private ulong TIME_DOUBLECLICK = 400;
        private ulong TIME_LONG_PRESS = 1000;

        /// <summary>
        /// Milliseconds the pointer has stayed still, summed from elapsed time and set to 0 by any
        /// real or simulated move.
        /// </summary>
        private ulong _mouseFreezeTime;
        
        /// <summary>
        /// Time of the latest press for each button, set back to 0 on release.
        /// </summary>
        private ulong _lastPressedTimeLeft;
        private ulong _lastPressedTimeRight;
        private ulong _lastPressedTimeMiddle;
        
        /// <summary>
        /// Time of the latest single click for each button; set to 0 on every release and written
        /// again only when a single click is dispatched.
        /// </summary>
        private ulong _lastClickTimeLeft;
        private ulong _lastClickTimeRight;
        private ulong _lastClickTimeMiddle;
        
        /// <summary>
        /// Makes the left long press fire once per hold; cleared on left release.
        /// </summary>
        private Boolean _longPressedLeft;
        private Boolean _longPressedRight;
        private Boolean _longPressedMiddle;
        
        private MouseState _touchState;

        /// <summary>
        /// Set by SimulateMove and consumed by the next Update, which then dispatches a move even
        /// if the pointer stayed put.
        /// </summary>
        private Boolean _simulateMove;
        
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MouseManager));
        private static readonly Lazy<MouseManager> Lazy = new(() => new MouseManager());

        /// <summary>
        /// Taking the current state here means the first Update sees no change, so buttons already
        /// held and the pointer position at startup do not show up as new presses or moves.
        /// </summary>
        private MouseManager()
        {
            UpdateGamepadTouch(false, false, false, Int32.MinValue, Int32.MinValue);
            _previousMouseState = GetMgMouseState();
        }

        public void LoadCursors()
        {
        }

        private MouseState GetMgMouseState()
        {
            return Mouse.GetState();
        }

        /// <summary>
        /// elapsedMilliseconds only grows the still-pointer time; all click and hold timing reads
        /// GameTimer.TotalMilliseconds instead.
        /// </summary>
        public void Update(int elapsedMilliseconds)
        {
            MouseState mouseState = GetMgMouseState();
            
            // One event object is shared by every button, move and scroll check this frame; flags
            // set earlier stay set for later listeners. It carries the pointer position even when
            // the pointer did not move, with Y flipped as for a move.
            MouseEvent e = new MouseEvent() { MouseState = mouseState, InputX = mouseState.X, InputY = DisplayManager.Instance.WindowFrame.Height - mouseState.Y };
            
            // LEFT BUTTON
            
            if (mouseState.LeftButton != _previousMouseState.LeftButton)
            {
                // Set for both press and release; listeners tell the two apart through MouseState.
                e.LeftButtonEvent = true;
                
                // pressed
                if (mouseState.LeftButton == ButtonState.Pressed)
                {
                    // The press time opens the click window and starts the long-press timer for
                    // this hold.
                    _lastPressedTimeLeft = GameTimer.TotalMilliseconds;

                    if (Enabled)
                    {
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            _listeners[i].MousePressed(e);
                        }
                    }
                }
                // released
                else
                {
                    // A release always ends the long-press state, so the released event carries
                    // LongPress false even after a long press.
                    _longPressedLeft = false;
                    e.LongPress = false;
                    
                    // Press at 1000 ms and release at 1100 ms: 1100 < 1250 gives a click, and 1100
                    // is stored as the click time. Press at 1200 and release at 1300: 1300 < 1450
                    // is a click, and 1300 < 1100 + 400 = 1500 makes it a double click. A release
                    // after a long press is never a click, because more than 1000 ms have passed.
                    bool click = GameTimer.TotalMilliseconds < _lastPressedTimeLeft + TIME_CLICK; 
                    bool doubleClick = click && GameTimer.TotalMilliseconds < _lastClickTimeLeft + TIME_DOUBLECLICK;
                    
                    // Both stamps are cleared before dispatch, so after a double click the click
                    // time stays 0 and a third quick click counts as a single click again.
                    _lastPressedTimeLeft = 0;
                    _lastClickTimeLeft = 0;
                    
                    if (Enabled)
                    {
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            _listeners[i].MouseReleased(e);
                            if (doubleClick)
                            {
                                _listeners[i].MouseDoubleClicked(e);
                            }
                            else if (click)
                            {
                                // The click time is stored inside the listener loop, so it is kept
                                // only when Enabled is true and at least one listener exists;
                                // otherwise the next quick click cannot pair into a double click.
                                _lastClickTimeLeft = GameTimer.TotalMilliseconds;
                                _listeners[i].MouseClicked(e);
                            }

                        }
                    }
                }
            }
            // not changed for left button, but still pressed -> long press
            else if (!_longPressedLeft && mouseState.LeftButton == ButtonState.Pressed &&
                     GameTimer.TotalMilliseconds > _lastPressedTimeLeft + TIME_LONG_PRESS)
            {
                // Reached only when the left button did not change this frame, has been held for
                // more than 1000 ms since its press, and has not yet fired a long press in this
                // hold.
                _longPressedLeft = true;
                e.LongPress = true;
                e.LeftButtonEvent = true;
                
                if (Enabled)
                {
                    for (int i = 0; i < _listeners.Count; i++)
                    {
                        _listeners[i].MouseLongPressed(e);
                    }
                }
            }

            // RIGHT BUTTON
            
            if (mouseState.RightButton != _previousMouseState.RightButton)
            {
                // Right and middle buttons follow the left button's press, click and double-click
                // rules but have no long-press handling.
                e.RightButtonEvent = true;
                
                // pressed
                if (mouseState.RightButton == ButtonState.Pressed)
                {
                    _lastPressedTimeRight = GameTimer.TotalMilliseconds;
                    
                    if (Enabled)
                    {
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            _listeners[i].MousePressed(e);
                        }
                    }
                }
                // released
                else
                {
                    // Same windows as the left button but with the right button's own timestamps,
                    // so clicks on different buttons never pair into a double click.
                    bool click = GameTimer.TotalMilliseconds < _lastPressedTimeRight + TIME_CLICK; 
                    bool doubleClick = click && GameTimer.TotalMilliseconds < _lastClickTimeRight + TIME_DOUBLECLICK;
                    
                    _lastPressedTimeRight = 0;
                    _lastClickTimeRight = 0;

                    if (Enabled)
                    {
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            _listeners[i].MouseReleased(e);
                            if (doubleClick)
                            {
                                _listeners[i].MouseDoubleClicked(e);
                            }
                            else if (click)
                            {
                                _lastClickTimeRight = GameTimer.TotalMilliseconds;
                                _listeners[i].MouseClicked(e);
                            }
                        }
                    }
                }
            }
            
            // MIDDLE BUTTON
            
            if (mouseState.MiddleButton != _previousMouseState.MiddleButton)
            {
                e.MiddleButtonEvent = true;
                
                // pressed
                if (mouseState.MiddleButton == ButtonState.Pressed)
                {
                    _lastPressedTimeMiddle = GameTimer.TotalMilliseconds;
                    
                    if (Enabled)
                    {
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            _listeners[i].MousePressed(e);
                        }
                    }
                }
                // released
                else
                {
                    bool click = GameTimer.TotalMilliseconds < _lastPressedTimeMiddle + TIME_CLICK; 
                    bool doubleClick = click && GameTimer.TotalMilliseconds < _lastClickTimeMiddle + TIME_DOUBLECLICK;
                    
                    _lastPressedTimeMiddle = 0;
                    _lastClickTimeMiddle = 0;

                    if (Enabled)
                    {
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            _listeners[i].MouseReleased(e);
                            if (doubleClick)
                            {
                                _listeners[i].MouseDoubleClicked(e);
                            }
                            else if (click)
                            {
                                _lastClickTimeMiddle = GameTimer.TotalMilliseconds;
                                _listeners[i].MouseClicked(e);
                            }

                        }
                    }
                }
            }
            
            // MOVE
            
            if (_simulateMove || mouseState.X != _previousMouseState.X || mouseState.Y != _previousMouseState.Y)
            {
                // Clearing the flag here means one SimulateMove call yields at most one extra move
                // event.
                _simulateMove = false;

                _mouseFreezeTime = 0;
                e.MoveEvent = true;
                // Diffs are previous minus current in raw window coordinates: moving from X 100 to
                // X 110 gives MoveXDiff -10, and moving down the window gives a negative
                // MoveYDiff.
                e.MoveXDiff = _previousMouseState.X - mouseState.X;
                e.MoveYDiff = _previousMouseState.Y - mouseState.Y;
                e.InputX = mouseState.X;
                e.InputY = DisplayManager.Instance.WindowFrame.Height - mouseState.Y;
                
                if (Enabled)
                {
                    for (int i = 0; i < _listeners.Count; i++)
                    {
                        _listeners[i].MouseMoved(e);
                    }
                }
            }
            else
            {
                // With no move the elapsed time adds up, so MouseFreezeTime tells how long the
                // pointer has rested.
                _mouseFreezeTime += (ulong)elapsedMilliseconds;
            }

            // SCROLL
            
            if (mouseState.ScrollWheelValue != _previousMouseState.ScrollWheelValue)
            {
                e.ScrollEvent = true;
                // Also previous minus current: a rise of 120 in the cumulative wheel value gives
                // ScrollVDiff -120.
                e.ScrollVDiff = _previousMouseState.ScrollWheelValue - mouseState.ScrollWheelValue;
                
                if (Enabled)
                {
                    for (int i = 0; i < _listeners.Count; i++)
                    {
                        _listeners[i].MouseScrolled(e);
                    }
                }
            }

            // Stored last so that every check above compared against the same earlier state.
            _previousMouseState = mouseState;
        }
        
        // called if the current mouse position needs to be checked, e.g. hover an object, but the mouse was not moved!
        public void SimulateMove()
        {
            // The move fires on the next Update with a zero diff at the current pointer position.
            _simulateMove = true;
        }
        
        #region listeners

        /// <summary>
        /// Duplicates are ignored, and the listener is returned for a later RemoveListener.
        /// </summary>
        public IMouseListener AddListener(IMouseListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);       
            }
            return listener;
        }
        
        public bool RemoveListener(IMouseListener listener)
        {
            return _listeners.Remove(listener);      
        }
        
        #endregion
        
        #region properties

        /// <summary>
        /// After an Update this is the state polled during that Update, not a fresh poll.
        /// </summary>
        public MouseState MouseState => _previousMouseState;
        
        public ulong MouseFreezeTime => _mouseFreezeTime;

        #endregion
        
        #region gamepad user friendly

        /// <summary>
        /// Builds a MouseState at the given screen position in which only the left button reflects
        /// pressed, the scroll value is 0 and every other button is released.
        /// </summary>
        public void UpdateGamepadTouch(Boolean moved, Boolean pressed, Boolean released, Int32 screenPositionX, Int32 screenPositionY)
        {
            _touchState = new MouseState(
                screenPositionX,
                screenPositionY,
                0,
                pressed ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released,
                ButtonState.Released,
                ButtonState.Released,
                ButtonState.Released);
        }

        #endregion
    }
}
