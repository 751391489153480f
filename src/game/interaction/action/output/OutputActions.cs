using game.actor;
using game.logger;
using game.text;
using game.ui;
using game.xml;

namespace game.interaction.action.output
{
    /// <summary>
    /// Writes a line to the game's log (debugging scripts), then runs the children.
    /// </summary>
    public class OutputLog : InteractionAction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(OutputLog));

        public OutputLog() : base(InteractionActionType.OUTPUT_LOG)
        {
        }

        public string Text { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Text = node.GetAttribute("text");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Logger.Info("Script log : {0} (activator {1})", Text, activator?.Id);
            ResolveChildren(activator, activated);
        }
    }

    /// <summary>
    /// Shows a short message (a text key) at the top of the screen, then runs the children.
    /// </summary>
    public class OutputToast : InteractionAction
    {
        public OutputToast() : base(InteractionActionType.OUTPUT_TOAST)
        {
        }

        public string Text { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Text = node.GetAttribute("text");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            UiComponent.Instance.ShowToast(TextManager.Instance.GetText(Text));
            ResolveChildren(activator, activated);
        }
    }
}
