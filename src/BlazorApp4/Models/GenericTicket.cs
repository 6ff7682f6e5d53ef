/*
 * Minimal ticket summary with id, title, customer and agent names, plus a container that holds a
 * list of them under data.
 */
using System.Collections.Generic;

namespace BlazorApp4.Models;

public class GenericTicket
{
    public int TicketId { get; set; }
    public string Title { get; set; }
    public string Customer { get; set; }
    public string Agent { get; set; }
}

public class GenericTicketContainer
{
    public List<GenericTicket> data { get; set; }
}
