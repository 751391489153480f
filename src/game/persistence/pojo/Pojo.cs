/*
 * Base of the save pojos. It writes an object as a flat list of id/value attributes followed by a
 * list of nested pojo groups, and rebuilds it in the same order. Export asks the subclass for
 * GetAttrs and GetComplexTypes, then writes counts, ids, type names and nested exports. Import
 * reads that layout, passing the attributes to SetAttrs first and the nested groups to
 * SetComplexTypes second. CreatePojo turns a stored type name back into an empty instance, so
 * every class that can appear nested must be listed there.
 */
using System;
using System.Runtime.Serialization;
using game.logger;

namespace game.persistence.pojo
{
    [Serializable]
    public class Pojo : ISerializable
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Pojo));

        /// <summary>
        /// Layout: the attribute count, then an id and a value per attribute; then the group count,
        /// then per group its id, type name, element count and each element's own export. Import
        /// reads this in the same order, so any change here needs the matching change there.
        /// </summary>
        public virtual void Export(BinarySerializer serializer)
        {
            var attrs = GetAttrs();
            serializer.Write(attrs.Length);
            if (attrs.Length > 0)
            {
                attrs.Apply((id, val) =>
                {
                    serializer.Write(id);
                    serializer.Write(val);
                });
            }

            var complexs = GetComplexTypes();
            serializer.Write(complexs.Length);
            if (complexs.Length > 0)
            {
                complexs.Apply((id, type, serializables) =>
                {
                    serializer.Write(id);
                    serializer.Write(type);
                    serializer.Write(serializables.Length);
                    for (var idx = 0; idx < serializables.Length; idx++)
                    {
                        // A null element is still counted in the written length but writes
                        // nothing.
                        if (serializables[idx] != null)
                        {
                            serializables[idx].Export(serializer);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Default for classes with no attributes; subclasses pass this result into their own
        /// PojoSerializeAttributes and add to it.
        /// </summary>
        public virtual PojoSerializeAttributes GetAttrs()
        {
            return default(PojoSerializeAttributes);
        }

        public virtual PojoSerializeComplexTypes GetComplexTypes()
        {
            return default(PojoSerializeComplexTypes);
        }

        /// <summary>
        /// Every value is read back as a string whatever its original type; subclasses convert it
        /// in SetAttrs with GetInt, GetLong and the like.
        /// </summary>
        public virtual void Import(BinaryDeserializer deserializer)
        {
            var attrsLength = deserializer.ReadInt32();
            var attrs = new PojoSerializeAttributes(attrsLength);
            for (var idx = 0; idx < attrsLength; idx++)
            {
                var id = deserializer.ReadString();
                var val = deserializer.ReadString();
                attrs.Add(id, val);
            }

            SetAttrs(attrs);

            var cmplxsLength = deserializer.ReadInt32();
            var cmplxs = new PojoSerializeComplexTypes(cmplxsLength);
            for (var idx = 0; idx < cmplxsLength; idx++)
            {
                var id = deserializer.ReadString();
                var type = deserializer.ReadString();
                var pojosLength = deserializer.ReadInt32();
                // A group of exactly one is passed on as a single pojo with a null type argument.
                // Any other count, zero included, becomes an array added with its type name.
                if (pojosLength == 1)
                {
                    var pojo = CreatePojo(type);
                    // A null from CreatePojo means no data is read for this element.
                    if (pojo != null)
                    {
                        pojo.Import(deserializer);
                    }

                    cmplxs.Add(id, pojo, null);
                }
                else
                {
                    var pojos = new Pojo[pojosLength];
                    for (var idy = 0; idy < pojosLength; idy++)
                    {
                        var pojo = CreatePojo(type);
                        if (pojo != null)
                        {
                            pojo.Import(deserializer);
                        }

                        pojos[idy] = (Pojo) pojo;
                    }

                    cmplxs.Add(id, pojos, type);
                }
            }

            SetComplexTypes(cmplxs);
        }

        /// <summary>
        /// Empty here; subclasses override it and call the base first so parent attributes are
        /// applied as well.
        /// </summary>
        public virtual void SetAttrs(PojoSerializeAttributes attrs)
        {
        }

        public virtual void SetComplexTypes(PojoSerializeComplexTypes complexs)
        {
        }

        /// <summary>
        /// Compares against each class's full name as Type.ToString gives it, so
        /// "game.persistence.pojo.MapPojo" yields a new MapPojo. The ISerializable name yields
        /// null, and any unlisted name throws SerializationException.
        /// </summary>
        public static ISerializable CreatePojo(string type)
        {
            if (type == typeof(CompactPojo).ToString())
            {
                return new CompactPojo();
            }

            if (type == typeof(SavePojo).ToString())
            {
                return new SavePojo();
            }

            if (type == typeof(MapPojo).ToString())
            {
                return new MapPojo();
            }

            if (type == typeof(HeroPojo).ToString())
            {
                return new HeroPojo();
            }

            if (type == typeof(BeingPojo).ToString())
            {
                return new BeingPojo();
            }

            if (type == typeof(ContentContainerPojo).ToString())
            {
                return new ContentContainerPojo();
            }

            if (type == typeof(ContentItemPojo).ToString())
            {
                return new ContentItemPojo();
            }

            if (type == typeof(GlowstickPojo).ToString())
            {
                return new GlowstickPojo();
            }

            if (type == typeof(ActorPojo).ToString())
            {
                return new ActorPojo();
            }

            if (type == typeof(ActorPojos).ToString())
            {
                return new ActorPojos();
            }

            if (type == typeof(AmbientPojo).ToString())
            {
                return new AmbientPojo();
            }

            if (type == typeof(MusicPojo).ToString())
            {
                return new MusicPojo();
            }

            if (type == typeof(BehaviourPojo).ToString())
            {
                return new BehaviourPojo();
            }
            
            if (type == typeof(ItemPojo).ToString())
            {
                return new ItemPojo();
            }

            if (type == typeof(WalkAroundPojo).ToString())
            {
                return new WalkAroundPojo();
            }

            if (type == typeof(WalkInputPojo).ToString())
            {
                return new WalkInputPojo();
            }

            if (type == typeof(WalkLookPojo).ToString())
            {
                return new WalkLookPojo();
            }

            if (type == typeof(WalkPathPojo).ToString())
            {
                return new WalkPathPojo();
            }

            if (type == typeof(WalkRandomPojo).ToString())
            {
                return new WalkRandomPojo();
            }

            if (type == typeof(WalkStillPojo).ToString())
            {
                return new WalkStillPojo();
            }

            if (type == typeof(ISerializable).ToString())
            {
                return null;
            }

            throw new SerializationException(string.Format("Unexpected type :{0}", type));
        }
    }
}
