/*
 * Save form of a random walk with area, walk time and wait time as int attributes. It uses the
 * same keys and layout as WalkAroundPojo, and the type name CreatePojo receives decides which of
 * the two is rebuilt.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class WalkRandomPojo : WalkPojo
    {
        public int WalkArea { get; set; }

        public int WalkTime { get; set; }

        public int WaitTime { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            var attrs = new PojoSerializeAttributes(3, base.GetAttrs());
            attrs = attrs.Add("wa", WalkArea);
            attrs = attrs.Add("wkt", WalkTime);
            attrs = attrs.Add("wit", WaitTime);

            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            // Keys outside this switch, including any from base classes, are ignored here.
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "wa":
                        WalkArea = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "wkt":
                        WalkTime = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "wit":
                        WaitTime = PojoSerializeAttributes.GetInt(val);
                        break;
                }
            });
        }
    }
}
