namespace game.action
{
    /// <summary>
    /// Kinds of in-game actions a player (or a script driving an actor) can send: the eight walk
    /// directions, activating the object in front, and switching the held object.
    /// </summary>
    public enum GameActionType
    {
        WALK_UP, WALK_DOWN, WALK_LEFT, WALK_RIGHT,
        WALK_UP_LEFT, WALK_UP_RIGHT, WALK_DOWN_LEFT, WALK_DOWN_RIGHT,
        ACTIVATE_OBJECT,
        NEXT_OBJECT_1,
        STOP
    }
}
