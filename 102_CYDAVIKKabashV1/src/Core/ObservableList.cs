/*
 * Wraps a private List<T> and gives outside code only Count and reads by index, so every change
 * passes through Add, Remove or Clear. Handlers run after the list has changed, so they already
 * see its new state.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Kabash.V1.Events;

namespace CYDAVIK.Kabash.V1.Core
{
    /// <summary>
    /// A list that raises ElementAdded / ElementRemoved after each change; Clear raises ElementRemoved
    /// for every element it removes.
    /// </summary>
    public class ObservableList<T>
    {
        private readonly List<T> _items = new List<T>();

        public event EventHandler<ObservedListElementAddedEventArgs<T>> ElementAdded;
        public event EventHandler<ObservedListElementRemovedEventArgs<T>> ElementRemoved;

        public int Count
        {
            get { return _items.Count; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
        }

        public void Add(T element)
        {
            _items.Add(element);
            ElementAdded?.Invoke(this, new ObservedListElementAddedEventArgs<T>(element));
        }

        public bool Remove(T element)
        {
            // A missing element changes nothing and raises no event, and only the first equal
            // element is taken.
            if (!_items.Remove(element))
            {
                return false;
            }
            ElementRemoved?.Invoke(this, new ObservedListElementRemovedEventArgs<T>(element));
            return true;
        }

        public bool Contains(T element)
        {
            return _items.Contains(element);
        }

        public void Clear()
        {
            while (_items.Count > 0)
            {
                // Each pass removes one element and raises one event, going from the end. With
                // duplicates, Remove takes the first equal element rather than the last, yet Count
                // still drops by one each pass.
                Remove(_items[_items.Count - 1]);
            }
        }
    }
}
