/*
 * Five comparisons, from INFERIOR at 0 up to SUPERIOR at 4, with EQUAL at 2.
 */
namespace game.interaction.condition
{
    public enum ConditionComparatorType
    {
        INFERIOR, INFERIOR_OR_EQUAL, EQUAL, SUPERIOR_OR_EQUAL, SUPERIOR
    }

}
