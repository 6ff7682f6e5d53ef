/*
 * Renders the whole app through its router for a signed-in Service Desk Agent, checking the home
 * route and the NoAccess page.
 */
using BlazorApp4.Pages;
using Bunit;
using Microsoft.AspNetCore.Components;

namespace BlazorApp4.Tests;

public class StartTests : PageTest
{
    [Fact]
    public void HomeOpensForTheSignedInUserThroughTheRouter()
    {
        var app = Render<App>();
        app.WaitForAssertion(() => Assert.Contains("Nothing here.", app.Markup));
    }

    [Fact]
    public void NoAccessShowsItsErrorOrTheGenericHeading()
    {
        // Navigating first makes the router pass Test to NoAccess; rendered alone, the page shows
        // a generic heading.
        Services.GetRequiredService<NavigationManager>().NavigateTo("/NoAccess/Test");
        var app = Render<App>();
        app.WaitForAssertion(() => Assert.Equal("No Access: Test", app.Find("h3").TextContent));

        var generic = Render<NoAccess>();
        Assert.Equal("Unspecified Authorisation Error", generic.Find("h3").TextContent);
    }
}
