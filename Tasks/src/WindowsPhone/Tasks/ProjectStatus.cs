/*
 * Pairs a localized status name with its numeric status id.
 */
namespace Telerik.WindowsPhone.Tasks
{
    public class ProjectStatus
    {
        public string Name { get; set; }

        public int Id { get; set; }
    }
}
