/*
 * Contract for models identified by a settable integer Id.
 */
namespace Telerik.WindowsPhone.Tasks
{
    public interface IBaseModel
    {
        int Id { get; set; }
    }
}
