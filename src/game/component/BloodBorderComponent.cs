using System;
using game.batch;

namespace game.component
{
    /// <summary>
    /// Red borders around the screen when the hero is hurt; nothing hurts the hero here, so it
    /// draws nothing.
    /// </summary>
    public class BloodBorderComponent : OverlayComponent
    {
        private static readonly Lazy<BloodBorderComponent> Lazy = new Lazy<BloodBorderComponent>(() => new BloodBorderComponent());

        public static BloodBorderComponent Instance => Lazy.Value;

        private BloodBorderComponent() : base("BloodBorderComponent")
        {
        }

        protected override void FillQuads(Batches batches)
        {
        }
    }
}
