/*
 * Add and Remove only fill two pending lists. Update first merges those lists into the live list,
 * then steps every live item from last to first and drops each one that reports being finished.
 */
using System;
using System.Collections.Generic;
using game.logger;

namespace game.manager.update
{
    /// <summary>
    /// Updatables stepped together. Items added during an update start on the next one; an item
    /// that throws is logged and dropped.
    /// </summary>
    public class UpdatableList
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(UpdatableList));

        /// <summary>
        /// Only Update and Clear change this list, so an item that adds or removes items while it
        /// is being stepped never disturbs the running loop.
        /// </summary>
        private readonly List<IUpdatable> _updatables = new List<IUpdatable>();
        private readonly List<IUpdatable> _added = new List<IUpdatable>();
        private readonly List<IUpdatable> _removed = new List<IUpdatable>();

        /// <summary>
        /// Pending additions are counted, and items queued for removal still count until the next
        /// Update.
        /// </summary>
        public int Count => _updatables.Count + _added.Count;

        public void Add(IUpdatable updatable)
        {
            if (updatable != null)
            {
                _added.Add(updatable);
            }
        }

        public void Remove(IUpdatable updatable)
        {
            _added.Remove(updatable);
            _removed.Add(updatable);
        }

        public void Clear()
        {
            _updatables.Clear();
            _added.Clear();
            _removed.Clear();
        }

        public void Update(int elapsedMilliseconds)
        {
            _updatables.AddRange(_added);
            _added.Clear();
            foreach (var updatable in _removed)
            {
                _updatables.Remove(updatable);
            }
            _removed.Clear();

            // Walking backwards lets RemoveAt drop an item without shifting any item not yet
            // visited: with three items, removing index 2 leaves 0 and 1 where they were.
            for (int i = _updatables.Count - 1; i >= 0; i--)
            {
                IUpdatable updatable = _updatables[i];
                bool finished;
                try
                {
                    finished = updatable.Update(elapsedMilliseconds);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while updating " + updatable);
                    finished = true;
                }
                if (finished)
                {
                    _updatables.RemoveAt(i);
                }
            }
        }
    }
}
