/*
 * Tests the order line status grid and the networks stock pick list against the webhook server.
 * The grid tests open a project by id, tick rows by title and press buttons by label. They then
 * check the toasts, the row text and the lines in the server's ProjectLines table. Some tests
 * change WebhookFixture.Data directly to show the page reads the server again, or answer one hook
 * with Drop to reach its error path. The stock test builds a pick list, saves it, then renders the
 * status grid for the saved list.
 */
using AngleSharp.Dom;
using BlazorApp4.Pages;

namespace BlazorApp4.Tests;

public class OrderLineStatusGridTests : PageTest
{
    private IRenderedComponent<OrderLineStatusGrid> Open(int id)
    {
        var page = Render<OrderLineStatusGrid>(p => p.Add(x => x.Id, id));
        Until(page, () => Assert.Contains("Reload", page.Markup));
        Settle(page);
        return page;
    }

    private static void Click(IRenderedComponent<OrderLineStatusGrid> page, string text) =>
        page.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    private static IElement Row(IRenderedComponent<OrderLineStatusGrid> page, string title) =>
        page.FindAll("tbody tr").First(r => r.QuerySelector("label")?.TextContent.Contains(title) == true);

    private static void Select(IRenderedComponent<OrderLineStatusGrid> page, string title)
    {
        Settle(page);
        Row(page, title).QuerySelector("input[type=checkbox]").Change(true);
    }

    [Fact]
    public void GridGroupsLinesAndItsButtonsSelectToggleAndReload()
    {
        var page = Open(6001);
        var text = page.Find("tbody").TextContent;
        // Lines are grouped under their quote number and then their bundle: Q/2000/30001 comes
        // before Security bundle, which comes before its Firewall licence.
        Assert.True(text.IndexOf("Q/2000/30001") < text.IndexOf("Security bundle") && text.IndexOf("Security bundle") < text.IndexOf("Firewall licence"));
        Assert.Contains("Q/2000/30002", text);
        Assert.Contains("20/12/2026", Row(page, "Firewall appliance").TextContent);
        Assert.Contains("background-color:green", Row(page, "Wireless access point").QuerySelector(".badge").GetAttribute("style"));

        Click(page, "Select all");
        Assert.All(page.FindAll("input[type=checkbox]"), c => Assert.True(c.HasAttribute("checked")));
        Click(page, "Unselect all");
        Assert.All(page.FindAll("input[type=checkbox]"), c => Assert.False(c.HasAttribute("checked")));
        Click(page, "Toggle Budget Column");
        // Once shown, the budget column gives the line's hours, here 7.50 hours.
        Assert.Contains("7.50 hours", Row(page, "Installation engineer").TextContent);

        WebhookFixture.Data["ProjectLines"].AsArray().First(l => l["Id"].ToString() == "4")["OrderLineTitle"] = "Outdoor access point";
        Click(page, "Reload");
        Until(page, () => Assert.Contains("Outdoor access point", page.Markup));
    }

    [Fact]
    public void UnwonQuoteIsWarnedOfAndAProjectWithoutLinesSaysSo()
    {
        Assert.Contains("This Quote is not yet Won", Open(6002).Markup);
        Assert.Contains("There are no Order Lines associated with Project/Deliverable 6003", Open(6003).Markup);
    }

    [Fact]
    public void AwaitingInvoicingIsSetOnceThenRefused()
    {
        var page = Open(6001);
        Select(page, "Firewall licence");
        page.Find("input[name=BillingStartDate]").Change("2027-01-04");
        Click(page, "Set Selected Items as Awaiting Invoicing");
        Until(page, () => Assert.Contains("have been set to Awaiting Invoicing", page.Find(".toast-container").TextContent));
        Until(page, () => Assert.Contains("Awaiting Invoicing", Row(page, "Firewall licence").TextContent));
        Assert.StartsWith("2027-01-04", WebhookFixture.Data["ProjectLines"].AsArray().First(l => l["Id"].ToString() == "2")["BillingStartDate"].ToString());

        Select(page, "Firewall licence");
        Click(page, "Set Selected Items as Awaiting Invoicing");
        Until(page, () => Assert.Contains("Unable to change status", page.Find(".toast-container").TextContent));

        // With this hook answered by Drop, the same press must end in the general error toast.
        WebhookFixture.Answer = ("SetQuoteLineToAwaitingInvoicing", WebhookFixture.Drop);
        Click(page, "Set Selected Items as Awaiting Invoicing");
        Until(page, () => Assert.Contains("An error has occurred", page.Find(".toast-container").TextContent));
    }

    [Fact]
    public void PurchasingRequiredNeedsASiteWhoseAddressItFillsIn()
    {
        var page = Open(6001);
        Select(page, "Firewall appliance");
        Click(page, "Set Selected Items as Purchasing Required");
        // A line needing purchase cannot be set without a delivery site, and the toast says so.
        Assert.Contains("Please select or enter a delivery site", page.Find(".toast-container").TextContent);

        // Choosing site 103 fills the address inputs, the first with "9 Market Place", and the
        // site goes with the change; its postcode YO1 7HH is stored as AddressLine5.
        page.Find("#sites").Change("103");
        Assert.Equal("9 Market Place", page.FindAll("input.form-control")[0].GetAttribute("value"));
        Click(page, "Set Selected Items as Purchasing Required");
        Until(page, () => Assert.Contains("Pending Purchase", Row(page, "Firewall appliance").TextContent));
        Assert.Equal("YO1 7HH", WebhookFixture.Data["ProjectLines"].AsArray().First(l => l["Id"].ToString() == "1")["Site"]["AddressLine5"].ToString());
    }

