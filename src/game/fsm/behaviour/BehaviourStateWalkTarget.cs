using System;
using System.Collections.Generic;
using game.action;
using game.actor;
using game.ai;
using game.component;
using game.constants;
using Microsoft.Xna.Framework;

namespace game.fsm.behaviour
{
    /// <summary>
    /// Walks the being towards a target actor (an interactive object's id, "hero" by default) and
    /// stops within Reach pixels of it. With SmartLogic the being follows a tile path around the
    /// walls, found again when the target changes tile; without it, it heads straight at the target.
    /// </summary>
    public class BehaviourStateWalkTarget : BehaviourStateWalkBase
    {
        private List<Point> _path;
        private Point _pathGoal = new Point(-1, -1);

        public BehaviourStateWalkTarget(BehaviourStateMachine stateMachine, bool isWatchingState, string targetId = "hero") : base(stateMachine, isWatchingState)
        {
            TargetId = targetId;
        }

        public string TargetId { get; set; }

        public bool SmartLogic { get; set; } = true;

        public int Reach { get; set; } = 4;

        public override string Name => "Target";

        private Actor FindTarget()
        {
            return TargetId == "hero" ? InteractivesComponent.Instance.GetHero(false) : InteractivesComponent.Instance.GetInteractiveObject(TargetId)?.Actor;
        }

        protected override bool UpdateWalk(int elapsedMilliseconds)
        {
            Being being = StateMachine.Being;
            Actor target = FindTarget();
            if (target == null || being == null)
            {
                return false;
            }
            int goalX = target.X;
            int goalY = target.Y;
            if (Math.Abs(goalX - being.X) <= Reach && Math.Abs(goalY - being.Y) <= Reach)
            {
                StateMachine.SendAction(GameAction.StopAction, false);
                return true;
            }
            if (SmartLogic)
            {
                NextPathStep(being, target, ref goalX, ref goalY);
            }
            int dx = goalX - being.X;
            int dy = goalY - being.Y;
            StateMachine.SendAction(GameAction.GetWalkAction(Math.Abs(dx) > Reach / 2 ? Math.Sign(dx) : 0, Math.Abs(dy) > Reach / 2 ? Math.Sign(dy) : 0), false);
            return false;
        }

        /// <summary>
        /// Turns the goal into the centre of the next tile of the path to the target.
        /// </summary>
        private void NextPathStep(Being being, Actor target, ref int goalX, ref int goalY)
        {
            var start = new Point(being.TileX, being.TileY);
            var goal = new Point(target.TileX, target.TileY);
            if (goal != _pathGoal || _path == null)
            {
                _pathGoal = goal;
                _path = PathFinderComponent.Instance.FindPath(start, goal);
            }
            while (_path != null && _path.Count > 0 && _path[0] == start)
            {
                _path.RemoveAt(0);
            }
            if (_path != null && _path.Count > 1)
            {
                goalX = _path[0].X * Constants.TILE_SIZE;
                goalY = _path[0].Y * Constants.TILE_SIZE;
            }
        }
    }
}
