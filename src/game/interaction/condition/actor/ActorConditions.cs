using game.actor;
using game.interaction.action;
using game.xml;

namespace game.interaction.condition.actor
{
    /// <summary>
    /// Holds when the actor (id, see InteractionAction.FindActor) is enabled, or disabled with
    /// value="false". A missing actor fails.
    /// </summary>
    public class ActorEnabled : InteractionCondition
    {
        public ActorEnabled() : base(ConditionType.ACTOR_ENABLED)
        {
        }

        public string Id { get; set; }

        public bool Value { get; set; } = true;

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Id = node.GetAttribute("id");
            Value = node.GetBoolAttribute("value", true);
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            Actor actor = InteractionAction.FindActor(Id, activator, activated);
            return actor != null && actor.Enabled == Value;
        }
    }

    /// <summary>
    /// Holds when the actor is visible, or hidden with value="false". A missing actor fails.
    /// </summary>
    public class ActorVisible : InteractionCondition
    {
        public ActorVisible() : base(ConditionType.ACTOR_VISIBLE)
        {
        }

        public string Id { get; set; }

        public bool Value { get; set; } = true;

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Id = node.GetAttribute("id");
            Value = node.GetBoolAttribute("value", true);
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            Actor actor = InteractionAction.FindActor(Id, activator, activated);
            return actor != null && actor.Visible == Value;
        }
    }
}
