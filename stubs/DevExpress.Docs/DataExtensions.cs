// Stand-in for DevExpress.Data.Extensions (not served): the list look-up by position that
// knowledgeMANAGER's quality-check controller calls.
using System.Collections.Generic;

namespace DevExpress.Data.Extensions
{
    public static class ListExtensions
    {
        /// <summary>The item at <paramref name="index"/>, when the list has one there.</summary>
        public static bool TryGetValue<T>(this IList<T> list, int index, out T value)
        {
            if (list != null && index >= 0 && index < list.Count) {
                value = list[index];
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
