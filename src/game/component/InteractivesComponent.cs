using System;
using System.Collections.Generic;
using game.actor;
using game.common;
using game.interaction.evnt.tile;
using game.interactive;
using game.level;
using game.logger;
using game.manager;
using game.model;
using game.timer;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.component
{
    /// <summary>
    /// Keeps the interactive objects of the current level and runs their actors each update:
    /// behaviour, moves, effects, animation. It also tells objects when the hero enters or leaves
    /// them (ON_ENTER, ON_LEAVE) and answers collision questions. The hero keeps from level to
    /// level, until Reset.
    /// </summary>
    public class InteractivesComponent : MonogameComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractivesComponent));

        private static readonly Lazy<InteractivesComponent> Lazy = new Lazy<InteractivesComponent>(() => new InteractivesComponent());

        public static InteractivesComponent Instance => Lazy.Value;

        private readonly List<InteractiveObject> _interactiveObjects = new List<InteractiveObject>();
        private readonly Dictionary<string, InteractiveObject> _byId = new Dictionary<string, InteractiveObject>();
        private readonly HashSet<InteractiveObject> _heroInside = new HashSet<InteractiveObject>();
        private readonly List<Zones> _candidates = new List<Zones>();
        private Hero _hero;
        private InteractiveCharacter _heroObject;

        private InteractivesComponent()
        {
        }

        public List<InteractiveObject> InteractiveObjects => _interactiveObjects;

        /// <summary>
        /// The interactive object with this id, or null.
        /// </summary>
        public InteractiveObject GetInteractiveObject(string id)
        {
            if (id == null)
            {
                return null;
            }
            return _byId.TryGetValue(id, out var interactiveObject) ? interactiveObject : null;
        }

        /// <summary>
        /// The hero, or null before a level made it; warnIfMissing logs that case.
        /// </summary>
        public Hero GetHero(bool warnIfMissing)
        {
            if (_hero == null && warnIfMissing)
            {
                Logger.Warn("No hero yet");
            }
            return _hero;
        }

        /// <summary>
        /// Makes this the hero, held by an interactive character with the hero's id.
        /// </summary>
        public InteractiveCharacter SetHero(Hero hero)
        {
            if (_heroObject != null)
            {
                RemoveInteractiveObject(_heroObject);
            }
            _hero = hero;
            _heroObject = null;
            if (hero != null)
            {
                _heroObject = hero.InteractiveObject as InteractiveCharacter ?? new InteractiveCharacter(Hero.HERO_ID);
                _heroObject.Actor = hero;
                _heroObject.SetSolid(true);
                AddInteractiveObject(_heroObject);
            }
            return _heroObject;
        }

        public void AddInteractiveObject(InteractiveObject interactiveObject)
        {
            if (interactiveObject == null || _interactiveObjects.Contains(interactiveObject))
            {
                return;
            }
            if (interactiveObject.Id != null && _byId.TryGetValue(interactiveObject.Id, out var previous))
            {
                Logger.Warn("Interactive object {0} declared twice, the last one is kept", interactiveObject.Id);
                RemoveInteractiveObject(previous);
            }
            _interactiveObjects.Add(interactiveObject);
            if (interactiveObject.Id != null)
            {
                _byId[interactiveObject.Id] = interactiveObject;
            }
            if (interactiveObject.Actor?.Zones != null)
            {
                SectorsManager.Instance.AddInteractive(interactiveObject);
            }
        }

        public void RemoveInteractiveObject(InteractiveObject interactiveObject)
        {
            if (interactiveObject == null)
            {
                return;
            }
            if (_interactiveObjects.Remove(interactiveObject) && interactiveObject.Actor?.Zones != null)
            {
                SectorsManager.Instance.RemoveInteractive(interactiveObject);
            }
            _heroInside.Remove(interactiveObject);
            if (interactiveObject.Id != null && _byId.TryGetValue(interactiveObject.Id, out var known) && known == interactiveObject)
            {
                _byId.Remove(interactiveObject.Id);
            }
        }

        /// <summary>
        /// Drops the level's objects, keeping the hero (a level change).
        /// </summary>
        public void ClearLevelObjects()
        {
            _interactiveObjects.Clear();
            _byId.Clear();
            _heroInside.Clear();
            if (_heroObject != null)
            {
                AddInteractiveObject(_heroObject);
            }
        }

        /// <summary>
        /// Drops everything, the hero too (a new game).
        /// </summary>
        public override void Reset()
        {
            _interactiveObjects.Clear();
            _byId.Clear();
            _heroInside.Clear();
            _hero = null;
            _heroObject = null;
        }

        /// <summary>
        /// Whether moving the actor by (dx, dy) pixels would make its zones overlap a zone of the
        /// map or of another enabled, solid object. Actors that are not solid themselves (and the
        /// ones without zones) are never blocked; the map's edges block too.
        /// </summary>
        public bool IsBlocked(Actor actor, int dx, int dy)
        {
            Zones zones = actor.Zones;
            if (zones == null || zones.Count == 0 || (actor.InteractiveObject != null && !actor.InteractiveObject.IsSolid))
            {
                return false;
            }

            Map map = LevelComponent.Instance.CurrentMap;
            if (map != null)
            {
                foreach (Zone zone in zones)
                {
                    if (zone.Left + dx < 0 || zone.Bottom + dy < 0 || zone.Right + dx > map.PixelWidth || zone.Top + dy > map.PixelHeight)
                    {
                        return true;
                    }
                }
            }

            // The sectors give the zones on the tiles the move may reach; a step is at most a few tiles.
            int tileSize = constants.Constants.TILE_SIZE;
            int tilesX = Math.Sign(dx) * ((Math.Abs(dx) + tileSize - 1) / tileSize);
            int tilesY = Math.Sign(dy) * ((Math.Abs(dy) + tileSize - 1) / tileSize);
            _candidates.Clear();
            SectorsManager.Instance.GetCollidingMapZonesForZones(zones, tilesX, tilesY, true, _candidates);
            foreach (Zones mapZones in _candidates)
            {
                if (Zones.IsZonesColliding(zones, dx, dy, mapZones))
                {
                    return true;
                }
            }

            _candidates.Clear();
            SectorsManager.Instance.GetCollidingInteractiveZonesForZones(zones, tilesX, tilesY, true, _candidates);
            foreach (Zones otherZones in _candidates)
            {
                Actor otherActor = otherZones.ParentActor;
                InteractiveObject other = otherActor?.InteractiveObject;
                if (otherActor == null || otherActor == actor || other == null || !other.IsSolid || !otherActor.Enabled || otherActor.Zones != otherZones)
                {
                    continue;
                }
                // An actor already overlapping another may move away from it.
                if (Zones.IsZonesColliding(zones, dx, dy, otherZones) && !Zones.IsZonesColliding(zones, 0, 0, otherZones))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pushes the movable, solid object in the way of the actor's move by (dx, dy) pixels by
        /// the same move, when its next place is free and the actor may then move; the object's
        /// MoveVectors hold the move and ON_PUSH_START fires as it starts moving. Returns the
        /// pushed actor, or null when nothing was pushed.
        /// </summary>
        public Actor Push(Actor actor, int dx, int dy)
        {
            // The loop returns right after the event (whose script may change the list), so no copy.
            foreach (InteractiveObject other in _interactiveObjects)
            {
                Actor pushed = other.Actor;
                if (pushed == null || pushed == actor || !pushed.Movable || !pushed.Enabled || other.Solid != InteractiveObject.SolidTrue
                    || !Zones.IsZonesColliding(actor.Zones, dx, dy, pushed.Zones) || IsBlocked(pushed, dx, dy))
                {
                    continue;
                }
                pushed.MoveBy(dx, dy);
                if (IsBlocked(actor, dx, dy))
                {
                    pushed.MoveBy(-dx, -dy);
                    continue;
                }
                if (pushed.MoveVectors.Count == 0)
                {
                    other.FireEvent(TileEventType.ON_PUSH_START, actor);
                }
                pushed.MoveVectors.Clear();
                pushed.MoveVectors.Add(new Vector2(dx, dy));
                return pushed;
            }
            return null;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (ui.UiComponent.Instance.IsGameFrozen)
            {
                return;
            }
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            InteractiveObject[] objects = _interactiveObjects.ToArray();
            for (int i = 0; i < objects.Length; i++)
            {
                Actor actor = objects[i].Actor;
                if (actor == null)
                {
                    continue;
                }
                try
                {
                    actor.Update(elapsedMilliseconds);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while updating " + actor);
                }
            }

            SectorsManager.Instance.UpdateInteractiveZones();
            UpdateHeroEnterLeave();
        }

        /// <summary>
        /// Fires ON_ENTER when the hero's zones start overlapping an enabled object's zones, and
        /// ON_LEAVE when they stop.
        /// </summary>
        private void UpdateHeroEnterLeave()
        {
            if (_hero == null || _hero.Zones == null || !_hero.Enabled)
            {
                return;
            }
            InteractiveObject[] objects = _interactiveObjects.ToArray();
            for (int i = 0; i < objects.Length; i++)
            {
                InteractiveObject interactiveObject = objects[i];
                Actor actor = interactiveObject.Actor;
                if (actor == null || actor == _hero || actor.Zones == null)
                {
                    continue;
                }
                bool inside = interactiveObject.Enabled && Zones.IsZonesColliding(_hero.Zones, 0, 0, actor.Zones);
                if (inside && _heroInside.Add(interactiveObject))
                {
                    interactiveObject.FireEvent(TileEventType.ON_ENTER, _hero);
                }
                else if (!inside && _heroInside.Remove(interactiveObject))
                {
                    interactiveObject.FireEvent(TileEventType.ON_LEAVE, _hero);
                }
            }
        }
    }
}
