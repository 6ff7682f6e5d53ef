using BlazorApp4.Models;
using Refit;

namespace BlazorApp4.Client
{
    /// <summary>
    /// Project lookup and notification webhooks.
    /// </summary>
    public interface IExistingProjectInterface
    {
        
        [Post("/Projects/GetExistingOpenProjects")]
        Task<List<ExistingProjectTicketReference>> GetExistingOpenProjects(int TicketId);

        /// <summary>
        /// Parameters not in the route are sent by Refit as query values; a null AgentId is left out.
        /// </summary>
        [Post("/Project/NotifyPM")]
        Task<object> NotifyPM(int TicketId, int? AgentId, string AgentName, string OrderNumber);

    }
}
