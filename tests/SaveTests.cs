/*
 * Checks saving in two ways. SaveFormatTests round-trips values through the persistence serializer
 * in memory, with no running game. SaveTests works the running game through its menus and the
 * files in its saves folder. The UI tests reach a level with EnterLevel, make a save, return to
 * the title with QuitToTitle, then act in the load menu. Show holds each step until its screen is
 * current and no change is pending, and every test ends on the start menu for the next test in the
 * shared collection.
 */
using System;
using System.IO;
using System.Linq;
using game;
using game.actor;
using game.component;
using game.input;
using game.level;
using game.persistence;
using game.persistence.compact;
using game.persistence.pojo;
using game.persistence.pojo.datasource;
using game.sprite;
using game.ui;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of the save format, without the running game.
    /// </summary>
    public class SaveFormatTests
    {
        /// <summary>
        /// Serializes into a memory stream and returns its bytes, so Read can deserialize them
        /// without touching files.
        /// </summary>
        private static byte[] Bytes(ISerializable value)
        {
            using var stream = new MemoryStream();
            PersistenceManager.Serialize(stream, value);
            return stream.ToArray();
        }

        private static T Read<T>(byte[] bytes) where T : ISerializable, new() => PersistenceManager.Deserialize<T>(new MemoryStream(bytes));

        [Fact]
        public void EveryPojoKindComesBackWithNullsKept()
        {
            var actors = new Records<ActorPojos>();
            actors["start"] = new ActorPojos { new HeroPojo { Id = "hero" }, new BeingPojo { Id = "cat" }, new ContentContainerPojo { Id = "box" } };

            // A record keyed by map name, holding one pojo of each kind, is written and read back.
            // The concrete types must return in their order, and a texture never set must stay
            // null.
            ActorPojos map = Read<Records<ActorPojos>>(Bytes(actors))["start"];

            Assert.Equal(new[] { typeof(HeroPojo), typeof(BeingPojo), typeof(ContentContainerPojo) }, map.Select(pojo => pojo.GetType()));
            Assert.Null(((HeroPojo) map[0]).Texture);
        }
    }

    /// <summary>
    /// Saving, loading, deleting and the autosave, in the running game, through its menus.
    /// </summary>
    [Collection("app")]
    public class SaveTests
    {
        private readonly AppFixture _app;

        public SaveTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Looked up on each use rather than kept, so each read goes to whatever the interactives
        /// component holds at that moment.
        /// </summary>
        private static Hero Hero => InteractivesComponent.Instance.GetHero(false);

        private static Actor Lamp => InteractivesComponent.Instance.GetInteractiveObject("lamp").Actor;

        private static IVariablePersistenceManager Variables => PersistenceManager.Instance.VariablePersistenceManager;

        private string SaveFile(string name) => Path.Combine(_app.FilesFolder, "saves", name);

        /// <summary>
        /// Into the level as a story's start does it: with the autosave made on entering.
        /// </summary>
        private void EnterLevel()
        {
            _app.OnGameThread(() =>
            {
                UiComponent.Instance.ForceHideCurrentComponent();
                // The autosave test expects the autosave at map start and position 5, 5, the
                // values passed here.
                LevelComponent.Instance.LoadLevel("start", 5, 5, 0, 0, true, false, true);
            });
            // Waits for both the map name and a hero, so no test acts before the hero exists.
            _app.WaitUntil(() => LevelComponent.Instance.CurrentMapName == "start" && Hero != null);
        }

        private void Show(Action show, Type screen)
        {
            _app.OnGameThread(show);
            // A pending NextUiItem means a change of screen is still under way. Waiting for null
            // keeps the next input off a screen about to leave.
            _app.WaitUntil(() => screen.IsInstanceOfType(UiComponent.Instance.CurrentUiItem) && UiComponent.Instance.NextUiItem == null);
        }

        private void QuitToTitle() => Show(() => UiComponent.Instance.QuitGame(), typeof(StartMenu));

        private LoadMenu ShowLoadMenu(bool fromTitle)
        {
            Show(() => UiComponent.Instance.ShowLoadMenu(fromTitle, UiComponent.Instance.ShowStartMenu), typeof(LoadMenu));
            return (LoadMenu) UiComponent.Instance.CurrentUiItem;
        }

        /// <summary>
        /// Depth-first: each child comes before its own descendants, and the whole tree under the
        /// item is returned without the item itself.
        /// </summary>
        private static UiItem[] Descendants(UiItem item) => item.Children.SelectMany(child => Descendants(child).Prepend(child)).ToArray();

        private static LoadMenuItem[] Items(LoadMenu menu) => Descendants(menu).OfType<LoadMenuItem>().ToArray();

        /// <summary>
        /// Takes the list as running oldest to newest, so the last entry with autosave id 0 is the
        /// newest manual save. Last throws if there is none.
        /// </summary>
        private string NewestManualSave() => _app.OnGameThread(() => PersistenceManager.Instance.ListPojoByDate().Last(p => p.AutosaveId == 0).Name);

        [Fact]
        public void PauseSaveThenLoadFromTheTitlePutsTheHeroBackWithHisVariables()
        {
            EnterLevel();
            Show(() =>
            {
                // Position, facing, a variable and the lamp's visibility are set before saving; 9
                // * 16 pixels is asserted later as tile 9.
                Hero.X = 9 * 16;
                Hero.Y = 7 * 16;
                Hero.SetCurrentOrientation(OrientationType.LEFT, false);
                Variables.SetVariable("floor", "2");
                Lamp.Visible = false;
                UiComponent.Instance.ShowInGameMenu();
            }, typeof(InGameMenu));
            _app.OnGameThread(() =>
            {
                // with debug on, a hold on the pause menu's title saves
                Game.Debug = true;
                Rectangle title = Descendants(UiComponent.Instance.CurrentUiItem).Single(item => item.Id == "title-container").InputRectangle;
                UiComponent.Instance.TouchHold(new TouchEvent { InputX = title.Center.X, InputY = title.Center.Y, LongTouch = true });
                Game.Debug = false;
                // These changes come after the save, so loading must undo them: floor back to 2,
                // the hero back on tile 9, the lamp hidden again.
                Variables.SetVariable("floor", "5");
                Hero.X = 2 * 16;
                Lamp.Visible = true;
            });
            string name = NewestManualSave();
            QuitToTitle();

            LoadMenu menu = ShowLoadMenu(true);
            _app.OnGameThread(() => Items(menu).Single(item => item.StateName == name).Load());
            // Loading is done once the map is back, a hero exists and the game is no longer
            // frozen.
            _app.WaitUntil(() => LevelComponent.Instance.CurrentMapName == "start" && Hero != null && !UiComponent.Instance.IsGameFrozen);

            Assert.Equal((9, 7, OrientationType.LEFT), _app.OnGameThread(() => (Hero.TileX, Hero.TileY, Hero.CurrentOrientation)));
            Assert.Equal(("2", false), _app.OnGameThread(() => (Variables.GetVarString("floor"), Lamp.Visible)));
            QuitToTitle();
        }

        [Fact]
        public void ADeletedSaveLeavesTheListAndDoesNotComeBackOnTheNextStart()
        {
            EnterLevel();
            // SaveState makes a manual save directly, without going through a menu.
            _app.OnGameThread(() => PersistenceManager.Instance.SaveState());
            string name = NewestManualSave();
            QuitToTitle();

            LoadMenu menu = ShowLoadMenu(true);
            _app.OnGameThread(() =>
            {
                menu.SelectItem(Items(menu).Single(item => item.StateName == name));
                menu.KeyPressed(new KeyEvent { Key = Keys.Delete });
            });

            // The save must be gone from the menu and from the saves folder. It must also be gone
            // from a newly built CompactPersistenceManager, which lists the saves as the next
            // start would.
            Assert.DoesNotContain(Items(menu), item => item.StateName == name);
            Assert.False(File.Exists(SaveFile(name)));
            Assert.DoesNotContain(_app.OnGameThread(() => new CompactPersistenceManager().ListPojoByDate()), save => save.Name == name);
            Show(() => UiComponent.Instance.ShowStartMenu(), typeof(StartMenu));
        }

        [Fact]
        public void TheAutosaveOfEnteringALevelIsKeptAndShownFromTheTitleOnly()
        {
            EnterLevel();
            Show(() => UiComponent.Instance.ShowInGameMenu(), typeof(InGameMenu));
            // Opened from the pause menu, the load menu must not list the autosave.
            LoadMenu fromPause = ShowLoadMenu(false);
            Assert.DoesNotContain(Items(fromPause), item => item.StateName == CompactPersistenceManager.SAVE_AUTO_FILE);
            QuitToTitle();

            // Exactly one save has a nonzero autosave id, and it records the map and position that
            // EnterLevel loaded.
            SavePojo autosave = _app.OnGameThread(() => new CompactPersistenceManager().ListPojoByDate()).Single(save => save.AutosaveId != 0);
            Assert.Equal((CompactPersistenceManager.SAVE_AUTO_FILE, "start", 5, 5), (autosave.Name, autosave.Map, autosave.X, autosave.Y));
            Assert.Contains(Items(ShowLoadMenu(true)), item => item.StateName == autosave.Name);
            Show(() => UiComponent.Instance.ShowStartMenu(), typeof(StartMenu));
        }

        [Fact]
        public void ADamagedIndexIsRebuiltFromTheSaveFiles()
        {
            EnterLevel();
            _app.OnGameThread(() => PersistenceManager.Instance.SaveState());
            string name = NewestManualSave();
            QuitToTitle();

            // Three arbitrary bytes replace the index file, so it can no longer be read as a
            // record list.
            File.WriteAllBytes(SaveFile(CompactPersistenceManager.SAVE_FILE), new byte[] { 1, 2, 3 });

            // Listing still finds the save. Afterwards the index file on disk holds its name
            // again, so the index has been written back from the save files.
            Assert.Contains(_app.OnGameThread(() => new CompactPersistenceManager().ListPojoByDate()), save => save.Name == name);
            Assert.True(_app.OnGameThread(() => StorageDataSource.Load<Records<CompactPojo>>(CompactPersistenceManager.SAVE_FILE).Contains(name)));
        }

        [Fact]
        public void EnterOrPadSelectAfterThePointerClearedTheSelectionLoadsNothing()
        {
            EnterLevel();
            _app.OnGameThread(() => PersistenceManager.Instance.SaveState());
            QuitToTitle();

            LoadMenu menu = ShowLoadMenu(true);
            // Item 0 is selected first, so Enter or A would load it if the selection were still
            // there.
            _app.OnGameThread(() => menu.SelectItem(0));
            // the pointer's first move, away from the back button, clears the selection
            _app.OnGameThread(() => UiComponent.Instance.MouseMoved(new MouseEvent { MoveEvent = true, InputX = 1, InputY = 1 }));
            _app.OnGameThread(() => UiComponent.Instance.KeyPressed(new KeyEvent { Key = Keys.Enter, Pressed = true }));
            _app.OnGameThread(() => UiComponent.Instance.ButtonPressed(new GamepadEvent { Button = GamepadButton.A, Pressed = true }));

            // NextUiItem is checked first, so a load that has started but is not yet shown still
            // fails the test.
            Assert.Same(menu, _app.OnGameThread(() => UiComponent.Instance.NextUiItem ?? UiComponent.Instance.CurrentUiItem));
            Show(() => UiComponent.Instance.ShowStartMenu(), typeof(StartMenu));
        }
    }
}
