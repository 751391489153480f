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
    public class MovingActorFx : LoopActorFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MovingActorFx));

        private int _moveX;
        private int _moveY;
        private float _progress;

        public MovingActorFx(Actor actor) : base(ActorFxType.MOVE, actor)
        {
        }

        public override void Init()
        {
            timeBetweenFrame = 1000 / Fps;
            speed = Math.Max(1f, speed);
            _progress = 0f;
            loopCount = 0;
            direction = true;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (!On)
            {
                return;
            }
            elapsedTime += elapsedMilliseconds;
            if (elapsedTime < timeBetweenFrame)
            {
                return;
            }
            elapsedTime %= timeBetweenFrame;

            _progress += (direction ? 1f : -1f) / speed;
            bool loopEnd = false;
            if (_progress >= 1f || _progress <= 0f)
            {
                _progress = MathHelper.Clamp(_progress, 0f, 1f);
                loopEnd = true;
            }

            // Smooth moves ease in and out.
            float amount = smooth ? MathHelper.SmoothStep(0f, 1f, _progress) : _progress;
            Actor.FxOffsetX = (int)Math.Round(_moveX * amount);
            Actor.FxOffsetY = (int)Math.Round(_moveY * amount);

            if (loopEnd)
            {
                if (backAndForth)
                {
                    direction = !direction;
                }
                else if (direction)
                {
                    _progress = 0f;
                }
                else
                {
                    _progress = 1f;
                }
                LoopDone();
            }
        }

        public override void ImportAttributes(XmlNode node)
        {
            base.ImportAttributes(node);
            _moveX = node.GetIntAttribute("move_x", 0);
            _moveY = node.GetIntAttribute("move_y", 0);
            smooth = "smooth" == node.GetAttribute("move", null);
            speed = node.GetFloatAttribute("speed", 10f);
            loop = node.GetIntAttribute("loop", -1);
            backAndForth = node.GetBoolAttribute("backforth", true);
        }
    }
}
