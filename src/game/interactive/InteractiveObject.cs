using game.actor;
using game.interaction;
using game.interaction.action;
using game.interaction.evnt.tile;

namespace game.interactive
{
    /// <summary>
    /// An object of a level that scripts and the hero deal with: it holds an actor and the
    /// actor's events (ON_ACTIVATE, ON_ENTER...), and says how solid the actor is.
    /// </summary>
    public class InteractiveObject : InteractionContainer
    {
        /// <summary>
        /// Solid values: 0 lets everything through, SolidTrue blocks beings and objects,
        /// SolidForObject blocks them too but the actor is handled as an object (it is not pushed
        /// and does not push).
        /// </summary>
        public const int SolidFalse = 0;
        public const int SolidTrue = 1;
        public const int SolidForObject = 2;

        private Actor _actor;

        public InteractiveObject(string id) : base(id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public Actor Actor
        {
            get => _actor;
            set
            {
                if (_actor != null && _actor.InteractiveObject == this)
                {
                    _actor.InteractiveObject = null;
                }
                _actor = value;
                if (_actor != null)
                {
                    _actor.InteractiveObject = this;
                }
            }
        }

        public bool Visible
        {
            get => _actor != null && _actor.Visible;
            set
            {
                if (_actor != null)
                {
                    _actor.Visible = value;
                }
            }
        }

        public bool Enabled
        {
            get => _actor != null && _actor.Enabled;
            set
            {
                if (_actor != null)
                {
                    _actor.Enabled = value;
                }
            }
        }

        public int Solid { get; private set; }

        public bool IsSolid => Solid != SolidFalse;

        public void SetSolid(bool solid)
        {
            Solid = solid ? SolidTrue : SolidFalse;
        }

        public void SetSolid(int solid)
        {
            Solid = solid;
        }

        /// <summary>
        /// The first event of this type, or null.
        /// </summary>
        public TileEvent GetEventForType(TileEventType eventType)
        {
            foreach (Interaction interaction in Interactions)
            {
                if (interaction is TileEvent tileEvent && tileEvent.EventType == eventType)
                {
                    return tileEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Appends an action to the event of this type, creating the event when missing.
        /// </summary>
        public void AddInteractionToEvent(TileEventType eventType, InteractionAction action)
        {
            TileEvent tileEvent = GetEventForType(eventType);
            if (tileEvent == null)
            {
                tileEvent = new TileEvent(eventType);
                AddInteraction(tileEvent);
            }
            tileEvent.AddInteraction(action);
        }

        /// <summary>
        /// Runs the event of this type, if any, for the activator; returns whether there was one.
        /// </summary>
        public bool FireEvent(TileEventType eventType, Actor activator)
        {
            TileEvent tileEvent = GetEventForType(eventType);
            if (tileEvent == null)
            {
                return false;
            }
            tileEvent.Resolve(activator, _actor);
            return true;
        }

        public override string ToString()
        {
            return $"{GetType().Name} {Id}";
        }
    }
}
