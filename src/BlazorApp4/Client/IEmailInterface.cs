/*
 * Refit client for a ticket's emails and an AI reply to one of its actions.
 */
using BlazorApp4.Models;
using Refit;

namespace BlazorApp4.Client
{
    public interface IEmailInterface
    {
        /// <summary>
        /// fullMessage is not in the route, so it is appended to the query.
        /// </summary>
        [Get("/GetHaloEmails/?TicketId={TicketId}")]
        Task<EmailContainer> GetEmails(int TicketId, bool fullMessage = false);

        [Post("/GetHaloEmailAIResponse/")]
        Task<EmailAIResponse> GetAIResponse(int TicketId, int ActionNumber);


    }
}
