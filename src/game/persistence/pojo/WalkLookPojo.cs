/*
 * Save form of a look-at walk behaviour. It stores the target as a string under "l" and a
 * see-through flag as a bool under "s", restored by SetAttrs under the same keys.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class WalkLookPojo : WalkPojo
    {
        public string LookTarget { get; set; }
        public bool SeeThrough { get; set; }
        
        public override PojoSerializeAttributes GetAttrs()
        {
            // The 2 matches the Add calls that follow.
            var attrs = new PojoSerializeAttributes(2, base.GetAttrs());
            attrs = attrs.Add("l", LookTarget);
            attrs = attrs.Add("s", SeeThrough);

            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "l":
                        LookTarget = PojoSerializeAttributes.GetString(val);
                        break;
                    case "s":
                        SeeThrough = PojoSerializeAttributes.GetBool(val);
                        break;
                }
            });
        }
    }
}
