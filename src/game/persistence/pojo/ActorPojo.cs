/*
 * Holds one actor's persisted state, such as position, tile, orientation, flags and textures, as a
 * flat set of short string keys on top of the base Pojo attributes. GetAttrs appends one entry per
 * property, and SetAttrs lets the base read first and then assigns each property whose key it
 * finds. The two methods must use identical keys. A key missing from the data leaves the property
 * at its constructor default, and values stored under a key the switch does not know are ignored.
 */
using game.logger;
using static System.Net.Mime.MediaTypeNames;

namespace game.persistence.pojo {
  [System.Serializable]
  public class ActorPojo : Pojo {

    private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorPojo));

    public string? Id {
      get;
      set;
    }

    public string? State {
      get;
      set;
    }

    public string? MovableWeight {
      get;
      set;
    }

    public string? MovableMomentum {
      get;
      set;
    }

    public int Solid {
      get;
      set;
    }

    public bool Opaque {
      get;
      set;
    }

    public bool Animated {
      get;
      set;
    }

    public string Icon {
      get;
      set;
    }

    public int TileX {
      get;
      set;
    }

    public int TileY {
      get;
      set;
    }

    public float X {
      get;
      set;
    }

    public float Y {
      get;
      set;
    }

    public int XOrientation {
      get;
      set;
    }

    public int YOrientation {
      get;
      set;
    }

    public int WalkSpeed {
      get;
      set;
    }

    public bool Visible {
      get;
      set;
    }

    public bool Enabled {
      get;
      set;
    }

    public string? Texture {
      get;
      set;
    }

    public string? TileLayer {
      get;
      set;
    }

    public string? TileGrid {
      get;
      set;
    }

    /// <summary>
    /// Enabled is the only property with a non-default starting value. Data without an "en" key
    /// restores as enabled.
    /// </summary>
    public ActorPojo() {
      Enabled = true;
    }

    /// <summary>
    /// Returns Id, which may be null.
    /// </summary>
    public override string ToString() {
      return Id;
    }

    public override PojoSerializeAttributes GetAttrs() {

      // 20 matches the number of Add calls below. The base attributes are passed in so they are
      // written along with these.
      PojoSerializeAttributes attrs = new PojoSerializeAttributes(20, base.GetAttrs());

      // Each Add returns the attributes object to keep, which is why every call reassigns attrs.
      attrs = attrs.Add<string>("id", Id);
      attrs = attrs.Add<string>("st", State);
      attrs = attrs.Add<string>("mw", MovableWeight);
      attrs = attrs.Add<string>("mm", MovableMomentum);
      attrs = attrs.Add<int>("so", Solid);
      attrs = attrs.Add<bool>("op", Opaque);
      attrs = attrs.Add<bool>("an", Animated);
      attrs = attrs.Add<string>("ic", Icon);
      attrs = attrs.Add<int>("tx", TileX);
      attrs = attrs.Add<int>("ty", TileY);
      attrs = attrs.Add<float>("x", X);
      attrs = attrs.Add<float>("y", Y);
      attrs = attrs.Add<int>("ox", XOrientation);
      attrs = attrs.Add<int>("oy", YOrientation);
      attrs = attrs.Add<int>("ws", WalkSpeed);
      attrs = attrs.Add<bool>("vi", Visible);
      attrs = attrs.Add<bool>("en", Enabled);
      attrs = attrs.Add<string>("te", Texture);
      attrs = attrs.Add<string>("tl", TileLayer);
      attrs = attrs.Add<string>("tg", TileGrid);

      return attrs;
    }

    public override void SetAttrs(PojoSerializeAttributes attrs) {
      base.SetAttrs(attrs);

      // Subclasses call this method and then run their own switch over the same attrs. Their keys
      // must therefore differ from the ones handled here.
      attrs.Apply((id, val) => {
        switch (id) {
          case "id":
            Id = PojoSerializeAttributes.GetString(val);
            break;
          case "st":
            State = PojoSerializeAttributes.GetString(val);
            break;
          case "mw":
            MovableWeight = PojoSerializeAttributes.GetString(val);
            break;
          case "mm":
            MovableMomentum = PojoSerializeAttributes.GetString(val);
            break;
          case "so":
            Solid = PojoSerializeAttributes.GetInt(val);
            break;
          case "op":
            Opaque = PojoSerializeAttributes.GetBool(val);
            break;
          case "an":
            Animated = PojoSerializeAttributes.GetBool(val);
            break;
          case "ic":
            Icon = PojoSerializeAttributes.GetString(val);
            break;
          case "tx":
            TileX = PojoSerializeAttributes.GetInt(val);
            break;
          case "ty":
            TileY = PojoSerializeAttributes.GetInt(val);
            break;
          case "x":
            X = PojoSerializeAttributes.GetFloat(val);
            break;
          case "y":
            Y = PojoSerializeAttributes.GetFloat(val);
            break;
          case "ox":
            XOrientation = PojoSerializeAttributes.GetInt(val);
            break;
          case "oy":
            YOrientation = PojoSerializeAttributes.GetInt(val);
            break;
          case "ws":
            WalkSpeed = PojoSerializeAttributes.GetInt(val);
            break;
          case "vi":
            Visible = PojoSerializeAttributes.GetBool(val);
            break;
          case "en":
            Enabled = PojoSerializeAttributes.GetBool(val);
            break;
          case "te":
            Texture = PojoSerializeAttributes.GetString(val);
            break;
          case "tl":
            TileLayer = PojoSerializeAttributes.GetString(val);
            break;
          case "tg":
            TileGrid = PojoSerializeAttributes.GetString(val);
            break;
        }
      });
    }
  }
}
