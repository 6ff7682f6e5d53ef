/*
 * Refit client for project status that loads change-status data, open projects and statuses,
 * changes a ticket's status and requests an update.
 */
using BlazorApp4.Models;
using Refit;

namespace BlazorApp4.Client
{
    public interface IProjectStatusInterface
    {
        [Post("/Project/ChangeStatusWizard")]
        Task<ProjectStatusDataContainer> GetChangeStatusData(int TicketId);

        [Post("/Project/ProjectStatus/ChangeStatus")]
        Task<object> ChangeStatus(int TicketId, int NewStatus, string Message);

        [Get("/Project/ProjectStatus/GetOpenProjects")]
        Task<GenericTicketContainer> GetOpenProjects();
       
        [Get("/Project/ProjectStatus/GetStatuses")]
        Task<StatusContainer> GetStatuses();

        /// <summary>
        /// No argument is in the route, so all go as query values, and CustomMessage may be left
        /// out by callers.
        /// </summary>
        [Post("/Project/ProjectStatus/RequestUpdate")]
        Task<object> RequestUpdate(int TicketId, int AgentId, string AgentName, string ticketType, string CustomMessage = "");
    }
}
