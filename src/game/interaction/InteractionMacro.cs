using System;
using System.Collections.Generic;
using game.actor;
using game.common;
using game.level;
using game.logger;
using game.script;
using game.xml;

namespace game.interaction
{
    /// <summary>
    /// A named, reusable action sequence. The global macros are read once at boot from the macro
    /// descriptor; each level has its own macros too (Map.Macros), which come first when a macro
    /// is looked up by id. A macro runs only when called (ADVANCED_MACRO_ACTION, or by code).
    /// </summary>
    public class InteractionMacro : Interaction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InteractionMacro));

        public const string TYPE_NAME = "MACRO";

        /// <summary>
        /// The global macro descriptor: a root node holding macro nodes, e.g.
        /// &lt;macros&gt;&lt;macro id="say_hello"&gt;&lt;action type="OUTPUT_LOG" text="hello"/&gt;&lt;/macro&gt;&lt;/macros&gt;
        /// </summary>
        public static readonly string DescriptorPath = "{0}/data/macros";

        private static readonly Dictionary<string, InteractionMacro> GlobalMacros = new Dictionary<string, InteractionMacro>();

        public InteractionMacro() : base(TYPE_NAME)
        {
        }

        public string Id { get; set; }

        public override bool Resolvable => false;

        public override void ImportAttributes(Xmlnode node)
        {
            Id = node.GetAttribute("id");
            Name = Id ?? Name;
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            ResolveChildren(activator, activated);
        }

        /// <summary>
        /// Parses the global macros. A root without macro nodes gives no macro; a macro that fails
        /// to parse is logged and skipped.
        /// </summary>
        public static void ParseGlobalMacros()
        {
            Logger.Info("Parsing global macros descriptor");
            string descriptorPath = String.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info(" - descriptor path : {0}", descriptorPath);

            var container = new InteractionContainer("Global Macros");
            XmlParser.Parse(descriptorPath, node =>
            {
                if (node.Name == "macro")
                {
                    InteractionParser.Parse(node, container);
                }
            }, null, (s, exception) => { Logger.Error(exception, s); });

            lock (GlobalMacros)
            {
                GlobalMacros.Clear();
                foreach (Interaction interaction in container.Interactions)
                {
                    if (interaction is InteractionMacro macro && macro.Id != null)
                    {
                        GlobalMacros[macro.Id] = macro;
                    }
                }
                Logger.Info(" - {0} global macros", GlobalMacros.Count);
            }
        }

        /// <summary>
        /// The macro with this id in the current map, else the global one, else null.
        /// </summary>
        public static InteractionMacro GetMacro(string id)
        {
            if (id == null)
            {
                return null;
            }
            var map = LevelComponent.Instance.CurrentMap;
            if (map != null)
            {
                var macro = map.Macros.FindFirstChildrenInteraction(interaction => interaction is InteractionMacro m && m.Id == id) as InteractionMacro;
                if (macro != null)
                {
                    return macro;
                }
            }
            lock (GlobalMacros)
            {
                return GlobalMacros.TryGetValue(id, out var globalMacro) ? globalMacro : null;
            }
        }
    }
}
