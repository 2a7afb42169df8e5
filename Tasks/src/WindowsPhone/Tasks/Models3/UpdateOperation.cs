/*
 * Names the kind of change made to an item: create, update or delete.
 */
namespace Telerik.WindowsPhone.Tasks.Models3
{
    public enum UpdateOperation
    {
        Create,
        Update,
        Delete
    }
}
