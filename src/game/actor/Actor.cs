using System.Collections.Generic;
using game.constants;
using game.fsm.move.actor;
using game.fx;
using game.interactive;
using game.logger;
using game.sprite;
using game.texture;
using game.tile;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.actor
{
    /// <summary>
    /// Something placed in a level: an animated, oriented sprite with an id, zones (collision),
    /// effects, a state and the interactive object that holds its scripts. (X, Y) is the
    /// bottom-left corner in world pixels (y up); the drawing may be shifted by the offsets and
    /// the effects without moving the actor.
    /// </summary>
    public class Actor : AnimatedOrientedSprite
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Actor));

        private readonly List<ActorFx> _actorFxs = new List<ActorFx>();
        private readonly List<Vector2> _moveVectors = new List<Vector2>();
        private Color _color = Color.White;
        private InteractiveObject _interactiveObject;
        private string _state;

        public Actor(string id, int x, int y, float z = 0f) : base(x, y, z)
        {
            Id = id;
            Zones = new Zones(this);
        }

        public new int X
        {
            get => base.X;
            set
            {
                base.X = value;
                PositionChanged();
            }
        }

        public new int Y
        {
            get => base.Y;
            set
            {
                base.Y = value;
                PositionChanged();
            }
        }

        /// <summary>
        /// The tile the actor's bottom-left corner is in.
        /// </summary>
        public int TileX => Constants.ToTile(X);
        public int TileY => Constants.ToTile(Y);

        public Color Color
        {
            get => _color;
            set => _color = value;
        }

        public bool Enabled { get; set; } = true;

        public Zones Zones { get; set; }

        /// <summary>
        /// The zone set (ZoneManager) the zones are built from; null uses the texture's name.
        /// </summary>
        public string ZonesName { get; set; }

        /// <summary>
        /// The moves under way (pixels per update); empty while the actor stands still.
        /// </summary>
        public List<Vector2> MoveVectors => _moveVectors;

        public TileGrid ParentGrid { get; set; }

        public TileLayer ParentLayer { get; set; }

        public InteractiveObject InteractiveObject
        {
            get => _interactiveObject;
            set => _interactiveObject = value;
        }

        /// <summary>
        /// The name of the static texture (or texture pack) the actor shows.
        /// </summary>
        public string TextureName { get; set; }

        public string Icon { get; set; }

        public bool Opaque { get; set; }

        public bool Movable { get; set; }

        public int WalkSpeed { get; set; }

        /// <summary>
        /// Drawing offset set by scripts (ACTOR_CHANGE_OFFSET), and the one set by effects.
        /// </summary>
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
        public int FxOffsetX { get; set; }
        public int FxOffsetY { get; set; }

        public string State
        {
            get => _state;
            set
            {
                _state = value;
                UpdateState();
            }
        }

        public ActorStateMachine ActorStateMachine { get; protected set; }

        public IReadOnlyList<ActorFx> ActorFxs => _actorFxs;

        public void AddActorFx(ActorFx actorFx)
        {
            if (actorFx != null)
            {
                _actorFxs.Add(actorFx);
            }
        }

        public ActorFx GetActorFx(string id)
        {
            return _actorFxs.Find(fx => fx.Id == id);
        }

        /// <summary>
        /// Pushes Color into the vertices.
        /// </summary>
        public void UpdateQuadColor()
        {
            SetVerticesColor(_color);
        }

        /// <summary>
        /// Shows a static texture by name.
        /// </summary>
        public void SetTextureName(string textureName)
        {
            TextureName = textureName;
            UpdateState();
        }

        /// <summary>
        /// Builds the actor's state machine; plain actors have none.
        /// </summary>
        public virtual void InitStateMachine()
        {
        }

        /// <summary>
        /// Builds the zones from the zone set named ZonesName (else the texture's name); without a
        /// set, the whole drawn rectangle is the zone.
        /// </summary>
        public virtual void InitZones()
        {
            Zones zones = ZoneManager.Instance.CreateZones(ZonesName ?? TextureName, this);
            if (zones == null)
            {
                zones = new Zones(this);
                zones.Add(CreateDefaultZone());
            }
            Zones = zones;
            Zones.UpdatePosition(X, Y);
        }

        protected virtual Zone CreateDefaultZone()
        {
            return new Zone(ZoneType.COLLIDE, ZoneShape.SQUARE, 0, 0, System.Math.Max(1, Width), System.Math.Max(1, Height));
        }

        /// <summary>
        /// Shows what the state asks: the texture pack or texture "name_state" when it exists,
        /// else the one named TextureName.
        /// </summary>
        public virtual void UpdateState()
        {
            if (TextureName == null)
            {
                return;
            }
            string name = _state != null ? TextureName + "_" + _state : TextureName;
            TexturePack pack = TexturePackManager.Instance.GetTexturePack(name) ?? (_state != null ? TexturePackManager.Instance.GetTexturePack(TextureName) : null);
            if (pack != null)
            {
                SetTexturePack(pack);
                return;
            }
            Texture texture = (_state != null ? TextureManager.Instance.GetTexture(name) : null) ?? TextureManager.Instance.GetTexture(TextureName);
            if (texture != null)
            {
                SetTexturePack(null);
                SetTexture(texture);
            }
        }

        /// <summary>
        /// Moves by (dx, dy) pixels at once, with no collision test.
        /// </summary>
        public void MoveBy(int dx, int dy)
        {
            base.X = base.X + dx;
            base.Y = base.Y + dy;
            PositionChanged();
        }

        protected virtual void PositionChanged()
        {
            Zones?.UpdatePosition(X, Y);
        }

        public override void ComputeVerticesPosition()
        {
            base.ComputeVerticesPosition();
            int dx = OffsetX + FxOffsetX;
            int dy = OffsetY + FxOffsetY;
            if (dx != 0 || dy != 0)
            {
                var shift = new Vector3(dx * Scale, dy * Scale, 0f);
                _vertex1.Position += shift;
                _vertex2.Position += shift;
                _vertex3.Position += shift;
                _vertex4.Position += shift;
            }
        }

        public override void Update(int elapsedMilliseconds)
        {
            int offsetX = OffsetX + FxOffsetX;
            int offsetY = OffsetY + FxOffsetY;
            for (int i = 0; i < _actorFxs.Count; i++)
            {
                _actorFxs[i].Update(elapsedMilliseconds);
            }
            if (offsetX != OffsetX + FxOffsetX || offsetY != OffsetY + FxOffsetY)
            {
                SetChanged();
            }
            ActorStateMachine?.Update(elapsedMilliseconds);
            base.Update(elapsedMilliseconds);
        }

        public override string ToString()
        {
            return $"{GetType().Name} {Id} ({X},{Y})";
        }
    }
}
