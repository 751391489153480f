using System;
using System.Collections.Generic;
using game.actor;
using game.am;
using game.component;
using game.fsm.behaviour;
using game.interaction.behaviour;
using game.interactive;
using game.level;
using game.logger;
using game.persistence.pojo;
using game.sprite;
using game.tile;

namespace game.persistence.compact {

  /// <summary>
  /// Keeps the state of the actors of each visited map, as one ActorPojos record per map name,
  /// plus the hero's under HERO_RECORD (the hero goes from map to map).
  /// SaveActors snapshots the current map (when it is left, and before a manual save);
  /// RestoreActors puts the snapshot back onto the actors of a map built again from its file.
  /// </summary>
  public class CompactActorPersistenceManager : IActorPersistenceManager {

    private static readonly Logger Logger = LogManager.GetLogger(typeof(CompactActorPersistenceManager));

    /// <summary>
    /// The key of the hero's record; no map file name starts with '#'.
    /// </summary>
    public const string HERO_RECORD = "#hero";

    /// <summary>
    /// Replaced when a save is restored.
    /// </summary>
    public Records<ActorPojos> Records { get; set; } = new Records<ActorPojos>();

    public void SaveActors() {
      string mapName = LevelComponent.Instance.CurrentMapName;
      if (mapName != null) {
        ActorPojos pojos = new ActorPojos();
        foreach (InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects) {
          Actor actor = interactiveObject.Actor;
          if (actor == null || actor is Hero) {
            continue;
          }

          try {
            pojos.Add(ExportActor(interactiveObject.Id ?? actor.Id, actor));
          } catch (Exception e) {
            Logger.Error(e, "Error while saving actor {0}", actor.Id);
          }
        }

        Records[mapName] = pojos;
        Logger.Debug("Saved {0} actors of map {1}", pojos.Count, mapName);
      }

      Hero hero = InteractivesComponent.Instance.GetHero(false);
      if (hero != null) {
        Records[HERO_RECORD] = new ActorPojos { ExportActor(Hero.HERO_ID, hero) };
      }
    }

    /// <summary>
    /// On a first visit (initialLoading) the map keeps the state its file gives. Otherwise each
    /// actor saved for this map gets its saved state back; actors saved but gone from the map are
    /// skipped. Returns the actors restored.
    /// </summary>
    public List<Actor> RestoreActors(bool initialLoading) {
      List<Actor> restored = new List<Actor>();
      string mapName = LevelComponent.Instance.CurrentMapName;
      ActorPojos pojos = mapName != null ? Records[mapName] : null;
      if (initialLoading || pojos == null) {
        Logger.Debug("No actor state to restore for map {0}", mapName);
        return restored;
      }

      foreach (ActorPojo pojo in pojos) {
        InteractiveObject interactiveObject = InteractivesComponent.Instance.GetInteractiveObject(pojo.Id);
        Actor actor = interactiveObject?.Actor;
        if (actor == null || actor is Hero) {
          Logger.Debug("Saved actor {0} not in map {1}", pojo.Id, mapName);
          continue;
        }

        try {
          ImportActor(pojo, actor, true);
          restored.Add(actor);
        } catch (Exception e) {
          Logger.Error(e, "Error while restoring actor {0}", pojo.Id);
        }
      }

      Logger.Debug("Restored {0} actors of map {1}", restored.Count, mapName);
      return restored;
    }

    /// <summary>
    /// Gives the current hero the saved hero state (a restored save builds a new hero), with its
    /// exact position when asked. Returns the hero, or null when there is no hero or no record.
    /// </summary>
    public Hero RestoreHero(bool withPosition) {
      Hero hero = InteractivesComponent.Instance.GetHero(false);
      ActorPojos pojos = Records[HERO_RECORD];
      if (hero == null || pojos == null || pojos.Count == 0) {
        return null;
      }

      ImportActor(pojos[0], hero, withPosition);
      return hero;
    }

    private static ActorPojo ExportActor(string id, Actor actor) {
      ActorPojo pojo;
      if (actor is Hero hero) {
        pojo = new HeroPojo {
          RunningSound = hero.RunningSound,
          TexturePackType = hero.TexturePackType,
          TexturePackOption = hero.TexturePackOption,
          EquipedItem = hero.EquipedItem
        };
      } else if (actor is Being) {
        pojo = new BeingPojo();
      } else {
        pojo = new ActorPojo();
      }

      pojo.Id = id;
      pojo.State = actor.State;
      pojo.Solid = actor.InteractiveObject?.Solid ?? InteractiveObject.SolidFalse;
      pojo.Opaque = actor.Opaque;
      pojo.Animated = actor.Animate;
      pojo.Icon = actor.Icon;
      pojo.TileX = actor.TileX;
      pojo.TileY = actor.TileY;
      pojo.X = actor.X;
      pojo.Y = actor.Y;
      pojo.XOrientation = actor.CurrentOrientation?.XOrientation ?? 0;
      pojo.YOrientation = actor.CurrentOrientation?.YOrientation ?? 0;
      pojo.WalkSpeed = actor.WalkSpeed;
      pojo.Visible = actor.Visible;
      pojo.Enabled = actor.Enabled;
      pojo.Texture = actor.TextureName;
      pojo.TileLayer = actor.ParentLayer?.Name ?? actor.ParentGrid?.ParentLayer?.Name;
      pojo.TileGrid = actor.ParentGrid?.Name;

      if (actor is Being being && pojo is BeingPojo beingPojo) {
        beingPojo.Alive = being.Alive;
        beingPojo.Health = being.Health;
        beingPojo.Resistance = being.Resistance;
        beingPojo.WalkingSound = being.WalkingSound;
        BehaviourStateMachine behaviour = being.BehaviourStateMachine;
        if (behaviour != null) {
          beingPojo.Behaviour = new BehaviourPojo {
            MoodType = behaviour.Mood.ToString(),
            SightType = behaviour.Sight.ToString(),
            SpeedType = behaviour.Speed.ToString(),
            WalkPojo = ExportWalk(behaviour.StateBaseWalk)
          };
        }
      }

      return pojo;
    }

