using System;
using Android.OS;
using game.action;
using game.input;
using game.input.haptic;
using game.manager;
using game.texture;
using game.ui;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The touch screen, the on-screen pad of phones and tablets and the vibrator. The test app runs as a TV, so the
    /// pad is tried by making the device a phone for a while and adding the pad as the game does on one.
    /// </summary>
    [Collection("app")]
    public class TouchTests
    {
        private readonly AppFixture _app;

        public TouchTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void OnlyPhonesAndTabletsGetThePadAndATouchScreen()
        {
            _app.WaitUntil(() => TouchManager.Instance.Enabled);
            Assert.False(_app.OnGameThread(() => game.Game.UseVirtualGamepad || _app.Game.Components.Contains(VirtualGamepadComponent.Instance)));
            try
            {
                foreach (var kind in new[] { "phone", "tablet", "tv" })
                {
                    Stubs.HostDevice.Kind = kind;
                    _app.WaitUntil(() => TouchPanel.GetCapabilities().IsConnected == (kind != "tv"));
                    Assert.Equal(kind != "tv", OSUtil.IsPhone() || OSUtil.IsTablet());
                    Assert.Equal(kind == "phone", OSUtil.IsPhone());
                }
            }
            finally
            {
                Stubs.HostDevice.Kind = "tv";
            }
        }

        [Fact]
        public void HoldingTheRightOfThePadWalksRight()
        {
            WithPad(touch => Assert.Same(InputComponent.ComputeMoveKeys(false, false, false, true), touch(0.9f, 0.5f)));
        }

        [Fact]
        public void ThePadGoesDiagonallyOnlyNearItsCorners()
        {
            WithPad(touch =>
            {
                Assert.Same(InputComponent.ComputeMoveKeys(false, true, false, true), touch(0.9f, 0.9f));
                Assert.Same(InputComponent.ComputeMoveKeys(true, false, true, false), touch(0.1f, 0.1f));
                Assert.Same(InputComponent.ComputeMoveKeys(false, false, false, true), touch(0.9f, 0.65f));
            });
        }

        [Fact]
        public void RumbleWithoutAGamepadVibratesTheDevice()
        {
            _app.OnGameThread(() => Haptics.Rumble(250, 0.5f));
            var last = Vibrator()[^1];
            Assert.Equal((250L, 128), (last.Milliseconds, last.Amplitude));
        }

        [Fact]
        public void ARumbleOfNoTimeLeavesVibrationOn()
        {
            _app.OnGameThread(() => Haptics.Rumble(0, 1f));
            _app.OnGameThread(() => Haptics.Rumble(40, 1f));
            var last = Vibrator()[^1];
            Assert.Equal((40L, 255), (last.Milliseconds, last.Amplitude));
        }

        private System.Collections.Generic.IReadOnlyList<VibrationEffect> Vibrator() =>
            ((Vibrator)((Android.Content.Context)game.AndroidGameActivity.INSTANCE).GetSystemService(Android.Content.Context.VibratorService)).Requests;

        /// <summary>
        /// As on a phone in a level: the pad shown, no screen over it. The action gets a finger: touching the pad at a
        /// fraction of its width and height (from its bottom left) gives the pad's move then.
        /// </summary>
        private void WithPad(Action<Func<float, float, GameAction>> action)
        {
            ScreensTests.ShowStartMenu(_app);
            var pad = VirtualGamepadComponent.Instance;
            try
            {
                Stubs.HostDevice.Kind = "phone";
                _app.OnGameThread(() =>
                {
                    UiComponent.Instance.HideCurrentComponent();
                    _app.Game.Components.Add(pad);
                    pad.Resize(_app.Game.Window.ClientBounds);
                    pad.TimedShowTime = 0;
                });
                _app.WaitUntil(() => !UiComponent.Instance.HasCurrentUiComponent() && TouchPanel.GetCapabilities().IsConnected);
                int size = _app.OnGameThread(() => TextureManager.Instance.GetTexture("ui_gamepad_virtual_crosshair_02").Width * 2);
                int scale = DisplayManager.Instance.Scale, height = DisplayManager.Instance.WindowFrame.Height;
                action((fx, fy) =>
                {
                    var at = new Vector2((16 + fx * size) * scale, height - (16 + fy * size) * scale);
                    Stubs.TouchScreen.Touch(1, TouchLocationState.Pressed, at);
                    GameAction move = null;
                    _app.WaitUntil(() => (move = pad.MoveAction) != null);
                    Stubs.TouchScreen.Touch(1, TouchLocationState.Released, at);
                    _app.WaitUntil(() => pad.MoveAction == null);
                    return move;
                });
            }
            finally
            {
                Stubs.HostDevice.Kind = "tv";
                _app.OnGameThread(() =>
                {
                    _app.Game.Components.Remove(pad);
                    UiComponent.Instance.ShowStartMenu();
                });
            }
        }
    }
}
