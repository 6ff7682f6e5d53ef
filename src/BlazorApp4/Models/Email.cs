namespace BlazorApp4.Models;

/// <summary>
/// One email on a ticket; AIOutput holds the drafted reply, if any.
/// </summary>
public class Email
{
    public int HaloTicketId { get; set; }
    public int ActionNumber { get; set; }
    public string Subject { get; set; }
    public DateTime Date { get; set; }
    public string From { get; set; }
    public string To { get; set; }
    public string BodyPreview { get; set; }
    public string Body { get; set; }
    public string AIOutput { get; set; }
}
