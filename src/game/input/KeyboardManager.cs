/*
 * Polls the MonoGame keyboard once per Update call and compares the keys now down with the keys
 * held on the previous call. The difference becomes press, auto-repeat, long-press and release
 * KeyEvents, which are pushed to every registered IKeyListener. Pressed keys, per-key hold time
 * and long-pressed keys persist between calls, so Update must run once per frame with that frame's
 * elapsed time for hold durations to add up. IsKeyPressed and IsKeyLongPressed answer from the
 * state of the last Update, and one shared instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using game.logger;

#nullable enable

namespace game.input {
    public class KeyboardManager
    {
        /// <summary>
        /// When false, Update still tracks key state and timing but calls no listener, so after
        /// re-enabling, a key that was already held produces repeat events rather than a fresh
        /// initial press.
        /// </summary>
        public bool Enabled { get; set; }
        public static KeyboardManager Instance => Lazy.Value;
        
        private static readonly Logger Logger = LogManager.GetLogger(typeof(KeyboardManager));
        /// <summary>
        /// Hold time in milliseconds after which a held key counts as long-pressed; the check uses
        /// &gt;=, so exactly 400 ms of summed time qualifies.
        /// </summary>
        private static readonly Int32 KEYBOARD_LONG_PRESS_TIME = 400;
        /// <summary>
        /// The default Lazy&lt;T&gt; mode builds the instance once, on the first read of Instance,
        /// even if several threads read it together.
        /// </summary>
        private static readonly Lazy<KeyboardManager> Lazy = new(() => new KeyboardManager());
        
        /// <summary>
        /// Registered listeners, kept free of duplicates by AddListener and called in registration
        /// order.
        /// </summary>
        private readonly List<IKeyListener> _listeners = new(16);
        
        /// <summary>
        /// Keys seen down on the previous Update; each Update turns it into this frame's set, and
        /// the IsKeyPressed queries read it.
        /// </summary>
        private List<Keys> _pressedKeys = new(16);
        /// <summary>
        /// Scratch list that starts each Update as a copy of the previous pressed keys and loses
        /// every key still down, leaving the keys let go since then.
        /// </summary>
        private List<Keys> _releasedKeys = new(16);
        /// <summary>
        /// Summed hold time per key in milliseconds; a release sets the entry back to 0 instead of
        /// removing it, so a later press counts from zero.
        /// </summary>
        private readonly Dictionary<Keys, Int32> _pressedTimeKeys = new(32);
        /// <summary>
        /// Keys that crossed the long-press threshold and are still held; each key is taken out
        /// when it is released.
        /// </summary>
        private List<Keys> _longPressedKeys = new(16);
        
        /// <summary>
        /// Per-frame event buffers, cleared at the start of each Update and filled completely
        /// before any listener is called.
        /// </summary>
        private List<KeyEvent> _pressedEvents = new(16);
        private List<KeyEvent> _longPressedEvents = new(16);
        private List<KeyEvent> _releasedEvents = new(16);

        private KeyboardManager()
        {
            Enabled = true;
        }

        /// <summary>
        /// elapsedMilliseconds is the time since the previous call and is only added to keys that
        /// were already down then, so the first frame of a press adds nothing.
        /// </summary>
        public void Update(int elapsedMilliseconds)
        {
            _pressedEvents.Clear(); 
            _longPressedEvents.Clear(); 
            _releasedEvents.Clear();

            // Any key from the previous pressed set that the loop below does not find down stays
            // in this list and is treated as released.
            _releasedKeys.Clear(); 
            _releasedKeys.AddRange(_pressedKeys);
            
            // Modifier state is sampled once and copied into every event of this frame, release
            // events included.
            Boolean isShiftDown = Keyboard.GetState().IsKeyDown(Keys.LeftShift) || Keyboard.GetState().IsKeyDown(Keys.RightShift);
            Boolean isCtrlDown = Keyboard.GetState().IsKeyDown(Keys.LeftControl) || Keyboard.GetState().IsKeyDown(Keys.RightControl);
            Boolean isAltDown = Keyboard.GetState().IsKeyDown(Keys.LeftAlt) || Keyboard.GetState().IsKeyDown(Keys.RightAlt);
            
            foreach (Keys key in Keyboard.GetState().GetPressedKeys())
            {
                _releasedKeys.Remove(key);
                
                // A key already in the pressed set is being held: it gains elapsed time and emits
                // an auto-repeat press on every frame it stays down.
                if (_pressedKeys.Contains(key))
                {
                    // repeated key
                    if (LogManager.IsTrace) Logger.Trace("Key {0} was already pressed", key);

                    // calculate long press time
                    Int32 timeBeforeUpdateTotalMs = 0;
                    // A missing entry leaves the starting time at 0.
                    _pressedTimeKeys.TryGetValue(key, out timeBeforeUpdateTotalMs);
                    
                    Int32 timeAfterUpdateTotalMs = timeBeforeUpdateTotalMs + elapsedMilliseconds;
                    _pressedTimeKeys[key] = timeAfterUpdateTotalMs;
                    
                    // initial long press
                    if (timeBeforeUpdateTotalMs < KEYBOARD_LONG_PRESS_TIME  && timeAfterUpdateTotalMs >= KEYBOARD_LONG_PRESS_TIME)
                    {
                        // Fires once per hold, on the frame where the total crosses 400 ms: with
                        // 100 ms frames the key is new on frame 1 at 0 ms and then reaches 100,
                        // 200, 300 and 400 ms, so frame 5 (300 before, 400 after) adds it here.
                        _longPressedKeys.Add(key);
                        _longPressedEvents.Add(new KeyEvent()
                        {
                            Key = key,
                            Pressed = true, LongPressed = true, Released = false,
                            AutoRepeat = false,
                            ShiftDown = isShiftDown,
                            CtrlDown = isCtrlDown,
                            AltDown = isAltDown
                        });
                    }
                    
                    // The repeat press goes out on every held frame, the crossing frame included,
                    // and its LongPressed flag stays true on every later frame until release.
                    _pressedEvents.Add(new KeyEvent()
                    {
                        Key = key,
                        Pressed = true, LongPressed = timeAfterUpdateTotalMs >= KEYBOARD_LONG_PRESS_TIME, Released = false,
                        AutoRepeat = true,
                        ShiftDown = isShiftDown,
                        CtrlDown = isCtrlDown,
                        AltDown = isAltDown
                    });
                }
                else
                {
                    // newly pressed key
                    if (LogManager.IsTrace) Logger.Trace("Key {0} is newly pressed", key);
                    // A key that was not down on the previous Update gets one non-repeat press
                    // event; its hold time was left at 0 by its last release or was never set.
                    _pressedKeys.Add(key);
                    _pressedEvents.Add(new KeyEvent()
                    {
                        Key = key,
                        Pressed = true, LongPressed = false, Released = false,
                        AutoRepeat = false,
                        ShiftDown = isShiftDown,
                        CtrlDown = isCtrlDown,
                        AltDown = isAltDown
                    });
                }
            }

            // A key that was let go can yield two release events in this order: a plain one, then
            // one with LongPressed set if it had crossed the threshold.
            for (int i = 0; i < _releasedKeys.Count; i++)
            {
                Keys releasedKey = _releasedKeys[i];
                if (_pressedKeys.Remove(releasedKey))
                {
                    if (LogManager.IsTrace) Logger.Trace("Key {0} is released", releasedKey);
                    // Resetting here makes the next press of this key start its hold count from
                    // zero.
                    _pressedTimeKeys[releasedKey] = 0;
                    
                    _releasedEvents.Add(new KeyEvent()
                    {
                        Key = releasedKey,
                        Pressed = false, LongPressed = false, Released = true,
                        AutoRepeat = false,
                        ShiftDown = isShiftDown,
                        CtrlDown = isCtrlDown,
                        AltDown = isAltDown
                    });
                }

                if (_longPressedKeys.Remove(releasedKey))
                {
                    if (LogManager.IsTrace) Logger.Trace("Long Key {0} is released", releasedKey);
                    _longPressedKeys.Remove(releasedKey);
                    // inital long release
                    _releasedEvents.Add(new KeyEvent()
                    {
                        Key = releasedKey,
                        Pressed = false, LongPressed = true, Released = true,
                        AutoRepeat = false,
                        ShiftDown = isShiftDown,
                        CtrlDown = isCtrlDown,
                        AltDown = isAltDown
                    });
                }
            }
            
            // Dispatch goes listener by listener, and each listener gets all of this frame's
            // releases, then all presses, then all long presses, so it sees a release before a
            // press from the same frame.
            if (Enabled)
            {
                for (int i = 0; i < _listeners.Count; i++)
                {
                    IKeyListener listener = _listeners[i];
                    
                    for (int j = 0; j < _releasedEvents.Count; j++)
                    {
                        listener.KeyReleased(_releasedEvents[j]);
                    }
                    for (int j = 0; j < _pressedEvents.Count; j++)
                    {
                        listener.KeyPressed(_pressedEvents[j]);
                    }
                    for (int j = 0; j < _longPressedEvents.Count; j++)
                    {
                        listener.KeyLongPressed(_longPressedEvents[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Answers from the set built by the last Update, so a key counts as pressed from the frame
        /// it appears until the frame its release is seen.
        /// </summary>
        public bool IsKeyPressed(Keys key)
        {
            for (int i = 0; i < _pressedKeys.Count; i++)
            {
                if (_pressedKeys[i] == key) return true;
            }
            return false;
        }

        /// <summary>
        /// True if any of the binding's four key codes is down, so the fixed code and each of the
        /// three configurable ones can trigger the action.
        /// </summary>
        public bool IsKeyPressed(InputComponent.Key key)
        {
            return IsKeyPressed(key.KeycodeHardcoded) || 
                   IsKeyPressed(key.Keycode1) ||
                   IsKeyPressed(key.Keycode2) ||
                   IsKeyPressed(key.Keycode3);
        }

        /// <summary>
        /// True only from the long-press crossing until that key's release is seen.
        /// </summary>
        public bool IsKeyLongPressed(Keys key)
        {
            for (int i = 0; i < _longPressedKeys.Count; i++)
            {
                if (_longPressedKeys[i] == key) return true;
            }
            return false;
        }
        
        public bool IsKeyLongPressed(InputComponent.Key key)
        {
            return IsKeyLongPressed(key.KeycodeHardcoded) || 
                   IsKeyLongPressed(key.Keycode1) ||
                   IsKeyLongPressed(key.Keycode2) ||
                   IsKeyLongPressed(key.Keycode3);
        }

        /// <summary>
        /// Adding a listener twice has no effect; the listener is returned so callers can keep it
        /// for RemoveListener.
        /// </summary>
        public IKeyListener AddListener(IKeyListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);       
            }
            return listener;
        }
        
        /// <summary>
        /// Returns false when the listener was not registered.
        /// </summary>
        public bool RemoveListener(IKeyListener listener)
        {
            return _listeners.Remove(listener);      
        }

        /// <summary>
        /// Maps an action name to the text of the first configured key code of its setting;
        /// activate and interact share one binding, and any other name reaches the final return.
        /// </summary>
        public string GetKeyBindingText(string input)
        {
            switch (input)
            {
                case "activate":
                case "interact":
                    return setting.SettingsKeyboard.KEY_ACTIVATE.InputKey.Keycode1.ToString();
                case "inventory":
                    return setting.SettingsKeyboard.KEY_INVENTORY.InputKey.Keycode1.ToString();
                case "run":
                    return setting.SettingsKeyboard.KEY_RUN.InputKey.Keycode1.ToString();
                case "previous":
                    return setting.SettingsKeyboard.KEY_PREVIOUS.InputKey.Keycode1.ToString();
                case "next":
                    return setting.SettingsKeyboard.KEY_NEXT.InputKey.Keycode1.ToString();
            }

            return "";
        }
    }
}
