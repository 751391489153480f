/*
 * Script action that looks up a group by id in whichever map is current at resolve time and sets
 * its Enabled flag. With no current map or no matching group nothing changes, and the children run
 * in every case.
 */
using game.actor;
using game.level;
using game.xml;

namespace game.interaction.action.general
{
    /// <summary>
    /// Switches the named interaction group of the current map on or off.
    /// </summary>
    public class GroupEnable : InteractionAction
    {
        public GroupEnable() : base(InteractionActionType.GENERAL_GROUP_ENABLE)
        {
        }

        public string GroupId { get; set; }

        public bool Enabled { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            GroupId = node.GetAttribute("id");
            // Leaving out the enabled attribute switches the group on.
            Enabled = node.GetBoolAttribute("enabled", true);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            var group = LevelComponent.Instance.CurrentMap?.FindGroup(GroupId);
            if (group != null)
            {
                group.Enabled = Enabled;
            }
            ResolveChildren(activator, activated);
        }
    }
}
