using System;
using game.actor;
using Microsoft.Xna.Framework;
using XmlNode = game.xml.Xmlnode;

namespace game.fx
{
    /// <summary>
    /// Loop effect that goes from 0 to 1 in speed steps at its frame rate, then back (backforth)
    /// or from the start again; the subclass shows each step.
    /// </summary>
    public abstract class ProgressActorFx : LoopActorFx
    {
        /// <summary>
        /// Where the effect is in its loop, from 0 to 1.
        /// </summary>
        protected float progress;

        protected ProgressActorFx(ActorFxType actorFxType, Actor actor) : base(actorFxType, actor)
        {
        }

        public override void Init()
        {
            timeBetweenFrame = 1000 / Fps;
            // speed is the number of steps of one loop.
            speed = Math.Max(1f, speed);
            progress = 0f;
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

            progress += (direction ? 1f : -1f) / speed;
            bool loopEnd = false;
            if (progress >= 1f || progress <= 0f)
            {
                progress = MathHelper.Clamp(progress, 0f, 1f);
                loopEnd = true;
            }

            Apply();

            if (loopEnd)
            {
                if (backAndForth)
                {
                    direction = !direction;
                }
                else if (direction)
                {
                    progress = 0f;
                }
                else
                {
                    progress = 1f;
                }
                LoopDone();
            }
        }

        /// <summary>
        /// Shows the effect at the current progress.
        /// </summary>
        protected abstract void Apply();

        public override void ImportAttributes(XmlNode node)
        {
            base.ImportAttributes(node);
            speed = node.GetFloatAttribute("speed", 10f);
            loop = node.GetIntAttribute("loop", -1);
            backAndForth = node.GetBoolAttribute("backforth", true);
        }
    }
}
