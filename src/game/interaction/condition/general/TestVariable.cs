/*
 * Script conditions that test world state and the actor that started the script: variables as
 * strings or integers, the activator's id or kind, and the debug flag. Each overrides
 * TestCondition, which receives the pair of actors the script passes in. Those that read
 * attributes let the base class import its own first. Integer tests parse the stored text with the
 * invariant culture and compare through the shared static Compare helper.
 */
using System.Globalization;
using game.actor;
using game.persistence;
using game.xml;

namespace game.interaction.condition.general
{
    /// <summary>
    /// Holds when the world variable has the value; without a value, when the variable exists.
    /// </summary>
    public class TestVariable : InteractionCondition
    {
        public TestVariable() : base(ConditionType.GENERAL_TEST_VARIABLE)
        {
        }

        public string VariableName { get; set; }

        public string Value { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            // The base import runs first, so the shared condition attributes are read before this
            // class's own.
            base.ImportAttributes(node);
            VariableName = node.GetAttribute("name");
            Value = node.GetAttribute("value");
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            IVariablePersistenceManager variables = PersistenceManager.Instance.VariablePersistenceManager;
            // A null Value switches the test to an existence check; any other string must match
            // the stored value.
            return Value == null ? variables.IsVarExist(VariableName) : variables.IsVarHasValue(VariableName, Value);
        }
    }

    /// <summary>
    /// Compares an integer world variable (missing: 0) with a value.
    /// </summary>
    public class TestVariableInt : InteractionCondition
    {
        public TestVariableInt() : base(ConditionType.GENERAL_TEST_VARIABLE_INT)
        {
        }

        public string VariableName { get; set; }

        public int Value { get; set; }

        public ConditionComparatorType Comparator { get; set; } = ConditionComparatorType.EQUAL;

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            VariableName = node.GetAttribute("name");
            Value = node.GetIntAttribute("value");
            // The comparator attribute defaults to EQUAL and is parsed without regard to case; a
            // name that matches no member keeps EQUAL.
            if (System.Enum.TryParse(node.GetAttribute("comparator", "EQUAL"), true, out ConditionComparatorType comparator))
            {
                Comparator = comparator;
            }
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            string current = PersistenceManager.Instance.VariablePersistenceManager.GetVarString(VariableName);
            // A missing or non-numeric variable parses to 0. So with comparator SUPERIOR and value
            // 0 an unset variable fails, while INFERIOR_OR_EQUAL with 0 passes.
            int.TryParse(current, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
            return Compare(value, Value, Comparator);
        }

        /// <summary>
        /// The stored value is on the left, so INFERIOR means value &lt; reference: value 2 with
        /// reference 5 gives true. Any comparator not listed, EQUAL included, falls back to
        /// equality.
        /// </summary>
        public static bool Compare(int value, int reference, ConditionComparatorType comparator)
        {
            switch (comparator)
            {
                case ConditionComparatorType.INFERIOR: return value < reference;
                case ConditionComparatorType.INFERIOR_OR_EQUAL: return value <= reference;
                case ConditionComparatorType.SUPERIOR_OR_EQUAL: return value >= reference;
                case ConditionComparatorType.SUPERIOR: return value > reference;
                default: return value == reference;
            }
        }
    }

    /// <summary>
    /// Holds when the actor that started the script has this id.
    /// </summary>
    public class TestActivatorId : InteractionCondition
    {
        public TestActivatorId() : base(ConditionType.GENERAL_TEST_ACTIVATOR_ID)
        {
        }

        public string Id { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Id = node.GetAttribute("id");
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            // A null activator never matches, even when Id is null.
            return activator != null && activator.Id == Id;
        }
    }

    /// <summary>
    /// Holds when the hero started the script.
    /// </summary>
    public class TestActivatorHero : InteractionCondition
    {
        public TestActivatorHero() : base(ConditionType.GENERAL_TEST_ACTIVATOR_HERO)
        {
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            // A null activator fails the type test.
            return activator is Hero;
        }
    }

    /// <summary>
    /// Holds when the game runs in debug mode.
    /// </summary>
    public class TestDebug : InteractionCondition
    {
        public TestDebug() : base(ConditionType.GENERAL_TEST_DEBUG)
        {
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            // The flag is read at each test, so a change of Game.Debug at run time takes effect at
            // once.
            return Game.Debug;
        }
    }
}
