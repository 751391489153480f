/*
 * Thirteen tile events valued 0 to 12 by position, running from ON_ACTIVATE to ON_DISABLE.
 */
namespace game.interaction.evnt.tile
{
    public enum TileEventType
    {
        ON_ACTIVATE,
        ON_ENTER, ON_LEAVE,
        ON_MOVE_START, ON_MOVE_END, ON_REMOVE, ON_PUSH_START, ON_PUSH_END,
        ON_JAVA_EVENT,
        ON_INIT, ON_STATE_CHANGE, ON_ENABLE, ON_DISABLE
    }
}
