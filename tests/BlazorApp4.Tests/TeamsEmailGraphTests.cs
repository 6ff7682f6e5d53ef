/*
 * Exercises the Teams chat widget and its create, join and end pages, the ticket email inbox and
 * the LibreNMS graph page against the webhook server. These pages take agent, end user and HMAC
 * from the query string, so each test navigates before it renders. Assertions read the markup,
 * waiting with Until, or the server's shared JSON data, polling with Eventually when a page
 * changes data it never shows. Tests also edit that data to see a reload pick up the change.
 */
using BlazorApp4.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;

namespace BlazorApp4.Tests;

public class TeamsChatTests : PageTest
{
    /// <summary>
    /// The second wait lets the availability check finish before the test reads which message it
    /// left.
    /// </summary>
    private IRenderedComponent<TeamsChat> Widget(int endUserId)
    {
        NavigateTo($"/Teams/Widget/7001?AgentId=21&LoggedInAgentId=22&EndUserId={endUserId}&HMAC=abc");
        var page = Render<TeamsChat>(p => p.Add(x => x.Id, 7001));
        Until(page, () => Assert.Contains("Reload Chats", page.Markup));
        Until(page, () => Assert.DoesNotContain("Checking if Teams chat is possible", page.Markup));
        Settle(page);
        return page;
    }

    private void NavigateTo(string uri) => Services.GetRequiredService<NavigationManager>().NavigateTo(uri);

    private static System.Text.Json.Nodes.JsonArray Chats => WebhookFixture.Data["Chats"].AsArray();

    [Fact]
    public void WidgetTellsWhetherAChatIsPossibleAndListsTheTicketsChats()
    {
        var page = Widget(801);
        Assert.Contains("Teams chat is available", page.Markup);
        var row = page.FindAll("tbody tr").First(r => r.TextContent.Contains("Ticket 7001 - Grace Hopper"));
        Assert.Contains("messages today", row.TextContent);
        Assert.Equal(new[] { "GH", "AN" }, row.QuerySelectorAll(".rounded-pill").Select(p => p.TextContent).Take(2));

        // End users 802 and 803 must get the other two availability messages.
        Assert.Contains("Teams Chat may be possible", Widget(802).Markup);
        Assert.Contains("Teams Chat not possible", Widget(803).Markup);

        // A JsonNode can have only one parent, so the chat is deep-cloned before it is added; its
        // new name appearing after Reload shows the list is fetched again.
        Chats.Add(Chats.First().DeepClone());
        Chats.Last()["ChatName"] = "Reloaded chat";
        page.Find("button[title='Reload Chats']").Click();
        Until(page, () => Assert.Contains("Reloaded chat", page.Markup));
    }

    [Fact]
    public void CreateJoinAndEndPagesChangeTheChatsAtTheWebhook()
    {
        var page = Widget(801);
        // The button opens a window through JS interop, so the create address is taken from the
        // recorded open call and visited here.
        page.FindAll("button").First(b => b.TextContent.Contains("Customer + Ticket Agent")).Click();
        var createUri = JSInterop.VerifyInvoke("open").Arguments[0].ToString();
        Assert.Contains("InviteAgent=true", createUri);

        var before = Chats.Count;
        NavigateTo(createUri);
        Render<TeamsChatCreate>(p => p.Add(x => x.Id, 7001));
        // Creating shows nothing, so Eventually polls the data; the new chat's members must be
        // Grace Hopper then Alice Network.
        Eventually(() => Assert.Equal(before + 1, Chats.Count));
        var created = Chats.Last();
        Assert.Equal(new[] { "Grace Hopper", "Alice Network" }, created["Members"].AsArray().Select(m => m["Name"].ToString()));

        // Escaped because the id goes into a query string.
        var chatId = Uri.EscapeDataString(created["TeamsChatId"].ToString());
        NavigateTo($"/Teams/JoinChat/7001/?ChatId={chatId}&AgentId=22&LoggedInAgentId=22&HMAC=abc");
        Render<TeamsChatJoinAgent>(p => p.Add(x => x.Id, 7001));
        // Both checks read the node taken before, so they pass only if the server changes that
        // chat in place: joining adds Bob Router, ending empties the members.
        Eventually(() => Assert.Contains(created["Members"].AsArray(), m => m["Name"].ToString() == "Bob Router"));
        NavigateTo($"/Teams/EndChat/7001/?ChatId={chatId}&AgentId=21&LoggedInAgentId=22&HMAC=abc");
        Render<TeamsChatEndChat>(p => p.Add(x => x.Id, 7001));
        Eventually(() => Assert.Empty(created["Members"].AsArray()));
    }

