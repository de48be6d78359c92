/*
 * Wraps a list with a cursor that steps forward or back and wraps around at either end. The
 * behaviour subclass adds steps that look for the next or previous item whose component is not
 * active and enabled. When none is found, it falls back to a plain step.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListIterator<T>
{
    public List<T> list;
    protected int _iterator;

    public ListIterator(List<T> list)
    {
        this.list = list;
        _iterator = 0;
    }

    public ListIterator()
    {
        list = new List<T>();
        _iterator = 0;
    }

    public T next
    {
        get
        {
            // The cursor moves before the read, so the first next from a new iterator returns
            // index 1, not 0. With 3 items the sequence is 1, 2, 0. An empty list makes the modulo
            // throw.
            _iterator = (_iterator + 1) % list.Count;

            return list[_iterator];
        }
    }
    public T prev
    {
        get
        {
            // From index 0 this wraps to the last item; an empty list leaves -1 and the read
            // throws.
            _iterator--;

            if (_iterator < 0)
                _iterator = list.Count - 1;

            return list[_iterator];
        }
    }

    public int count { get { return list.Count; } }
}

public class ListIteratorBehaivor<T> : ListIterator<T> where T : Behaviour
{
    public ListIteratorBehaivor(List<T> list)
        : base(list)
    { }

    public ListIteratorBehaivor() : base() { }

    public T nextInactive
    {
        get
        {
            // Tests every other item once, starting after the cursor; the current item is never
            // tested. With 4 items and cursor 2, the order is 3, 0, 1.
            for (int i = 1; i < list.Count; ++i)
            {
                int j = (_iterator + i) % list.Count;
                T item = list[j];
                if (!item.isActiveAndEnabled)
                {
                    _iterator = j;
                    return list[_iterator];
                }
            }

            // No inactive item was found, so this just advances one step.
            return next;
        }
    }
    public T prevInactive
    {
        get
        {
            for (int i = 1; i < list.Count; ++i)
            {
                // Walks backward with wrap-around. With 4 items and cursor 1, the order is 0, 3,
                // 2.
                int j = _iterator - i;
                if (j < 0)
                    j += list.Count;
                T item = list[j];
                if (!item.isActiveAndEnabled)
                {
                    _iterator = j;
                    return list[_iterator];
                }
            }

            return prev;
        }
    }
}
