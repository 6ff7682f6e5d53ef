// Stand-in for the outside workflow server: the customer onboarding webhooks (sites, mapping types,
// mappings, assets, customer summary, service catalogue, postcode lookup).
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static void MapCustomerOnboarding(RouteGroupBuilder hooks, JsonObject data)
    {
        var group = hooks.MapGroup("/CustomerOnboarding");
        group.MapGet("/GetSites", (HttpRequest r) => Rows(Where(data, "Sites", "CustomerId", Query(r, "CustomerId"))));
        group.MapGet("/GetMappingTypes", () => Rows(Table(data, "MappingTypes")));
        group.MapGet("/GetMappings", (HttpRequest r) =>
        {
            var siteId = Query(r, "SiteId");
            return Rows(Where(data, "Mappings", "CustomerId", Query(r, "CustomerId"))
                .Where(m => siteId is "" or "0" || m["SiteId"]?.ToString() == siteId));
        });
        group.MapGet("/GetAssets", (HttpRequest r) => Rows(Where(data, "Assets", "CustomerId", Query(r, "CustomerId"))));
        group.MapGet("/GetUnknownAssets", () => Rows(Table(data, "Assets").Where(a => a["CustomerId"] == null)));
        group.MapGet("/GetCustomerInfo", (HttpRequest r) =>
            Where(data, "Customers", "Id", Query(r, "CustomerId")).FirstOrDefault() is { } customer ? Json(customer) : Results.NotFound());
        group.MapGet("/GetServiceCatalogue", (HttpRequest r) => Rows(Where(data, "ServiceCatalogue", "CustomerId", Query(r, "CustomerId"))));
        group.MapGet("/LookupPostcode", (HttpRequest r) =>
        {
            var found = Table(data, "Addresses").Where(a => Postcode(a["AddressLine5"].ToString()) == Postcode(Query(r, "Postcode"))).ToList();
            return found.Any() ? Rows(found) : Json(new[] { new { SiteId = 999999, AddressLine1 = "No addresses were found for this postcode." } });
        });

        group.MapPost("/AddMapping", async (HttpRequest r) =>
        {
            var mapping = await Body(r);
            var customerId = mapping["CustomerId"].ToString();
            if (!Where(data, "Customers", "Id", customerId).Any())
                return Results.NotFound("No such customer.");
            var value = mapping["Value"]?.ToString();
            foreach (var asset in Table(data, "Assets").Where(a => a["CustomerId"] == null && a["AccountKey"]?.ToString() == value && !string.IsNullOrEmpty(value)))
            {
                asset["CustomerId"] = int.Parse(customerId);
                asset["LastUpdated"] = DateTime.Now;
            }
            var assetType = mapping["AssetType"].ToString();
            var row = new JsonObject
            {
                ["Id"] = NextId(data, "Mappings", "Id"),
                ["CustomerId"] = int.Parse(customerId),
                ["SiteId"] = (int?)mapping["SiteId"] ?? 0,
                ["AssetType"] = int.Parse(assetType),
                ["MappingName"] = Where(data, "MappingTypes", "MapsToAssetType", assetType).FirstOrDefault()?["Name"]?.ToString() ?? "",
                ["MappingValue"] = value ?? "",
                ["RequiresCreation"] = (bool?)mapping["RequiresCreation"] ?? false,
                ["CreationParams"] = mapping["CreationParams"]?.DeepClone()
            };
            Table(data, "Mappings").Add(row);
            return Json(row);
        });
        group.MapPost("/UpdateMapping", async (HttpRequest r) =>
        {
            var mapping = await Body(r);
            var row = Where(data, "Mappings", "CustomerId", mapping["CustomerId"].ToString())
                .FirstOrDefault(m => m["SiteId"].ToString() == (mapping["SiteId"]?.ToString() ?? "0") && m["AssetType"].ToString() == mapping["AssetType"].ToString());
            if (row == null)
                return Results.NotFound("No such mapping.");
            row["MappingValue"] = mapping["Value"]?.ToString() ?? "";
            row["RequiresCreation"] = (bool?)mapping["RequiresCreation"] ?? false;
            return Json(row);
        });
        group.MapPost("/DeleteMapping", async (HttpRequest r) =>
        {
            var mapping = await Body(r);
            var row = Where(data, "Mappings", "Id", mapping["Id"].ToString()).FirstOrDefault();
            if (row == null)
                return Results.NotFound("No such mapping.");
            Table(data, "Mappings").Remove(row);
            return Json(row);
        });
        group.MapPost("/CreateSite", async (HttpRequest r) =>
        {
            var site = await Body(r);
            if (!Where(data, "Customers", "Id", site["CustomerId"]?.ToString()).Any())
                return Results.NotFound("No such customer.");
            site["SiteId"] = NextId(data, "Sites", "SiteId");
            Table(data, "Sites").Add(site);
            return Json(site);
        });
    }
}
