// Stand-in for the maker's configuration helpers: a hash over a sequence of values, order included.
using System.Collections.Generic;

namespace Jalmenex.CommonConfiguration.Extensions
{
    public static class CollectionExtensions
    {
        public static int CalculateCollectionHash(this IEnumerable<int> values)
        {
            unchecked
            {
                var hash = 17;
                foreach (var value in values)
                {
                    hash = hash * 31 + value;
                }

                return hash;
            }
        }
    }
}