    [Fact]
    public void CreateNewQuoteOpensTheAccountInCrm()
    {
        var page = Open(6001);
        Click(page, "Create new Quote");
        // The first argument of the open call must include the customer's account id from the
        // data.
        Assert.Contains("a0000000-0000-0000-0000-000000000001", JSInterop.VerifyInvoke("open").Arguments[0].ToString());
    }
}

public class NetworksStockTests : PageTest
{
    [Fact]
    public void PickListIsBuiltFromProductsAndBundlesSavedAndItsStatusListed()
    {
        var page = Render<NetworksStock>(p => p.Add(x => x.Id, 4001));
        Until(page, () => Assert.Contains("SFP module", page.Markup));
        Settle(page);
        // Finds a dropdown entry by the start of its text; products and bundles are both entries.
        var item = (string text) => page.FindAll(".dropdown-item").First(i => i.TextContent.StartsWith(text));
        // Filtering by "cab" leaves only Comms cabinet, and the filter is then cleared so all
        // entries show again.
        page.Find(".dropdown-menu input").Input("cab");
        Assert.Equal(new[] { "Comms cabinet" }, page.FindAll(".dropdown-item").Select(i => i.TextContent.Trim()));
        page.Find(".dropdown-menu input").Input("");

        // The Branch kit bundle adds each of its products with its own quantity: 2 switches, 1
        // MX68 and 4 patch leads.
        item("Branch kit").Click();
        var rows = () => page.FindAll("tbody tr").ToDictionary(r => r.Children[0].TextContent, r => r.QuerySelector("input").GetAttribute("value"));
        Assert.Equal(new Dictionary<string, string> { ["Cisco 9200 switch"] = "2", ["Meraki MX68"] = "1", ["Patch lead 1m"] = "4" }, rows());
        item("SFP module").Click();
        Assert.Equal("1", rows()["SFP module"]);
        // A product already in the list is not added twice, and a toast names it.
        item("Meraki MX68").Click();
        Assert.Contains("'Meraki MX68' has already been added", page.Find(".toast-container").TextContent);

        page.FindAll("tbody tr").First(r => r.TextContent.Contains("SFP module")).QuerySelector("input").Change("3");
        // The third cell follows the quantity: 3 SFP modules show 27.
        Assert.Equal("27", page.FindAll("tbody tr").First(r => r.TextContent.Contains("SFP module")).Children[2].TextContent);
        page.FindAll("tbody tr").First(r => r.TextContent.Contains("Meraki")).QuerySelector("button").Click();
        Assert.DoesNotContain("Meraki", page.Find("tbody").TextContent);

        page.FindAll("button").First(b => b.TextContent == "Save").Click();
        // Saving shows a link with the new pick list reference, "PL-" and five digits, and its
        // href holds the id of the last row in PickLists.
        Until(page, () => Assert.Matches("PL-\\d{5}", page.Find(".modal-dialog a").TextContent));
        var saved = WebhookFixture.Data["PickLists"].AsArray().Last();
        Assert.Contains(saved["PickListId"].ToString(), page.Find(".modal-dialog a").GetAttribute("href"));

        Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>().NavigateTo("/Project/PickListStatus/?PickListId=" + saved["PickListId"]);
        var status = Render<PickListStatusGrid>();
        // The status grid reads the pick list id from the query. Branch kit's three products plus
        // the SFP module, less the removed MX68, leave three rows.
        Until(status, () => Assert.Equal(3, status.FindAll("tbody tr").Count));
        Assert.Contains(status.FindAll("tbody tr"), r => r.TextContent.Contains("SFP module") && r.TextContent.Contains(saved["Ref"].ToString()));
    }

    [Fact]
    public void ABundleOfAProductWhoseGroupingHoldsOnlyCommasRequestsOne()
    {
        // Adds a product whose grouping is a lone comma, so its bundle entry in the dropdown has
        // empty text.
        WebhookFixture.Data["NetworksStock"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("""{"StockProductId": "50000000-0000-0000-0000-000000000009", "StockProductName": "Spare lead", "AvailableStockCount": 3, "NetworksStockGrouping": ","}"""));
        var page = Render<NetworksStock>(p => p.Add(x => x.Id, 4001));
        Until(page, () => Assert.Contains("Spare lead", page.Markup));
        Settle(page);
        page.FindAll(".dropdown-item").First(i => i.TextContent.Trim() == "").Click();
        // Choosing that empty entry adds Spare lead with quantity 1.
        Assert.Equal("1", page.FindAll("tbody tr").Single(r => r.TextContent.Contains("Spare lead")).QuerySelector("input").GetAttribute("value"));
    }
}
