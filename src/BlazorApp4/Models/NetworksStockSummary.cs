/*
 * Summarises one stock product's available and requested counts, and exposes its comma-separated
 * grouping text as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BlazorApp4.Models;

public class NetworksStockSummary
{
    public Guid StockProductId { get; set; }
    public string StockProductName { get; set; }
    public int AvailableStockCount { get; set; }
    public int? RequestedStockCount { get; set; }
    public string? NetworksStockGrouping { get; set; }
    public List<string> NetworksStockGroups
    {
        // Builds a new list on each read by splitting on commas without trimming: "a, b" yields
        // "a" and " b", and "a,,b" keeps an empty middle entry. Null or blank text gives an empty
        // list.
        get {
            if (!string.IsNullOrWhiteSpace(NetworksStockGrouping)) {
                return NetworksStockGrouping.Split(',')?.ToList();
            }

            return new();
        }
    }
}
