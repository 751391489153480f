using game.actor;
using game.xml;

namespace game.interaction.evnt.tile
{
    /// <summary>
    /// An event of an interactive object: its children run when the object is activated, entered,
    /// moved... An ON_JAVA_EVENT carries the name of the custom map's test that fires it.
    /// </summary>
    public class TileEvent : Interaction
    {
        public TileEvent(TileEventType eventType) : base(eventType.ToString())
        {
            EventType = eventType;
        }

        public TileEventType EventType { get; }

        public string JavaEventName { get; set; }

        public override bool Resolvable => false;

        public override void ImportAttributes(Xmlnode node)
        {
            JavaEventName = node.GetAttribute("name");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            ResolveChildren(activator, activated);
        }
    }
}
