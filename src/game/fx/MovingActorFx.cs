using System;
using game.actor;
using game.logger;
using Microsoft.Xna.Framework;
using XmlNode = game.xml.Xmlnode;

namespace game.fx
{
    /// <summary>
    /// Moves the actor's drawing (not the actor) from its place by up to (move_x, move_y) pixels
    /// in speed steps, linearly or smoothly (move="smooth"), then back (backforth) or from the
    /// start again: floating, swinging, shaking things. One loop is one way.
    /// </summary>
    public class MovingActorFx : ProgressActorFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MovingActorFx));

        private int _moveX;
        private int _moveY;

        public MovingActorFx(Actor actor) : base(ActorFxType.MOVE, actor)
        {
        }

        protected override void Apply()
        {
            // Smooth moves ease in and out.
            float amount = smooth ? MathHelper.SmoothStep(0f, 1f, progress) : progress;
            Actor.FxOffsetX = (int)Math.Round(_moveX * amount);
            Actor.FxOffsetY = (int)Math.Round(_moveY * amount);
        }

        public override void ImportAttributes(XmlNode node)
        {
            base.ImportAttributes(node);
            _moveX = node.GetIntAttribute("move_x", 0);
            _moveY = node.GetIntAttribute("move_y", 0);
            smooth = "smooth" == node.GetAttribute("move", null);
        }
    }
}
