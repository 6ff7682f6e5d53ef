using BlazorApp4.Models;
using Refit;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface IProjectStatusInterface
    {

        [Get("/api/ProjectStatus/GetChangeStatusData/{TicketId}")]
        Task<ProjectStatusDataContainer> GetChangeStatusData(int TicketId);

        /// <summary>
        /// Message travels in the URL path, so Refit escapes it and its length is bounded by URL
        /// limits. The reply is read as an untyped object.
        /// </summary>
        [Get("/api/ProjectStatus/ChangeStatus/{TicketId}/{NewStatus}/{Message}")]
        Task<object> ChangeStatus(int TicketId, int NewStatus, string Message);

        [Get("/api/ProjectStatus/GetOpenProjects")]
        Task<GenericTicketContainer> GetOpenProjects();

        [Get("/api/ProjectStatus/GetStatuses")]
        Task<StatusContainer> GetStatuses();

        [Get("/api/ProjectStatus/RequestUpdate/{TicketId}/{AgentId}/{AgentName}/{ticketType}/{CustomMessage}")]
        Task<object> RequestUpdate(int TicketId, int AgentId, string AgentName, string ticketType, string CustomMessage);
    }
}
