/*
 * Points to an existing ticket by id, with optional name and agent details.
 */
namespace BlazorApp4.Models;

public class ExistingProjectTicketReference
{
    public int TicketId { get; set; }
    public string? Name { get; set; }
    public string? AgentName { get; set; }
    public int? AgentId { get; set; }
}
