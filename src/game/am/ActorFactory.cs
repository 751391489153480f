using System;
using System.Collections.Generic;
using game.actor;
using game.fsm.behaviour;
using game.fx;
using game.interaction.behaviour;
using game.interactive;
using game.logger;
using game.sprite;
using game.xml;

namespace game.am
{
    /// <summary>
    /// Makes actors from their kind ("actor", "being", or a special actor's kind),
    /// and reads their settings from a map's object node:
    /// texture (a texture or texture pack name), state, zones (zone set name), visible, enabled,
    /// opaque, movable, orientation (DOWN, UP, LEFT, RIGHT), for beings pack_stand, pack_walk,
    /// pack_run, speed (pixels per second), speed_type (a SpeedType), mood, sight and behaviour
    /// ("still" or "input"); &lt;fx type="BLINK" .../&gt; children are actor effects.
    /// </summary>
    public static class ActorFactory
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorFactory));

        public const string KIND_ACTOR = "actor";
        public const string KIND_BEING = "being";

        private static readonly Dictionary<string, Func<string, int, int, Actor>> Kinds = new Dictionary<string, Func<string, int, int, Actor>>
        {
            { KIND_ACTOR, (id, x, y) => new Actor(id, x, y) },
            { KIND_BEING, (id, x, y) => new Being(id, x, y) },
            { actor.mine.MineStatic.KIND, (id, x, y) => new actor.mine.MineStatic(id, x, y) },
            { actor.spider.Spider.KIND, (id, x, y) => new actor.spider.Spider(id, x, y) },
            { actor.security.SecurityBoss.KIND, (id, x, y) => new actor.security.SecurityBoss(id, x, y) },
        };

        /// <summary>
        /// A new actor of this kind (an unknown kind makes a plain actor, with a warning).
        /// </summary>
        public static Actor CreateActor(string kind, string id, int x, int y)
        {
            if (!Kinds.TryGetValue(kind ?? KIND_ACTOR, out var factory))
            {
                Logger.Warn("Unknown actor kind {0} for {1}, a plain actor is used", kind, id);
                factory = Kinds[KIND_ACTOR];
            }
            return factory(id, x, y);
        }

        /// <summary>
        /// The interactive object holding an actor: a character for beings.
        /// </summary>
        public static InteractiveObject CreateInteractiveObject(string id, Actor actor)
        {
            InteractiveObject interactiveObject = actor is Being ? new InteractiveCharacter(id) : new InteractiveObject(id);
            interactiveObject.Actor = actor;
            return interactiveObject;
        }

        /// <summary>
        /// Reads the settings of an actor from its node, then builds its state machine, state and
        /// zones.
        /// </summary>
        public static void ImportAttributes(Actor actor, Xmlnode node)
        {
            actor.TextureName = node.GetAttribute("texture");
            actor.ZonesName = node.GetAttribute("zones");
            actor.Visible = node.GetBoolAttribute("visible", true);
            actor.Enabled = node.GetBoolAttribute("enabled", true);
            actor.Opaque = node.GetBoolAttribute("opaque", false);
            actor.Movable = node.GetBoolAttribute("movable", false);
            actor.Icon = node.GetAttribute("icon");

            if (actor is Being being)
            {
                being.StandPack = node.GetAttribute("pack_stand", being.StandPack);
                being.WalkPack = node.GetAttribute("pack_walk", being.WalkPack);
                being.RunPack = node.GetAttribute("pack_run", being.RunPack);
                being.Speed = node.GetFloatAttribute("speed", being.Speed);
                BehaviourStateMachine behaviour = being.BehaviourStateMachine;
                if (Enum.TryParse(node.GetAttribute("speed_type", ""), true, out SpeedType speedType))
                {
                    behaviour.Speed = speedType;
                }
                if (Enum.TryParse(node.GetAttribute("mood", ""), true, out MoodType mood))
                {
                    behaviour.Mood = mood;
                }
                if (Enum.TryParse(node.GetAttribute("sight", ""), true, out SightType sight))
                {
                    behaviour.Sight = sight;
                }
                behaviour.ChangeWalk(CreateWalkState(node.GetAttribute("behaviour", "still"), behaviour, node.GetBoolAttribute("watch", false)));
                if (behaviour.StateBaseWalk is BehaviourStateWalkTarget walkTarget)
                {
                    walkTarget.TargetId = node.GetAttribute("target", walkTarget.TargetId);
                }
            }

            actor.InitStateMachine();
            actor.State = node.GetAttribute("state");
            actor.SetCurrentOrientation(OrientationType.FromName(node.GetAttribute("orientation", "DOWN")) ?? OrientationType.DOWN, false);
            actor.InitZones();

            foreach (Xmlnode child in node.Children)
            {
                if (child.Name == "fx")
                {
                    ImportActorFx(actor, child);
                }
            }
        }

        public static BehaviourStateWalkBase CreateWalkState(string name, BehaviourStateMachine behaviour, bool watching)
        {
            switch (name)
            {
                case "input":
                    return new BehaviourStateWalkInput(behaviour, watching);
                case "still":
                    return new BehaviourStateWalkStill(behaviour, watching);
                case "target":
                    return new BehaviourStateWalkTarget(behaviour, watching);
            }
            Logger.Warn("Unknown behaviour {0}, the being stands still", name);
            return new BehaviourStateWalkStill(behaviour, watching);
        }

        private static void ImportActorFx(Actor actor, Xmlnode node)
        {
            try
            {
                if (!Enum.TryParse(node.GetAttribute("type", ""), true, out ActorFxType type))
                {
                    Logger.Warn("Unknown effect type on actor {0} : {1}", actor.Id, node);
                    return;
                }
                ActorFx actorFx = ActorFx.GetActorFx(type, actor);
                if (actorFx == null)
                {
                    return;
                }
                actorFx.ImportAttributes(node);
                actorFx.Init();
                actor.AddActorFx(actorFx);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while reading an effect of actor " + actor.Id);
            }
        }

        /// <summary>
        /// The hero, standing and facing down, moved by the player's input.
        /// </summary>
        public static Hero CreateHero(int x, int y)
        {
            var hero = new Hero(x, y);
            hero.BehaviourStateMachine.ChangeWalk(new BehaviourStateWalkInput(hero.BehaviourStateMachine, false));
            hero.InitStateMachine();
            hero.UpdateState();
            hero.InitZones();
            return hero;
        }
    }
}
