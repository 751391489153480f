/*
 * Save form of an item stack: name, quantity, a long first-instance time and three free-form extra
 * strings, each under a short key. GetAttrs and SetAttrs must use the same keys. The order of the
 * Add calls only sets the written order, because SetAttrs matches values by id.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class ItemPojo : Pojo
    {
        public string Name { get; set; }

        public int Quantity { get; set; }

        public string ExtraValue1 { get; set; }

        public string ExtraValue2 { get; set; }
        
        public string ExtraValue3 { get; set; }
        
        public long FirstInstanceTime { get; set; }
        
        public ItemPojo()
        { }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The 6 matches the number of Add calls that follow.
            var attrs = new PojoSerializeAttributes(6, base.GetAttrs());
            attrs = attrs.Add("n", Name);
            attrs = attrs.Add("q", Quantity);
            attrs = attrs.Add("f", FirstInstanceTime);
            attrs = attrs.Add("e1", ExtraValue1);
            attrs = attrs.Add("e2", ExtraValue2);
            attrs = attrs.Add("e3", ExtraValue3);
            
            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            // Ids not matched here, such as the base class's attributes, fall through the switch
            // and are ignored.
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "n":
                        Name = PojoSerializeAttributes.GetString(val);
                        break;
                    case "q":
                        Quantity = PojoSerializeAttributes.GetInt(val);
                        break;
                    case "f":
                        FirstInstanceTime = PojoSerializeAttributes.GetLong(val);
                        break;
                    case "e1":
                        ExtraValue1 = PojoSerializeAttributes.GetString(val);
                        break;
                    case "e2":
                        ExtraValue2 = PojoSerializeAttributes.GetString(val);
                        break;
                    case "e3":
                        ExtraValue3 = PojoSerializeAttributes.GetString(val);
                        break;
                }
            });
        }
    }
}