    /// <summary>
    /// Walk states saved by kind; a kind without a record is not saved (the map file's is kept).
    /// </summary>
    private static WalkPojo ExportWalk(BehaviourStateWalkBase walk) {
      switch (walk) {
        case BehaviourStateWalkInput _:
          return new WalkInputPojo();
        case BehaviourStateWalkStill _:
          return new WalkStillPojo();
        default:
          return null;
      }
    }

    private static void ImportActor(ActorPojo pojo, Actor actor, bool withPosition) {
      actor.Visible = pojo.Visible;
      actor.Enabled = pojo.Enabled;
      actor.Opaque = pojo.Opaque;
      actor.Icon = pojo.Icon;
      actor.WalkSpeed = pojo.WalkSpeed;
      actor.Animate = pojo.Animated;
      actor.InteractiveObject?.SetSolid(pojo.Solid);

      if (pojo.Texture != null && pojo.Texture != actor.TextureName) {
        actor.TextureName = pojo.Texture;
      }
      // the state setter also shows the state's texture
      actor.State = pojo.State;

      actor.SetCurrentOrientation(OrientationType.FromVector(pojo.XOrientation, pojo.YOrientation), false);

      if (withPosition) {
        MoveToGrid(actor, pojo.TileLayer, pojo.TileGrid);
        actor.X = (int) Math.Round(pojo.X);
        actor.Y = (int) Math.Round(pojo.Y);
      }

      if (actor is Being being && pojo is BeingPojo beingPojo) {
        being.Alive = beingPojo.Alive;
        being.Health = beingPojo.Health;
        being.Resistance = beingPojo.Resistance;
        being.WalkingSound = beingPojo.WalkingSound;
        ImportBehaviour(beingPojo.Behaviour, being);
      }

      if (actor is Hero hero && pojo is HeroPojo heroPojo) {
        hero.RunningSound = heroPojo.RunningSound;
        hero.TexturePackType = heroPojo.TexturePackType ?? Hero.PACK_TYPE_NORMAL;
        hero.TexturePackOption = heroPojo.TexturePackOption ?? Hero.OPTION_PLAIN;
        hero.EquipedItem = heroPojo.EquipedItem;
        // the hero keeps its own speed type, which drives its behaviour's
        hero.SpeedType = hero.BehaviourStateMachine.Speed;
        hero.UpdateState();
      }
    }

    private static void ImportBehaviour(BehaviourPojo pojo, Being being) {
      BehaviourStateMachine behaviour = being.BehaviourStateMachine;
      if (pojo == null || behaviour == null) {
        return;
      }

      if (Enum.TryParse(pojo.MoodType, out MoodType mood)) {
        behaviour.Mood = mood;
      }
      if (Enum.TryParse(pojo.SightType, out SightType sight)) {
        behaviour.Sight = sight;
      }
      if (Enum.TryParse(pojo.SpeedType, out SpeedType speed)) {
        behaviour.Speed = speed;
      }

      string walkName = pojo.WalkPojo switch {
        WalkInputPojo _ => "input",
        WalkStillPojo _ => "still",
        _ => null
      };
      BehaviourStateWalkBase current = behaviour.StateBaseWalk;
      if (walkName != null && (current == null || current.Name.ToLowerInvariant() != walkName)) {
        behaviour.ChangeWalk(ActorFactory.CreateWalkState(walkName, behaviour, current?.IsWatchingState ?? false));
      }
    }

    /// <summary>
    /// Puts the actor in the grid it was saved in, when that grid exists and is another one.
    /// </summary>
    private static void MoveToGrid(Actor actor, string layerName, string gridName) {
      if (layerName == null || gridName == null
          || (actor.ParentGrid?.Name == gridName && (actor.ParentLayer ?? actor.ParentGrid?.ParentLayer)?.Name == layerName)) {
        return;
      }

      TileGrid grid = TileLayerComponent.Instance.GetTileLayer(layerName)?.GetTileGrid(gridName);
      if (grid != null) {
        TileLayerComponent.Instance.RemoveSprite(actor);
        TileLayerComponent.Instance.AddSprite(grid, actor);
      }
    }
  }
}
