
/*
 * Holds a project's Name and Id as plain settable properties, without change notification.
 */
namespace Telerik.WindowsPhone.Tasks.Models3
{
    public class DummyProjectViewModel
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }
}
