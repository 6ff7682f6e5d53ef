/*
 * Drives the project status wizard and the task tree page against the webhook server that
 * WebhookFixture starts, checking what each page renders from that server's ticket data and what
 * it writes back. The wizard tests share Open, which loads project 5001 and settles, and Select,
 * which indexes enabled dropdowns only. The tree test reads the diagram by reflection and adds
 * tickets to the shared data to lay out a longer project and an empty one.
 */
using AngleSharp.Dom;
using ProjectTaskNodeModel = BlazorApp4.Models.ProjectTaskNodeModel;
using BlazorApp4.Pages;
using Blazor.Diagrams;
using Microsoft.AspNetCore.Components;

namespace BlazorApp4.Tests;

public class ProjectStatusWizardTests : PageTest
{
    /// <summary>
    /// Settling after the five tasks show means later clicks reach the handlers of the final
    /// render, not those of an earlier render that a late reply replaced.
    /// </summary>
    private IRenderedComponent<ProjectStatusWizard> Open()
    {
        var page = Render<ProjectStatusWizard>(p => p.Add(x => x.HaloProjectId, 5001));
        Until(page, () => Assert.Contains("Tasks (5)", page.Markup));
        Settle(page);
        return page;
    }

    /// <summary>
    /// Disabled dropdowns are skipped, so an index here can name a different row than the same
    /// index in a list of all dropdowns.
    /// </summary>
    private static IElement Select(IRenderedComponent<ProjectStatusWizard> page, int index) =>
        page.FindAll("select.statusChanger:not([disabled])")[index];

    [Fact]
    public void ShowsTheProjectTreeGroupedByStatusAndHidesFinishedGroups()
    {
        var page = Open();
        Assert.Contains("Deliverables (3)", page.Markup);
        Assert.Contains("This Deliverable has no Tasks", page.Markup);
        Assert.Contains("Current Status: Completed", page.Markup);
        Assert.Contains("5201", page.Markup);

        page.Find("#HideCompletedTasks").Change(true);
        Assert.DoesNotContain("Current Status: Completed", page.Markup);
        Assert.DoesNotContain("Current Status: Not Required", page.Markup);
        Assert.Contains("Current Status: New", page.Markup);
    }

    [Fact]
    public void StatusChangesCascadeAndClosingOpenWorkIsRefused()
    {
        var page = Open();
        // The nine expected values are read from every dropdown, disabled ones included, and show
        // which rows follow the first row's change to 21 and which keep 20 or 47.
        Select(page, 0).Change("21");
        var values = page.FindAll("select.statusChanger").Select(s => s.GetAttribute("value")).ToList();
        Assert.Equal(new[] { "21", "21", "20", "21", "21", "20", "20", "47", "21" }, values);

        // Setting the first row to 1 and the second to 9 must raise both validation messages and
        // turn the save button into an error notice.
        Select(page, 0).Change("1");
        Select(page, 1).Change("9");
        Assert.Contains("2 linked Order Lines in CRM are not invoiced", page.Markup);
        Assert.Contains("Child tasks are still open", page.Markup);
        Assert.Contains("Cannot save due to validation errors", page.Find(".btn-danger").TextContent);

        // With the second row at 2, choosing 1 for the first and then 2 for the third leaves the
        // first at 2, so the later change overrides the 1 just chosen.
        Select(page, 1).Change("2");
        Select(page, 0).Change("1");
        Select(page, 2).Change("2");
        Assert.Equal("2", Select(page, 0).GetAttribute("value"));
    }

    [Fact]
    public void BadgeRequestsAnUpdateFromAnAssignedAgentOnly()
    {
        var page = Open();
        // Counting first keeps the check true whatever earlier tests added, since the data lives
        // for the whole run.
        var before = WebhookFixture.Data["UpdateRequests"].AsArray().Count;
        // Act retries a click whose handler a late render replaced; the Test points badge must add
        // no request, while Install cabling's adds exactly one, for ticket 5202.
        Act(page, () => page.FindAll(".list-group-item").First(i => i.TextContent.Contains("Test points")).QuerySelector("button").Click());
        Act(page, () => page.FindAll(".list-group-item").First(i => i.TextContent.Contains("Install cabling")).QuerySelector("button").Click());
        Until(page, () => Assert.Contains("UpdateRequested", page.FindAll(".list-group-item").First(i => i.TextContent.Contains("Install cabling")).QuerySelector("button").ClassName));
        Assert.DoesNotContain("UpdateRequested", page.FindAll(".list-group-item").First(i => i.TextContent.Contains("Test points")).QuerySelector("button").ClassName);
        var requests = WebhookFixture.Data["UpdateRequests"].AsArray();
        Assert.Equal(before + 1, requests.Count);
        Assert.Equal("5202", requests.Last()["TicketId"].ToString());
    }

