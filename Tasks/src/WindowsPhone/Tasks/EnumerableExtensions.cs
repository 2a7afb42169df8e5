using System.Collections;

namespace Telerik.WindowsPhone.Tasks
{
    /// <summary>
    /// Helpers for sequences that are not generic, such as the providers lists.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static int Count(this IEnumerable source)
        {
            int count = 0;
            IEnumerator enumerator = source.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }
    }
}
