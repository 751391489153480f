/*
 * Registers one GameAction per action type in a static table as each shared instance is built.
 * Lookups by type (GetAction) or by direction (GetWalkAction) therefore always return the same
 * object, and callers can compare actions with ==. Walk actions are the ones with a non-zero
 * orientation; all others carry (0, 0).
 */
using System.Collections.Generic;

namespace game.action
{
    /// <summary>
    /// One in-game action. There is one shared instance per type, so actions are compared by
    /// reference. Orientations are -1, 0 or 1, with y pointing up (WALK_UP has YOrientation 1).
    /// </summary>
    public class GameAction
    {
        /// <summary>
        /// Must stay declared above the action fields: static initializers run in text order and
        /// each constructor writes into this table, so moving it below them would leave it null
        /// when they run.
        /// </summary>
        private static readonly Dictionary<GameActionType, GameAction> Actions = new Dictionary<GameActionType, GameAction>();

        public static readonly GameAction WalkUpAction = new GameAction(GameActionType.WALK_UP, 0, 1);
        private static readonly GameAction WalkDownAction = new GameAction(GameActionType.WALK_DOWN, 0, -1);
        private static readonly GameAction WalkLeftAction = new GameAction(GameActionType.WALK_LEFT, -1, 0);
        private static readonly GameAction WalkRightAction = new GameAction(GameActionType.WALK_RIGHT, 1, 0);
        private static readonly GameAction WalkUpLeftAction = new GameAction(GameActionType.WALK_UP_LEFT, -1, 1);
        private static readonly GameAction WalkUpRightAction = new GameAction(GameActionType.WALK_UP_RIGHT, 1, 1);
        private static readonly GameAction WalkDownLeftAction = new GameAction(GameActionType.WALK_DOWN_LEFT, -1, -1);
        private static readonly GameAction WalkDownRightAction = new GameAction(GameActionType.WALK_DOWN_RIGHT, 1, -1);
        public static readonly GameAction ActivateObjectAction = new GameAction(GameActionType.ACTIVATE_OBJECT, 0, 0);
        public static readonly GameAction NextObject1Action = new GameAction(GameActionType.NEXT_OBJECT_1, 0, 0);
        public static readonly GameAction StopAction = new GameAction(GameActionType.STOP, 0, 0);

        private GameAction(GameActionType type, int xOrientation, int yOrientation)
        {
            Type = type;
            XOrientation = xOrientation;
            YOrientation = yOrientation;
            // Derived from the orientation, not the type, so an action built with (0, 0) never
            // counts as walking and GetWalkAction can never return it.
            IsWalkAction = xOrientation != 0 || yOrientation != 0;
            // A second instance of the same type would replace the first one here.
            Actions[type] = this;
        }

        public GameActionType Type { get; }

        public int XOrientation { get; }

        public int YOrientation { get; }

        public bool IsWalkAction { get; }

        public static GameAction GetAction(GameActionType type)
        {
            // Throws KeyNotFoundException for a type that has no instance declared above.
            return Actions[type];
        }

        /// <summary>
        /// The walk action for a direction (each component -1, 0 or 1), or null for no direction.
        /// </summary>
        public static GameAction GetWalkAction(int xOrientation, int yOrientation)
        {
            // Each direction belongs to exactly one walk action, so the enumeration order doesn't
            // matter. (0, 0), or any component outside -1..1 such as (0, 2), matches none and
            // gives null.
            foreach (var action in Actions.Values)
            {
                if (action.IsWalkAction && action.XOrientation == xOrientation && action.YOrientation == yOrientation)
                {
                    return action;
                }
            }
            return null;
        }

        public override string ToString()
        {
            return Type.ToString();
        }
    }
}
