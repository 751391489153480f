/*
 * Static helpers that build new arrays and leave their inputs unchanged: concatenation, an
 * inclusive integer range, reversal, a null-aware membership test and list-to-array conversion.
 */
using System;
using System.Collections.Generic;

namespace game.util;

public abstract class ArrayUtil
{
    /// <summary>
    /// Returns a new array with source first and extras after it; for example {1,2} plus 3,4 gives
    /// {1,2,3,4}.
    /// </summary>
    public static T[] Copy<T>(T[] source, params T[] extras)
    {
        var target = new T[source.Length + extras.Length];
        Array.Copy(source, target, source.Length);
        Array.Copy(extras, 0, target, source.Length, extras.Length);
        return target;
    }

    /// <summary>
    /// Both bounds are inclusive, so (3, 6) gives {3,4,5,6}, and last equal to first - 1 gives an
    /// empty array.
    /// </summary>
    public static int[] FillArray(int first, int last)
    {
        var a = new int[last - first + 1];
        var i = first;
        for (var j = 0; j < a.Length; j++)
        {
            a[j] = i++;
        }

        return a;
    }

    public static int[] ReverseIntArray(int[] array)
    {
        var result = new int[array.Length];
        var j = 0;
        for (var i = array.Length - 1; i >= 0; i--)
        {
            result[j++] = array[i];
        }

        return result;
    }

    public static bool Contains<T>(T[] array, T test) where T : class
    {
        // A null test returns false even when the array holds nulls.
        if (test == null) return false;

        for (var i = 0; i < array.Length; i++)
        {
            var current = array[i];
            if (test == current || test.Equals(current))
            {
                return true;
            }
        }

        return false;
    }

    public static T[] FromList<T>(IList<T> list)
    {
        if (list == null)
        {
            return new T[0];
        }

        T[] array = new T[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            array[i] = list[i];
        }

        return array;
    }
}
