/*
 * Refit client behind a project wizard. It reads a project's deliverables, CRM order, order lines,
 * child lines, quotes and associations, along with deliverable types, templates, teams, agents and
 * tech-lead availability. Order lines are requested by an order's Guid together with the project
 * id, and child lines by a parent line's Guid. Two POSTs save deliverable changes and create a
 * split order line from prebuilt string bodies. They return Refit's ApiResponse, so failures show
 * as a status rather than an exception.
 */
using BlazorApp4.Models;
using Refit;
using System.Text.Json;
using System.Threading.Tasks;

namespace BlazorApp4.Client;

public interface IProjectWizardInterface
{
    [Get("/GetHaloDeliverables/?ProjectId={ProjectId}")]
    Task<IEnumerable<HaloDeliverable>> GetHaloDeliverables(int ProjectId);
    
    [Get("/GetCRMOrder/?ProjectId={ProjectId}")]
    Task<IEnumerable<Order>> GetCRMOrder(int ProjectId);
    
    [Get("/GetCRMOrderLinesV2/?OrderId={OrderId}&ProjectId={ProjectId}")]
    Task<IEnumerable<OrderLines>> GetCRMOrderLines(Guid OrderId, int ProjectId);
    
    [Get("/GetChildOrderLines/?OrderLineId={OrderLineId}")]
    Task<IEnumerable<OrderLines>> GetChildOrderLines(Guid OrderLineId);

    [Get("/GetCustomerQuotes/?ProjectId={ProjectId}")]
    Task<IEnumerable<Order>> GetCustomerQuotes(int ProjectId);

    [Get("/GetAssociationsForProject/?ProjectId={ProjectId}")]
    Task<IEnumerable<OrderLines>> GetAssociationsForProject(int ProjectId);

    [Get("/GetDeliverableTypes")]
    Task<IEnumerable<DeliverableType>> GetDeliverableTypes();

    [Get("/GetProjectTemplatesV2")]
    Task<IEnumerable<ProjectTemplate>> GetProjectTemplates();

    [Get("/GetProjectTeamMembers/?TeamId={TeamId}")]
    Task<IEnumerable<Agent>> GetProjectTeamMembers(int TeamId);

    [Get("/GetAllTeamMembers")]
    Task<IEnumerable<Agent>> GetAllTeamMembers();

    [Get("/CheckTechLeadAvailability/?AgentId={AgentId}")]
    Task<AgentAvailability> CheckTechLeadAvailability(int AgentId);

    [Get("/GetProjectTeams")]
    Task<IEnumerable<Team>> GetProjectTeams();

    /// <summary>
    /// Returns a list, so one quote number can yield several project ids or none.
    /// </summary>
    [Get("/GetProjectIdForQuoteNumber/?QuoteNumber={QuoteNumber}")]
    Task<IEnumerable<int>> GetProjectIdsForQuoteNumber(string QuoteNumber);
    
    [Post("/SaveProjectDeliverableChangesV3")]
    [Headers("Accept: application/json")]
    Task<ApiResponse<NewDeliverable>> SaveProjectDeliverableChanges([Body]string newDeliverable);

    [Post("/CreateSplitOrderLine")]
    [Headers("Accept: application/json")]
    Task<ApiResponse<string>> CreateSplitOrderLine([Body]string quoteLineToCreate);
}
