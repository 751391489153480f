// Stands in for the touch screen of a phone or tablet as MonoGame's Android activity hands it to the game: its view
// passes each finger's events to TouchPanel, which reports a connected panel. MonoGame DesktopGL does neither (its
// panel reports none and nothing feeds it), so this does both while the host's device has a touch screen (a phone or
// a tablet, see HostDevice; a television has none). The pointer is this host's one finger, as
// TouchPanel.EnableMouseTouchPoint says (set here for such a device): its left button held down is the finger on the
// screen, at the pointer's place in the game's window. Such a device has no mouse: meanwhile the game's
// Mouse.GetState() reads none (as on Android, where touches do not move the mouse), or each tap would count twice.
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Stubs {
    public static class TouchScreen {
        private const BindingFlags Internal = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;

        private static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod("AddEvent", Internal, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

        public static bool Present => HostDevice.Kind != "tv";

        /// <summary>
        /// One finger's event (Pressed, Moved, Released) at a place in the game's window, in pixels from its top left,
        /// as the view reports a touch.
        /// </summary>
        public static void Touch(int finger, TouchLocationState state, Vector2 position) {
            AddEvent.Invoke(null, new object[] { finger, state, position, false });
        }

        internal static void Attach(Game game) {
            Connect(Present);
            game.Components.Add(new Pointer(game));
        }

        private static GameWindow Window => (GameWindow) typeof(TouchPanel).GetField("PrimaryWindow", Internal).GetValue(null);

        /// <summary>
        /// Reports the panel connected or not, as TouchPanelCapabilities does on Android, and the mouse the other way.
        /// </summary>
        private static void Connect(bool connected) {
            TouchPanel.EnableMouseTouchPoint = connected;
            TouchPanel.EnableMouseGestures = connected;
            var window = Window;
            typeof(Mouse).GetField("PrimaryWindow", Internal).SetValue(null, connected ? null : window);
            var state = typeof(GameWindow).GetField("TouchPanelState", Internal).GetValue(window);
            var field = state.GetType().GetField("Capabilities", Internal);
            object capabilities = field.GetValue(state);
            typeof(TouchPanelCapabilities).GetField("initialized", Internal).SetValue(capabilities, true);
            typeof(TouchPanelCapabilities).GetField("isConnected", Internal).SetValue(capabilities, connected);
            typeof(TouchPanelCapabilities).GetField("maximumTouchCount", Internal).SetValue(capabilities, connected ? 10 : 0);
            field.SetValue(state, capabilities);
        }

        /// <summary>
        /// Each frame: the panel follows the device's kind; the pointer's left button is the finger.
        /// </summary>
        private sealed class Pointer : GameComponent {
            private bool _connected = Present;
            private bool _down;
            private Point _at;

            internal Pointer(Game game) : base(game) {
            }

            public override void Update(GameTime gameTime) {
                if (_connected != Present) {
                    _connected = Present;
                    Connect(Present);
                }
                var mouse = Mouse.GetState(Window);
                var down = Present && mouse.LeftButton == ButtonState.Pressed;
                if (down == _down && (!down || mouse.Position == _at)) {
                    return;
                }
                var state = down ? (_down ? TouchLocationState.Moved : TouchLocationState.Pressed) : TouchLocationState.Released;
                _down = down;
                _at = mouse.Position;
                AddEvent.Invoke(null, new object[] { 0, state, _at.ToVector2(), true });
            }
        }
    }
}
