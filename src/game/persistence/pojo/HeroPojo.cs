/*
 * Save form of the hero: extends BeingPojo with sound, texture pack, equipped item and glowstick
 * color fields stored under short keys. GetAttrs appends them to the base attributes, and SetAttrs
 * reads them back by the same keys, so each key must match in both.
 */
using System;
using System.Collections.Generic;

namespace game.persistence.pojo
{
    [Serializable]
    public class HeroPojo : BeingPojo
    {
        public string RunningSound { get; set; }

        public string TexturePackType { get; set; }

        public string TexturePackOption { get; set; }

        public string EquipedItem { get; set; }

        public string GlowstickColor { get; set; }
        
        public List<string> GlowstickColorHistory { get; set; }
        
        public HeroPojo()
        {
            // Starts as an empty list rather than null, so a hero with no color history still has
            // a list to add to.
            GlowstickColorHistory = new List<string>();
        }

        public override PojoSerializeAttributes GetAttrs()
        {
            // The 6 matches this class's own Add calls below; the base class's attributes are
            // passed in alongside.
            var attrs = new PojoSerializeAttributes(6, base.GetAttrs());
            attrs = attrs.Add("rs", RunningSound);
            attrs = attrs.Add("tpt", TexturePackType);
            attrs = attrs.Add("tpo", TexturePackOption);
            attrs = attrs.Add("eq", EquipedItem);
            attrs = attrs.Add("gc", GlowstickColor);
            // The list is joined with LIST_SEPARATOR; on read it comes back split on it.
            attrs = attrs.Add("gch", GlowstickColorHistory);

            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            // Apply visits every attribute, the base class's included; ids not listed in this
            // switch are skipped here.
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "rs":
                        RunningSound = PojoSerializeAttributes.GetString(val);
                        break;
                    case "tpt":
                        TexturePackType = PojoSerializeAttributes.GetString(val);
                        break;
                    case "tpo":
                        TexturePackOption = PojoSerializeAttributes.GetString(val);
                        break;
                    case "eq":
                        EquipedItem = PojoSerializeAttributes.GetString(val);
                        break;
                    case "gc":
                        GlowstickColor = PojoSerializeAttributes.GetString(val);
                        break;
                    case "gch":
                        // The split result replaces the current list rather than adding to it.
                        GlowstickColorHistory = new List<string>(val.Split(PojoSerializeAttributes.LIST_SEPARATOR));
                        break;
                }
            });
        }
    }
}
