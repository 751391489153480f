using game.actor;
using game.xml;

namespace game.interaction.evnt.map
{
    /// <summary>
    /// A map event: its children run when the level fires it (ON_BEFORE_START, ON_START,
    /// ON_ITEM_EAT...). An ON_JAVA_EVENT carries the name of the custom map's test that fires it.
    /// </summary>
    public class MapEvent : Interaction
    {
        public MapEvent(MapEventType eventType) : base(eventType.ToString())
        {
            EventType = eventType;
        }

        public MapEventType EventType { get; }

        /// <summary>
        /// For ON_JAVA_EVENT: the name of the test in CustomMap.CustomEvents.
        /// </summary>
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
