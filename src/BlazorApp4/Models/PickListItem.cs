/*
 * Pairs a requested quantity with an optional stock summary item.
 */
namespace BlazorApp4.Models;

public class PickListItem
{
    public int RequestedQuantity { get; set; }
    public NetworksStockSummary? Item { get; set; }
}
