/*
 * Tests the page that lists a customer's other open projects, and the deliverable wizard, both
 * against the webhook server. The wizard tests drag order lines from the quote pane onto a new
 * deliverable or an existing one, fill in the new deliverable form, split lines and save. They
 * then check the markup and the server's tables. Open waits for the quote, the existing
 * deliverables and finally the project teams, so each test starts with every list in place. Lines
 * are found by title and deliverables by their id link, and each is looked up again after a click
 * because rerenders replace the elements.
 */
using AngleSharp.Dom;
using BlazorApp4.Pages;
using Microsoft.AspNetCore.Components;

namespace BlazorApp4.Tests;

public class ExistingProjectTests : PageTest
{
    [Fact]
    public void ListsTheCustomersOpenProjectsNotifiesThePmAndLinksToTheWizard()
    {
        // Adds an open project with no agent for customer 1, so the list holds a row whose button
        // reads "Notify PM ()".
        WebhookFixture.Data["Projects"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("""{"TicketId": 3004, "Name": "Northwind survey", "CustomerId": 1, "AgentId": null, "AgentName": null, "Open": true}"""));
        var page = Render<ProjectExistingDeliverable>(p => p.Add(x => x.HaloProjectId, 3001).Add(x => x.OrderNumber, "Q").Add(x => x.OrderNumber2, "2000").Add(x => x.OrderNumber3, "10002"));
        // Three open projects show, and "old office move" must not be among them.
        Until(page, () => Assert.Equal(3, page.FindAll(".list-group-item").Count));
        Settle(page);
        Assert.DoesNotContain("old office move", page.Markup);

        page.FindAll("button").First(b => b.TextContent.Contains("Notify PM (Bob Router)")).Click();
        // The notice is stored with the ticket of the chosen project and the three order number
        // parts joined by slashes: "Q", "2000" and "10002" give "Q/2000/10002".
        Eventually(() => Assert.Contains(WebhookFixture.Data["Notices"].AsArray(), n => n["TicketId"].ToString() == "3002" && n["OrderNumber"].ToString() == "Q/2000/10002"));
        page.FindAll("button").First(b => b.TextContent.Contains("Notify PM ()")).Click();
        Eventually(() => Assert.Contains(WebhookFixture.Data["Notices"].AsArray(), n => n["TicketId"].ToString() == "3004"));
        // The click with NotifyPM answered by Drop runs to its end before Answer is cleared.
        WebhookFixture.Answer = ("NotifyPM", WebhookFixture.Drop);
        page.FindAll("button").First(b => b.TextContent.Contains("Notify PM (Bob Router)")).Click();
        Settle(page);
        WebhookFixture.Answer = null;

        page.FindAll(".list-group-item")[1].QuerySelectorAll("button")[0].Click();
        // The wizard link carries the chosen project 3002, the project it came from and the joined
        // order number.
        Assert.EndsWith("/Project/DeliverableWizard/3002/FromProjectId=3001&OrderNumber=Q/2000/10002", Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public void CustomerWithNoOpenProjectsSaysSo()
    {
        var page = Render<ProjectExistingDeliverable>(p => p.Add(x => x.HaloProjectId, 3009));
        Until(page, () => Assert.Contains("No open Projects found", page.Markup));

        WebhookFixture.Answer = ("GetExistingOpenProjects", WebhookFixture.Drop);
        page = Render<ProjectExistingDeliverable>(p => p.Add(x => x.HaloProjectId, 3001));
        // Even with the lookup dropped, the loading message must go away.
        Until(page, () => Assert.DoesNotContain("Loading Customer's existing open Project details", page.Markup));
    }
}

public class DeliverableWizardTests : PageTest
{
    private IRenderedComponent<DeliverableWizard> Open(Action<ComponentParameterCollectionBuilder<DeliverableWizard>> parameters = null)
    {
        var page = Render<DeliverableWizard>(p => { p.Add(x => x.ProjectId, 3001); parameters?.Invoke(p); });
        Until(page, () => Assert.Contains("Structured cabling", page.Markup));
        // Two saved deliverables with these titles must show before the test acts.
        Until(page, () => Assert.Equal(2, page.FindAll(".deliverable-title").Count(t => t.GetAttribute("value") is "Firewall deployment" or "Project management")));
        // The deliverable types, templates, agents and project teams load one after another and show only in the new
        // deliverable's dialog, so the page's own list of the teams, which come last, tells when they are in.
        Until(page, () => Assert.NotEmpty((IEnumerable<object>)typeof(DeliverableWizard).GetProperty("Teams", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page.Instance)));
        Settle(page);
        return page;
    }

    /// <summary>
    /// Takes the last match because a bundle's element also holds its child lines' text, so "Core
    /// switch" resolves to the nested line and not to "Switch bundle".
    /// </summary>
    private static IElement Line(IRenderedComponent<DeliverableWizard> page, string title) =>
        page.FindAll("#quote .plk-dd-draggable").Last(d => d.TextContent.Contains(title));

    /// <summary>
    /// A deliverable is matched by the id in its crm-link; one without that link is skipped.
    /// </summary>
    private static IElement Deliverable(IRenderedComponent<DeliverableWizard> page, int id) =>
        page.FindAll(".deliverable").First(d => d.QuerySelector(".crm-link")?.TextContent.Trim() == id.ToString());

    /// <summary>
    /// The drag starts on the line and ends on the new deliverable's drop zone, which opens the
    /// form filled in from the line.
    /// </summary>
    private static void DragToNewDeliverable(IRenderedComponent<DeliverableWizard> page, string title)
    {
        Line(page, title).DragStart();
        page.Find("#new-deliverable .plk-dd-dropzone").Drop();
    }

    private static void Save(IRenderedComponent<DeliverableWizard> page) =>
        page.FindAll(".modal-dialog button").First(b => b.TextContent == "Save").Click();

    [Fact]
    public void LoadsOrdersAndDeliverablesAndAddsAWonQuote()
    {
        var page = Open();
        Assert.Contains("Core switch", Line(page, "Switch bundle").TextContent);
        // The Firewall installation line is already in deliverable 4001, so it is marked used; the
        // Wi-Fi survey line cannot be dragged.
        Assert.Contains("orderline-used", Line(page, "Firewall installation").QuerySelector(".detail-group").ClassName);
        Assert.Equal("false", Line(page, "Wi-Fi survey").GetAttribute("draggable"));
        Assert.Contains("Firewall installation", Deliverable(page, 4001).TextContent);

        page.Find(".dropdown-toggle").Click();
        // The quote dropdown lists two quotes and none about printers. Typing "backup" narrows it
        // to one, whose lines load on click.
        Until(page, () => Assert.Equal(2, page.FindAll(".dropdown-item").Count));
        Assert.DoesNotContain("printers", page.Find(".dropdown-menu").TextContent);
        page.Find(".dropdown-menu input").Input("backup");
        var item = page.FindAll(".dropdown-item").Single();
        item.Click();
        Until(page, () => Assert.Contains("Managed backup licence", page.Markup));
    }

    [Fact]
    public void FoldButtonsHideAndShowTheLinesOfAnOrderAndOfADeliverable()
    {
        var page = Open();
        // Both the quote pane and deliverable 4001 are found again through these functions on each
        // use, because their fold buttons rerender them.
        foreach (var section in new Func<IElement>[] { () => page.Find("#quote"), () => Deliverable(page, 4001) })
        {
            // One click folds the section, showing ⏵ and hiding its lines; a second click unfolds
            // it and shows ⏷.
            section().QuerySelector(".accordion-btn").Click();
            Assert.Equal("⏵", section().QuerySelector(".accordion-btn").TextContent);
            Assert.True(section().QuerySelector(".deliverables").HasAttribute("hidden"));
            section().QuerySelector(".accordion-btn").Click();
            Assert.Equal("⏷", section().QuerySelector(".accordion-btn").TextContent);
            Assert.False(section().QuerySelector(".deliverables").HasAttribute("hidden"));
        }
    }

    [Fact]
    public void OrderNumberInTheRoutePreloadsThatQuote()
    {
        // Q, 2000 and 10002 in the route must load quote Q/2000/10002 without using the dropdown.
        var page = Open(p => p.Add(x => x.OrderNumber, "Q").Add(x => x.OrderNumber2, "2000").Add(x => x.OrderNumber3, "10002"));
        Until(page, () => Assert.Contains("Wireless access point", page.Markup));
    }

    [Fact]
    public void DroppedLineFillsTheNewDeliverableFormWhichChecksItsFields()
    {
        var page = Open();
        DragToNewDeliverable(page, "Core switch");
        // A question dialog follows the drop for this line, so answering No is retried until its
        // button appears.
        Until(page, () => page.FindAll(".modal-dialog button").First(b => b.TextContent.Trim() == "No").Click());
        Until(page, () => Assert.Contains("no leave booked", page.Find(".alert-success").TextContent));
        Settle(page);
        // Agent 21 has no leave booked, the title comes from the line, and the team is 10.
        Assert.Equal("21", page.Find("#NewDeliverableAgent").GetAttribute("value"));
        Assert.Equal("Core switch", page.Find("#NewDeliverableTitle").GetAttribute("value"));
        Assert.Equal("10", page.Find("#NewDeliverableTeam").GetAttribute("value"));

        // An empty title must fail validation before anything is created.
        page.Find("#NewDeliverableTitle").Change("");
        page.Find("#NewDeliverableForm").Submit();
        Assert.Contains("The Title field is required.", page.Find(".validation-message").TextContent);

        page.Find("#NewDeliverableTitle").Change("Core switching");
        page.Find("#NewDeliverableAgent").Change("22");
        // Agent 22 has leave booked, so the form refuses to submit until the warning is
        // acknowledged.
        Until(page, () => Assert.Contains("has leave booked", page.Find(".alert-danger").TextContent));
        Settle(page);
        page.Find("#NewDeliverableForm").Submit();
        Assert.Contains("Please acknowledge warning.", page.Find(".validation-message").TextContent);
        page.Find("#NewDeliverableAckHoliday").Change(true);
        page.Find("#NewDeliverableForm").Submit();

        Until(page, () => Assert.Contains(page.FindAll(".deliverable-title"), t => t.GetAttribute("value") == "Core switching"));
        var created = page.FindAll(".deliverable").First(d => d.QuerySelector(".deliverable-title").GetAttribute("value") == "Core switching");
        // The new deliverable exists only on the page: it shows "(unsaved)" and holds the dragged
        // line.
        Assert.Contains("(unsaved)", created.TextContent);
        Assert.Contains("Core switch", created.QuerySelector(".deliverables").TextContent);
    }

    [Fact]
    public void AgentSearchSetsTeamAndAgentOfAnAdhocDeliverable()
    {
        var page = Open();
        page.FindAll("button").First(b => b.TextContent == "Create Adhoc Deliverable").Click();
        // The 🔍 span opens the agent picker through the JS call OpenAgentPicker; agent 24 is
        // listed but disabled.
        Until(page, () => page.FindAll("label span").First(s => s.TextContent == "🔍").Click());
        JSInterop.VerifyInvoke("OpenAgentPicker");
        Assert.NotNull(page.Find("#NewDeliverableSearchAgents option[value='24'][disabled]"));
        // Picking agent 23 sets both the agent field and the team, here team 11.
        page.Find("#NewDeliverableSearchAgents").Change("23");
        Until(page, () => Assert.Equal("23", page.Find("#NewDeliverableAgent").GetAttribute("value")));
        Assert.Equal("11", page.Find("#NewDeliverableTeam").GetAttribute("value"));
    }

    [Fact]
    public void LineDroppedOnADeliverableIsAddedUnsavedAndRemovedAgain()
    {
        var page = Open();
        Line(page, "Access switch").DragStart();
        // Dropping a line on deliverable 4002 adds it there unsaved and marks the line used in the
        // quote.
        Deliverable(page, 4002).QuerySelector(".plk-dd-dropzone").Drop();
        Assert.Contains("(unsaved)", Deliverable(page, 4002).TextContent);
        Assert.Contains("Access switch", Deliverable(page, 4002).QuerySelector(".deliverables").TextContent);
        Assert.Contains("orderline-used", Line(page, "Access switch").QuerySelector(".detail-group").ClassName);

        // The 🗑 span next to the line removes it from the deliverable again.
        Deliverable(page, 4002).QuerySelectorAll(".deliverables span").First(s => s.TextContent == "🗑").Click();
        Assert.DoesNotContain("Access switch", Deliverable(page, 4002).QuerySelector(".deliverables").TextContent);
    }

    [Fact]
    public void SplitReducesTheLineAtTheWebhookOrWarnsWhyItCannot()
    {
        var page = Open();
        foreach (var title in new[] { "Switch bundle", "Project management hours", "Structured cabling" })
            Act(page, () => Line(page, title).QuerySelectorAll("span").First(s => s.TextContent == "⇎").Click());
        Until(page, () => Assert.Equal(3, page.FindAll(".toast").Count));
        Assert.Contains("Bundle header", page.FindAll(".toast")[0].TextContent);
        Assert.Contains("Quantity <1", page.FindAll(".toast")[1].TextContent);
        Assert.Contains("Financial Trackers", page.FindAll(".toast")[2].TextContent);

        Settle(page);
        Line(page, "Rack installation").QuerySelectorAll("span").First(s => s.TextContent == "⇎").Click();
        // The split dialog opens after the click, so the change is retried until its textarea
        // exists.
        Until(page, () => page.Find(".modal-dialog textarea").Change("Second rack"));
        page.Find(".modal-dialog input[type=number]").Change("1");
        page.Find("#QuantitySplitForm").Submit();
        Until(page, () => Assert.Contains("split successfully", page.Markup));
        // At the webhook, the new line "Second rack" holds the split quantity of 1, and "Rack
        // installation" keeps 1.
        var lines = WebhookFixture.Data["OrderLines"].AsArray();
        Assert.Equal(1m, (decimal)lines.First(l => l["Title"].ToString() == "Second rack")["Quantity"]);
        Assert.Equal(1m, (decimal)lines.First(l => l["Title"].ToString() == "Rack installation")["Quantity"]);
    }

    [Fact]
    public void SaveSendsChangedDeliverablesAndReloadsThemWithTheirIds()
    {
        var page = Open();
        // Router installation goes through the new deliverable form unchanged, so it is created
        // under its own title.
        DragToNewDeliverable(page, "Router installation");
        Until(page, () => Assert.Contains("no leave booked", page.Find(".alert-success").TextContent));
        Settle(page);
        Assert.Equal("Router installation", page.Find("#NewDeliverableTitle").GetAttribute("value"));
        page.Find("#NewDeliverableForm").Submit();
        Until(page, () => Assert.Contains(page.FindAll(".deliverable"), d => d.TextContent.Contains("New")));

        // The footer button sends the changed deliverables. After the reload, the new one must
        // come back with a crm-link, that is an id, and still hold its line.
        page.Find("footer button").Click();
        Until(page, () => Assert.Contains("Associations saved", page.Markup));
        Until(page, () => Assert.Contains(page.FindAll(".deliverable"), d => d.QuerySelector(".crm-link") != null
            && d.QuerySelector(".deliverable-title").GetAttribute("value") == "Router installation"
            && d.TextContent.Contains("Router installation")));
    }
}
