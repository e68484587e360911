// Stand-in for the DevExpress data extensions (assembly DevExpress.Data, namespace
// DevExpress.Data.Extensions), which are not served: the list look-up by position that the
// quality-check routes of 015 call.
using System.Collections.Generic;

namespace DevExpress.Data.Extensions
{
    public static class ListExtensions
    {
        /// <summary>The item at the index, or false (and the default) when the index is outside the list.</summary>
        public static bool TryGetValue<T>(this IList<T> list, int index, out T value)
        {
            bool found = list != null && index >= 0 && index < list.Count;
            value = found ? list[index] : default(T);
            return found;
        }
    }
}
