/*
 * Request data for moving a ticket of a given type to a new status, with an optional note.
 */
namespace BlazorApp4.Models;

public class ChangeStatusRequest
{
    public int TicketId { get; set; }
    public string TicketType { get; set; }
    public int NewStatus { get; set; }
    public string? ChangeNote { get; set; }
}
