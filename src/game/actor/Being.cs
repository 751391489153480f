using System;
using game.action;
using game.component;
using game.constants;
using game.fsm.behaviour;
using game.fsm.move.actor;
using game.interaction.behaviour;
using game.interaction.evnt.tile;
using game.interactive;
using game.sprite;
using game.texture;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.actor
{
    /// <summary>
    /// A living actor that walks. Its behaviour (BehaviourStateMachine) sends it game actions;
    /// a walk action received since the last update makes it walk one step (sliding along
    /// obstacles), none makes it stand. Its animations are the texture packs named by
    /// StandPack/WalkPack/RunPack, each with frames per orientation.
    /// </summary>
    public class Being : Actor
    {
        private GameAction _walkAction;
        private bool _walkActionReceived;
        private float _stepRemainderX;
        private float _stepRemainderY;
        private Actor _pushedActor;

        public Being(string id, int x, int y, float z = 0f) : base(id, x, y, z)
        {
            BehaviourStateMachine = new BehaviourStateMachine(this);
        }

        public BehaviourStateMachine BehaviourStateMachine { get; protected set; }

        public string StandPack { get; set; }
        public string WalkPack { get; set; }
        public string RunPack { get; set; }

        public bool Alive { get; set; } = true;
        public int Health { get; set; } = 100;
        public float Resistance { get; set; } = 1f;
        public string WalkingSound { get; set; }

        /// <summary>
        /// Walk speed in pixels per second, before the behaviour's speed factor.
        /// </summary>
        public float Speed { get; set; } = Constants.WALK_SPEED;

        public bool Running { get; set; }

        /// <summary>
        /// The walk action being followed; null stands still.
        /// </summary>
        public GameAction CurrentWalkAction
        {
            get => _walkAction;
            set => _walkAction = value;
        }

        public override void InitStateMachine()
        {
            ActorStateMachine = new ActorStateMachine(OnMoveStateEntry);
        }

        protected virtual TexturePack GetMovePack(ActorMoveState state)
        {
            string id = StandPack;
            if (ActorStateMachine != null && state == ActorStateMachine.RunState)
            {
                id = RunPack ?? WalkPack;
            }
            else if (ActorStateMachine != null && state == ActorStateMachine.WalkState)
            {
                id = WalkPack;
            }
            return id != null ? TexturePackManager.Instance.GetTexturePack(id) : null;
        }

        private void OnMoveStateEntry(ActorMoveState state)
        {
            TexturePack pack = GetMovePack(state);
            if (pack != null)
            {
                SetTexturePack(pack);
            }
        }

        public override void UpdateState()
        {
            // A being shows its move animations; a state only changes it when it has no packs.
            if (StandPack == null && WalkPack == null)
            {
                base.UpdateState();
                return;
            }
            if (ActorStateMachine?.CurrentState is ActorMoveState state)
            {
                OnMoveStateEntry(state);
            }
        }

        /// <summary>
        /// Beings collide by their feet: a box as wide as the sprite less 2 pixels each side, 6
        /// pixels high.
        /// </summary>
        protected override Zone CreateDefaultZone()
        {
            int width = Math.Max(2, Width - 4);
            return new Zone(ZoneType.COLLIDE, ZoneShape.SQUARE, (Width - width) / 2, 0, width, 6);
        }

        /// <summary>
        /// An action sent by the behaviour (or the player through it).
        /// </summary>
        public virtual void ReceiveAction(GameAction action, bool fromInput)
        {
            if (action == null || !Enabled)
            {
                return;
            }
            if (action.IsWalkAction)
            {
                _walkAction = action;
                _walkActionReceived = true;
            }
            else if (action == GameAction.StopAction)
            {
                _walkAction = null;
            }
            else if (action == GameAction.ActivateObjectAction)
            {
                ActivateInFront();
            }
        }

        /// <summary>
        /// Fires ON_ACTIVATE of the first enabled object whose zones are within reach in front.
        /// </summary>
        public bool ActivateInFront()
        {
            OrientationType orientation = CurrentOrientation ?? OrientationType.DOWN;
            int dx = orientation.XOrientation * Constants.ACTIVATE_DISTANCE;
            int dy = orientation.YOrientation * Constants.ACTIVATE_DISTANCE;
            foreach (InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects.ToArray())
            {
                Actor actor = interactiveObject.Actor;
                if (actor == null || actor == this || !interactiveObject.Enabled || actor.Zones == null)
                {
                    continue;
                }
                TileEvent activate = interactiveObject.GetEventForType(TileEventType.ON_ACTIVATE);
                if (activate != null && Zones.IsZonesColliding(Zones, dx, dy, actor.Zones))
                {
                    activate.Resolve(this, actor);
                    return true;
                }
            }
            return false;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (Enabled)
            {
                BehaviourStateMachine?.Update(elapsedMilliseconds);
            }

            bool walking = Enabled && _walkAction != null && _walkActionReceived;
            _walkActionReceived = false;
            if (walking)
            {
                Walk(_walkAction, elapsedMilliseconds);
            }
            else
            {
                MoveVectors.Clear();
                StopPushing();
                _stepRemainderX = _stepRemainderY = 0f;
                ActorStateMachine?.TriggerTransition(ActorTransitions.STOP);
            }

            base.Update(elapsedMilliseconds);
        }

        private void Walk(GameAction action, int elapsedMilliseconds)
        {
            float speed = Speed * BehaviourStateMachine.Speed.Factor() * (Running ? Constants.RUN_FACTOR : 1f);
            float step = speed * elapsedMilliseconds / 1000f;
            if (action.XOrientation != 0 && action.YOrientation != 0)
            {
                step *= 0.7071f;
            }
            _stepRemainderX += action.XOrientation * step;
            _stepRemainderY += action.YOrientation * step;
            int dx = (int)_stepRemainderX;
            int dy = (int)_stepRemainderY;
            _stepRemainderX -= dx;
            _stepRemainderY -= dy;

            SetCurrentOrientation(OrientationType.FromVector(action.XOrientation, action.YOrientation), true);
            ActorStateMachine?.TriggerTransition(Running ? ActorTransitions.RUN : ActorTransitions.WALK);

            MoveVectors.Clear();
            int movedX = 0;
            int movedY = 0;
            Actor pushed = null;
            // Each axis is tried on its own, so a diagonal walk slides along a wall; a movable
            // object in the way is pushed by the step when it can move.
            if (dx != 0 && (!InteractivesComponent.Instance.IsBlocked(this, dx, 0) || (pushed = InteractivesComponent.Instance.Push(this, dx, 0)) != null))
            {
                MoveBy(dx, 0);
                movedX = dx;
            }
            if (dy != 0 && (!InteractivesComponent.Instance.IsBlocked(this, 0, dy) || (pushed = InteractivesComponent.Instance.Push(this, 0, dy)) != null))
            {
                MoveBy(0, dy);
                movedY = dy;
            }
            // A step that pushes nothing, or another object, ends the push under way.
            if ((dx != 0 || dy != 0) && pushed != _pushedActor)
            {
                StopPushing();
                _pushedActor = pushed;
            }
            // The walk goes on (animation, MoveVectors) even against a wall, as long as it is asked.
            MoveVectors.Add(new Vector2(movedX != 0 ? movedX : action.XOrientation, movedY != 0 ? movedY : action.YOrientation));
        }

        /// <summary>
        /// The object pushed so far stops moving: its MoveVectors empty and ON_PUSH_END fires.
        /// </summary>
        private void StopPushing()
        {
            if (_pushedActor != null)
            {
                _pushedActor.MoveVectors.Clear();
                _pushedActor.InteractiveObject?.FireEvent(TileEventType.ON_PUSH_END, this);
                _pushedActor = null;
            }
        }
    }
}
