// Stand-in for the outside workflow server: the postcode address lookup and the flat product catalogue of the
// quoting tool.
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static void MapCpq(RouteGroupBuilder hooks, JsonObject data)
    {
        hooks.MapGet("/Connectivity/AddressLookup", (HttpRequest r) =>
        {
            var postcode = Query(r, "PostCode").Replace(" ", "").ToUpperInvariant();
            return Rows(Table(data, "ConnectivityAddresses").Where(a => a["postcode"].ToString().Replace(" ", "").ToUpperInvariant() == postcode));
        });
        hooks.MapPost("/CPQ/ProductCatalogue", () => Rows(Table(data, "ProductCatalogue")));
    }
}
