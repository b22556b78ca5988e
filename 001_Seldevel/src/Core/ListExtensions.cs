using System.Collections.Generic;

namespace Core
{
    public static class ListExtensions
    {
        /// <summary>The items from the last to the first.</summary>
        public static IEnumerable<T> Backwards<T>(IList<T> list)
        {
            for (int index = list.Count - 1; index >= 0; index--)
                yield return list[index];
        }
    }
}
