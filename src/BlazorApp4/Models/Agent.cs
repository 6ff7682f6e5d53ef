/*
 * Plain data holder for an agent whose id, name and default team are all optional.
 */
namespace BlazorApp4.Models;

public class Agent
{
    public int? Id { get; set; }
    public string? Name { get; set; }
    public string? DefaultTeam { get; set;}
}
