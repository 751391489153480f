/*
 * Keeps objects by string key and records each key's last use, taken from
 * GameTimer.TotalMilliseconds, in a second dictionary with the same keys. Add records that time
 * and Get refreshes it. FlushEntries removes the least recently used entries through Remove, which
 * passes each removed object to the optional callback. Add, Get, FlushEntries and Apply all take
 * the same lock.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using game.timer;

namespace game.util;

#pragma warning disable CS8614
public class Cache<T> where T : class
{
    private static readonly game.logger.Logger Logger = game.logger.LogManager.GetLogger(typeof(Cache<>));

    private readonly string _id;
    private readonly Dictionary<string, T> _cache;
    private readonly Dictionary<string, ulong> _lastTimeUsed;
    private readonly System.Action<T> _actionToPerformOnRemovedItem;

    private readonly object _lock = new object();

    public Cache(string id, int size = 16, System.Action<T> actionToPerformOnRemovedItem = null)
    {
        this._id = id;
        this._cache = new Dictionary<string, T>(size);
        this._lastTimeUsed = new Dictionary<string, ulong>(size);
        this._actionToPerformOnRemovedItem = actionToPerformOnRemovedItem;
    }

    public bool Add(string id, T objUsed)
    {
        lock (this._lock)
        {
            // Returns false when the id is already present, and the stored object and its time
            // stay as they were.
            if (this._cache.TryAdd(id, objUsed) &&
                this._lastTimeUsed.TryAdd(id, GameTimer.TotalMilliseconds)) return true;

            return false;
        }
    }

    public bool Get(string id, out T result)
    {
        lock (this._lock)
        {
            if (this._cache.TryGetValue(id, out result))
            {
                this._lastTimeUsed[id] = GameTimer.TotalMilliseconds;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id. It takes no lock itself; FlushEntries calls
    /// it while already holding the lock.
    /// </summary>
    public T Remove(string id)
    {
        var obj = this._cache[id];

        this._cache.Remove(id);
        this._lastTimeUsed.Remove(id);

        if (this._actionToPerformOnRemovedItem != null)
        {
            this._actionToPerformOnRemovedItem(obj);
        }

        return obj;
    }

    public void FlushEntries(int entriesToKeep = -1)
    {
        lock (this._lock)
        {
            // With 10 entries, a request to keep 10 or more does nothing.
            if (entriesToKeep >= this._cache.Count)
            {
                Logger.Debug("Flushing cache {0} : not enough data", this._id);
                return;
            }

            // -1 empties the cache and calls the removal callback on every value before the clear.
            if (entriesToKeep == -1)
            {
                Logger.Debug("Flushing cache {0} : clearing data", this._id);

                this._lastTimeUsed.Clear();
                if (this._actionToPerformOnRemovedItem != null)
                {
                    foreach (var data in this._cache)
                    {
                        this._actionToPerformOnRemovedItem(data.Value);
                    }
                }

                this._cache.Clear();
                return;
            }

            var orderTimes = new List<System.Tuple<string, ulong>>(this._lastTimeUsed.Count);
            foreach (var pair in this._lastTimeUsed)
            {
                orderTimes.Add(new System.Tuple<string, ulong>(pair.Key, pair.Value));
            }

            // Sorts ascending by last use, so the oldest entries come first; with 32 entries and
            // 30 kept, removeSize is 2 and the two least recently used ids are removed.
            orderTimes.Sort((tuple1, tuple2) => (int)(tuple1.Item2 - tuple2.Item2));

            var removeSize = orderTimes.Count - entriesToKeep;
            for (int i = 0; i < removeSize; i++)
            {
                var id = orderTimes[i].Item1;
                this.Remove(id);
            }

            orderTimes.Clear();

            Logger.Debug("Flushing cache {0} : clearing data. {1} removed - {2} remaining", this._id, removeSize.ToString(),
                this._cache.Count.ToString());
        }
    }

    /// <summary>
    /// The action runs under the lock while the dictionary is enumerated, so it must not add or
    /// remove entries of this cache.
    /// </summary>
    public void Apply(System.Action<T> actionToPerformOnAllItems)
    {
        lock (this._lock)
        {
            foreach (var pair in this._cache)
            {
                actionToPerformOnAllItems(pair.Value);
            }
        }
    }

    /// <summary>
    /// Gives the internal dictionary itself, so callers that read or change it bypass the lock and
    /// the last-use times.
    /// </summary>
    public Dictionary<string, T> CacheData
    {
        get { return this._cache; }
    }
}
#pragma warning restore CS8614
