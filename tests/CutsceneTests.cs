/*
 * Plays cutscenes through CutsceneComponent.Instance and checks what a viewer would see. It walks
 * the activity window's view tree to find the VideoView, the subtitle TextViews and the scrolling
 * text. Calls into the game go through OnGameThread, while WaitUntil polls from the test thread
 * with a timeout in milliseconds, so the timeouts bound each stage of the video. Each test that
 * gets that far ends on the start menu, leaving the shared app as the next test expects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Views;
using Android.Widget;
using game.input;
using game.ui;
using game.video;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Cutscenes through the running game's CutsceneComponent, whose player on this host is the Android one: the video
    /// plays on the MediaPlayer stand-in, its subtitles and scrolls are text views over the game.
    /// </summary>
    [Collection("app")]
    public class CutsceneTests
    {
        private readonly AppFixture _app;

        public CutsceneTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Visits depth-first, the view itself before its children, over the whole subtree.
        /// </summary>
        private static IEnumerable<View> Views(View view)
        {
            yield return view;
            if (view is ViewGroup group)
            {
                for (var i = 0; i < group.ChildCount; i++)
                {
                    foreach (var child in Views(group.GetChildAt(i)))
                    {
                        yield return child;
                    }
                }
            }
        }

        private static IEnumerable<View> WindowViews() => Views(game.AndroidGameActivity.INSTANCE.Window.DecorView);

        /// <summary>
        /// Subtitles are the visible TextViews directly in a LinearLayout that is not inside a
        /// ScrollView, which leaves the scroll text out. Several lines are joined by newlines, and
        /// no visible subtitle gives an empty string.
        /// </summary>
        private static string Subtitle() => string.Join("\n", WindowViews().OfType<TextView>()
            .Where(v => v.Visibility == ViewStates.Visible && v.Parent is LinearLayout && !(v.Parent.Parent is ScrollView)).Select(v => v.Text));

        private bool Play(string id, System.Action callback) => _app.OnGameThread(() => CutsceneComponent.Instance.PlayCutscene(id, callback));

        [Fact]
        public void ACutsceneShowsItsSubtitlesInTurnUntilItsEnd()
        {
            var ended = false;
            Assert.True(Play("cutscene_01", () => ended = true));
            // The video counts as watched as soon as it starts, not only at its end.
            Assert.True(_app.OnGameThread(() => CutsceneComponent.Instance.IsVideoWatched("cutscene_01")));
            _app.WaitUntil(() => Subtitle() == "Another morning at the office.", 3000);
            VideoView video = _app.OnGameThread(() => WindowViews().OfType<VideoView>().Single());
            // The surface must exist while the video is shown; it is checked again after the view
            // has been removed.
            Assert.True(video.SurfaceReady);
            _app.WaitUntil(() => Subtitle() == "The letter said to come at once.\nNobody told me why.", 3000);
            // An empty subtitle marks the gap between lines.
            _app.WaitUntil(() => Subtitle() == "", 3000);
            _app.WaitUntil(() => Subtitle() == "Then the lights went out.", 3000);
            Assert.False(ended);
            _app.WaitUntil(() => ended, 3000);
            // After the end, only the decor view itself is left in the window.
            Assert.False(_app.OnGameThread(() => CutsceneComponent.Instance.IsPlaying || WindowViews().Count() > 1));
            // The removed video view has let go of its surface.
            Assert.False(video.SurfaceReady);
            _app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
        }

        [Fact]
        public void ATapPausesAndResumesACutsceneThatIsSkippedOnlyAfterTwoSeconds()
        {
            var ended = false;
            // A released Escape is the skip key. Sent this early, before two seconds of play, it
            // must be ignored.
            var skip = new KeyEvent { Key = Keys.Escape, Released = true };
            ITouchListener Player() => (ITouchListener)CutsceneComponent.Instance.CutscenePlayer;
            Assert.True(Play("cutscene_01", () => ended = true));
            _app.WaitUntil(() => Subtitle() != "", 3000);
            _app.OnGameThread(() => ((IKeyListener)Player()).KeyReleased(skip));
            // A tap toggles pause; this first one pauses.
            _app.OnGameThread(() => Player().TouchTapped(new TouchEvent()));
            // Paused: the first subtitle stays past its end at 1.2 s.
            Thread.Sleep(1500);
            Assert.False(ended);
            Assert.Equal("Another morning at the office.", _app.OnGameThread(Subtitle));
            _app.OnGameThread(() => Player().TouchTapped(new TouchEvent()));
            _app.WaitUntil(() => Subtitle().StartsWith("The letter"), 3000);
            // The second subtitle hidden: 2.4 s played, of 4.5.
            _app.WaitUntil(() => Subtitle() == "", 3000);
            _app.OnGameThread(() => ((IKeyListener)CutsceneComponent.Instance.CutscenePlayer).KeyReleased(skip));
            // After more than two seconds of play, the skip ends the video and calls back within
            // half a second.
            _app.WaitUntil(() => ended, 500);
            _app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
        }

        [Fact]
        public void TheScrollOfAVideoRisesUntilTheCutsceneIsAborted()
        {
            var called = false;
            Assert.True(Play("cutscene_11_goodbye", () => called = true));
            // ScrollY above 20 shows that the scroll is rising.
            _app.WaitUntil(() => WindowViews().OfType<ScrollView>().Single().ScrollY > 20, 4000);
            Assert.Contains("Thank you for playing", _app.OnGameThread(() => WindowViews().OfType<TextView>().Select(v => v.Text).ToList()));
            _app.OnGameThread(() => CutsceneComponent.Instance.Abort());
            _app.WaitUntil(() => !CutsceneComponent.Instance.IsPlaying, 2000);
            // Abort stops the cutscene without calling the callback, whereas an end or a skip
            // calls it.
            Assert.False(called);
            _app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
        }

        [Fact]
        public void AVideoWithoutItsFilePlaysTheFirstAndAnUnknownOneCallsBack()
        {
            var called = false;
            // This id still starts and plays; Abort then ends it.
            Assert.True(Play("cutscene_02", null));
            Assert.True(_app.OnGameThread(() => CutsceneComponent.Instance.IsPlaying));
            _app.OnGameThread(() => CutsceneComponent.Instance.Abort());
            _app.WaitUntil(() => !CutsceneComponent.Instance.IsPlaying, 2000);
            // An unknown id returns false but still calls back, so a caller that waits on the
            // callback goes on.
            Assert.False(Play("no such video", () => called = true));
            _app.WaitUntil(() => called, 2000);
        }
    }
}
