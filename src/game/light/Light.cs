using System;
using System.Collections.Generic;
using game.actor;
using game.logger;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.light
{
    /// <summary>
    /// A light of a level: a round glow of Radius pixels and Color, centred on (X, Y) in world
    /// pixels (y up), or on an actor it follows. On is its scripted state; Displayed is the
    /// moment-to-moment state its effects (blinking) drive. It shines when both hold.
    /// </summary>
    public class Light
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Light));

        public const string DEFAULT_TEXTURE = "light_round";

        private readonly List<LightFx> _lightFxs = new List<LightFx>();

        public Light(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public int Radius { get; set; } = 48;

        public Color Color { get; set; } = Color.White;

        public bool On { get; set; } = true;

        public bool Displayed { get; set; } = true;

        public bool IsLit => On && Displayed;

        /// <summary>
        /// The texture drawn for the glow (a white disc fading out, tinted by Color).
        /// </summary>
        public string Texture { get; set; } = DEFAULT_TEXTURE;

        /// <summary>
        /// When set, the light follows this actor, at the offset from the actor's centre.
        /// </summary>
        public Actor AttachedActor { get; set; }
        public float AttachedOffsetX { get; set; }
        public float AttachedOffsetY { get; set; }

        public IReadOnlyList<LightFx> LightFxs => _lightFxs;

        public void AddLightFx(LightFx lightFx)
        {
            if (lightFx != null)
            {
                _lightFxs.Add(lightFx);
            }
        }

        public LightFx GetLightFx(string id)
        {
            return _lightFxs.Find(fx => fx.Id == id);
        }

        /// <summary>
        /// Reads a light node: &lt;light id="lamp" x="40" y="60" radius="48" color="#FFCC88"
        /// state="true" texture="light_round"&gt; with &lt;fx type="BLINK" .../&gt; children. x and y
        /// are the centre in pixels (a map file counts y from the top; its reader turns it over).
        /// </summary>
        public void ImportAttributes(Xmlnode node)
        {
            X = node.GetFloatAttribute("x");
            Y = node.GetFloatAttribute("y");
            Radius = node.GetIntAttribute("radius", Radius);
            Color = node.GetColorAttribute("color", Color.White);
            On = node.GetBoolAttribute("state", true);
            Texture = node.GetAttribute("texture", DEFAULT_TEXTURE);
            foreach (Xmlnode child in node.Children)
            {
                if (child.Name != "fx")
                {
                    continue;
                }
                try
                {
                    if (Enum.TryParse(child.GetAttribute("type"), true, out LightFxType type))
                    {
                        LightFx lightFx = LightFx.GetLightFx(type, this);
                        if (lightFx == null)
                        {
                            Logger.Warn("Light effect {0} not available for lights", type);
                            continue;
                        }
                        lightFx.ImportAttributes(child);
                        lightFx.Init();
                        AddLightFx(lightFx);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while reading an effect of light " + Id);
                }
            }
        }

        public void Update(int elapsedMilliseconds)
        {
            if (AttachedActor != null)
            {
                X = AttachedActor.RectDraw.CenterX + AttachedOffsetX;
                Y = AttachedActor.RectDraw.CenterY + AttachedOffsetY;
            }
            for (int i = 0; i < _lightFxs.Count; i++)
            {
                _lightFxs[i].Update(elapsedMilliseconds);
            }
        }

        public override string ToString()
        {
            return $"Light {Id} ({X},{Y}) r{Radius} {(IsLit ? "lit" : "off")}";
        }
    }
}
