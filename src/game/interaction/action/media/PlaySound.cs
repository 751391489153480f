/*
 * Script action that fetches a sound effect by name from the sound component and plays it with the
 * Loop count. The sound is tied to the activated actor, unless Global is set, in which case null
 * is passed instead. With WaitEnd the children go to Play as a completion callback and run later;
 * otherwise they run straight after playback starts.
 */
using game.actor;
using game.logger;
using game.sound;
using game.xml;

namespace game.interaction.action.media
{
    /// <summary>
    /// Plays a sound (by its media name), from the activated actor unless global="true", then
    /// runs the children (at once, or when the sound ends with wait="true").
    /// </summary>
    public class PlaySound : InteractionAction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PlaySound));

        public PlaySound() : base(InteractionActionType.MEDIA_PLAY_SOUND)
        {
        }

        public string Sound { get; set; }

        public bool Global { get; set; }

        public bool WaitEnd { get; set; }

        public int Loop { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Sound = node.GetAttribute("sound");
            Global = node.GetBoolAttribute("global", false);
            WaitEnd = node.GetBoolAttribute("wait", false);
            Loop = node.GetIntAttribute("loop", 0);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            SoundFx sound = SoundMusicComponent.Instance.GetSound(Sound);
            // An unknown sound still runs the children at once, so the script carries on after the
            // warning.
            if (sound == null)
            {
                Logger.Warn("Sound {0} not found", Sound);
                ResolveChildren(activator, activated);
                return;
            }
            if (WaitEnd)
            {
                // The lambda captures both actors, so the delayed children receive the same pair
                // as this call.
                SoundMusicComponent.Instance.Play(sound, Global ? null : activated, null, Loop, () => ResolveChildren(activator, activated));
            }
            else
            {
                SoundMusicComponent.Instance.Play(sound, Global ? null : activated, null, Loop, null);
                ResolveChildren(activator, activated);
            }
        }
    }
}
