using System;
using game.actor;
using game.logger;
using Microsoft.Xna.Framework;
using XmlNode = game.xml.Xmlnode;

namespace game.fx
{
    /// <summary>
    /// Makes the actor pulse: its opacity goes from alpha_1 to alpha_2 (0 to 1) in speed steps,
    /// then starts over (or comes back with backforth). One loop is one way from alpha_1 to
    /// alpha_2.
    /// </summary>
    public class PulsingActorFx : LoopActorFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PulsingActorFx));

        private float _alpha1 = 0.2f;
        private float _alpha2 = 1f;
        private float _progress;

        public PulsingActorFx(Actor actor) : base(ActorFxType.PULSE, actor)
        {
        }

        public override void Init()
        {
            timeBetweenFrame = 1000 / Fps;
            // speed is the number of steps of one loop.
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

            Color color = Actor.Color;
            color.A = (byte)(255f * MathHelper.Lerp(_alpha1, _alpha2, _progress));
            Actor.Color = color;
            Actor.UpdateQuadColor();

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
            _alpha1 = node.GetFloatAttribute("alpha_1", 0.2f);
            _alpha2 = node.GetFloatAttribute("alpha_2", 1f);
            speed = node.GetFloatAttribute("speed", 10f);
            loop = node.GetIntAttribute("loop", -1);
            backAndForth = node.GetBoolAttribute("backforth", true);
        }
    }
}
