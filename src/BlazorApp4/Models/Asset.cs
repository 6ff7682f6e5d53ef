/*
 * Holds one asset record; its string properties start empty rather than null, so a new instance
 * can be read without null checks.
 */
using System;

namespace BlazorApp4.Models;

public class Asset
{
    /// <summary>
    /// A new asset starts with Id 1, not 0.
    /// </summary>
    public int Id { get; set; } = 1;
    public int AssetType { get; set; }
    public string Name { get; set; } = "";
    public string KeyField1 { get; set; } = "";
    public string KeyField2 { get; set; } = "";
    public string KeyField3 { get; set; } = "";
    public string AccountKey { get; set; } = "";
    public int SiteId { get; set; }
    public DateTime LastUpdated { get; set; }
    public string URL { get; set; } = "";
    public int MappingType { get; set; }
}
