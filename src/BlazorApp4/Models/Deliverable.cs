/*
 * A deliverable with a title, an agent number and its diagram task nodes.
 */
namespace BlazorApp4.Models
{
    public class Deliverable
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Agent { get; set; } = 0;
        public List<ProjectTaskNodeModel> Tasks { get; set; }
    }
}
