using BlazorApp4.Models.TeamsChat;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    /// <summary>
    /// Chat actions return plain strings. Only the status and possibility checks return typed
    /// results.
    /// </summary>
    public interface ITeamsChatClient
    {
        /// <summary>
        /// Get the current status of all Teams chats linked to a ticket
        /// </summary>
        /// <param name="TicketId">The CRM ticket Id to retrieve chats for</param>
        /// <returns>List of TeamsChatStatus</returns>
        [Get("/api/Teams/Chat/GetChatStatus/{TicketId}/{LoggedInAgentId}")]
        Task<List<TeamsChatStatus>> GetTeamsChatStatus(int TicketId,int LoggedInAgentId);

        /// <summary>
        /// Each call carries both the target agent and the signed-in agent's id. They share a type,
        /// so swapping them still compiles.
        /// </summary>
        [Post("/api/Teams/Chat/AddAgent/{TicketId}/{ChatId}/{AgentId}/{LoggedInAgentId}")]
        Task<string> AddAgent(int TicketId, string ChatId, int AgentId, int LoggedInAgentId);


        [Post("/api/Teams/Chat/EndChat/{TicketId}/{ChatId}/{AgentId}/{LoggedInAgentId}")]
        Task<string> EndChat(int TicketId, string ChatId, int AgentId, int LoggedInAgentId);


        /// <summary>
        /// All seven values, including the tenant and user ids, go into the path in this order. The
        /// bool is written as true or false.
        /// </summary>
        [Post("/api/Teams/Chat/CreateChat/{TicketId}/{AgentId}/{Template}/{InviteAgent}/{LoggedInAgentId}/{AzureTenantId}/{AzureUserId}")]
        Task<string> CreateChat(int TicketId, int AgentId, string Template, bool InviteAgent, int LoggedInAgentId, string AzureTenantId, string AzureUserId);

        [Put("/api/Teams/Chat/{TicketId}/${ChatId}/AISummary/{LoggedInAgentId}")]
        Task<string> GenerateAISummary(int TicketId, string ChatId, int LoggedInAgentId);

        [Post("/api/Teams/Chat/{TicketId}/${ChatId}/AISummary/{LoggedInAgentId}")]
        Task<string> PostAISummary(int TicketId, string summary, int LoggedInAgentId);

        /// <summary>
        /// Determine if an external chat can be possible for this end user to this ticket
        /// </summary>
        /// <param name="TicketId">The CRM ticket Id to retrieve chats for</param>
        /// <param name="EndUserId">The EndUser to validate to a ticket</param>
        /// <returns>TeamsChatIsChatPossible</returns>
        [Get("/api/Teams/Chat/IsExternalChatPossible/{TicketId}/{EndUserId}/{LoggedInAgentId}")]
        Task<TeamsChatIsChatPossible> IsExternalChatPossible(int TicketId, int EndUserId, int LoggedInAgentId);
    }
}
