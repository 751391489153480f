/*
 * Persists an actor behaviour with mood, sight and speed as string attributes and an optional
 * nested WalkPojo. The nested object goes through the complex-type channel rather than the
 * attribute list. Both getters and both setters extend the base class, and the keys used on the
 * way out must match those read on the way back.
 */
namespace game.persistence.pojo {
  [System.Serializable]
  public class BehaviourPojo : Pojo { 

    public WalkPojo? WalkPojo {
      get;
      set;
    }

    public string? MoodType {
      get;
      set;
    }

    public string? SightType {
      get;
      set;
    }

    public string? SpeedType {
      get;
      set;
    }

    public override PojoSerializeAttributes GetAttrs() {
      // 3 matches the three string attributes. WalkPojo is written separately in GetComplexTypes.
      PojoSerializeAttributes attrs = new PojoSerializeAttributes(3, base.GetAttrs());

      attrs = attrs.Add<string>("mo", MoodType);
      attrs = attrs.Add<string>("si", SightType);
      attrs = attrs.Add<string>("sp", SpeedType);

      return attrs;
    }

    public override PojoSerializeComplexTypes GetComplexTypes() {

      PojoSerializeComplexTypes complexs = new PojoSerializeComplexTypes(1, base.GetComplexTypes());
      // The third argument is null here, whereas ContentContainerPojo passes the element type
      // name.
      complexs = complexs.Add("wp", WalkPojo, null);

      return complexs;
    }

    public override void SetAttrs(PojoSerializeAttributes attrs) {
      base.SetAttrs(attrs);

      attrs.Apply((id, val) => {

        switch (id) {
          case "mo":
            MoodType = PojoSerializeAttributes.GetString(val);
            break;
          case "si":
            SightType = PojoSerializeAttributes.GetString(val);
            break;
          case "sp":
            SpeedType = PojoSerializeAttributes.GetString(val);
            break;
        }
      });
    }

    public override void SetComplexTypes(PojoSerializeComplexTypes complexs) {
      base.SetComplexTypes(complexs);

      // The nested walk data is read from the first element of the "wp" entry. If the data has no
      // "wp" entry, WalkPojo stays as it was.
      complexs.Apply((id, type, serializables) => {
        if (id == "wp") {
          WalkPojo = (WalkPojo)serializables[0];
        }
      });
    }

  }
}
