/*
 * Drives the running game through levels and checks what a player would see. The tests cover a
 * story start, walking into a solid tile by keyboard and pad, the torch action and its light, a
 * cart pushed onto a mine, colour effects stepped by hand, screen scaling, and camera clamping.
 * Input is injected by reaching into MonoGame's keyboard key list and the gamepad manager's
 * pressed-button list with reflection. Game state is touched only through _app.OnGameThread, and
 * tests wait with _app.WaitUntil. The constructor waits for the start menu and Dispose releases
 * input and quits, so each test begins from the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using game.action;
using game.actor;
using game.actor.mine;
using game.camera;
using game.component;
using game.fx;
using game.input;
using game.level;
using game.light;
using game.manager;
using game.sprite;
using game.story;
using game.ui;
using game.xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    [Collection("app")]
    public class LevelTests : IDisposable
    {
        private readonly AppFixture _app;

        public LevelTests(AppFixture app)
        {
            _app = app;
            // Waits, with a 30000 limit, for the start menu, which the previous test's Dispose
            // returns to through QuitGame.
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is StartMenu, 30000);
        }

        public void Dispose()
        {
            // Releases Right and clears the pad before quitting. Otherwise the held input would
            // keep walking the hero in the next test's level.
            _app.OnGameThread(() =>
            {
                SetKey(Keys.Right, false);
                PadButtons.Clear();
                UiComponent.Instance.QuitGame();
            });
        }

        /// <summary>
        /// Can be null while no level is loaded, which is why the story test waits for it to be
        /// non-null.
        /// </summary>
        private static Hero Hero => InteractivesComponent.Instance.GetHero(false);

        /// <summary>
        /// Holds or lets go a key as the window's key events do (MonoGame's keyboard state).
        /// </summary>
        private static void SetKey(Keys key, bool down)
        {
            // Reaches MonoGame's private static _keys list. Removing first keeps a key from being
            // listed twice when it is held again.
            var keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);
            keys.Remove(key);
            if (down)
            {
                keys.Add(key);
            }
        }

        /// <summary>
        /// The buttons held on the pad (no pad is plugged in, so nothing else changes them).
        /// </summary>
        private static List<GamepadButton> PadButtons =>
            (List<GamepadButton>)typeof(GamepadManager).GetField("_pressedButtons", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(GamepadManager.Instance);

        /// <summary>
        /// Opens the level as the launch switches do, and waits until the player can walk.
        /// </summary>
        private void OpenLevel(int x, int y)
        {
            // The current UI is hidden before the level loads, so the start menu does not stay
            // over the level.
            _app.OnGameThread(() =>
            {
                UiComponent.Instance.ForceHideCurrentComponent();
                LevelComponent.Instance.LoadLevel("start", x, y, 0, save: true);
            });
            // Until the fade ends, no UI component is shown and the game is unfrozen, input may
            // not move the hero.
            _app.WaitUntil(() => !ScreenFaderComponent.Instance.HasFadeOngoing() && !UiComponent.Instance.HasCurrentUiComponent() && !UiComponent.Instance.IsGameFrozen);
        }

        [Fact]
        public void StoryStartLoadsItsLevelAtItsTile()
        {
            // Starts the story whose Id is "main", the one the loading test found in the loaded
            // stories.
            _app.OnGameThread(() => StoryManager.Instance.StartStory(StoryManager.Instance.Stories.Find(story => story.Id == "main")));
            _app.WaitUntil(() => LevelComponent.Instance.CurrentMapName == "start" && Hero != null);
            _app.OnGameThread(() =>
            {
                // The story puts the hero at tile 2,2 of "start", makes the camera track him, and
                // places him on the default actor grid.
                Assert.Equal((2, 2), (Hero.TileX, Hero.TileY));
                Assert.Same(Hero, Camera.Get().TrackedSprite);
                Assert.Contains(Hero, LevelComponent.Instance.CurrentMap.DefaultActorGrid.SpriteList);
            });
        }

        [Fact]
        public void InputMovesTheHeroAndASolidTileStopsHim()
        {
            OpenLevel(2, 2);
            _app.OnGameThread(() => SetKey(Keys.Right, true));
            // The pillar's solid tiles start at x 96; the hero's feet are 12 pixels wide, 2 in from his left.
            _app.WaitUntil(() => Hero.X == 82 && Hero.CurrentOrientation == OrientationType.RIGHT);
            // After a further 300 ms with Right still held, X must still be 82. Feet at 82 + 2
            // reach 84 to 96, exactly the pillar's edge, so he is blocked there and is not just
            // passing through.
            System.Threading.Thread.Sleep(300);
            _app.OnGameThread(() =>
            {
                Assert.Equal(82, Hero.X);
                Assert.Equal(32, Hero.Y);
                // Right is released before the pad is pressed, so only the d-pad can explain the
                // walk left.
                SetKey(Keys.Right, false);
                PadButtons.Add(GamepadButton.Left);
            });
            // The pad's d-pad walks him too.
            _app.WaitUntil(() => Hero.X < 78 && Hero.CurrentOrientation == OrientationType.LEFT);
        }

        [Fact]
        public void TheLightButtonTakesTheTorchWithItsLightThenPutsItAway()
        {
            OpenLevel(2, 2);
            // Dispatches one NextObject1Action. The first one equips the torch with a light
            // attached to the hero, and a second one puts it away and removes that light.
            _app.OnGameThread(() => InputComponent.Instance.ActionToDispatch = GameAction.NextObject1Action);
            _app.WaitUntil(() => Hero.EquipedItem == "torch");
            _app.OnGameThread(() => Assert.Contains(LightComponent.Instance.Lights, light => light.Id == "torch" && light.AttachedActor == Hero));
            _app.OnGameThread(() => InputComponent.Instance.ActionToDispatch = GameAction.NextObject1Action);
            _app.WaitUntil(() => Hero.EquipedItem == null);
            _app.OnGameThread(() => Assert.DoesNotContain(LightComponent.Instance.Lights, light => light.AttachedActor == Hero));
        }

        [Fact]
        public void TheHeroPushesACartOntoAMineThatGoesOff()
        {
            _app.OnGameThread(() =>
            {
                UiComponent.Instance.ForceHideCurrentComponent();
                LevelComponent.Instance.LoadLevel("07_Archives_Old_Mummy", 2, 4, 0);
            });
            _app.WaitUntil(() => LevelComponent.Instance.CurrentMapName == "07_Archives_Old_Mummy" && !ScreenFaderComponent.Instance.HasFadeOngoing() && !UiComponent.Instance.IsGameFrozen);
            // OnGameThread also returns a value, so the cart and its starting X are read on the
            // game thread.
            Actor cart = _app.OnGameThread(() => InteractivesComponent.Instance.GetInteractiveObject("cart").Actor);
            int cartX = _app.OnGameThread(() => cart.X);
            _app.OnGameThread(() => SetKey(Keys.Right, true));
            // Right stays held until mine01 reports Exploded: the hero pushes the cart until the
            // cart reaches the mine.
            _app.WaitUntil(() => ((MineStatic)InteractivesComponent.Instance.GetInteractiveObject("mine01").Actor).Exploded);
            // The cart moved more than 50 pixels, and the hero is still to its left, behind it.
            _app.OnGameThread(() => Assert.True(cart.X > cartX + 50 && Hero.X < cart.X));
        }

        /// <summary>
        /// A colour effect read from its attributes (name, value, ...) on the level's table, started as the level
        /// reader starts one.
        /// </summary>
        private static ColorChangingActorFx ColourEffect(Color start, params string[] attributes)
        {
            // Uses the "table" object of the current level, so a level that has one must already
            // be open.
            Actor table = InteractivesComponent.Instance.GetInteractiveObject("table").Actor;
            table.Color = start;
            var node = new Xmlnode { Name = "fx" };
            // Attributes come in name and value pairs. An odd count would make attributes[i + 1]
            // throw.
            for (int i = 0; i < attributes.Length; i += 2)
            {
                node.Attributes[attributes[i]] = attributes[i + 1];
            }
            // ImportAttributes must run before Init so that Init starts from the imported
            // settings.
            var effect = (ColorChangingActorFx)ActorFx.GetActorFx(ActorFxType.COLOR_CHANGE, table);
            effect.ImportAttributes(node);
            effect.Init();
            return effect;
        }

        /// <summary>
        /// The actor's colour after each step of the effect (1 ms at 1000 fps) until it stops, at most 200 steps.
        /// </summary>
        private static List<Color> Steps(ColorChangingActorFx effect)
        {
            var colours = new List<Color>();
            // On is checked before each step. The 200 cap ends the list even if the effect never
            // turns itself off.
            for (int i = 0; i < 200 && effect.On; i++)
            {
                effect.Update(1);
                colours.Add(effect.Actor.Color);
            }
            return colours;
        }

        [Fact]
        public void ASmoothColourFadeStopsEachChannelAtItsTarget()
        {
            OpenLevel(2, 2);
            // From 250,0,0 to #FFC800, which is 255,200,0, at speed 5. Red must stay between 250
            // and 255 at every step, so it never overshoots its target while green still moves,
            // and the last colour is the target.
            var colours = _app.OnGameThread(() => Steps(ColourEffect(new Color(250, 0, 0), "state", "true", "fps", "1000",
                "move", "smooth", "speed", "5", "color_2", "#FFC800", "loop", "1")));
            Assert.All(colours, colour => Assert.InRange(colour.R, 250, 255));
            Assert.Equal(new Color(255, 200, 0), colours.Last());
        }

        [Fact]
        public void AColourFadeLoopedWithoutBackAndForthStartsOverFromItsFirstColour()
        {
            OpenLevel(2, 2);
            // Black to #646464, which is 100,100,100, with loop 2. After the first time
            // 100,100,100 appears, 50,50,50 must appear again, so the second pass starts over from
            // the first colour, and it ends at 100,100,100.
            var colours = _app.OnGameThread(() => Steps(ColourEffect(Color.Black, "state", "true", "fps", "1000",
                "speed", "10", "color_1", "#000000", "color_2", "#646464", "loop", "2")));
            var end = new Color(100, 100, 100);
            Assert.Contains(new Color(50, 50, 50), colours.Skip(colours.IndexOf(end)));
            Assert.Equal(end, colours.Last());
        }

        [Fact]
        public void AColourEffectWithoutFpsStarts()
        {
            OpenLevel(2, 2);
            _app.OnGameThread(() =>
            {
                // No fps attribute is given. A single 100 ms update must still change the colour
                // away from white.
                ColorChangingActorFx effect = ColourEffect(Color.White, "state", "true", "speed", "10", "color_2", "#000000");
                effect.Update(100);
                Assert.NotEqual(Color.White, effect.Actor.Color);
            });
        }

        [Fact]
        public void A2560x1440ScreenShowsTheWholeLevelHeight()
        {
            // For a 2560 by 1440 screen the computed scale is 5.
            Assert.Equal(5, DisplayManager.ComputeScale(2560, 1440));
        }

        [Fact]
        public void TheCameraStaysInsideTheMap()
        {
            // Tile 38,24 puts the hero near the bottom-right corner. The camera is clamped, so its
            // X and Y equal the map's pixel size minus the camera's size.
            OpenLevel(38, 24);
            _app.OnGameThread(() =>
            {
                Camera camera = Camera.Get();
                Assert.Equal(LevelComponent.Instance.CurrentMap.PixelWidth - camera.Width, camera.X);
                Assert.Equal(LevelComponent.Instance.CurrentMap.PixelHeight - camera.Height, camera.Y);
            });
        }
    }
}
