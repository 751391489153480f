/*
 * One entry in a container's contents: an item type name and a quantity, stored under keys "t" and
 * "q" on top of the base Pojo attributes.
 */
namespace game.persistence.pojo {
  [System.Serializable]
  public class ContentItemPojo : Pojo { 

    public string? Itemtype {
      get;
      set;
    }

    public int Quantity {
      get;
      set;
    }

    public override PojoSerializeAttributes GetAttrs() {
      // 2 matches the two Add calls. The base attributes are carried in first.
      PojoSerializeAttributes attrs = new PojoSerializeAttributes(2, base.GetAttrs());
      attrs = attrs.Add<string>("t", Itemtype);
      attrs = attrs.Add<int>("q", Quantity);
      return attrs;
    }

    public override void SetAttrs(PojoSerializeAttributes attrs) {
      base.SetAttrs(attrs);

      attrs.Apply((id, val) => {

        switch (id) {
          case "t":
            Itemtype = PojoSerializeAttributes.GetString(val);
            break;
          case "q":
            Quantity = PojoSerializeAttributes.GetInt(val);
            break;
        }
      });
    }
  }
}
