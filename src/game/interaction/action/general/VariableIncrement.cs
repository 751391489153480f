/*
 * Script action that treats a saved world variable, stored as text, as an integer counter. It
 * reads the text, parses it with the invariant culture, adds Value and writes the sum back as text
 * before the children run.
 */
using System.Globalization;
using game.actor;
using game.persistence;
using game.xml;

namespace game.interaction.action.general
{
    /// <summary>
    /// Adds Value (default 1) to an integer world variable; a missing or non-numeric variable
    /// counts as 0.
    /// </summary>
    public class VariableIncrement : InteractionAction
    {
        public VariableIncrement() : base(InteractionActionType.GENERAL_VARIABLE_INCREMENT)
        {
        }

        public string VariableName { get; set; }

        public int Value { get; set; } = 1;

        public override void ImportAttributes(Xmlnode node)
        {
            VariableName = node.GetAttribute("name");
            Value = node.GetIntAttribute("value", 1);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            IVariablePersistenceManager variables = PersistenceManager.Instance.VariablePersistenceManager;
            // The parse result is ignored and a failure leaves current at 0. So a variable holding
            // letters becomes "1" with the default Value, and a negative Value counts down.
            int.TryParse(variables.GetVarString(VariableName), NumberStyles.Integer, CultureInfo.InvariantCulture, out int current);
            variables.SetVariable(VariableName, (current + Value).ToString(CultureInfo.InvariantCulture));
            ResolveChildren(activator, activated);
        }
    }
}
