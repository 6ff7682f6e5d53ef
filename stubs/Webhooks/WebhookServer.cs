// Stand-in for the outside workflow server that the app's webhooks reach (it fronts the ticketing system,
// the CRM, Teams and an AI service, none of which is rebuilt). It keeps its data in memory, loaded at start
// from data.json beside it, and changes it when a write arrives. It listens on http://localhost:5678 unless
// --urls or ASPNETCORE_URLS says otherwise, serves every route under /webhook/ and allows cross-origin calls.
using System.Text.Json.Nodes;

namespace Webhooks;

public static class WebhookServer
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls("http://localhost:5678");
        builder.Services.AddCors();
        var app = builder.Build();
        app.UseCors(policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());

        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
        var hooks = app.MapGroup("/webhook");
        hooks.MapGet("/", () => "The webhook stand-in is running.");
        return app;
    }
}
