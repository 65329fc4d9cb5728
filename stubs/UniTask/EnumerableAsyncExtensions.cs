// Stand-in for UniTask (Cysharp.Threading.Tasks): Select over a plain sequence into UniTasks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cysharp.Threading.Tasks
{
    public static class EnumerableAsyncExtensions
    {
        public static IEnumerable<UniTask> Select<T>(this IEnumerable<T> source, Func<T, UniTask> selector)
        {
            return Enumerable.Select(source, selector);
        }

        public static IEnumerable<UniTask<TR>> Select<T, TR>(this IEnumerable<T> source, Func<T, UniTask<TR>> selector)
        {
            return Enumerable.Select(source, selector);
        }
    }
}
