using System;
using game.common;
using Microsoft.Xna.Framework.Content;

namespace game.video
{
    /// <summary>
    /// Plays cutscenes for the CutsceneComponent, which forwards it its initialization, updates,
    /// draws and resizes. A cutscene freezes the game while it plays and calls back when it ends.
    /// </summary>
    public abstract class CutscenePlayer : MonogameDrawableComponent
    {
        /// <summary>
        /// True from a successful PlayCutscene until the cutscene has ended.
        /// </summary>
        public bool IsPlaying { get; set; }

        /// <summary>
        /// Content manager of the video assets (the one given to the CutsceneComponent).
        /// </summary>
        public ContentManager ContentManager => CutsceneComponent.Instance.ContentManager ?? Game.Content;

        /// <summary>
        /// Starts the cutscene with this id; the callback runs once it has ended (also when it could
        /// not be played). False if it could not be started.
        /// </summary>
        public abstract bool PlayCutscene(string id, Action callback);

        /// <summary>
        /// Stops the cutscene without calling back.
        /// </summary>
        public abstract bool Abort();
    }
}
