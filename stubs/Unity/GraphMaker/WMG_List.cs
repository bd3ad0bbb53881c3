// Stand-in for Graph Maker's WMG_List<T>: a list that tells its owner when it changes.
using System;
using System.Collections.Generic;

public class WMG_List<T>
{
    readonly List<T> items = new List<T>();
    internal Action changed;

    public int Count => items.Count;
    public T this[int index] { get => items[index]; set { items[index] = value; changed?.Invoke(); } }

    public void SetList(IEnumerable<T> values)
    {
        items.Clear();
        if (values != null) items.AddRange(values);
        changed?.Invoke();
    }
    public void Add(T value) { items.Add(value); changed?.Invoke(); }
    public void Clear() { items.Clear(); changed?.Invoke(); }
}
