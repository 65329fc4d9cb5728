/*
 * Extension forms of Sequence and All, so a collection can start them directly. Each call builds a
 * fresh Promise and hands the collection to that instance's method.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    /// <summary>
    /// list.Sequence() and list.All() for collections of steps and promises.
    /// </summary>
    public static class PromiseCollectionExtensions
    {
        public static IPromise Sequence(this IEnumerable<Func<IPromise>> steps)
        {
            return new Promise().Sequence(steps);
        }

        public static IPromise All(this IEnumerable<IPromise> promises)
        {
            return new Promise().All(promises);
        }
    }
}
