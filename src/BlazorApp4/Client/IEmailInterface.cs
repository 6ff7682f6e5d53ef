using BlazorApp4.Models;
using Refit;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface IEmailInterface
    {

        /// <summary>
        /// fullMessage is a path segment, so it reaches the server as the text true or false.
        /// </summary>
        [Get("/api/Email/GetEmails/{TicketId}/{fullMessage}")]
        Task<EmailContainer> GetEmails(int TicketId, bool fullMessage);

        [Get("/api/Email/GetAIResponse/{TicketId}/{ActionNumber}")]
        Task<EmailAIResponse> GetAIResponse(int TicketId, int ActionNumber);

    }
}
