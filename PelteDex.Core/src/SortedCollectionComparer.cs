/*
 * Walks two sequences sorted by the same comparer in a single merge-style pass and reports each
 * item as left-only, right-only or present on both sides. EnumerableIterator primes itself on
 * construction, so the current item and whether one exists can be checked before each advance.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Core
{
    public class SortedCollectionComparer
    {
        /// <summary>
        /// Both inputs must be sorted ascending by comparer, or items get misreported. Equal items
        /// pair off in order: left [1,1] and right [1] give onBoth(1,1) and then onLeftOnly(1) from
        /// the tail loop.
        /// </summary>
        public static void CompareSortedCollections<T>(IEnumerable<T> source, IEnumerable<T> destination, IComparer<T> comparer,
        Action<T> onLeftOnly, Action<T> onRightOnly, Action<T, T> onBoth)
        {
            var left = new EnumerableIterator<T>(source);
            var right = new EnumerableIterator<T>(destination);

            while (left.HasCurrent && right.HasCurrent)
            {
                // Items which sort before the current right item only exist on the left
                while (left.HasCurrent && comparer.Compare(left.Current, right.Current) < 0)
                {
                    onLeftOnly(left.Current);
                    left.MoveNext();
                }

                // Items which sort before the current left item only exist on the right
                while (left.HasCurrent && right.HasCurrent && comparer.Compare(left.Current, right.Current) > 0)
                {
                    onRightOnly(right.Current);
                    right.MoveNext();
                }

                while (left.HasCurrent && right.HasCurrent && comparer.Compare(left.Current, right.Current) == 0)
                {
                    onBoth(left.Current, right.Current);
                    left.MoveNext();
                    right.MoveNext();
                }
            }

            // Once one side runs out, everything remaining on the other side is unmatched, so at
            // most one of these tail loops does anything.
            while (left.HasCurrent)
            {
                onLeftOnly(left.Current);
                left.MoveNext();
            }
            
            while (right.HasCurrent)
            {
                onRightOnly(right.Current);
                right.MoveNext();
            }
        }
    }

    class EnumerableIterator<T>
    {
        readonly IEnumerator<T> enumerator;

        public EnumerableIterator(IEnumerable<T> enumerable)
        {
            this.enumerator = enumerable.GetEnumerator();

            // This first advance makes HasCurrent valid at once; an empty sequence starts with
            // HasCurrent false.
            this.MoveNext();
        }

        public bool HasCurrent { get; private set; }

        public T Current
        {
            // This is meaningful only while HasCurrent is true.
            get { return enumerator.Current; }
        }

        public void MoveNext()
        {
            HasCurrent = enumerator.MoveNext();
        }
    }
}
