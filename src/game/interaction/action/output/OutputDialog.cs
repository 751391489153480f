using game.actor;
using game.text;
using game.texture;
using game.ui;
using game.xml;

namespace game.interaction.action.output
{
    /// <summary>
    /// Shows a character's line in a dialog: title and text are text keys, icon a texture (the
    /// portrait, on the left unless icon_right); the children run once the player closes it.
    /// </summary>
    public class OutputDialog : InteractionAction
    {
        public OutputDialog() : base(InteractionActionType.OUTPUT_DIALOG)
        {
        }

        public string Title { get; set; }

        public string Text { get; set; }

        public string Icon { get; set; }

        public bool IconRight { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Title = node.GetAttribute("title");
            Text = node.GetAttribute("text");
            Icon = node.GetAttribute("icon");
            IconRight = node.GetBoolAttribute("icon_right", false);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Texture icon = Icon != null ? TextureManager.Instance.GetTexture(Icon) : null;
            UiComponent.Instance.ShowDialog(DialogTheme.DEFAULT, Title != null ? TextManager.Instance.GetText(Title) : null, TextManager.Instance.GetText(Text), icon, null, new int[2],
                !IconRight && icon != null, IconRight && icon != null, 0, null, () =>
                {
                    UiComponent.Instance.HideCurrentComponent();
                    ResolveChildren(activator, activated);
                });
        }
    }
}
