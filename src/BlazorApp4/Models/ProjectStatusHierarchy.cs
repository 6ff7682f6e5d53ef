/*
 * A tree of project, deliverable and task status nodes, built from flat wizard rows, that tracks
 * whether each node's status has changed. ConvertToHierarchy groups the rows by project and then
 * by deliverable, and returns the root for the first project only. Status records its first
 * assigned value as InitialStatus, so StatusHasChanged compares later edits with that value.
 */
namespace BlazorApp4.Models
{
    public class ProjectStatusHierarchy
    {
        /// <summary>
        /// -1 marks "not yet set". A negative first assignment leaves _initialStatus unset, so the
        /// next assignment is taken as the initial status.
        /// </summary>
        private int _status = -1;
        private int _initialStatus = -1;

        public int TicketId { get; set; }
        public int Status 
        { 
            get { 
                return _status;
            }
            set
            {
                if(_initialStatus < 0)
                {
                    _initialStatus = value;
                }
                _status = value;
            }
        }
        public int InitialStatus { get { return _initialStatus; } }
        /// <summary>
        /// Before any assignment both values are -1, so this is false.
        /// </summary>
        public bool StatusHasChanged { get { return Status != InitialStatus; } }
        public List<ProjectStatusHierarchy> Children { get; set; } = new List<ProjectStatusHierarchy>();
        public string Name { get; set; }
        public string? InvalidReason { get; set; }
        public bool UpdateRequested { get; set; } = false;
        public bool IsValid { get { return string.IsNullOrWhiteSpace(InvalidReason); } }

        public int? AgentId { get; set; }
        public string? Agent { get; set; }
        public string AgentInitials { 
            get 
            {
                // Takes the first character of each space-separated word: "Service Desk Team"
                // gives "SDT". "Unassigned", null or blank gives "?".
                if(Agent != "Unassigned" && !string.IsNullOrWhiteSpace(Agent))
                {
                    return String.Join("", Agent.Split(' ').Select(p => p[0]));
                }
                return "?"; 
            }
        }

        public int? DeliverableNotInvoicedCount { get; set; }
        public decimal? DeliverableNotInvoicedSell { get; set; }

        /// <summary>
        /// GroupBy keeps first-appearance order, and the return inside the loop ends after the
        /// first project, so rows for other projects are ignored. Empty input returns null. Root
        /// fields come from the group's first row.
        /// </summary>
        public static ProjectStatusHierarchy? ConvertToHierarchy(List<ProjectStatusWizard> input)
        {
            var projectGroups = input.GroupBy(p => p.ProjectId);
            foreach (var projectGroup in projectGroups)
            {
                var deliverableGroups = projectGroup.GroupBy(p => p.DeliverableId);
                var root = new ProjectStatusHierarchy
                {
                    Name = projectGroup.First().ProjectName,
                    TicketId = projectGroup.First().ProjectId,
                    Status = projectGroup.First().ProjectStatus,
                    Agent = projectGroup.First().ProjectAgent,
                    AgentId = projectGroup.First().ProjectAgentId
                };
                foreach (var group in deliverableGroups)
                {
                    // Rows with no DeliverableId are skipped, and rows with no TaskId below them
                    // are skipped the same way.
                    if (group.Key.HasValue)
                    {
                        // This expects DeliverableStatus to be set whenever DeliverableId is;
                        // otherwise .Value throws InvalidOperationException.
                        var deliverable = new ProjectStatusHierarchy
                        {
                            Name = group.First().DeliverableName,
                            TicketId = group.First().DeliverableId.Value,
                            Status = group.First().DeliverableStatus.Value,
                            Agent = group.First().DeliverableAgent,
                            AgentId = group.First().DeliverableAgentId,
                            DeliverableNotInvoicedCount = group.First().DeliverableNotInvoicedCount,
                            DeliverableNotInvoicedSell = group.First().DeliverableNotInvoicedSell
                        };

                        foreach (var task in group)
                        {
                            if (task.TaskId.HasValue)
                            {
                                var newTask = new ProjectStatusHierarchy
                                {
                                    Name = task.TaskName,
                                    TicketId = task.TaskId.Value,
                                    Status = task.TaskStatus.Value,
                                    Agent = task.TaskAgent,
                                    AgentId = task.TaskAgentId,
                                };
                                deliverable.Children.Add(newTask);
                            }
                        }

                        root.Children.Add(deliverable);
                    }
                }

                return root;

            }



            return null;
        }


    }
}
