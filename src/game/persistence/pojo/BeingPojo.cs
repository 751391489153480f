/*
 * Extends the actor record with living-being state: alive flag, health, resistance and walking
 * sound. It also carries a nested BehaviourPojo. The single-letter keys differ from ActorPojo's,
 * because both classes' SetAttrs switches read the same attrs.
 */
using System;

namespace game.persistence.pojo {
  [System.Serializable]
  public class BeingPojo : ActorPojo {

    public BehaviourPojo? Behaviour {
      get;
      set;
    }

    public bool Alive {
      get;
      set;
    }

    public int Health {
      get;
      set;
    }

    public float Resistance {
      get;
      set;
    }

    public string? WalkingSound {
      get;
      set;
    }

    public override PojoSerializeAttributes GetAttrs() {
      // 4 matches the four Add calls. ActorPojo's twenty attributes come in through base.GetAttrs.
      PojoSerializeAttributes attrs = new PojoSerializeAttributes(4, base.GetAttrs());

      attrs = attrs.Add<bool>("a", Alive);
      attrs = attrs.Add<int>("h", Health);
      attrs = attrs.Add<float>("r", Resistance);
      attrs = attrs.Add<string>("w", WalkingSound);

      return attrs;
    }

    public override PojoSerializeComplexTypes GetComplexTypes() {

      PojoSerializeComplexTypes complexs = new PojoSerializeComplexTypes(1, base.GetComplexTypes());
      // The behaviour goes in the complex-type list under "b", alongside anything the base class
      // adds.
      complexs = complexs.Add("b", Behaviour, null);

      return complexs;
    }

    public override void SetAttrs(PojoSerializeAttributes attrs) {
      base.SetAttrs(attrs);

      attrs.Apply((id, val) => {

        switch (id) {
          case "a":
            Alive = PojoSerializeAttributes.GetBool(val);
            break;
          case "h":
            Health = PojoSerializeAttributes.GetInt(val);
            break;
          case "r":
            Resistance = PojoSerializeAttributes.GetFloat(val);
            break;
          case "w":
            WalkingSound = PojoSerializeAttributes.GetString(val);
            break;
        }
      });
    }

    public override void SetComplexTypes(PojoSerializeComplexTypes complexs) {
      base.SetComplexTypes(complexs);

      // Only the first element of the "b" entry is used, cast to BehaviourPojo.
      complexs.Apply((id, type, serializables) => {
        if (id == "b") {
          Behaviour = (BehaviourPojo)serializables[0];
        }
      });
    }

  }
}
