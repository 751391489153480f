/*
 * Script action that writes its value attribute, as plain text with no parsing, into the persisted
 * world variables under its name attribute, then runs the children at once. The TestVariable
 * conditions read this same store.
 */
using game.actor;
using game.persistence;
using game.xml;

namespace game.interaction.action.general
{
    /// <summary>
    /// Sets a saved world variable (name, value), then runs the children.
    /// </summary>
    public class VariableSet : InteractionAction
    {
        public VariableSet() : base(InteractionActionType.GENERAL_VARIABLE_SET)
        {
        }

        public string VariableName { get; set; }

        public string Value { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            VariableName = node.GetAttribute("name");
            Value = node.GetAttribute("value");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            PersistenceManager.Instance.VariablePersistenceManager.SetVariable(VariableName, Value);
            ResolveChildren(activator, activated);
        }
    }
}
