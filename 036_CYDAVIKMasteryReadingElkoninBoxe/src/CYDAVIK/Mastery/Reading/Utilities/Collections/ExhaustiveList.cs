using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Utilities.Collections
{
    /// <summary>
    /// Hands out the items in random order, each once, before any item comes again.
    /// </summary>
    internal class ExhaustiveList<T>
    {
        private readonly IList<T> _items;
        private readonly bool _avoidRepeatAcrossRounds;
        private readonly List<T> _remaining = new List<T>();
        private bool _hasLast;
        private T _last;

        /// <param name="avoidRepeatAcrossRounds">When true, the first item of a new round is never
        /// the last item of the round before (if there is more than one item).</param>
        public ExhaustiveList(IList<T> items, bool avoidRepeatAcrossRounds)
        {
            _items = items;
            _avoidRepeatAcrossRounds = avoidRepeatAcrossRounds;
        }

        public T GetRandom()
        {
            if (_remaining.Count == 0)
            {
                _remaining.AddRange(_items);
            }

            int index = UnityEngine.Random.Range(0, _remaining.Count);
            if (_avoidRepeatAcrossRounds && _hasLast && _remaining.Count == _items.Count && _remaining.Count > 1
                && EqualityComparer<T>.Default.Equals(_remaining[index], _last))
            {
                index = (index + 1) % _remaining.Count;
            }

            _last = _remaining[index];
            _hasLast = true;
            _remaining.RemoveAt(index);
            return _last;
        }
    }
}
