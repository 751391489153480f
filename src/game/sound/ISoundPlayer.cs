using System;
using System.Collections.Generic;
using game;
using game.actor;
using game.sprite;
using Microsoft.Xna.Framework;

namespace game.sound
{
    /// <summary>
    /// Plays sounds, music and ambient audio, and controls their volume and pausing.
    /// </summary>
    public interface ISoundPlayer
    {
        /// <summary>
        /// Initialize the player
        /// </summary>
        public bool Initialize();

        /// <summary>
        /// Update the player
        /// </summary>
        public void Update(GameTime gameTime);

        /// <summary>
        /// Stop all and clear all
        /// </summary>
        public void Reset();

        /// <summary>
        /// fadeOut chooses between stopping at once or fading out first.
        /// </summary>
        public void StopAll(bool fadeOut);

        /// <summary>
        /// Load some sounds
        /// </summary>
        public void LoadSounds(ICollection<string> ids);


        /// <summary>
        /// Play a sound
        /// </summary>
        /// <param name="sound">the sound parameters</param>
        /// <param name="sourceSprite">the sprite playing the sound (null if no sprite source of the sound)</param>
        /// <param name="channel">the sound channel, null for non exclusive sounds</param>
        /// <param name="loopCount">number of times the sound loops, default is 0</param>
        /// <param name="finishedCallback">play a callback after end</param>
        public void Play(SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null);

        /// <summary>
        /// Stop a sound
        /// </summary>
        /// <param name="sound"></param>
        /// <param name="source"></param>
        public void Stop(SoundFx sound, Sprite source);

        /// <summary>
        /// Stop a source sounds
        /// </summary>
        /// <param name="source"></param>
        public void Stop(Sprite source);

        /// <summary>
        /// Pause a source sounds
        /// </summary>
        /// <param name="source"></param>
        public void Pause(Sprite source);

        /// <summary>
        /// Test if a sound is playing for a source
        /// </summary>
        /// <param name="source"></param>
        public bool IsSoundPlayingForSprite(SoundFx sound, Sprite source);

        /// <summary>
        /// Test if a sound channel is playing
        /// </summary>
        /// <param name="channel"></param>
        public bool IsSoundChannelPlaying(string channel);

        /// <summary>
        /// Stop a sound
        /// </summary>
        /// <param name="channel"></param>
        public void StopSound(string channel);

        /// <summary>
        /// Stop all sounds
        /// </summary>
        public void StopAllSounds();

        /// <summary>
        /// Pause and stop all sounds
        /// </summary>
        public void PauseStopAllSounds();

        /// <summary>
        /// Restart all paused sounds
        /// </summary>
        public void PauseStartAllSounds();

        /// <summary>
        /// Prevent a sound from playing
        /// </summary>
        /// <param name="sound"></param>
        /// <param name="source"></param>
        /// <param name="clear"></param>
        public void PreventSoundPlaying(SoundFx sound, string source, bool clear);

        /// <summary>
        /// Ignore the prevent sounds setup
        /// </summary>
        public void ClearPreventSounds();

        /// <summary>
        /// Unload not played sounds
        /// </summary>
        public void ClearUnusedSounds();

        /// <summary>
        /// Update the sound volume with curren sound settings
        /// </summary>
        public void UpdateSoundVolume();

        /// <summary>
        /// Play a music
        /// </summary>
        /// <param name="musicPlay">the music to play</param>
        public void Play(MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null);

        /// <summary>
        /// Play a music and than a callback musc
        /// </summary>
        /// <param name="musicPlay">the music to play</param>
        public void ChainMusic(MusicPlay musicPlay, Action finishedCallback);

        /// <summary>
        /// Stop a music channel
        /// </summary>
        /// <param name="channel">the music channel</param>
        public void StopMusic(string channel, int fadeOutTime = 0, Action callback = null);

        /// <summary>
        /// Pause a music
        /// </summary>
        /// <param name="channel">the music channel</param>
        public void PauseMusic(string channel);

        /// <summary>
        /// Resume a music
        /// </summary>
        /// <param name="channel">the music channel</param>
        public void ResumeMusic(string channel);

        /// <summary>
        /// Test if music is playing
        /// </summary>
        /// <param name="channel">the music channel</param>
        public bool IsMusicChannelPlaying(string channel);


        /// <summary>
        /// Update the music volume with curren sound settings
        /// </summary>
        public void UpdateMusicVolume();

        /// <summary>
        /// Play an ambient music
        /// </summary>
        public void Play(AmbientPlay ambient, Action finishedCallback);

        /// <summary>
        /// Stop an ambient music
        /// </summary>
        public void Stop(AmbientPlay ambientPlay, bool fadeout = true);
    }
}
