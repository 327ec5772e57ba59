using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The game's list: a growable array whose backing buffer and item count are open to callers.
/// buffer may be longer than size; only the first size entries are items. It is saved through
/// BetterListConverter, which counts and clears it through IBetterList and refills it with Add.
/// </summary>
[FullSerializer.fsObject(Converter = typeof(BetterListConverter))]
public class BetterList<T> : IBetterList, IEnumerable<T>
{
    public delegate int CompareFunc(T left, T right);

    public T[] buffer;
    public int size = 0;

    public BetterList()
    {
    }

    /// <summary>
    /// An empty list whose buffer already holds capacity items, so it does not grow until then.
    /// </summary>
    public static BetterList<T> Create(int capacity)
    {
        BetterList<T> list = new BetterList<T>();
        list.buffer = new T[Math.Max(capacity, 0)];
        return list;
    }

    public int Count
    {
        get { return size; }
    }

    /// <summary>
    /// Reads and writes the buffer itself, as its callers do: an index past size but inside the
    /// buffer reaches a spare slot rather than throwing.
    /// </summary>
    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    private void AllocateMore()
    {
        T[] newList = (buffer != null) ? new T[Math.Max(buffer.Length << 1, 32)] : new T[32];
        if (buffer != null && size > 0)
        {
            Array.Copy(buffer, newList, size);
        }
        buffer = newList;
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            AllocateMore();
        }
        buffer[size++] = item;
    }

    public void AddRange(IEnumerable<T> items)
    {
        if (items == null)
        {
            return;
        }

        // A list added to itself must not see its own new items while being walked.
        if (ReferenceEquals(items, this))
        {
            items = ToArray();
        }

        foreach (T item in items)
        {
            Add(item);
        }
    }

    public void Insert(int index, T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            AllocateMore();
        }

        if (index > -1 && index < size)
        {
            for (int i = size; i > index; --i)
            {
                buffer[i] = buffer[i - 1];
            }
            buffer[index] = item;
            ++size;
        }
        else
        {
            Add(item);
        }
    }

    public bool Contains(T item)
    {
        return IndexOf(item) != -1;
    }

    public int IndexOf(T item)
    {
        if (buffer == null)
        {
            return -1;
        }

        EqualityComparer<T> comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < size; ++i)
        {
            if (comparer.Equals(buffer[i], item))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes the first entry equal to item; false when there is none.
    /// </summary>
    public bool Remove(T item)
    {
        int index = IndexOf(item);
        if (index == -1)
        {
            return false;
        }

        RemoveAt(index);
        return true;
    }

    public void RemoveAt(int index)
    {
        if (buffer != null && index > -1 && index < size)
        {
            --size;
            for (int i = index; i < size; ++i)
            {
                buffer[i] = buffer[i + 1];
            }
            buffer[size] = default(T);
        }
    }

    /// <summary>
    /// Removes and returns the last item, or the default value when the list is empty.
    /// </summary>
    public T Pop()
    {
        if (buffer != null && size != 0)
        {
            T val = buffer[--size];
            buffer[size] = default(T);
            return val;
        }
        return default(T);
    }

    /// <summary>
    /// The size is set back to 0 and the buffer is kept for reuse; its old entries are cleared so
    /// they hold no references.
    /// </summary>
    public void Clear()
    {
        if (buffer != null && size > 0)
        {
            Array.Clear(buffer, 0, size);
        }
        size = 0;
    }

    public void Reverse()
    {
        if (buffer != null && size > 1)
        {
            Array.Reverse(buffer, 0, size);
        }
    }

    public T[] ToArray()
    {
        T[] newList = new T[size];
        if (size > 0)
        {
            Array.Copy(buffer, newList, size);
        }
        return newList;
    }

    /// <summary>
    /// Stable: items that compare equal keep their order.
    /// </summary>
    public void Sort(CompareFunc comparer)
    {
        if (size < 2)
        {
            return;
        }

        Comparer<T> wrapped = Comparer<T>.Create(new Comparison<T>(comparer));
        T[] sorted = buffer.Take(size).OrderBy(item => item, wrapped).ToArray();
        Array.Copy(sorted, buffer, size);
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; ++i)
        {
            yield return buffer[i];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
