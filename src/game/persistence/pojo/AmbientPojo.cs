/*
 * Persists an ambient sound source: name, source, channel, maximum volume, radius bounds and loop
 * value. It uses short keys added to the base Pojo attributes. This class derives from Pojo rather
 * than ActorPojo, so its "so" key does not meet ActorPojo's "so".
 */
using System;

namespace game.persistence.pojo {
  [System.Serializable]
  public class AmbientPojo : Pojo { 

    public string Name {
      get;
      set;
    }

    public string Source {
      get;
      set;
    }

    public string Channel {
      get;
      set;
    }

    public float MaxVolume {
      get;
      set;
    }

    public int MaxRadius {
      get;
      set;
    }

    public int MinRadius {
      get;
      set;
    }

    public int Loop {
      get;
      set;
    }

    public override PojoSerializeAttributes GetAttrs() {
      // 7 matches the number of Add calls that follow. The base attributes are carried in first.
      PojoSerializeAttributes attrs = new PojoSerializeAttributes(7, base.GetAttrs());
      attrs = attrs.Add<string>("na", Name);
      attrs = attrs.Add<string>("so", Source);
      attrs = attrs.Add<string>("ch", Channel);
      attrs = attrs.Add<float>("mv", MaxVolume);
      attrs = attrs.Add<int>("mxr", MaxRadius);
      attrs = attrs.Add<int>("mnr", MinRadius);
      attrs = attrs.Add<int>("lp", Loop);
      return attrs;
    }

    public override void SetAttrs(PojoSerializeAttributes attrs) {
      base.SetAttrs(attrs);

      // Properties whose keys are absent keep their defaults. Unknown keys fall through the switch
      // without effect.
      attrs.Apply((id, val) => {
        switch (id) {
          case "na":
            Name = PojoSerializeAttributes.GetString(val);
            break;
          case "so":
            Source = PojoSerializeAttributes.GetString(val);
            break;
          case "ch":
            Channel = PojoSerializeAttributes.GetString(val);
            break;
          case "mv":
            MaxVolume = PojoSerializeAttributes.GetFloat(val);
            break;
          case "mxr":
            MaxRadius = PojoSerializeAttributes.GetInt(val);
            break;
          case "mnr":
            MinRadius = PojoSerializeAttributes.GetInt(val);
            break;
          case "lp":
            Loop = PojoSerializeAttributes.GetInt(val);
            break;
        }
      });
    }
  }
}
