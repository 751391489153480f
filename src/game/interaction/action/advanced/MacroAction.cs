/*
 * Script action that looks up a macro by id through InteractionMacro.GetMacro and resolves it with
 * the same two actors. A missing macro only logs a warning, and the children run in both cases
 * once the macro call has returned.
 */
using game.actor;
using game.logger;
using game.xml;

namespace game.interaction.action.advanced
{
    /// <summary>
    /// Runs the macro with this id (the current map's first, else the global one), then the
    /// children.
    /// </summary>
    public class MacroAction : InteractionAction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(MacroAction));

        public MacroAction() : base(InteractionActionType.ADVANCED_MACRO_ACTION)
        {
        }

        public string MacroId { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            // Here the id attribute names a macro, not an actor.
            MacroId = node.GetAttribute("id");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            InteractionMacro macro = InteractionMacro.GetMacro(MacroId);
            if (macro != null)
            {
                macro.Resolve(activator, activated);
            }
            else
            {
                Logger.Warn("Macro {0} not found", MacroId);
            }
            ResolveChildren(activator, activated);
        }
    }
}
