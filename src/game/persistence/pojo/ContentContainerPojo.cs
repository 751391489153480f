/*
 * Persists a container actor with a locked flag and a list of content items, on top of ActorPojo.
 * The flag goes in the attribute list under "l". The items go in the complex-type list under "i",
 * tagged with the element type name.
 */
using game.persistence.pojo.datasource;
using System.Collections.Generic;

namespace game.persistence.pojo {
  [System.Serializable]
  public class ContentContainerPojo : ActorPojo {

    public List<ContentItemPojo> Items {
      get;
      set;
    }

    public bool Locked {
      get;
      set;
    }

    /// <summary>
    /// Starts with an empty list so Items is non-null even when no "i" entry is imported.
    /// </summary>
    public ContentContainerPojo() : base() {
      Items = new List<ContentItemPojo>();
    }

    public override PojoSerializeAttributes GetAttrs() {
      PojoSerializeAttributes attrs = new PojoSerializeAttributes(1, base.GetAttrs());
      attrs = attrs.Add<bool>("l", Locked);
      return attrs;
    }

    public override PojoSerializeComplexTypes GetComplexTypes() {
      PojoSerializeComplexTypes complexs = new PojoSerializeComplexTypes(1, base.GetComplexTypes());
      // The element type name is passed so each entry can be recreated as a ContentItemPojo.
      complexs = complexs.Add<ContentItemPojo>("i", Items, typeof(ContentItemPojo).ToString());
      return complexs;
    }

    public override void SetAttrs(PojoSerializeAttributes attrs) {
      base.SetAttrs(attrs);

      attrs.Apply((id, val) => {

        switch (id) {
          case "l":
            Locked = PojoSerializeAttributes.GetBool(val);
            break;
        }
      });
    }

    public override void SetComplexTypes(PojoSerializeComplexTypes complexs) {
      base.SetComplexTypes(complexs);

      complexs.Apply((id, type, serializables) => {

        if (id == "i") {
          // Copies the untyped serializables into a typed array, replacing the current list rather
          // than appending to it.
          ContentItemPojo[] itemPojos = new ContentItemPojo[serializables.Length];
          System.Array.Copy(serializables, itemPojos, serializables.Length);
          Items = new List<ContentItemPojo>(itemPojos);
        }
      });
    }
  }
}
