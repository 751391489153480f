/*
 * Save-slot record with the story, name, date, map name, game id, time played, autosave id,
 * position and orientation as attributes. The full map state is nested as a MapPojo. Flat values
 * go through GetAttrs and SetAttrs, and the map through GetComplexTypes and SetComplexTypes, in
 * the order Pojo.Export and Import run them.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class SavePojo : Pojo
    {
        public string StoryId { get; set; }

        public string Name { get; set; }

        public long Date { get; set; }

        public string Map { get; set; }

        /// <summary>
        /// GameId and TimePlayed are public fields, not properties, yet they are saved and restored
        /// the same way through GetAttrs and SetAttrs.
        /// </summary>
        public string GameId;

        public long TimePlayed;

        public MapPojo MapPojo { get; set; }

        public long AutosaveId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public string Orientation { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The 10 matches the Add calls that follow.
            var attrs = new PojoSerializeAttributes(10, base.GetAttrs());
            attrs = attrs.Add("s", StoryId);
            attrs = attrs.Add("n", Name);
            // Date, TimePlayed and AutosaveId are longs, read back with GetLong.
            attrs = attrs.Add("d", Date);
            attrs = attrs.Add("m", Map);
            attrs = attrs.Add("g", GameId);
            attrs = attrs.Add("t", TimePlayed);
            attrs = attrs.Add("a", AutosaveId);
            attrs = attrs.Add("x", X);
            attrs = attrs.Add("y", Y);
            attrs = attrs.Add("o", Orientation);

            return attrs;
        }

        public override PojoSerializeComplexTypes GetComplexTypes()
        {
            var complex = new PojoSerializeComplexTypes(1, base.GetComplexTypes());
            // The key "m" is also used by the Map attribute. The two live in separate collections,
            // attributes and nested types, so they do not collide.
            complex = complex.Add("m", MapPojo, null);

            return complex;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "s":
                        StoryId = PojoSerializeAttributes.GetString(val);
                        break;
                    case "n":
                        Name = PojoSerializeAttributes.GetString(val);
                        break;
                    case "d":
                        Date = PojoSerializeAttributes.GetLong(val);
                        break;
                    case "m":
                        Map = PojoSerializeAttributes.GetString(val);
                        break;
                    case "g":
                        GameId = PojoSerializeAttributes.GetString(val);
                        break;
                    case "t":
                        TimePlayed = PojoSerializeAttributes.GetLong(val);
                        break;
                    case "a":
                        AutosaveId = PojoSerializeAttributes.GetLong(val);
                        break;
                    case "x":
                        X = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "y":
                        Y = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "o":
                        Orientation = PojoSerializeAttributes.GetString(val);
                        break;
                }
            });
        }

        public override void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
            base.SetComplexTypes(complexs);
            complexs.Apply((id, type, serializables) =>
            {
                switch (id)
                {
                    case "m":
                        // The first imported element is cast to MapPojo; any other type throws
                        // InvalidCastException.
                        MapPojo = (MapPojo) serializables[0];
                        break;
                }
            });
        }
    }
}
