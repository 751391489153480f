using System;

namespace game.util;

/// <summary>
/// A list of integer points (e.g. tile coordinates) kept in one growing array of x, y pairs,
/// cleared without freeing it.
/// </summary>
public class ListArrayPoints
{
    private int[] _coordinates;
    private int _count;

    public ListArrayPoints(string id, int initialCapacity = 16)
    {
        Id = id;
        _coordinates = new int[Math.Max(1, initialCapacity) * 2];
    }

    public string Id { get; }

    public int Count => _count;

    public void Add(int x, int y)
    {
        if (_count * 2 == _coordinates.Length)
        {
            Array.Resize(ref _coordinates, _coordinates.Length * 2);
        }
        _coordinates[_count * 2] = x;
        _coordinates[_count * 2 + 1] = y;
        _count++;
    }

    public void Get(int index, out int x, out int y)
    {
        x = _coordinates[index * 2];
        y = _coordinates[index * 2 + 1];
    }

    public bool Contains(int x, int y)
    {
        for (var i = 0; i < _count; i++)
        {
            if (_coordinates[i * 2] == x && _coordinates[i * 2 + 1] == y)
            {
                return true;
            }
        }
        return false;
    }

    public void Clear()
    {
        _count = 0;
    }
}
