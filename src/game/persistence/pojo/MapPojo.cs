/*
 * Save form of a map: name, global light, background color and camera bounds as flat attributes,
 * plus up to two music and two ambient entries as nested pojos. Flat values go through GetAttrs
 * and SetAttrs, and the nested ones through GetComplexTypes and SetComplexTypes. Pojo.Export and
 * Import handle the nested ones after the attributes.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class MapPojo : Pojo
    {
        public string Name { get; set; }
        
        public string GlobalLightColor { get; set; }

        public bool GlobalLightOn { get; set; }

        public string BackgroundColor { get; set; }
        
        public int CameraBoundariesLeft { get; set; }

        public int CameraBoundariesRight { get; set; }

        public int CameraBoundariesTop { get; set; }

        public int CameraBoundariesBottom { get; set; }

        public MusicPojo MusicPojo1 { get; set; }
        public MusicPojo MusicPojo2 { get; set; }

        public AmbientPojo AmbientPojo1 { get; set; }
        public AmbientPojo AmbientPojo2 { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The 8 matches the number of Add calls that follow.
            var attrs = new PojoSerializeAttributes(8, base.GetAttrs());
            attrs = attrs.Add("n", Name);
            attrs = attrs.Add("glc", GlobalLightColor);
            // Stored as a bool attribute and read back with GetBool.
            attrs = attrs.Add("glo", GlobalLightOn);
            attrs = attrs.Add("bc", BackgroundColor);
            // The four camera bounds are separate int attributes, each restored by its own key.
            attrs = attrs.Add("cbl", CameraBoundariesLeft);
            attrs = attrs.Add("cbr", CameraBoundariesRight);
            attrs = attrs.Add("cbt", CameraBoundariesTop);
            attrs = attrs.Add("cbb", CameraBoundariesBottom);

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
                    case "glc":
                        GlobalLightColor = PojoSerializeAttributes.GetString(val);
                        break;
                    case "glo":
                        GlobalLightOn = PojoSerializeAttributes.GetBool(val);
                        break;
                    case "bc":
                        BackgroundColor = PojoSerializeAttributes.GetString(val);
                        break;
                    case "cbl":
                        CameraBoundariesLeft = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "cbr":
                        CameraBoundariesRight = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "cbt":
                        CameraBoundariesTop = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "cbb":
                        CameraBoundariesBottom = PojoSerializeAttributes.GetInt(val);
                        break;
                }
            });
        }

        public override PojoSerializeComplexTypes GetComplexTypes()
        {
            // The 4 matches the four nested entries; each is added as a single pojo with a null
            // type argument.
            var complex = new PojoSerializeComplexTypes(4, base.GetComplexTypes());
            complex = complex.Add("m1", MusicPojo1, null);
            complex = complex.Add("m2", MusicPojo2, null);
            complex = complex.Add("a1", AmbientPojo1, null);
            complex = complex.Add("a2", AmbientPojo2, null);

            return complex;
        }

        public override void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
            base.SetComplexTypes(complexs);
            // Each nested id maps to one property. The first element of the imported group is cast
            // to the expected class, so an entry imported as another type throws
            // InvalidCastException.
            complexs.Apply((id, type, serializables) =>
            {
                switch (id)
                {
                    case "m1":
                        MusicPojo1 = (MusicPojo) serializables[0];
                        break;
                    case "m2":
                        MusicPojo2 = (MusicPojo) serializables[0];
                        break;
                    case "a1":
                        AmbientPojo1 = (AmbientPojo) serializables[0];
                        break;
                    case "a2":
                        AmbientPojo2 = (AmbientPojo) serializables[0];
                        break;
                }
            });
        }
    }
}
