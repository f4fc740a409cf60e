// Stand-in for NGUI's BetterList<T>: a growable array with a public buffer and size.
using System.Collections.Generic;

public class BetterList<T>
{
    public T[] buffer = new T[8];
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Add(T item)
    {
        if (size == buffer.Length)
        {
            System.Array.Resize(ref buffer, buffer.Length * 2);
        }
        buffer[size++] = item;
    }

    public int IndexOf(T item)
    {
        for (int i = 0; i < size; i++)
        {
            if (EqualityComparer<T>.Default.Equals(buffer[i], item)) return i;
        }
        return -1;
    }

    public bool Remove(T item)
    {
        int i = IndexOf(item);
        if (i == -1) return false;
        RemoveAt(i);
        return true;
    }

    /// <summary>
    /// An index outside 0 to size-1 throws in this stub, unlike NGUI's BetterList, which ignores
    /// it.
    /// </summary>
    public void RemoveAt(int index)
    {
        System.Array.Copy(buffer, index + 1, buffer, index, size - index - 1);
        size--;
        buffer[size] = default(T);
    }

    public void Clear()
    {
        System.Array.Clear(buffer, 0, size);
        size = 0;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++)
        {
            yield return buffer[i];
        }
    }
}
