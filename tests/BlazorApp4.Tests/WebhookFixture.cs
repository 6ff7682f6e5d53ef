using BlazorApp4.Client;
using Bunit;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Plk.Blazor.DragDrop;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlazorApp4.Tests;

/// <summary>
/// Starts the webhook stand-in once, on a free loopback port, and points the app's WebhookUrl at it.
/// </summary>
public static class WebhookFixture
{
    private static readonly Lazy<WebApplication> server = new(() =>
    {
        var app = Webhooks.WebhookServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
        // Replies come late, as over a network: in the browser a webhook call never finishes inside the event
        // that made it, while over loopback it can, and a page's async void reload would then run ahead of the event.
        app.Use(async (context, next) =>
        {
            Interlocked.Increment(ref Begun);
            Interlocked.Increment(ref Unanswered);
            try
            {
                await Task.Delay(30);
                if (Answer is { } answer && context.Request.Path.Value!.Contains(answer.Path))
                    await answer.Reply(context);
                else
                    await next();
            }
            finally
            {
                Interlocked.Decrement(ref Unanswered);
            }
        });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    });

    /// <summary>
    /// A webhook path that a test answers itself, as a failing server would, and how; null for none.
    /// </summary>
    public static (string Path, Func<HttpContext, Task> Reply)? Answer { get; set; }

    /// <summary>
    /// Drops the connection, as a server that is down or timed out does.
    /// </summary>
    public static Task Drop(HttpContext context)
    {
        context.Abort();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Webhook calls begun, and those not yet answered: a page has settled only when neither moves.
    /// </summary>
    public static int Begun, Unanswered;

    public static string Url => server.Value.Urls.First() + "/webhook/";

    /// <summary>
    /// The stand-in's data, for what no client of the app reads back.
    /// </summary>
    public static System.Text.Json.Nodes.JsonObject Data => server.Value.Services.GetRequiredService<System.Text.Json.Nodes.JsonObject>();
}

/// <summary>
/// A bUnit context with the app's services as Program.cs registers them, a signed-in user, and the stand-in.
/// </summary>
public abstract class PageTest : BunitContext
{
    protected PageTest()
    {
        n8nClient.WebhookUrl = WebhookFixture.Url;
        WebhookFixture.Answer = null;
        JSInterop.Mode = JSRuntimeMode.Loose;
        AddAuthorization().SetAuthorized("Service Desk Agent");
        Services.AddBlazorDragDrop();
        Services.AddScoped(_ => new HttpClient());
        // The dispatcher raises what an async void handler throws only through its internal event, which bUnit does not watch.
        typeof(Microsoft.AspNetCore.Components.Dispatcher).GetEvent("UnhandledException", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
            .GetAddMethod(true)!.Invoke(Renderer.Dispatcher, new object[] { new UnhandledExceptionEventHandler((_, e) => unhandled.Add((Exception)e.ExceptionObject)) });
    }

    private readonly List<Exception> unhandled = new();

    /// <summary>
    /// Fails the test when a page threw where nothing caught it, as from an async void method, or in a
    /// lifecycle method, which bUnit's renderer records: in the browser either shows the app's error bar.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (Renderer.UnhandledException.IsCompleted)
            unhandled.Add(Renderer.UnhandledException.Result);
        base.Dispose(disposing);
        Assert.Empty(unhandled);
    }

    /// <summary>
    /// Waits for the page's webhook calls to land and the assertion to hold, then for the renderer to be free:
    /// the assertion is checked inside a render, and an event raised before that work ends would be queued behind it,
    /// so that bUnit's Click or Change returns before its handler has run. The renderer is free once an empty action
    /// runs on this thread: one queued behind other work is marked done a moment before the queue itself is.
    /// </summary>
    protected static void Until<T>(IRenderedComponent<T> page, Action assertion) where T : Microsoft.AspNetCore.Components.IComponent
    {
        page.WaitForAssertion(assertion, TimeSpan.FromSeconds(10));
        var ranOn = 0;
        while (ranOn != Environment.CurrentManagedThreadId)
            page.InvokeAsync(() => ranOn = Environment.CurrentManagedThreadId).Wait();
    }

    /// <summary>
    /// Waits for what the page sent the stand-in without showing it.
    /// </summary>
    protected static void Eventually(Action assertion)
    {
        for (var tries = 0; ; tries++)
        {
            try
            {
                assertion();
                return;
            }
            catch when (tries < 200)
            {
                Thread.Sleep(50);
            }
        }
    }

    /// <summary>
    /// Acts on what the page shows once it is settled, again if a late render replaced the handler acted on.
    /// </summary>
    protected static void Act<T>(IRenderedComponent<T> page, Action action) where T : Microsoft.AspNetCore.Components.IComponent
    {
        for (var tries = 0; ; tries++)
        {
            Settle(page);
            try
            {
                action();
                return;
            }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) when (tries < 5)
            {
            }
        }
    }

    /// <summary>
    /// Waits until the page stops re-rendering and calling webhooks, and what the last answer set off has had its
    /// time, so that a click reaches the handlers of its last render and no load that renders nothing on its way,
    /// as a chain of awaited calls, lands after it while the page handles each answer within that time. It sees a call
    /// only at the stand-in: a test that needs such a load waits for what it sets (the deliverable wizard's Open).
    /// </summary>
    protected static void Settle<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent
    {
        int renders, calls, unanswered;
        do
        {
            renders = page.RenderCount;
            calls = WebhookFixture.Begun;
            unanswered = WebhookFixture.Unanswered;
            Thread.Sleep(600);
        } while (renders != page.RenderCount || calls != WebhookFixture.Begun || unanswered + WebhookFixture.Unanswered > 0);
    }
}
