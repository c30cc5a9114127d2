using System;
using System.Collections.Generic;

namespace ZALTELIO.Player.Extensions
{
    public static class IListExtension
    {
        /// <summary>
        /// Returns the item after the given one; after the last item the first one is returned.
        /// </summary>
        public static T NextOf<T>(this IList<T> list, T item)
        {
            // An item not in the list gives the first element; an empty list throws.
            return list[list.IndexOf(item) + 1 == list.Count
              ? 0
              : list.IndexOf(item) + 1];
        }
    }
}
