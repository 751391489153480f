using System;

namespace game.util;

/// <summary>
/// A list of value types over a growing array, cleared without freeing it, so that lists
/// refilled every frame allocate nothing once grown.
/// </summary>
public class ListArrayStruct<T> where T : struct
{
    private T[] _items;
    private int _size;

    public ListArrayStruct(string name, int initialCapacity = 16)
    {
        Name = name;
        _items = new T[Math.Max(1, initialCapacity)];
    }

    public string Name { get; }

    public int Size => _size;

    public T this[int index]
    {
        get
        {
            return _items[index];
        }
        set
        {
            _items[index] = value;
        }
    }

    public void Add(T item)
    {
        if (_size == _items.Length)
        {
            Array.Resize(ref _items, _items.Length * 2);
        }
        _items[_size++] = item;
    }

    public bool Contains(T item)
    {
        return Array.IndexOf(_items, item, 0, _size) >= 0;
    }

    public void Clear()
    {
        _size = 0;
    }
}
