using game.actor;
using game.xml;

namespace game.interaction
{
    /// <summary>
    /// A named group of interactions that scripts can switch on and off (GENERAL_GROUP_ENABLE).
    /// A disabled group does nothing when resolved.
    /// </summary>
    public class InteractionGroup : Interaction
    {
        public const string TYPE_NAME = "GROUP";

        public InteractionGroup() : base(TYPE_NAME)
        {
        }

        public string Id { get; set; }

        public bool Enabled { get; set; } = true;

        public override void ImportAttributes(Xmlnode node)
        {
            Id = node.GetAttribute("id");
            Name = Id ?? Name;
            Enabled = node.GetBoolAttribute("enabled", true);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            if (Enabled)
            {
                base.Resolve(activator, activated);
            }
        }
    }
}
