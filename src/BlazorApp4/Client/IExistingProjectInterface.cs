using BlazorApp4.Models;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface IExistingProjectInterface
    {

        [Get("/api/ExistingProject/halo/open/{TicketId}")]
        Task<List<ExistingProjectTicketReference>> GetExistingOpenProjects(int TicketId);

        /// <summary>
        /// Uses the orderlines route rather than ExistingProject, and reads the reply as an untyped
        /// object.
        /// </summary>
        [Get("/api/orderlines/NotifyPM/{TicketId}/{AgentId}/{AgentName}/{OrderNumber}")]
        Task<object> NotifyPM(int TicketId, int AgentId, string AgentName, string OrderNumber);
    }
}
