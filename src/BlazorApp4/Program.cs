/*
 * Configures and starts the WebAssembly client: it mounts App and HeadOutlet, registers an
 * HttpClient on the host's base address, authorization with SignedInUserProvider as the user
 * source, and drag and drop, then runs.
 */
using BlazorApp4;
using BlazorApp4.Client;
using BlazorApp4.Stubs;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Plk.Blazor.DragDrop;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddAuthorizationCore();
builder.Services.AddScoped<AuthenticationStateProvider, SignedInUserProvider>();
builder.Services.AddBlazorDragDrop();

// This is set before Build and RunAsync, so it is in place before any component renders; a missing
// WebhookUrl key gives null.
n8nClient.WebhookUrl = builder.Configuration["WebhookUrl"];

await builder.Build().RunAsync();
