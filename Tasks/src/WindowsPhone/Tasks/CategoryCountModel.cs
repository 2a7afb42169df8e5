/*
 * Pairs a task category with its task count, and orders list box items holding such pairs by
 * count, highest first; equal counts compare as equal.
 */
using System.Collections.Generic;
using Telerik.WindowsPhone.Tasks.Models3;
using System.Windows.Controls;

namespace Telerik.WindowsPhone.Tasks
{
    public class CategoryCountModel
    {
        public TaskCategory Category { get; set; }
        public int TaskCount { get; set; }
    }

    public class CategoryTaskCountComparer : IComparer<ListBoxItem>
    {
        public int Compare(ListBoxItem x, ListBoxItem y)
        {
            CategoryCountModel modelX = x.Content as CategoryCountModel;
            CategoryCountModel modelY = y.Content as CategoryCountModel;

            // The signs are reversed to sort in descending order: counts 5 and 2 return -1, so 5
            // comes first.
            if (modelX.TaskCount > modelY.TaskCount)
            {
                return -1;
            }
            else if (modelX.TaskCount < modelY.TaskCount)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }
}
