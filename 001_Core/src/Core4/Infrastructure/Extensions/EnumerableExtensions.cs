/*
 * Splits a sequence lazily into consecutive chunks of the given size. The last chunk may be
 * shorter, and an empty sequence yields nothing.
 */
using System.Collections.Generic;

namespace STAmina.Core4.Infrastructure.Extensions
{
  public static class EnumerableExtensions
    {

        public static IEnumerable<IEnumerable<T>> Partition<T> ( this IEnumerable<T> sequence , int size )
        {
            List<T> partition = new List<T>(size);
            foreach ( T element in sequence )
            {
                partition.Add(element);
                if ( partition.Count == size )
                {
                    yield return partition;
                    // Each chunk gets a new list, so chunks already yielded are never changed.
                    // Example: five items with size 2 give [1,2], [3,4], [5].
                    partition = new List<T>(size);
                }
            }

            if ( partition.Count > 0 )
            {
                yield return partition;
            }
        }
    }
}
