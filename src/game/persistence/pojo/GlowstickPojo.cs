/*
 * An actor record with one extra colour string, stored under key "c" alongside the ActorPojo
 * attributes.
 */
namespace game.persistence.pojo {

  [System.Serializable]
  public class GlowstickPojo : ActorPojo { 

    public string? Color {
      get;
      set;
    }

    public override PojoSerializeAttributes GetAttrs() {
      PojoSerializeAttributes attrs = new PojoSerializeAttributes(1, base.GetAttrs());
      attrs = attrs.Add<string>("c", Color);
      return attrs;
    }

    public override void SetAttrs(PojoSerializeAttributes attrs) {
      base.SetAttrs(attrs);

      attrs.Apply((id, val) => {
        if (id == "c") {
          Color = PojoSerializeAttributes.GetString(val);
        }
      });
    }
  }
}
