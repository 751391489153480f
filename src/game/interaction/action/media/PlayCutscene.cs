using game.actor;
using game.video;
using game.xml;

namespace game.interaction.action.media
{
    /// <summary>
    /// Plays a cutscene (a video of the media descriptor); the children run once it has ended.
    /// </summary>
    public class PlayCutscene : InteractionAction
    {
        public PlayCutscene() : base(InteractionActionType.MEDIA_PLAY_CUTSCENE)
        {
        }

        public string CutsceneId { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            CutsceneId = node.GetAttribute("id");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            CutsceneComponent.Instance.PlayCutscene(CutsceneId, () => ResolveChildren(activator, activated));
        }
    }
}
