/*
 * Save form of one music track: name, channel, volume and loop flag as short-keyed attributes.
 * MapPojo nests up to two of these under "m1" and "m2".
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class MusicPojo : Pojo
    {
        public string Name { get; set; }
    
        public string Channel { get; set; }

        public float Volume { get; set; }

        public bool Loop { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The 4 matches the Add calls below. Volume comes back through GetFloat and Loop
            // through GetBool, so their written forms must parse as those types.
            var attrs = new PojoSerializeAttributes(4, base.GetAttrs());
            attrs = attrs.Add("n", Name);
            attrs = attrs.Add("c", Channel);
            attrs = attrs.Add("v", Volume);
            attrs = attrs.Add("l", Loop);

            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "n":
                        Name = PojoSerializeAttributes.GetString(val);
                        break;
                    case "c":
                        Channel = PojoSerializeAttributes.GetString(val);
                        break;
                    case "v":
                        Volume = PojoSerializeAttributes.GetFloat(val);
                        break;
                    case "l":
                        Loop = PojoSerializeAttributes.GetBool(val);
                        break;
                }
            });
        }
    }
}
