/*
 * A project with its title, agent number and list of deliverables.
 */
namespace BlazorApp4.Models
{
    public class ProjectTree
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Agent { get; set; }
        public List<Deliverable> Deliverables { get; set; }
    }
}
