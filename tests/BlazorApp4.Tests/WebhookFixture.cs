using BlazorApp4.Client;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Plk.Blazor.DragDrop;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlazorApp4.Tests;

/// <summary>
/// Starts the webhook stand-in once, on a free loopback port, and points the app's WebhookUrl at it.
/// </summary>
public static class WebhookFixture
{
    private static readonly Lazy<string> url = new(() =>
    {
        var app = Webhooks.WebhookServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
        app.StartAsync().GetAwaiter().GetResult();
        return app.Urls.First() + "/webhook/";
    });

    public static string Url => url.Value;
}

/// <summary>
/// A bUnit context with the app's services as Program.cs registers them, a signed-in user, and the stand-in.
/// </summary>
public abstract class PageTest : BunitContext
{
    protected PageTest()
    {
        n8nClient.WebhookUrl = WebhookFixture.Url;
        JSInterop.Mode = JSRuntimeMode.Loose;
        AddAuthorization().SetAuthorized("Service Desk Agent");
        Services.AddBlazorDragDrop();
        Services.AddScoped(_ => new HttpClient());
    }
}
