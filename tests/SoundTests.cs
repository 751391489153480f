/*
 * Exercises SoundMusicComponent in the running game: every call to it goes through the fixture's
 * game thread, while sleeps and waits stay on the test thread so the audio engine can advance
 * between checks. The tests use music channel 2 and named sound channels, and they detect endings
 * through flags or counters set in callbacks.
 */
using System;
using System.Threading;
using game.sound;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sound and music through the running game's SoundMusicComponent, whose player is the audio engine's (sound is on).
    /// </summary>
    [Collection("app")]
    public class SoundTests
    {
        private readonly AppFixture _app;

        public SoundTests(AppFixture app)
        {
            _app = app;
        }

        private static SoundMusicComponent Sound => SoundMusicComponent.Instance;

        [Fact]
        public void MusicPlaysFadesOutAndStopsOnItsChannel()
        {
            var stopped = 0;
            // Looping music ends only through StopMusic.
            var play = new MusicPlay { Channel = SoundMusicComponent.CHANNEL_MUSIC_2, Loop = true, Volume = 1f };
            _app.OnGameThread(() =>
            {
                Assert.IsType<FMODPlayer>(Sound.SoundPlayer);
                play.Music = Sound.GetMusic("Elevator Loop 01");
                Sound.Play(play, SoundMusicComponent.DEFAULT_FADE_IN);
                Assert.Same(play, Sound.PlayingMusicChannel2);
                // A 600 ms fade: at 200 ms the channel still plays and the callback has not run;
                // within 3 s it runs exactly once and the channel is empty.
                Sound.StopMusic(SoundMusicComponent.CHANNEL_MUSIC_2, 600, () => stopped++);
            });
            // Fading out, it still plays on its channel.
            Thread.Sleep(200);
            Assert.True(_app.OnGameThread(() => Sound.IsMusicChannelPlaying(SoundMusicComponent.CHANNEL_MUSIC_2)));
            Assert.Equal(0, stopped);
            _app.WaitUntil(() => stopped == 1, 3000);
            Assert.False(_app.OnGameThread(() => Sound.IsMusicChannelPlaying(SoundMusicComponent.CHANNEL_MUSIC_2)));
            Assert.Null(_app.OnGameThread(() => Sound.PlayingMusicChannel2));
        }

        [Fact]
        public void SoundOnAChannelEndsAndCallsBack()
        {
            var ended = false;
            _app.OnGameThread(() =>
            {
                // The callback sets the flag the test waits on; once it has run, the "test"
                // channel is no longer playing.
                Sound.Play(Sound.GetSound("fx_ui_accept"), null, "test", 0, () => ended = true);
                Assert.True(Sound.IsSoundChannelPlaying("test"));
            });
            _app.WaitUntil(() => ended, 3000);
            Assert.False(_app.OnGameThread(() => Sound.IsSoundChannelPlaying("test")));
        }

        [Fact]
        public void PausingTheActivitySuspendsAudioUntilItResumes()
        {
            var activity = game.AndroidGameActivity.INSTANCE;
            _app.OnGameThread(() =>
            {
                // Focus is given before playing and taken away right after, so the sound starts
                // and is then suspended.
                Stubs.ActivityHost.Current.WindowFocusChanged(activity, true);
                Sound.Play(Sound.GetSound("fx_ui_switch"), null, "lifecycle");
                Stubs.ActivityHost.Current.WindowFocusChanged(activity, false);
            });
            // 150 ms of sound do not pass while the audio is suspended.
            Thread.Sleep(400);
            Assert.True(_app.OnGameThread(() => Sound.IsSoundChannelPlaying("lifecycle")));
            // Once focus returns, the suspended sound finishes within 3 s.
            _app.OnGameThread(() => Stubs.ActivityHost.Current.WindowFocusChanged(activity, true));
            _app.WaitUntil(() => !Sound.IsSoundChannelPlaying("lifecycle"), 3000);
        }

        [Fact]
        public void ANamedChannelHoldsOneSound()
        {
            var firstEnded = false;
            _app.OnGameThread(() =>
            {
                // Playing a second sound on the same named channel ends the first, which fires the
                // first sound's callback while the second keeps the channel busy until StopSound.
                Sound.Play(Sound.GetSound("mine beep"), null, "named", -1, () => firstEnded = true);
                Sound.Play(Sound.GetSound("Flies noise"), null, "named", -1);
            });
            _app.WaitUntil(() => firstEnded, 3000);
            Assert.True(_app.OnGameThread(() => Sound.IsSoundChannelPlaying("named")));
            _app.OnGameThread(() => Sound.StopSound("named"));
            Assert.False(_app.OnGameThread(() => Sound.IsSoundChannelPlaying("named")));
        }

        [Fact]
        public void APreventedOrMissingSoundDoesNotPlayButCallsBack()
        {
            var calls = 0;
            // A music entry whose file is not there still completes through its callback without
            // ever playing.
            var missing = new Music("missing", null, "missing.ogg");
            _app.OnGameThread(() =>
            {
                var beep = Sound.GetSound("mine beep");
                // A prevented sound never occupies its channel, yet its callback still runs;
                // clearing the prevention afterwards keeps it from reaching other tests.
                Sound.PreventSoundPlaying(beep, null, false);
                Sound.Play(beep, null, "prevented", 0, () => calls++);
                Assert.False(Sound.IsSoundChannelPlaying("prevented"));
                Sound.ClearPreventSounds();
                Sound.Play(new MusicPlay { Music = missing, Channel = SoundMusicComponent.CHANNEL_MUSIC_2 }, 0, () => calls++);
                Assert.False(Sound.IsMusicChannelPlaying(SoundMusicComponent.CHANNEL_MUSIC_2));
            });
            // Both callbacks, from the prevented sound and from the missing music, must arrive.
            _app.WaitUntil(() => calls == 2, 3000);
        }
    }
}
