// Stand-in for the DevExpress MVVM/XAML surface used by the parts: collection helpers.
using System.Collections.Generic;

namespace DevExpress.Xpf.CodeView
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, so an observable collection reports each addition.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
