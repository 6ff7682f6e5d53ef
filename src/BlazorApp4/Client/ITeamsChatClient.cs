/*
 * Refit client for a ticket's Teams chats that covers chat status, adding an agent, ending and
 * creating chats, and AI summaries that can be posted to the ticket. Every call passes
 * LoggedInAgentId alongside the ticket id.
 */
using BlazorApp4.Models.TeamsChat;
using Refit;

namespace BlazorApp4.Client;

public interface ITeamsChatClient
{
    [Post("/TeamsChat/GetTeamsChatStatus")]
    Task<List<TeamsChatStatus>> GetTeamsChatStatus(int TicketId, int LoggedInAgentId);

    [Post("/TeamsChat/AddAgent")]
    Task<string> AddAgent(int TicketId, string ChatId, int AgentId, int LoggedInAgentId);

    [Post("/TeamsChat/EndChat")]
    Task<string> EndChat(int TicketId, string ChatId, int AgentId, int LoggedInAgentId);

    [Post("/TeamsChat/CreateChat")]
    Task<string> CreateChat(int TicketId, int AgentId, string Template, bool InviteAgent, int LoggedInAgentId, string AzureTenantId, string AzureUserId);

    [Post("/TeamsChat/GenerateAISummary")]
    Task<string> GenerateAISummary(int TicketId, string ChatId, int LoggedInAgentId);

    /// <summary>
    /// Only the summary text goes in the body; the ids are sent as query values.
    /// </summary>
    [Post("/TeamsChat/PostAISummaryToTicket")]
    Task<string> PostAISummary(int TicketId, [Body]string summary, int LoggedInAgentId);

    [Post("/TeamsChat/IsExternalChatPossible")]
    Task<TeamsChatIsChatPossible> IsExternalChatPossible(int TicketId, int EndUserId, int LoggedInAgentId);
}
