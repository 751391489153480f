using System;
using game.action;
using game.input;
using game.manager;
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The touch screen and the on-screen pad of phones and tablets. The test app runs as a TV, so the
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
        public void ATvHasNoPad()
        {
            _app.WaitUntil(() => TouchManager.Instance.Enabled);
            Assert.False(_app.OnGameThread(() => game.Game.UseVirtualGamepad || _app.Game.Components.Contains(VirtualGamepadComponent.Instance)));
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
