/*
 * Tests the local achievement manager inside the running game. Each test drives
 * AchievementManager.Instance on the game thread, then checks both the in-memory list and the
 * compressed save file. It also reads the save back with a fresh LocalAchievementManager, as a new
 * launch would. Tests reset or overwrite the unlocks themselves because the "app" collection
 * shares one fixture, and so one save, across all its tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using game.compress;
using game.manager;
using game.persistence;
using game.ui;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The local achievements: unlock popup, the list kept in saves/a.dbx, reset.
    /// </summary>
    [Collection("app")]
    public class AchievementTests
    {
        private readonly AppFixture _app;

        public AchievementTests(AppFixture app)
        {
            _app = app;
        }

        private string SavePath => Path.Combine(_app.FilesFolder, "saves", "a.dbx");

        /// <summary>
        /// The save is compressed, so it is decompressed before being deserialized into the list of
        /// unlocked ids.
        /// </summary>
        private List<string> SavedList() => PersistenceManager.Deserialize<ListStringSerializable>(
            new MemoryStream(CompressionHelper.Decompress(File.ReadAllBytes(SavePath)))).Data;

        /// <summary>
        /// What a new start of the game reads back from the save.
        /// </summary>
        private Dictionary<string, bool> ReadBack() => _app.OnGameThread(() =>
        {
            // A manager of its own rather than the singleton, so the result comes only from what
            // Init reads from the save.
            var manager = new LocalAchievementManager();
            manager.Init();
            return new Dictionary<string, bool>(manager.ListAchievements());
        });

        [Fact]
        public void UnlockShowsThePopupSlidingInWaitingAndOutAndIsSavedAndReadBack()
        {
            var impl = (LocalAchievementManager)AchievementManager.Instance.AchievementManagerImpl;
            // The popup on screen is private state, so it is read by reflection after every frame.
            var popupField = typeof(LocalAchievementManager).GetField("_animationItem", BindingFlags.NonPublic | BindingFlags.Instance);
            var frames = _app.OnGameThread(() =>
            {
                AchievementManager.Instance.ResetAchievements();
                Assert.True(AchievementManager.Instance.UnlockAchievement("achievement_item"));
                // the game's frames, 250 ms each, until this popup (queued after any other one) is gone
                var seen = new List<(AchievementItem popup, int y, bool shown)>();
                // 240 frames of 250 ms cover a minute of game time, long enough for this popup to
                // come and go after any popup queued earlier.
                for (int i = 0; i < 240; i++)
                {
                    AchievementManager.Instance.Update(250);
                    var popup = (AchievementItem)popupField.GetValue(impl);
                    // shown is true only while the popup has a grandparent in the UI tree; y is
                    // taken as 0 for frames with no current popup.
                    seen.Add((popup, popup?.Y ?? 0, popup?.ParentItem?.ParentItem != null));
                }
                return seen;
            });

            // The field still holds this popup at the last frame, after it has left the screen, so
            // it identifies the frames that belong to this unlock.
            var mine = frames.Last().popup;
            Assert.Contains(ExtrasTests.Tree(mine), item => item.Id == "icon-achievement_item");
            var ys = frames.Where(frame => frame.popup == mine && frame.shown).Select(frame => frame.y).ToList();
            // 16 is the resting y. The frames before its first index are the slide-in, which must
            // last over 4 frames and never move back.
            int top = ys.IndexOf(16);
            Assert.Equal(-48, ys[0]);
            Assert.True(top > 4 && ys.Take(top).SequenceEqual(ys.Take(top).OrderBy(y => y)), "slides in");
            // At 250 ms a frame, 8 frames at y 16 make the two-second wait.
            Assert.True(ys.Count(y => y == 16) >= 8, "waits two seconds");
            // From the last frame at 16 on, y only decreases and must end at -16 or less.
            Assert.True(ys.Last() <= -16 && ys.Skip(ys.LastIndexOf(16)).SequenceEqual(ys.Skip(ys.LastIndexOf(16)).OrderByDescending(y => y)), "slides out");
            Assert.False(frames.Last().shown);

            Assert.Equal(new[] { "achievement_item" }, SavedList());
            var back = ReadBack();
            Assert.True(back["achievement_item"]);
            // Exactly one entry is unlocked after the reset, so no other achievement came along
            // with this one.
            Assert.Equal(1, back.Count(pair => pair.Value));
        }

        [Fact]
        public void ResetLocksEveryAchievementAndIsSaved()
        {
            _app.OnGameThread(() => AchievementManager.Instance.UnlockAllAchievements());
            // All 6 achievements must be saved as unlocked.
            Assert.Equal(6, ReadBack().Count(pair => pair.Value));

            _app.OnGameThread(() => AchievementManager.Instance.ResetAchievements());
            Assert.DoesNotContain(true, _app.OnGameThread(() => AchievementManager.Instance.ListAchievements().Values.ToList()));
            Assert.Empty(SavedList());
            Assert.DoesNotContain(true, ReadBack().Values);
        }

        [Fact]
        public void UnlockingAgainIsRefusedAndKeepsOneEntry()
        {
            _app.OnGameThread(() =>
            {
                AchievementManager.Instance.ResetAchievements();
                Assert.True(AchievementManager.Instance.UnlockAchievement("achievement_floor"));
                // A second unlock of the same id returns false, and the save still lists it once.
                Assert.False(AchievementManager.Instance.UnlockAchievement("achievement_floor"));
            });
            Assert.Equal(new[] { "achievement_floor" }, SavedList());
        }

        [Fact]
        public void InitReportsTheLocalManagersSuccessAndKeepsTheUnlocks()
        {
            _app.OnGameThread(() =>
            {
                AchievementManager.Instance.ResetAchievements();
                Assert.True(AchievementManager.Instance.UnlockAchievement("achievement_floor"));
                // Calling Init again on the singleton must return true and keep the unlock made
                // before it.
                Assert.True(AchievementManager.Instance.Init());
                Assert.True(AchievementManager.Instance.ListAchievements()["achievement_floor"]);
            });
        }

        [Fact]
        public void ABrokenSaveReadsAsNothingUnlocked()
        {
            _app.OnGameThread(() => AchievementManager.Instance.UnlockAllAchievements());
            // Overwrites the save with bytes that are not a compressed list; reading them back
            // must give every achievement locked rather than fail.
            File.WriteAllBytes(SavePath, new byte[] { 1, 2, 3, 4, 5 });
            Assert.DoesNotContain(true, ReadBack().Values);
            // Resetting writes a valid save again, so later tests do not start from the broken
            // file.
            _app.OnGameThread(() => AchievementManager.Instance.ResetAchievements());
        }
    }
}
