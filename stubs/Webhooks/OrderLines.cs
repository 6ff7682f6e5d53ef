// Stand-in for the outside workflow server: the order line status, customer site, networks stock and pick
// list webhooks.
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static void MapOrderLines(RouteGroupBuilder hooks, JsonObject data)
    {
        var group = hooks.MapGroup("/Projects");
        group.MapGet("/OrderLineStatus", (HttpRequest r) => Rows(Where(data, "ProjectLines", "ProjectId", Query(r, "Id"))));
        group.MapGet("/GetCustomerSites", (HttpRequest r) => Rows(Where(data, "CustomerSites", "ProjectId", Query(r, "ProjectId"))));

        // Sets one field of each line sent, unless a line's quote is not won or it has that value already.
        async Task<IResult> SetLines(HttpRequest r, string field, string value, params string[] kept)
        {
            var lines = (await Body(r)).AsArray()
                .Select(sent => (sent, row: Where(data, "ProjectLines", "Id", sent["Id"].ToString()).FirstOrDefault())).ToList();
            if (lines.Any(l => l.row == null))
                return Results.NotFound("No such order line.");
            if (lines.Any(l => (bool?)l.row["QuoteIsWon"] != true || l.row[field]?.ToString() == value))
                return Results.UnprocessableEntity(new JsonObject { ["Message"] = "The quote is not won or a line has that status already." });
            foreach (var (sent, row) in lines)
            {
                row[field] = value;
                foreach (var name in kept)
                    row[name] = sent[name]?.DeepClone();
            }
            return Json(lines.First().row);
        }
        group.MapPost("/SetQuoteLineToAwaitingInvoicing", (HttpRequest r) => SetLines(r, "OrderLineInvoiceStatus", "Awaiting Invoicing", "BillingStartDate"));
        group.MapPost("/SetQuoteLineToPurchasingRequired", (HttpRequest r) => SetLines(r, "PurchasingStatus", "Pending Purchase", "Site"));

        group.MapGet("/GetNetworksStock", () => Rows(Table(data, "NetworksStock")));
        group.MapPost("/SaveNetworksStockPickList", async (HttpRequest r) =>
        {
            var pickList = await Body(r);
            var number = Table(data, "PickLists").Count + 1;
            var saved = new JsonObject { ["PickListId"] = Guid.NewGuid().ToString(), ["Ref"] = $"PL-{number:D5}", ["DeliverableId"] = pickList["DeliverableId"]?.DeepClone(), ["Items"] = pickList["PickListItems"]?.DeepClone() };
            Table(data, "PickLists").Add(saved);
            return Json(new JsonObject { ["PickListId"] = saved["PickListId"].DeepClone(), ["Ref"] = saved["Ref"].DeepClone() });
        });
        group.MapPost("/GetPicklistDetails", (HttpRequest r) => Rows(Where(data, "PickLists", "PickListId", Query(r, "PickListId"))
            .SelectMany(pickList => pickList["Items"].AsArray().Select((item, index) => (JsonNode)new JsonObject
            {
                ["Picklist Ref"] = pickList["Ref"].DeepClone(),
                ["Status"] = "Requested",
                ["Collected By"] = "",
                ["Item Name"] = item["Item"]["StockProductName"].DeepClone(),
                ["Stock Item"] = item["RequestedQuantity"].ToString(),
                ["Stock Item Number"] = $"{pickList["Ref"]}-{index + 1}"
            }))));
    }
}
