/*
 * Optional id and name pair; here the id is a string, not an int.
 */
namespace BlazorApp4.Models;

public class DeliverableType
{
    public string? Id { get; set; }
    public string? Name { get; set; }
}
