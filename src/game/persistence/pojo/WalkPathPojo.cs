using System;

namespace game.persistence.pojo
{
    /// <summary>
    /// Behaviour that walks a list of named paths.
    /// </summary>
    [Serializable]
    public class WalkPathPojo : WalkPojo
    {
        public string[] TargetPaths { get; set; }

        public override PojoSerializeAttributes GetAttrs()
        {
            var attrs = new PojoSerializeAttributes(1, base.GetAttrs());
            attrs = attrs.Add("t", TargetPaths);

            return attrs;
        }

        public override void SetAttrs(PojoSerializeAttributes attrs)
        {
            base.SetAttrs(attrs);
            attrs.Apply((id, val) =>
            {
                switch (id)
                {
                    case "t":
                        // Paths are split on LIST_SEPARATOR, so a path name must not contain
                        // it; an empty value gives a single empty path.
                        TargetPaths = val.Split(PojoSerializeAttributes.LIST_SEPARATOR);
                        break;
                }
            });
        }
    }
}
