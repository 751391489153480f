using System;
using game.actor;
using game.logger;
using Microsoft.Xna.Framework;
using XmlNode = game.xml.Xmlnode;

namespace game.fx
{
    /// <summary>
    /// Makes the actor pulse: its opacity goes from alpha_1 to alpha_2 (0 to 1) in speed steps,
    /// then starts over (or comes back with backforth). One loop is one way from alpha_1 to
    /// alpha_2.
    /// </summary>
    public class PulsingActorFx : ProgressActorFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PulsingActorFx));

        private float _alpha1 = 0.2f;
        private float _alpha2 = 1f;

        public PulsingActorFx(Actor actor) : base(ActorFxType.PULSE, actor)
        {
        }

        protected override void Apply()
        {
            Color color = Actor.Color;
            color.A = (byte)(255f * MathHelper.Lerp(_alpha1, _alpha2, progress));
            Actor.Color = color;
            Actor.UpdateQuadColor();
        }

        public override void ImportAttributes(XmlNode node)
        {
            base.ImportAttributes(node);
            _alpha1 = node.GetFloatAttribute("alpha_1", 0.2f);
            _alpha2 = node.GetFloatAttribute("alpha_2", 1f);
        }
    }
}
