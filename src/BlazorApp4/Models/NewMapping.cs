/*
 * Request data for adding a mapping for a customer, optionally tied to a site, with a list of
 * key/value CreationParams.
 */
using System.Collections.Generic;

namespace BlazorApp4.Models;

public class NewMapping
{
    public int CustomerId { get; set; }
    public int? SiteId { get; set; }
    public int AssetType { get; set; }
    public string Value { get; set; } = "";
    public bool RequiresCreation { get; set; }
    /// <summary>
    /// No initializer, so this is null until assigned.
    /// </summary>
    public List<CreationParams> CreationParams { get; set; }

}

public class CreationParams
{
    public string Key { get; set; } = "";
    public string Value { get; set; } = "";
}
