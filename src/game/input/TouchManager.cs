/*
 * Tracks finger contact on the touch panel on each Update to expose Touched and LongTouched flags,
 * and drains the panel's gesture queue to send tap, double-tap, hold and drag events to every
 * registered ITouchListener. Setting Enabled switches the panel's gesture recognition on or off,
 * and while it is off Update only clears the flags. The class also wraps the Android vibrator
 * service for haptic feedback and turns vibration off for good once the service is missing or
 * throws. One shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using game.logger;
using game.manager;
using game.timer;
using game.ui;

#nullable enable

namespace game.input {
    public class TouchManager
    {
        public static TouchManager Instance => Lazy.Value;
        
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TouchManager));
        
        /// <summary>
        /// Static switch checked by Vibrate; the constructor sets it when a gamepad is present and
        /// Vibrate sets it after a failure, and once it is true nothing here sets it back to false.
        /// </summary>
        public static Boolean DISABLE_VIBRATE = false;
        
        private readonly List<ITouchListener> _listeners = new(16);
        
        /// <summary>
        /// A finger must stay down for more than 500 ms of summed frame time (strictly greater)
        /// before LongTouched turns on.
        /// </summary>
        private Int32 _touchedTimeNeededForLongTouch = 500;
        
        /// <summary>
        /// Game time at which the current long touch began; reads 0 after the finger lifts and
        /// starts at the game time when the instance is built.
        /// </summary>
        private UInt64 _lastLongTouchTime = GameTimer.TotalMilliseconds;
        private Int32 _touchedTime;
        /// <summary>
        /// Records whether a Dialog was the current UI component at the moment the long touch
        /// began.
        /// </summary>
        private Boolean _longTouchedWhileDialogDisplayed;
        
        private Android.OS.Vibrator? _vibrator;
        
        private static readonly Lazy<TouchManager> Lazy = new(() => new TouchManager());

        /// <summary>
        /// Starts false and its setter is not called at construction, so this class configures no
        /// gestures and Update does no work until Enabled is set.
        /// </summary>
        private Boolean _enabled;
        
        private TouchCollection _previousTouchState;
        private Boolean _touched;
        private Boolean _longTouched;

        private TouchManager()
        {
            // Connection is only logged here; Update checks IsConnected again on every frame.
            Logger.Info(TouchPanel.GetState().IsConnected
                ? "Touch Panel detected successfully"
                : "Touch Panel NOT detected");

            if (!DISABLE_VIBRATE)
            {
                // Vibration is turned off when a gamepad is reported, unless it was already
                // disabled.
                DISABLE_VIBRATE = GamepadManager.Instance.HasGamepad;
            }
        }
        
        public void Update(int elapsedMilliseconds)
        {
            // While disabled the flags are cleared on every frame, so callers never see a touch
            // left over from before disabling.
            if (!Enabled)
            {
                Touched = false;
                LongTouched = false;
            }
            
            if (Enabled)
            {
                TouchCollection touchState = TouchPanel.GetState();

                // With no panel, Update returns before touching the flags or the gesture queue, so
                // they keep their last values.
                if (!touchState.IsConnected)
                {
                    return;
                }

                Boolean fingerPressed = false;
                
                // A contact counts when any location is Pressed or Moved; locations in other
                // states are ignored.
                for (int i = 0; i < touchState.Count; i++)
                {
                    TouchLocation touchLocation = touchState[i];

                    if (touchLocation.State == TouchLocationState.Moved ||
                        touchLocation.State == TouchLocationState.Pressed)
                    {
                        fingerPressed = true;
                        break;
                    }
                }

                if (fingerPressed)
                {
                    // Time is added only once Touched was already true from an earlier frame. With
                    // 100 ms frames, frame 1 sets Touched at 0 ms, frames 2 to 6 bring the sum to
                    // 500, which is not above the limit, and frame 7 reaches 600 and starts the
                    // long touch.
                    if (!LongTouched && Touched)
                    {
                        _touchedTime += elapsedMilliseconds;

                        // there was an normal Touched event but now the time expiered 
                        if (_touchedTime > _touchedTimeNeededForLongTouch)
                        {
                            // Once LongTouched is set the counter stops, so the flag and its start
                            // time hold until the finger lifts.
                            _lastLongTouchTime = GameTimer.TotalMilliseconds;
                            LongTouched = true;
                            _longTouchedWhileDialogDisplayed = UiComponent.Instance.CurrentUiComponentInstanceOf(typeof(Dialog));
                        }
                    }
                    
                    Touched = true;
                }
                else
                {
                    // Lifting every finger resets all touch state, including the long-touch start
                    // time.
                    Touched = false;
                    LongTouched = false;
                    _touchedTime = 0;
                    _lastLongTouchTime = 0;
                    _longTouchedWhileDialogDisplayed = false;
                }

                // Kept for the TouchState property.
                _previousTouchState = touchState;

                // The whole gesture queue is drained on each frame so gestures do not carry into
                // later frames, and each gesture gets its own event object.
                while (TouchPanel.IsGestureAvailable)
                {
                    GestureSample gestureSample = TouchPanel.ReadGesture();
                    
                    // Tap and double tap are marked as clicks and hold as a long touch; Y is
                    // flipped against the window height so zero is at the bottom.
                    if (gestureSample.GestureType == GestureType.Tap || gestureSample.GestureType == GestureType.DoubleTap || gestureSample.GestureType == GestureType.Hold)
                    {
                        Vector2 screenPosition = gestureSample.Position;
                        TouchEvent e = new TouchEvent()
                        {
                            InputX = (int) screenPosition.X,
                            InputY = DisplayManager.Instance.WindowFrame.Height - (int) screenPosition.Y,
                            ClickEvent = gestureSample.GestureType == GestureType.Tap || gestureSample.GestureType == GestureType.DoubleTap,
                            LongTouch = gestureSample.GestureType == GestureType.Hold,
                        };
                        
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            switch (gestureSample.GestureType)
                            {
                                case GestureType.Tap:
                                    _listeners[i].TouchTapped(e);
                                    break;
                                case GestureType.DoubleTap:
                                    _listeners[i].TouchDoubleTapped(e);
                                    break;
                                case GestureType.Hold:
                                    _listeners[i].TouchHold(e);
                                    break;
                            }
                        }
                    } 
                    else if (gestureSample.GestureType == GestureType.VerticalDrag || gestureSample.GestureType == GestureType.HorizontalDrag)
                    {
                        Vector2 screenPosition = gestureSample.Position;
                        // Delta is truncated to int and, unlike InputY, keeps the panel's downward
                        // Y direction, so dragging down gives a positive ScrollVDiff.
                        TouchEvent e = new TouchEvent()
                        {
                            InputX = (int) screenPosition.X,
                            InputY = DisplayManager.Instance.WindowFrame.Height - (int) screenPosition.Y,
                            ScrollEvent = true,
                            ScrollHDiff = (int) gestureSample.Delta.X,
                            ScrollVDiff = (int) gestureSample.Delta.Y
                        };
                        
                        for (int i = 0; i < _listeners.Count; i++)
                        {
                            _listeners[i].TouchScrolled(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A short 30 ms pulse at amplitude 50 on Android's 1 to 255 scale.
        /// </summary>
        public void Haptic()
        {
            Vibrate(30, 50);
        }

        /// <summary>
        /// Does nothing once vibration is disabled; the service is looked up on first use and
        /// cached in _vibrator.
        /// </summary>
        public void Vibrate(long duration, byte amplitude)
        {
            if (DISABLE_VIBRATE)
            {
                return;
            }
            
            try
            {
                if (_vibrator == null)
                {
                    _vibrator = (Android.OS.Vibrator?)AndroidGameActivity.INSTANCE.GetSystemService(Android.Content.Context.VibratorService);
                }

                if (_vibrator == null)
                {
                    // A missing service disables vibration for the rest of the run, so the lookup
                    // is not retried.
                    DISABLE_VIBRATE = true;
                }
                else
                {
                    _vibrator.Vibrate(Android.OS.VibrationEffect.CreateOneShot(duration, amplitude));
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the lookup or from the vibration call, is logged and disables
                // vibration, so later calls return at once.
                Logger.Error(ex, "Error while trying to use vibrator service");
                DISABLE_VIBRATE = true;
            }
        }
        
        #region listeners

        /// <summary>
        /// Duplicates are ignored, and the listener is returned for a later RemoveListener.
        /// </summary>
        public ITouchListener AddListener(ITouchListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);       
            }
            return listener;
        }
        
        public bool RemoveListener(ITouchListener listener)
        {
            return _listeners.Remove(listener);      
        }
        
        #endregion
        
        #region properties
        
        public TouchCollection TouchState => _previousTouchState;

        /// <summary>
        /// The setter is private, so only Update changes the flag.
        /// </summary>
        public Boolean Touched
        {
            get => _touched;
            private set => _touched = value;
        }

        public Boolean LongTouched
        {
            get => _longTouched;
            private set => _longTouched = value;
        }

        public UInt64 LastLongTouchTime => _lastLongTouchTime;

        public Boolean LongTouchedWhileDialogDisplayed => _longTouchedWhileDialogDisplayed;

        /// <summary>
        /// Setting true turns on tap, double tap, both drags and hold; setting false enables no
        /// gestures, so the panel queues none while disabled.
        /// </summary>
        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                if (_enabled)
                {
                    TouchPanel.EnabledGestures = GestureType.DoubleTap | GestureType.Tap | GestureType.VerticalDrag | GestureType.HorizontalDrag | GestureType.Hold;
                }
                else
                {
                    TouchPanel.EnabledGestures = GestureType.None;
                }
            }
        }

        #endregion
    }
}