    [Fact]
    public void SaveAsksForANoteAndSendsEachChangedStatus()
    {
        var page = Open();
        // The dialog's Save stays disabled until a note is typed.
        Select(page, 3).Change("21");
        page.FindAll(".float-end button").First(b => b.TextContent == "Save").Click();
        Until(page, () => Assert.True(page.FindAll(".modal-dialog button").First(b => b.TextContent == "Save").HasAttribute("disabled")));
        page.Find("#NoteInput").Change("Waiting for the licence order");
        page.FindAll(".modal-dialog button").First(b => b.TextContent == "Save").Click();
        Until(page, () => Assert.Contains("You may now close this window", page.Markup));
        Assert.Equal("width:100%;background:#198754;", page.Find(".progress-bar").GetAttribute("style"));

        // A fresh wizard reads the saved data back, and ticket 5103's first note holds the typed
        // text.
        var reloaded = Open();
        Assert.Equal("21", Select(reloaded, 3).GetAttribute("value"));
        Assert.Equal("2", Select(reloaded, 0).GetAttribute("value"));
        var licences = WebhookFixture.Data["Tickets"].AsArray().First(t => t["TicketId"].ToString() == "5103");
        Assert.Contains("Waiting for the licence order", licences["Notes"][0].ToString());
    }

    [Fact]
    public void CancelReloadsThePage()
    {
        var page = Open();
        Select(page, 3).Change("2");
        page.FindAll(".float-end button").First(b => b.TextContent == "Cancel").Click();
        Assert.EndsWith("/Project/StatusWizard/5001", Services.GetRequiredService<NavigationManager>().Uri);
    }
}

public class TreeTests : PageTest
{
    [Fact]
    public void DrawsANodePerTaskLinkedInSequence()
    {
        // The canvas asks the browser for its size, which bUnit has no layout for.
        JSInterop.Setup<Blazor.Diagrams.Core.Geometry.Rectangle>(_ => true).SetResult(new Blazor.Diagrams.Core.Geometry.Rectangle(0, 0, 1400, 1000));
        var page = Render<Tree>(p => p.Add(x => x.ProjectId, 5001));
        // A lambda over page, so once page is reassigned below it reads the new tree's non-public
        // Diagram property.
        var diagram = () => (BlazorDiagram)typeof(Tree).GetProperty("Diagram", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page.Instance);
        Until(page, () => Assert.Equal(5, diagram().Nodes.Count));
        var tasks = diagram().Nodes.Cast<ProjectTaskNodeModel>().ToList();
        Assert.Equal(5, tasks.Single(t => t.TaskTitle == "Install cabling").DaysDuration);
        // Each link end is cast to a single-port anchor and followed to the node owning its port,
        // so links compare as title pairs.
        string Task(Blazor.Diagrams.Core.Anchors.Anchor anchor) => ((ProjectTaskNodeModel)((Blazor.Diagrams.Core.Anchors.SinglePortAnchor)anchor).Port.Parent).TaskTitle;
        var links = diagram().Links.Select(l => (Task(l.Source), Task(l.Target))).ToList();
        Assert.Equal(3, links.Count);
        Assert.Contains(("Site survey", "Install cabling"), links);
        Assert.Contains(("Shut down servers", "Move racks"), links);

        var tickets = WebhookFixture.Data["Tickets"].AsArray();
        // Ten tasks with Sequence strings 1 to 10 and equal dates must come out by X as Step 1 to
        // Step 10, so Step 10 follows Step 9, not Step 1 as ordinal string order would place it.
        tickets.Add(System.Text.Json.Nodes.JsonNode.Parse("""{"TicketId": 5003, "Type": "Project", "ParentId": null, "Name": "Long project", "Status": 1}"""));
        tickets.Add(System.Text.Json.Nodes.JsonNode.Parse("""{"TicketId": 5106, "Type": "Deliverable", "ParentId": 5003, "Name": "Many steps", "Status": 1}"""));
        for (var sequence = 1; sequence <= 10; sequence++)
            tickets.Add(System.Text.Json.Nodes.JsonNode.Parse($$"""{"TicketId": {{5400 + sequence}}, "Type": "Task", "ParentId": 5106, "Name": "Step {{sequence}}", "Status": 1, "Sequence": "{{sequence}}", "StartDate": "2027-01-04T09:00:00", "EndDate": "2027-01-04T17:00:00"}"""));
        page = Render<Tree>(p => p.Add(x => x.ProjectId, 5003));
        Until(page, () => Assert.Equal(10, diagram().Nodes.Count));
        Assert.Equal(Enumerable.Range(1, 10).Select(s => "Step " + s), diagram().Nodes.Cast<ProjectTaskNodeModel>().OrderBy(t => t.Position.X).Select(t => t.TaskTitle));

        // An id with no tickets must leave the diagram empty once the page settles.
        page = Render<Tree>(p => p.Add(x => x.ProjectId, 5999));
        Settle(page);
        Assert.Empty(diagram().Nodes);
    }
}
