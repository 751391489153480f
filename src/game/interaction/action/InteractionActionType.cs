/*
 * Enumerates the kinds of action an interaction can perform, grouped by subject from quests and
 * items through effects to output. None of the 128 members has an explicit value, so each one's
 * integer is its declaration position, and any code that stores or compares them as numbers
 * depends on that order.
 */
namespace game.interaction.action
{
    /// <summary>
    /// QUEST_ADD is 0 and OUTPUT_TOAST is 127. Inserting a member anywhere before OUTPUT_TOAST
    /// renumbers everything below it; for example, a new quest action before QUEST_FINISH would
    /// move QUEST_FINISH from 2 to 3.
    /// </summary>
    public enum InteractionActionType
    {
        // QUEST ACTIONS
        QUEST_ADD,
        QUEST_ADVANCE,
        QUEST_FINISH,

        // ITEM ACTIONS
        ITEM_ADD_INVENTORY,
        ITEM_REMOVE_INVENTORY,
        ITEM_ADD_CONTAINER,
        ITEM_REMOVE_CONTAINER,
        ITEM_EQUIP,
        ITEM_UNEQUIP,
        ITEM_USE,

        // ACTOR ACTIONS
        ACTOR_FX_CHANGE_STATE,
        ACTOR_CHANGE_OFFSET,
        ACTOR_CHANGE_ICON,
        ACTOR_CHANGE_TEXTURE,
        ACTOR_CHANGE_VISIBILITY,
        ACTOR_CHANGE_STATE,
        ACTOR_CHANGE_SOLID,
        ACTOR_CHANGE_OPAQUE,
        ACTOR_CHANGE_ENABLED,
        ACTOR_CHANGE_PERMANENT,
        ACTOR_CHANGE_COLOR,
        ACTOR_CHANGE_MOVABLE,
        ACTOR_CHANGE_SNEAK,
        ACTOR_CHANGE_ORIENTATION,
        ACTOR_CHANGE_POSITION,
        ACTOR_CHANGE_REVERSE,
        ACTOR_CHANGE_ACTIVATE,
        ACTOR_CHANGE_TEXTURE_FRAME,
        ACTOR_ANIMATE,
        ACTOR_ADD,
        ACTOR_REMOVE,

        /// <summary>
        /// This member stands apart from the ACTOR_CHANGE run but still takes the next position,
        /// 31, right after ACTOR_REMOVE at 30.
        /// </summary>
        ACTOR_INPUT_MOVE_ACTION,

        // ACTOR PACK ACTIONS
        ACTOR_PACK_ANIMATE,
        ACTOR_PACK_TEXTURE,
        ACTOR_PACK_RESET,
        ACTOR_PACK_SET,

        // GENERAL ACTIONS
        GENERAL_MAP_CHANGE,
        /// <summary>
        /// GENERAL_MAP_CHANGE opens this group at 36, so GENERAL_FREEZE_INPUT is 37 and
        /// GENERAL_UI_BLOCK closes the group at 51.
        /// </summary>
        GENERAL_FREEZE_INPUT,
        GENERAL_FREEZE_GAME_ALL,
        GENERAL_FREEZE_GAME_PARTIAL,
        GENERAL_FREEZE_GAME_UNFREEZE,
        GENERAL_VARIABLE_SET,
        GENERAL_WAIT,
        GENERAL_LOOP,
        GENERAL_VARIABLE_INCREMENT,
        GENERAL_STAT,
        GENERAL_DISPLAY_HUD,
        GENERAL_HIDE_ICONS,
        GENERAL_ACHIEVEMENT,
        GENERAL_RUMBLE_GAMEPAD,
        GENERAL_GROUP_ENABLE,
        GENERAL_UI_BLOCK,

