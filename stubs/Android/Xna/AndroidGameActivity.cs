// Stands in for MonoGame's Android activity, Microsoft.Xna.Framework.AndroidGameActivity: the activity a game runs
// in. On Android the game draws in a view that MonoGame publishes as a service and the app makes its content. On
// this host the game (MonoGame DesktopGL) draws in a window of its own, publishes no view (the app sets null as its
// content), and Game.Run blocks the main thread until that window closes: the app's OnCreate does not return while
// the game runs. So the lifecycle comes from the game's window meanwhile:
// - its first frame: the window is shown (OnStart, when not done yet);
// - it gains the focus (Game.Activated): OnResume. On this host OnResume therefore comes from the window's first
//   activation, not before the window opens as on a device; a stopped activity is brought back to the front;
// - it loses the focus (Game.Deactivated): OnPause;
// - it closes (Game.Exiting): the activity is finishing, as when the user leaves it on a device; once Run has
//   returned, the host runs OnPause, OnStop and OnDestroy as due.
// Finishing the activity closes its game's window. Between frames, what other threads posted to the main thread
// runs (the main looper's messages), through a component added to the game; another draws the views the app adds
// to its window over the game (ViewOverlay.cs); a third passes the touch screen's fingers to it (TouchScreen.cs).
using System;
using System.Reflection;
using Android.Views;

namespace Microsoft.Xna.Framework {
    public abstract class AndroidGameActivity : Android.App.Activity {
        private Game _game;

        /// <summary>
        /// The game has been made by now (the app makes it, then sets its view): it is the running one.
        /// </summary>
        public override void SetContentView(View view) {
            base.SetContentView(view);
            var game = (Game) typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (game == null || game == _game) {
                return;
            }
            _game = game;
            game.Activated += (sender, args) => Stubs.ActivityHost.Current?.WindowFocusChanged(this, true);
            game.Deactivated += (sender, args) => Stubs.ActivityHost.Current?.WindowFocusChanged(this, false);
            game.Exiting += (sender, args) => MarkFinishing();
            game.Components.Add(new MainLooper(this, game));
            game.Components.Add(new ViewOverlay(game, Window));
            Stubs.TouchScreen.Attach(game);
        }

        public override void Finish() {
            base.Finish();
            _game?.Exit();
        }

        private sealed class MainLooper : GameComponent {
            private readonly AndroidGameActivity _activity;
            private readonly Game _game;
            private bool _shown;

            internal MainLooper(AndroidGameActivity activity, Game game) : base(game) {
                _activity = activity;
                _game = game;
            }

            public override void Update(GameTime gameTime) {
                var host = Stubs.ActivityHost.Current;
                if (host == null) {
                    return;
                }
                if (!_shown) {
                    _shown = true;
                    host.WindowFocusChanged(_activity, _game.IsActive);
                }
                host.RunPending();
            }
        }
    }
}
