using System.Collections.Generic;
using game.actor;
using game.interaction.action.advanced;
using game.interaction.condition.advanced;
using game.interaction.evnt;
using game.logger;
using game.model;

namespace game.level
{
    /// <summary>
    /// The C# script of one level (game.level.custo.Map_&lt;level name&gt;). Its constructor
    /// registers the hooks its level's scripts call: CustomActions (ADVANCED_JAVA_ACTION),
    /// CustomConditions (ADVANCED_JAVA_CONDITION) and CustomEvents (ON_JAVA_EVENT tests).
    /// InitCustomMap runs once the level is built and before its start events; Update runs each
    /// frame while the level is current; ExitCustomMap runs when the level is left.
    /// </summary>
    public class CustomMap
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(CustomMap));

        public CustomMap()
        {
            CustomActions = new Dictionary<string, JavaActionExec<JavaAction, Actor>>();
            CustomConditions = new Dictionary<string, JavaConditionTest<JavaCondition, Actor>>();
            CustomEvents = new Dictionary<string, JavaEventTest>();
        }

        public Dictionary<string, JavaActionExec<JavaAction, Actor>> CustomActions { get; }

        public Dictionary<string, JavaConditionTest<JavaCondition, Actor>> CustomConditions { get; }

        public Dictionary<string, JavaEventTest> CustomEvents { get; }

        /// <summary>
        /// The level's map, set before InitCustomMap.
        /// </summary>
        public Map Map { get; set; }

        public virtual void InitCustomMap()
        {
            Logger.Debug("Custom map {0} initialised", GetType().Name);
        }

        public virtual void Update(int elapsedMilliseconds)
        {
        }

        public virtual void ExitCustomMap()
        {
        }
    }
}
