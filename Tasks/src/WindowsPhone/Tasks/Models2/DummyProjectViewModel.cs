
/*
 * Plain data holder pairing a project name with its numeric Id.
 */
namespace Telerik.WindowsPhone.Tasks.Models2
{
    public class DummyProjectViewModel
    {
        public string Name { get; set; }

        public int Id { get; set; }
    }
}
