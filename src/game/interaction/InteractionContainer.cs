using System;
using System.Collections.Generic;
using game.actor;
using game.interaction.condition;

namespace game.interaction
{
    /// <summary>
    /// A node of the script tree that holds child interactions: conditions, actions, groups,
    /// events or macros. Resolving a container runs its actions in order when all its conditions
    /// hold, otherwise the content of its CONDITION_ELSE children.
    /// </summary>
    public class InteractionContainer
    {
        private readonly List<Interaction> _interactions = new List<Interaction>();

        public InteractionContainer(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<Interaction> Interactions => _interactions;

        public void AddInteraction(Interaction interaction)
        {
            if (interaction == null)
            {
                return;
            }
            interaction.ParentContainer = this;
            _interactions.Add(interaction);
        }

        public bool RemoveInteraction(Interaction interaction)
        {
            if (interaction == null || !_interactions.Remove(interaction))
            {
                return false;
            }
            if (interaction.ParentContainer == this)
            {
                interaction.ParentContainer = null;
            }
            return true;
        }

        /// <summary>
        /// Depth-first search of the descendants (children first, then their children, in order).
        /// </summary>
        public Interaction FindFirstChildrenInteraction(Predicate<Interaction> predicate)
        {
            for (int i = 0; i < _interactions.Count; i++)
            {
                Interaction interaction = _interactions[i];
                if (predicate(interaction))
                {
                    return interaction;
                }
                Interaction found = interaction.FindFirstChildrenInteraction(predicate);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search, on the type name (the action, condition or event type's enum name).
        /// </summary>
        public Interaction FindFirstChildrenInteractionOfType(string typeName)
        {
            return FindFirstChildrenInteraction(interaction => interaction.TypeName == typeName);
        }

        public void FindAllChildrenInteraction(Predicate<Interaction> predicate, List<Interaction> listToFill)
        {
            for (int i = 0; i < _interactions.Count; i++)
            {
                Interaction interaction = _interactions[i];
                if (predicate(interaction))
                {
                    listToFill.Add(interaction);
                }
                interaction.FindAllChildrenInteraction(predicate, listToFill);
            }
        }

        /// <summary>
        /// True when every condition child holds (the CONDITION_ELSE children are not tested).
        /// </summary>
        public bool TestConditions(Actor activator, Actor activated)
        {
            for (int i = 0; i < _interactions.Count; i++)
            {
                if (_interactions[i] is InteractionCondition condition && !(condition is ElseCondition))
                {
                    if (!condition.Test(activator, activated))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the children that are not conditions, in order, when the conditions hold;
        /// otherwise runs the CONDITION_ELSE children. The list is copied first, so a child may
        /// edit this container.
        /// </summary>
        public virtual void ResolveChildren(Actor activator, Actor activated)
        {
            bool conditions = TestConditions(activator, activated);
            Interaction[] children = _interactions.ToArray();
            for (int i = 0; i < children.Length; i++)
            {
                Interaction interaction = children[i];
                if (interaction is ElseCondition elseCondition)
                {
                    if (!conditions)
                    {
                        elseCondition.ResolveChildren(activator, activated);
                    }
                }
                else if (!(interaction is InteractionCondition) && conditions && interaction.Resolvable)
                {
                    interaction.Resolve(activator, activated);
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
