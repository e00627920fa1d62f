using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Extensions;

public static class CEnumerableExtensions
{
    /// <summary>
    /// Flattens the lists in argument order. Enumeration is deferred, so later changes to the lists
    /// still show up.
    /// </summary>
    public static IEnumerable<T> Concatenate<T>(params IEnumerable<T>[] lists)
    {
        return lists.SelectMany(x => x);
    }

    public static int IndexOf<T>(this IEnumerable<T> obj, T value)
    {
        return obj.IndexOf(value, null);
    }

    public static int IndexOf<T>(this IEnumerable<T> obj, T value, IEqualityComparer<T> comparer)
    {
        comparer ??= EqualityComparer<T>.Default;
        // Pairs each element with its position. Duplicates give the first index, and no match
        // gives -1.
        var found = obj.Select((a, i) => new { a, i }).FirstOrDefault(x => comparer.Equals(x.a, value));
        if (found != null)
        {
            return found.i;
        }

        return -1;
    }

    /// <summary>
    /// Yields elements while the caller may reorder the source. If the last yielded element has
    /// moved, it resumes after the element's new position.
    /// </summary>
    public static IEnumerable<T> LoopMutable<T>(this IEnumerable<T> obj, IEqualityComparer<T> comparer = null)
    {
        if (obj.Count() == 0)
        {
            yield break;
        }

        comparer ??= EqualityComparer<T>.Default;
        var idx = 0;
        var lastElement = obj.ElementAt(0);
        // Count and ElementAt are re-evaluated on every step, so each step walks non-list sources
        // again.
        while (idx < obj.Count())
        {
            if (idx > 0) // if not first iteration
            {
                if (!comparer.Equals(lastElement, obj.ElementAt(idx - 1)))
                {
                    // if the element is not equal to the last element, then it has been moved some where
                    var newIndex = obj.IndexOf(lastElement, comparer);
                    if (newIndex + 1 == obj.Count())
                    {
                        // it has been moved to the end and therefore there are no more elements to process, because
                        // we have just seen the last element
                        break;
                    }

                    if (newIndex != -1)
                    {
                        idx = newIndex + 1;
                    }
                }
            }

            var currentElement = obj.ElementAt(idx);
            lastElement = currentElement;
            yield return currentElement;
            idx++;
        }
    }
}
