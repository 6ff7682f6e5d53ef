/*
 * A diagram node for a project task, adding task details to the Blazor.Diagrams NodeModel it
 * derives from. The sequence is kept as text, and TaskSequenceInt gives its integer value, or null
 * when it doesn't parse. DaysDuration counts the whole days between StartDate and EndDate. Both
 * dates default to DateTime.MinValue, which gives 0 days.
 */
using Blazor.Diagrams.Core.Geometry;
using Blazor.Diagrams.Core.Models;

namespace BlazorApp4.Models
{
    public class ProjectTaskNodeModel : NodeModel
    {
        public ProjectTaskNodeModel(Point? position = null) : base(position)
        {
        }

        public int? TaskId { get; set; }
        public string? TaskTitle { get; set; }
        public string? TaskSequence { get; set; }
        public int? TaskSequenceInt {
            get {
                int sequence = 0;
                if (int.TryParse(TaskSequence, out sequence))
                {
                    return sequence;
                }
                else
                {
                    return null;
                }
            }
        }
        public int AgentId { get; set; }
        public int StatusId { get; set; }
        public string AgentImage { get; set; } = "https://www.w3schools.com/howto/img_avatar.png";
        public DateTime StartDate { get; set; } = new DateTime();
        public DateTime EndDate { get; set; } = new DateTime();
        public int DaysDuration {
            get {
                return (EndDate - StartDate).Days;
            }
        }
    }
}
