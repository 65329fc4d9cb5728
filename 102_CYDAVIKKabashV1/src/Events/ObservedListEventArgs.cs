/*
 * Event payloads for ObservableList, each carrying the single element added or removed, set in the
 * constructor and read-only after.
 */
using System;

namespace CYDAVIK.Kabash.V1.Events
{
    public class ObservedListElementAddedEventArgs<T> : EventArgs
    {
        public ObservedListElementAddedEventArgs(T element)
        {
            Element = element;
        }

        public T Element { get; }
    }

    public class ObservedListElementRemovedEventArgs<T> : EventArgs
    {
        public ObservedListElementRemovedEventArgs(T element)
        {
            Element = element;
        }

        public T Element { get; }
    }
}
