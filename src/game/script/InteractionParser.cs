/*
 * Maps XML script nodes to interaction objects through two factory registries keyed by type name,
 * filled by the static constructor and open to RegisterAction and RegisterCondition. Parse creates
 * the node's object via Create, lets it read its own attributes, recurses into the children with
 * that object as their container, and only then attaches it to the parent. A parent therefore
 * receives fully built subtrees. ParseChildren wraps each child in its own try, and the event
 * factory is passed down every level so event nodes at any depth reach the caller.
 */
using System;
using System.Collections.Generic;
using game.interaction;
using game.interaction.action;
using game.interaction.action.actor;
using game.interaction.action.advanced;
using game.interaction.action.general;
using game.interaction.action.item;
using game.interaction.action.media;
using game.interaction.action.output;
using game.interaction.condition;
using game.interaction.condition.actor;
using game.interaction.condition.advanced;
using game.interaction.condition.general;
using game.interaction.condition.item;
using game.logger;
using game.xml;

namespace game.script
{
    /// <summary>
    /// Builds script trees (macros, groups, actions, conditions, events) from XML nodes. Each
    /// call builds new objects, so a cached XML tree can be parsed again for every level load.
    ///
    /// Node layout:
    ///   &lt;macro id="..."&gt; children &lt;/macro&gt;
    ///   &lt;group id="..." enabled="true"&gt; children &lt;/group&gt;
    ///   &lt;action type="GENERAL_VARIABLE_SET" name="FLOOR" value="2"&gt; children &lt;/action&gt;
    ///   &lt;condition type="GENERAL_TEST_VARIABLE" name="FLOOR" value="2"/&gt;
    ///   &lt;condition type="CONDITION_ELSE"&gt; actions run when a sibling condition fails &lt;/condition&gt;
    ///   &lt;event type="ON_START"&gt; children &lt;/event&gt; (built by the event factory of the caller)
    /// The type names are the names of InteractionActionType, ConditionType, MapEventType and
    /// TileEventType. A type without an implementation is kept as a node that logs and runs its
    /// children (actions) or fails (conditions).
    /// </summary>
    public static class InteractionParser
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractionParser));

        /// <summary>
        /// Keys are the enum names as ToString gives them, which is what the type attribute is
        /// matched against. Every read and write of either dictionary locks on the dictionary
        /// itself.
        /// </summary>
        private static readonly Dictionary<string, Func<Interaction>> Actions = new Dictionary<string, Func<Interaction>>();
        private static readonly Dictionary<string, Func<Interaction>> Conditions = new Dictionary<string, Func<Interaction>>();

        static InteractionParser()
        {
            RegisterAction(InteractionActionType.ADVANCED_JAVA_ACTION, () => new JavaAction());
            RegisterAction(InteractionActionType.ADVANCED_MACRO_ACTION, () => new MacroAction());
            RegisterAction(InteractionActionType.GENERAL_WAIT, () => new Wait());
            RegisterAction(InteractionActionType.GENERAL_VARIABLE_SET, () => new VariableSet());
            RegisterAction(InteractionActionType.GENERAL_VARIABLE_INCREMENT, () => new VariableIncrement());
            RegisterAction(InteractionActionType.GENERAL_MAP_CHANGE, () => new MapChange());
            RegisterAction(InteractionActionType.GENERAL_GROUP_ENABLE, () => new GroupEnable());
            RegisterAction(InteractionActionType.GENERAL_FREEZE_GAME_ALL, () => new FreezeGameAll());
            RegisterAction(InteractionActionType.GENERAL_FREEZE_GAME_UNFREEZE, () => new FreezeGameUnfreeze());
            RegisterAction(InteractionActionType.ACTOR_CHANGE_SOLID, () => new ActorChangeSolid());
            RegisterAction(InteractionActionType.ACTOR_CHANGE_ENABLED, () => new ActorChangeEnabled());
            RegisterAction(InteractionActionType.ACTOR_CHANGE_VISIBILITY, () => new ActorChangeVisibility());
            RegisterAction(InteractionActionType.ACTOR_CHANGE_ORIENTATION, () => new ActorChangeOrientation());
            RegisterAction(InteractionActionType.ACTOR_CHANGE_POSITION, () => new ActorChangePosition());
            RegisterAction(InteractionActionType.ACTOR_INPUT_MOVE_ACTION, () => new ActorInputMoveAction());
            RegisterAction(InteractionActionType.ITEM_ADD_INVENTORY, () => new ItemAddInventory());
            RegisterAction(InteractionActionType.ITEM_REMOVE_INVENTORY, () => new ItemRemoveInventory());
            RegisterAction(InteractionActionType.MEDIA_PLAY_SOUND, () => new PlaySound());
            RegisterAction(InteractionActionType.OUTPUT_LOG, () => new OutputLog());
            RegisterAction(InteractionActionType.OUTPUT_TOAST, () => new OutputToast());
            RegisterAction(InteractionActionType.OUTPUT_DIALOG, () => new OutputDialog());
            RegisterAction(InteractionActionType.MEDIA_PLAY_CUTSCENE, () => new PlayCutscene());

            RegisterCondition(ConditionType.CONDITION_ELSE, () => new ElseCondition());
            RegisterCondition(ConditionType.ADVANCED_JAVA_CONDITION, () => new JavaCondition());
            RegisterCondition(ConditionType.GENERAL_TEST_VARIABLE, () => new TestVariable());
            RegisterCondition(ConditionType.GENERAL_TEST_VARIABLE_INT, () => new TestVariableInt());
            RegisterCondition(ConditionType.GENERAL_TEST_ACTIVATOR_ID, () => new TestActivatorId());
            RegisterCondition(ConditionType.GENERAL_TEST_ACTIVATOR_HERO, () => new TestActivatorHero());
            RegisterCondition(ConditionType.GENERAL_TEST_DEBUG, () => new TestDebug());
            RegisterCondition(ConditionType.ITEM_IN_INVENTORY, () => new ItemInInventory());
            RegisterCondition(ConditionType.ITEM_EQUIPED, () => new ItemEquiped());
            RegisterCondition(ConditionType.ACTOR_ENABLED, () => new ActorEnabled());
            RegisterCondition(ConditionType.ACTOR_VISIBLE, () => new ActorVisible());
        }

        public static void RegisterAction(InteractionActionType type, Func<Interaction> factory)
        {
            lock (Actions)
            {
                // Assigning through the indexer replaces an earlier factory for the same type
                // instead of throwing, so the last registration wins.
                Actions[type.ToString()] = factory;
            }
        }

        public static void RegisterCondition(ConditionType type, Func<Interaction> factory)
        {
            lock (Conditions)
            {
                Conditions[type.ToString()] = factory;
            }
        }

        /// <summary>
        /// Builds the interaction of this node and its subtree, and adds it to the parent
        /// container. Nodes that are not script nodes are skipped; an event node needs an event
        /// factory. Returns the built interaction or null.
        /// </summary>
        public static Interaction Parse(Xmlnode node, InteractionContainer parent, Func<Xmlnode, Interaction> eventFactory = null)
        {
            Interaction interaction = Create(node, eventFactory);
            if (interaction == null)
            {
                return null;
            }

            // Attributes are imported before the children are parsed, so the node's own settings
            // are in place when its children are added to it.
            interaction.ImportAttributes(node);
            ParseChildren(node, interaction, eventFactory);
            // Added only after the subtree is complete; with a null parent the interaction is just
            // returned to the caller.
            parent?.AddInteraction(interaction);
            return interaction;
        }

        public static void ParseChildren(Xmlnode node, InteractionContainer container, Func<Xmlnode, Interaction> eventFactory = null)
        {
            // Every child goes through Parse, so a child that is not a script node returns null
            // and is skipped together with its own subtree.
            foreach (Xmlnode child in node.Children)
            {
                try
                {
                    Parse(child, container, eventFactory);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while parsing script node " + child);
                }
            }
        }

        private static Interaction Create(Xmlnode node, Func<Xmlnode, Interaction> eventFactory)
        {
            // Read before the switch because actions, conditions and events all use it; the
            // branches below handle a null value.
            string type = node.GetAttribute("type");
            // Matching is on the exact element name, so other names or other casing fall through
            // to the final null.
            switch (node.Name)
            {
                case "macro":
                    return new InteractionMacro();
                case "group":
                    return new InteractionGroup();
                case "action":
                    // The factory is also called while the lock is held.
                    lock (Actions)
                    {
                        if (type != null && Actions.TryGetValue(type, out var actionFactory))
                        {
                            return actionFactory();
                        }
                    }
                    Logger.Warn("Action type {0} not supported, only its children will run", type);
                    // An unknown or missing type still yields a node, named UNKNOWN when the
                    // attribute is absent, so its children are parsed and attached rather than
                    // lost.
                    return new UnsupportedAction(type ?? "UNKNOWN");
                case "condition":
                    lock (Conditions)
                    {
                        if (type != null && Conditions.TryGetValue(type, out var conditionFactory))
                        {
                            return conditionFactory();
                        }
                    }
                    Logger.Warn("Condition type {0} not supported, it will always fail", type);
                    return new UnsupportedCondition(type ?? "UNKNOWN");
                case "event":
                    if (eventFactory != null)
                    {
                        // The factory's result gets the same attribute import and child parsing as
                        // any other node. If it returns null, the event node and its subtree are
                        // dropped.
                        return eventFactory(node);
                    }
                    Logger.Warn("Event {0} found where no event is expected, skipped", type);
                    // Returning null skips the event node together with all its children.
                    return null;
            }
            return null;
        }
    }
}