    [Fact]
    public void AiSummaryIsShownAndPostedToTheTicket()
    {
        var page = Widget(801);
        page.FindAll("tbody tr").First(r => r.TextContent.Contains("Ticket 7001 - Grace Hopper"))
            .QuerySelectorAll("a").First(a => a.TextContent == "Generate AI Summary").Click();
        Until(page, () => Assert.Contains("Please open tray 2", page.Markup));
        page.FindAll("button").First(b => b.TextContent == "Post AI Summary to Ticket").Click();
        Until(page, () => Assert.Contains("AI Summary has been added to the Ticket activity", page.Markup));
        Assert.Contains("Please open tray 2", WebhookFixture.Data["TicketNotes"].AsArray().Last()["Note"].ToString());
    }
}

public class EmailInboxTests : PageTest
{
    [Fact]
    public void InboxListsShowsAndDraftsRepliesToTheTicketsEmails()
    {
        var page = Render<EmailInboxView>(p => p.Add(x => x.HaloTicketId, 7001));
        Assert.Contains("Loading...", page.Markup);
        Until(page, () => Assert.Contains("RE: Printer jammed", page.Markup));
        // Splitting on the emoji and skipping the first piece counts its occurrences, so exactly
        // one email in the list must carry it.
        Assert.Single(page.FindAll(".left").Single().TextContent.Split("🧙").Skip(1));
        WebhookFixture.Data["Emails"].AsArray()[0]["Subject"] = "Printer jammed on floor 2";
        page.FindAll("button").First(b => b.TextContent == "Refresh").Click();
        Until(page, () => Assert.Contains("Printer jammed on floor 2", page.Markup));
        Settle(page);

        // Each click settles first, so it reaches the handlers of the latest render.
        var click = (string text) =>
        {
            Settle(page);
            page.FindAll("button").First(b => b.TextContent.Contains(text)).Click();
        };
        // Ancestors whose text is only the subject match too, so Last picks the deepest one in
        // document order.
        page.FindAll(".left *").Last(e => e.TextContent == "Printer jammed on floor 2").Click();
        Assert.Contains("Could someone take a look?", page.Find(".right").TextContent);
        click("Send to Customer using AI Assistant");
        // A reply reporting failure and then a dropped connection must each end the Thinking state
        // without an exception that Dispose would report.
        WebhookFixture.Answer = ("GetHaloEmailAIResponse", context => context.Response.WriteAsJsonAsync(new { Success = false }));
        click("Generate AI Content");
        Until(page, () => Assert.DoesNotContain("Thinking...", page.Markup));
        WebhookFixture.Answer = ("GetHaloEmailAIResponse", WebhookFixture.Drop);
        click("Generate AI Content");
        Until(page, () => Assert.DoesNotContain("Thinking...", page.Markup));
        // Null lets the request reach the server's own handler.
        WebhookFixture.Answer = null;
        click("Generate AI Content");
        Until(page, () => Assert.Contains("Thank you for your email about", page.Find("textarea").GetAttribute("value")));
        page.Find("textarea").Change("edited");
        click("Regenerate AI Content");
        // Regenerating replaces the edited draft.
        Until(page, () => Assert.StartsWith("Dear grace", page.Find("textarea").GetAttribute("value")));
        click("Cancel");
        Assert.Empty(page.FindAll("textarea"));
    }
}

public class LibreGraphTests : PageTest
{
    [Fact]
    public void ShowsFourGraphsFromTheWebhookOrRefusesWithoutHmac()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        // With an HMAC the four images point at the webhook's LibreNMS endpoint and pass the query
        // on; without one the page redirects to NoAccess, unescaped here since the reason holds a
        // space.
        navigation.NavigateTo("/Libre/Graph/?AssetId=55&TicketId=7001&LoggedInAgentId=22&HMAC=abc");
        var page = Render<LibreGraph>();
        var sources = page.FindAll("img").Select(i => i.GetAttribute("src")).ToList();
        Assert.Equal(4, sources.Count);
        Assert.All(sources, s => Assert.StartsWith(WebhookFixture.Url + "LibreNMS/Graph?AssetId=55&TicketId=7001", s));
        Assert.Contains(sources, s => s.Contains("GraphType=device_bits&LoggedInAgentId=22&HMAC=abc"));

        navigation.NavigateTo("/Libre/Graph/?AssetId=55&TicketId=7001&LoggedInAgentId=22");
        Render<LibreGraph>();
        Assert.EndsWith("/NoAccess/HMAC Missing", Uri.UnescapeDataString(navigation.Uri));
    }
}
