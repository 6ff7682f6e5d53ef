using BlazorApp4.Models;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface IProjectWizardInterface
    {

        [Get("/api/ProjectWizard/halo/project/deliverables/{ProjectId}")]
        Task<IEnumerable<HaloDeliverable>> GetHaloDeliverables(int ProjectId);

        [Get("/api/ProjectWizard/crm/project/orders/{ProjectId}")]
        Task<IEnumerable<Order>> GetCRMOrder(int ProjectId);

        /// <summary>
        /// Needs both the CRM order Guid and the integer project id.
        /// </summary>
        [Get("/api/ProjectWizard/crm/project/order/{OrderId}/orderlines/{ProjectId}")]
        Task<IEnumerable<OrderLines>> GetCRMOrderLines(Guid OrderId, int ProjectId);

        [Get("/api/ProjectWizard/crm/order/{OrderLineId}/childorderlines")]
        Task<IEnumerable<OrderLines>> GetChildOrderLines(Guid OrderLineId);

        [Get("/api/ProjectWizard/crm/customer/quotes/{ProjectId}/all")]
        Task<IEnumerable<Order>> GetCustomerQuotes(int ProjectId);

        [Get("/api/ProjectWizard/helper/association/orderlines/{ProjectId}/all")]
        Task<IEnumerable<OrderLines>> GetAssociationsForProject(int ProjectId);

        [Get("/api/ProjectWizard/halo/deliverabletypes")]
        Task<IEnumerable<DeliverableType>> GetDeliverableTypes();

        [Get("/api/ProjectWizard/halo/projecttemplates")]
        Task<IEnumerable<ProjectTemplate>> GetProjectTemplates();

        [Get("/api/ProjectWizard/halo/team/projectteammembers/{TeamId}")]
        Task<IEnumerable<Agent>> GetProjectTeamMembers(int TeamId);

        [Get("/api/ProjectWizard/halo/team/teammembers/all")]
        Task<IEnumerable<Agent>> GetAllTeamMembers();

        [Get("/api/ProjectWizard/halo/agent/{AgentId}/available/techlead")]
        Task<AgentAvailability> CheckTechLeadAvailability(int AgentId);

        [Get("/api/ProjectWizard/halo/projectteams")]
        Task<IEnumerable<Team>> GetProjectTeams();

        /// <summary>
        /// One quote number can map to several projects, so a sequence of ids comes back.
        /// </summary>
        [Get("/api/ProjectWizard/halo/project/{QuoteNumber}")]
        Task<IEnumerable<int>> GetProjectIdsForQuoteNumber(string QuoteNumber);

        /// <summary>
        /// The body is a pre-serialized string, and the wrapper reports failure without throwing.
        /// </summary>
        [Put("/api/ProjectWizard/halo/deliverables")]
        Task<ApiResponse<NewDeliverable>> SaveProjectDeliverableChanges([AliasAs("data")] string newDeliverable);

        /// <summary>
        /// Sits under the CPQ route although it is declared on this client. The quote line is
        /// passed as a serialized string.
        /// </summary>
        [Post("/api/CPQ/create/derived/orderline")]
        Task<ApiResponse<string>> CreateSplitOrderLine([AliasAs("data")]string quoteLineToCreate);
    }
}
