/*
 * Describes one sort option as a display name paired with the property to sort on.
 */
namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class SortingItem
    {
        public string DisplayName { get; set; }
        public string SortProperty { get; set; }

        /// <summary>
        /// Two items with null or empty SortProperty are equal, as are items with the same
        /// SortProperty text. Otherwise the base comparison is used.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SortingItem)
            {
                SortingItem item = obj as SortingItem;
                if (string.IsNullOrEmpty(item.SortProperty) && string.IsNullOrEmpty(this.SortProperty))
                    return true;
                if (item.SortProperty != null && item.SortProperty.Equals(this.SortProperty))
                    return true;
            }
            return base.Equals(obj);
        }
    }
}
