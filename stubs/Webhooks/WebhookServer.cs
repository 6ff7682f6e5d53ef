// Stand-in for the outside workflow server that the app's webhooks reach (it fronts the ticketing system,
// the CRM, Teams and an AI service, none of which is rebuilt). It keeps its data in memory, loaded at start
// from data.json beside it, and changes it when a write arrives. It listens on http://localhost:5678 unless
// --urls or ASPNETCORE_URLS says otherwise, serves every route under /webhook/ and allows cross-origin calls.
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static readonly JsonNodeOptions CaseInsensitive = new() { PropertyNameCaseInsensitive = true };

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://localhost:5678");
        builder.Services.AddCors();
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), CaseInsensitive).AsObject();
        builder.Services.AddSingleton(data);
        var app = builder.Build();
        app.UseCors(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());

        var hooks = app.MapGroup("/webhook");
        hooks.MapGet("/", () => "The webhook stand-in is running.");
        MapCustomerOnboarding(hooks, data);
        MapDeliverableWizard(hooks, data);
        MapProjectStatus(hooks, data);
        MapOrderLines(hooks, data);
        MapTeamsEmailGraphs(hooks, data);
        MapCpq(hooks, data);
        return app;
    }

    /// <summary>
    /// The rows of one table of the data.
    /// </summary>
    private static JsonArray Table(JsonObject data, string name) => data[name].AsArray();

    /// <summary>
    /// The rows whose field equals the given text (compared as text, so 5 and "5" match).
    /// </summary>
    private static IEnumerable<JsonNode> Where(JsonObject data, string table, string field, string value) =>
        Table(data, table).Where(row => row[field]?.ToString() == value);

    private static string Query(HttpRequest request, string name) => request.Query[name].ToString();

    /// <summary>
    /// The request's JSON body (a row, or an array of rows, that can go into the data), with names matched in any case.
    /// </summary>
    private static async Task<JsonNode> Body(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        return JsonNode.Parse(await reader.ReadToEndAsync(), CaseInsensitive);
    }

    private static int NextId(JsonObject data, string table, string field) =>
        Table(data, table).Select(row => (int)row[field]).DefaultIfEmpty(0).Max() + 1;

    private static IResult Json(object value) => Results.Text(value is JsonNode node ? node.ToJsonString() : System.Text.Json.JsonSerializer.Serialize(value), "application/json");

    /// <summary>
    /// Copies of the rows, so that what is sent or nested elsewhere is not the data's own node.
    /// </summary>
    private static JsonArray Copies(IEnumerable<JsonNode> rows) => new(rows.Select(row => row.DeepClone()).ToArray());

    private static IResult Rows(IEnumerable<JsonNode> rows) => Json(Copies(rows));

    /// <summary>
    /// The rows wrapped as { "data": [...] }, the shape that some of the app's clients read.
    /// </summary>
    private static IResult DataRows(IEnumerable<JsonNode> rows) => Json(new JsonObject { ["data"] = Copies(rows) });

    /// <summary>
    /// A postcode without spaces and in capitals, so that "ne1 3re" and "NE1 3RE" match.
    /// </summary>
    private static string Postcode(string text) => text.Replace(" ", "").ToUpperInvariant();
}
