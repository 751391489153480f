using game.actor;
using game.xml;

namespace game.interaction
{
    /// <summary>
    /// A script node. Its type name is the name of its action, condition or event type, as
    /// written in the level data.
    /// </summary>
    public abstract class Interaction : InteractionContainer
    {
        protected Interaction(string typeName) : base(typeName)
        {
            TypeName = typeName;
        }

        public string TypeName { get; }

        public InteractionContainer ParentContainer { get; set; }

        /// <summary>
        /// False for the nodes that run only when something triggers them (events, macros), so a
        /// container resolving its children skips them.
        /// </summary>
        public virtual bool Resolvable => true;

        /// <summary>
        /// Reads the node's attributes (the children are read by the parser).
        /// </summary>
        public virtual void ImportAttributes(Xmlnode node)
        {
        }

        public virtual void Resolve(Actor activator, Actor activated)
        {
            ResolveChildren(activator, activated);
        }
    }
}
