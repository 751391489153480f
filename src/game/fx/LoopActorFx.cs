using System;
using game.actor;

namespace game.fx
{
    /// <summary>
    /// Base of the actor effects that step at a frame rate and loop: loop is the number of loops
    /// before the effect switches itself off (-1: forever), backAndForth makes it go back and
    /// forth instead of starting over. The callbacks run at each loop and when the last one ends.
    /// </summary>
    public abstract class LoopActorFx : ActorFx
    {
        protected float speed;
        protected int timeBetweenFrame;
        protected int elapsedTime;
        protected int loopCount;
        protected int loop;
        protected bool direction;
        protected bool backAndForth;
        protected bool smooth;
        protected bool targetReached;
        protected Action onLoopCallback;
        protected Action onLoopEndCallback;

        protected LoopActorFx(ActorFxType actorFxType, Actor actor) : base(actorFxType, actor)
        {
        }

        public Action OnLoopCallback
        {
            get => onLoopCallback;
            set => onLoopCallback = value;
        }

        public Action OnLoopEndCallback
        {
            get => onLoopEndCallback;
            set => onLoopEndCallback = value;
        }

        public int Loop
        {
            get => loop;
            set => loop = value;
        }

        public bool BackAndForth
        {
            get => backAndForth;
            set => backAndForth = value;
        }

        /// <summary>
        /// Counts a finished loop, runs the loop callback and, after the last loop, switches the
        /// effect off and runs the end callback.
        /// </summary>
        protected void LoopDone()
        {
            loopCount++;
            onLoopCallback?.Invoke();
            if (loop != -1 && loopCount >= loop)
            {
                On = false;
                onLoopEndCallback?.Invoke();
            }
        }
    }
}
