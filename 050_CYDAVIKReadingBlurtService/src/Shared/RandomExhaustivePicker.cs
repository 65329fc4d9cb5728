using System;
using System.Collections.Generic;
using System.Linq;

namespace CYDAVIK.Reading.BlurtService.Shared
{
    /// <summary>
    /// Hands out every pickable value of the enum (IsPickable) once, in random order, before
    /// any value repeats. The list is refilled and reshuffled when it runs out or on Reset.
    /// </summary>
    public abstract class RandomExhaustivePicker<T> where T : Enum
    {
        #region Private Fields

        private readonly List<T> _remaining = new List<T>();

        #endregion

        #region Properties

        /// <summary>
        /// The placeholder value that asks for a random pick and is never picked itself.
        /// </summary>
        protected abstract T GetRandomElement { get; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Every value but the random placeholder.
        /// </summary>
        protected virtual bool IsPickable(T value)
        {
            return !value.Equals(GetRandomElement);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A concrete value is given back as it is; the placeholder gets the next value of the list.
        /// </summary>
        public T Resolve(T element)
        {
            if (!element.Equals(GetRandomElement))
            {
                return element;
            }

            if (_remaining.Count == 0)
            {
                Reset();
            }

            var picked = _remaining[0];
            _remaining.RemoveAt(0);
            return picked;
        }

        public void Reset()
        {
            _remaining.Clear();
            _remaining.AddRange(Enum.GetValues(typeof(T)).Cast<T>()
                .Where(IsPickable)
                .OrderBy(_ => UnityEngine.Random.value));
        }

        #endregion
    }
}
