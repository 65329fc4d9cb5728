/*
 * Static helpers over the promise library. They give a resolved typed promise, plus params and
 * enumerable overloads of Sequence and All, each starting from a new Promise just like
 * PromiseCollectionExtensions.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    /// Runs groups of promises: Sequence one step after the other, All side by side.
    /// </summary>
    public static class PromiseUtilities
    {
        public static IPromise<T> Resolved<T>(T value)
        {
            return Promise<T>.Resolved(value);
        }

        /// <summary>
        /// The steps are factories, so no step's promise exists until that step's delegate is
        /// invoked.
        /// </summary>
        public static IPromise Sequence(params Func<IPromise>[] steps)
        {
            return new Promise().Sequence(steps);
        }

        public static IPromise Sequence(IEnumerable<Func<IPromise>> steps)
        {
            return new Promise().Sequence(steps);
        }

        public static IPromise All(params IPromise[] promises)
        {
            return new Promise().All(promises);
        }

        public static IPromise All(IEnumerable<IPromise> promises)
        {
            return new Promise().All(promises);
        }
    }
}
