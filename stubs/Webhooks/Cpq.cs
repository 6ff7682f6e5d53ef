// Stand-in for the outside workflow server: the postcode address lookup and the flat product catalogue of the
// quoting tool.
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static void MapCpq(RouteGroupBuilder hooks, JsonObject data)
    {
        hooks.MapGet("/Connectivity/AddressLookup", (HttpRequest r) =>
            Rows(Table(data, "ConnectivityAddresses").Where(a => Postcode(a["postcode"].ToString()) == Postcode(Query(r, "PostCode")))));
        hooks.MapPost("/CPQ/ProductCatalogue", () => Rows(Table(data, "ProductCatalogue")));
    }
}
