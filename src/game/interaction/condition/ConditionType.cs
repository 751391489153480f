/*
 * Lists the kinds of test an interaction condition can run, grouped by subject. The members have
 * no explicit values, so each integer is its position, from QUEST_STARTED at 0 to CONDITION_ELSE
 * at 38, and inserting one mid-list shifts every later value.
 */
namespace game.interaction.condition
{
    public enum ConditionType
    {
        // QUEST
        QUEST_STARTED,
        QUEST_STEP_ACHIEVED,
        QUEST_ENDED,

        // ITEM
        ITEM_IN_INVENTORY,
        ITEM_EQUIPED,
        ITEM_USED,

        // GENERAL
        GENERAL_TEST_VARIABLE,
        GENERAL_TEST_VARIABLE_INT,
        GENERAL_TEST_ACTIVATOR_ID,
        GENERAL_TEST_ACTIVATOR_HERO,
        GENERAL_TEST_LANGUAGE,
        GENERAL_TEST_FLASH_ALLOW,
        GENERAL_TEST_DEBUG,

        // ACTOR
        ACTOR_SOLID,
        ACTOR_VISIBLE,
        ACTOR_STATE,
        ACTOR_POSITION,
        ACTOR_MOVABLE,
        ACTOR_IS_AROUND,
        ACTOR_SNEAKING,
        ACTOR_ENABLED,
        ACTOR_ORIENTATION,
        ACTOR_FX_ON,
        ACTOR_HAS_LIGHT,

        // LIGHT
        LIGHT_ON,
        LIGHT_FX_ON,

        // BEING
        BEING_HAS_HEALTH,
        BEING_IS_ALIVE,
        BEING_IS_SNEAKING,

        // HERO
        HERO_IS_CROUCHED,

        // BEHAVIOUR
        BEHAVIOUR_IS_FRIEND,
        BEHAVIOUR_IS_FOE,
        BEHAVIOUR_IS_OBJECT,

        // CONTAINER
        CONTAINER_LOCKED,
        CONTAINER_CONTAINS_ITEM,
        CONTAINER_IS_EMPTY,

        // ADVANCED
        ADVANCED_JAVA_CONDITION,
        ADVANCED_MULTIPLE_CONDITION,
        /// <summary>
        /// This is the last member, at 38; a kind appended after it leaves every earlier value
        /// unchanged.
        /// </summary>
        CONDITION_ELSE,
    }



}
