/*
 * One mapping record linking an asset type and site to a named value, with a RequiresCreation
 * flag.
 */
namespace BlazorApp4.Models;

public class Mapping
{
    public int Id { get; set; }
    public int AssetType { get; set; }
    public int SiteId { get; set; }
    public string MappingName { get; set; } = "";
    public string MappingValue { get; set; } = "";
    public bool RequiresCreation { get; set; }
}