        // AUDIO
        MEDIA_PLAY_CUTSCENE,
        MEDIA_PLAY_SOUND,
        MEDIA_PLAY_MUSIC,
        MEDIA_STOP_MUSIC,
        MEDIA_STOP_ALL,
        MEDIA_CAN_PLAY_ALL,
        MEDIA_PLAY_AMBIENT,
        MEDIA_PLAY_MUSIC_CHAIN,
        MEDIA_PREVENT_SOUND,
        MEDIA_SET_SOUND_CAMERA_POSITION,
        MEDIA_VIDEO_UNLOCK,

        // CAMERA
        CAMERA_FREEZE,
        CAMERA_FOLLOW,
        CAMERA_BOUNDARIES,
        CAMERA_SETTINGS,
        CAMERA_ZOOM,

        // LIGHTS
        LIGHT_CHANGE_STATE,
        LIGHT_CHANGE_COLOR,
        LIGHT_GLOBAL_CHANGE_COLOR,
        LIGHT_CHANGE_POSITION,
        LIGHT_PUT_GLOWSTICK,

        // BEHAVIOURS
        BEHAVIOUR_CHANGE_TO_STILL,
        BEHAVIOUR_CHANGE_TO_LOOK,
        BEHAVIOUR_CHANGE_TO_WALK_AROUND,
        BEHAVIOUR_CHANGE_TO_WALK_RANDOM,
        BEHAVIOUR_CHANGE_TO_WALK_PATH,
        BEHAVIOUR_CHANGE_TO_WALK_INPUT,
        BEHAVIOUR_CHANGE_MOOD,
        BEHAVIOUR_CHANGE_SPEED,

        // BEING
        BEING_DAMAGE,
        BEING_HEAL,
        BEING_KILL,
        BEING_CHANGE_WALK_SOUND,
        BEING_PACK_STATE_SET,
        BEING_SET_LIFE,
        LIGHT_FX_CHANGE_STATE,

        // CONTAINER
        CONTAINER_CHANGE_LOCK,
        CONTAINER_TAKE_EVERYTHING,

        // EFFECTS
        EFFECT_BLACK_AND_WHITE,
        /// <summary>
        /// The effects occupy 90 through 104, with EFFECT_BLACK_AND_WHITE at 90 and EFFECT_WATER at
        /// 104.
        /// </summary>
        EFFECT_BLACK_AND_WHITE_AND_RED,
        EFFECT_SEPIA,
        EFFECT_MASK_FADE,
        EFFECT_SHAKE,
        EFFECT_SHAKE_UI,
        EFFECT_SCAN_LINES,
        EFFECT_CRT,
        EFFECT_GLITCH_CHROMATIC,
        EFFECT_BLUR,
        EFFECT_BLUR_STRONG,
        EFFECT_DRUNK,
        EFFECT_FADED_EDGE,
        EFFECT_HEAT,
        EFFECT_WATER,

        // GRID
        GRID_CHANGE_VISIBILITY,
        GRID_CHANGE_ENABLED,
        GRID_CHANGE_DRAW_ORDER,

        // ADVANCED
        ADVANCED_JAVA_ACTION,
        ADVANCED_MACRO_ACTION,
        ADVANCED_GOTO_LABEL_ACTION,
        ADVANCED_GOTO_ACTION,
        ADVANCED_LAMBDA_ACTION,

        // HERO ACTIONS
        HERO_STATE_CROUCH,
        HERO_STATE_SWIM,
        HERO_CHANGE_RUN_SOUND,
        HERO_CHANGE_TYPE,
        HERO_STATE_RUN,
        HERO_PREVENT_EQUIP,

        // VECTOR
        VECTOR_DIRECTION,
        VECTOR_ACTOR,
        VECTOR_STOP,

        /// <summary>
        /// The OUTPUT members have no group header of their own; they continue the numbering at
        /// 122, after VECTOR_STOP at 121.
        /// </summary>
        OUTPUT_DIALOG,
        OUTPUT_SUBTITLE,
        OUTPUT_LOG,
        OUTPUT_PROMPT,
        OUTPUT_CHOICE,
        /// <summary>
        /// This is the final member and has no trailing comma, so appending a member means adding
        /// one here; the new member would take the value 128.
        /// </summary>
        OUTPUT_TOAST


    }



}
