using System;
using game.batch;

namespace game.component
{
    /// <summary>
    /// Tints the whole screen with a colour (a flash, a coloured mood); nothing asks for a tint
    /// here, so it draws nothing.
    /// </summary>
    public class BlendComponent : OverlayComponent
    {
        private static readonly Lazy<BlendComponent> Lazy = new Lazy<BlendComponent>(() => new BlendComponent());

        public static BlendComponent Instance => Lazy.Value;

        private BlendComponent() : base("BlendComponent")
        {
        }

        protected override void FillQuads(Batches batches)
        {
        }
    }
}
