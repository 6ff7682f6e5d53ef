/*
 * Drives the customer onboarding page against the webhook server. Each test opens a customer, acts
 * on tiles and their dialogs, then checks the markup; for writes it also reads the stored mappings
 * back through the typed client. Tile reduces a tile to its text without whitespace, so a header
 * and its count read as one word such as "Firewall2". Dialogs are found again by a piece of their
 * text instead of being held, because rerenders replace the elements. The one test that sets
 * WebhookFixture.Answer puts it back to null before its next call that must succeed.
 */
using BlazorApp4.Client;
using BlazorApp4.Pages;

namespace BlazorApp4.Tests;

public class CustomerOnboardingTests : PageTest
{
    private ICustomerOnboardingClient client => n8nClient.GetClient<ICustomerOnboardingClient>();

    private IRenderedComponent<CustomerOnboarding> Open(int customerId)
    {
        var page = Render<CustomerOnboarding>(p => p.Add(x => x.CustomerId, customerId));
        // Waits for the mapping tiles, service tiles and pillars to appear and for every spinner
        // to go, so a test starts only once all the page's loads have come back.
        Until(page, () => Assert.True(page.FindAll(".mapping-tile").Any() && page.FindAll(".service-tile").Any()
            && page.FindAll(".pillars-container").Any() && !page.FindAll(".spinner-border").Any()));
        return page;
    }

    /// <summary>
    /// The header "Firewall" followed by a count of 2 becomes "Firewall2", and callers check it
    /// with StartsWith.
    /// </summary>
    private static string Tile(IRenderedComponent<CustomerOnboarding> page, string name) =>
        string.Concat(page.FindAll(".mapping-tile").First(t => t.QuerySelector(".mapping-tile-header").TextContent == name).TextContent.Where(c => !char.IsWhiteSpace(c)));

    private static void ClickTile(IRenderedComponent<CustomerOnboarding> page, string name, string part)
    {
        Settle(page);
        page.FindAll(".mapping-tile").First(t => t.QuerySelector(".mapping-tile-header").TextContent == name).QuerySelector(part).Click();
    }

    private static AngleSharp.Dom.IElement Dialog(IRenderedComponent<CustomerOnboarding> page, string title)
    {
        AngleSharp.Dom.IElement found = null;
        // The assignment inside the retried check keeps the element from the attempt that passed.
        // Last is used because a dialog opened on top comes later in the markup than the one under
        // it.
        Until(page, () => found = page.FindAll(".modal-dialog").Last(d => d.TextContent.Contains(title)));
        return found;
    }

    private static void ClickButton(AngleSharp.Dom.IElement dialog, string text) =>
        dialog.QuerySelectorAll("button").First(b => b.TextContent.Trim() == text).Click();

    [Fact]
    public void PageShowsPillarsTilesAndCatalogueAndCountsBySite()
    {
        var page = Open(1);
        Until(page, () => Assert.Contains("Service Portal", page.Markup));
        Assert.Contains("Sam Jones", page.Markup);
        Assert.Contains("CARE Network", page.Markup);
        Assert.DoesNotContain("Retired Type", page.Markup);
        Assert.Contains("This icon is missing!", page.Markup);
        // Customer 1 counts two firewalls across all sites; choosing site 102 below must drop the
        // count to one.
        Until(page, () => Assert.StartsWith("Firewall2", Tile(page, "Firewall")));
        Assert.Contains("healthy-tile", page.Find(".mapping-tile:nth-child(2) .mapping-tile-header").ClassName);
        Assert.Contains("warning-tile", page.Find(".mapping-tile:nth-child(1) .mapping-tile-header").ClassName);

        page.Find("select.form-select").Change("102");
        Until(page, () => Assert.StartsWith("Firewall1", Tile(page, "Firewall")));
    }

    [Fact]
    public void TileCountOpensItsAssets()
    {
        var page = Open(1);
        Until(page, () => Assert.StartsWith("Firewall2", Tile(page, "Firewall")));
        ClickTile(page, "Firewall", ".mapping-count");
        Until(page, () => Assert.Contains("FW-HULL-01", Dialog(page, "Key Field 1").TextContent));
        Assert.DoesNotContain("northwind.onmicrosoft.com", Dialog(page, "Key Field 1").TextContent);
    }

    [Fact]
    public async Task AddOnAFreeTextTileStoresTheMapping()
    {
        var page = Open(1);
        ClickTile(page, "Firewall", ".edit-button");
        ClickButton(Dialog(page, "Firewall Mappings"), "Add");
        page.Find("textarea").Change("Spare firewall in the store room");
        ClickButton(Dialog(page, "Add New Firewall Mapping"), "Save");
        Until(page, () => Assert.Contains("Spare firewall in the store room", Dialog(page, "Firewall Mappings").TextContent));
        Assert.DoesNotContain(page.FindAll(".modal-dialog"), d => d.TextContent.Contains("Add New"));
        // The mapping is checked at the webhook, not only in the dialog: it must be stored for
        // customer 1 with asset type 5.
        Assert.Contains(await client.GetMappings(1, 0), m => m.MappingValue == "Spare firewall in the store room" && m.AssetType == 5);
    }

    [Fact]
    public void FindMapsAnUnknownAssetToTheCustomer()
    {
        var page = Open(2);
        // Customer 2 starts with no backups mapped; picking BK-7781 from the unmapped list must
        // raise the tile's count to 1.
        Until(page, () => Assert.StartsWith("Backup0", Tile(page, "Backup")));
        ClickTile(page, "Backup", ".edit-button");
        ClickButton(Dialog(page, "Backup Mappings"), "Find");
        Until(page, () => Assert.Contains("BK-7781", Dialog(page, "unmapped asset").TextContent));
        Dialog(page, "unmapped asset").QuerySelector("select").Change("BK-7781");
        Until(page, () => Assert.StartsWith("Backup1", Tile(page, "Backup")));
    }

    [Fact]
    public async Task CannotFindMyCustomerCreatesAMappingWithItsPatchingPolicy()
    {
        var page = Open(1);
        ClickTile(page, "Backup", ".edit-button");
        ClickButton(Dialog(page, "Backup Mappings"), "Find");
        Until(page, () => Assert.Contains("I can't find my customer", Dialog(page, "unmapped asset").TextContent));
        Dialog(page, "unmapped asset").QuerySelector("select").Change("notfound");
        // The patching dropdown renders only after the "notfound" choice, so the change is retried
        // until the dropdown exists.
        Until(page, () => page.Find("#patchingDropdown").Change("4"));
        // With AddMapping answered by Drop the first Save fails, and the check below requires the
        // Save button to be enabled again so the user can retry.
        WebhookFixture.Answer = ("AddMapping", WebhookFixture.Drop);
        ClickButton(Dialog(page, "create a new mapping"), "Save");
        Until(page, () => Assert.False(Dialog(page, "create a new mapping").QuerySelectorAll("button").First(b => b.TextContent.Trim() == "Save").HasAttribute("disabled")));
        WebhookFixture.Answer = null;
        ClickButton(Dialog(page, "create a new mapping"), "Save");
        Until(page, () => Assert.Empty(page.FindAll(".modal-dialog")));
        // The new mapping is taken as the last one stored for customer 1. It must be flagged
        // RequiresCreation and carry asset type 12.
        var created = (await client.GetMappings(1, 0)).Last();
        Assert.True(created.RequiresCreation);
        Assert.Equal(12, created.AssetType);
    }

    [Fact]
    public void AddOnAnOpenLinkTileOpensItsUrl()
    {
        var page = Open(1);
        ClickTile(page, "Password Vault", ".edit-button");
        ClickButton(Dialog(page, "Password Vault Mappings"), "Add");
        // On a tile of this kind, Add opens the tile's URL in a new tab through the JS open call
        // instead of showing an add dialog.
        Assert.Equal(new object[] { "https://vault.example/new-entry", "_blank" }, JSInterop.VerifyInvoke("open").Arguments);
    }

    [Fact]
    public async Task EditShowsTheRowAndSavesItsNewValue()
    {
        var page = Open(1);
        ClickTile(page, "Firewall", ".edit-button");
        ClickButton(Dialog(page, "Firewall Mappings").QuerySelectorAll("tr").First(r => r.TextContent.Contains("FortiGate")), "Edit");
        var edit = Dialog(page, "Edit Firewall Mapping");
        // The edit dialog's textarea is filled from the chosen row before any change is made.
        Assert.Equal("FortiGate 60F in the comms room", edit.QuerySelector("textarea").GetAttribute("value"));
        edit.QuerySelector("textarea").Change("FortiGate 80F in the comms room");
        ClickButton(Dialog(page, "Edit Firewall Mapping"), "Save");
        Until(page, () => Assert.Contains("FortiGate 80F", Dialog(page, "Firewall Mappings").TextContent));
        // Mapping 1 must hold the new text at the webhook, not only in the dialog.
        Assert.Equal("FortiGate 80F in the comms room", (await client.GetMappings(1, 101)).Single(m => m.Id == 1).MappingValue);
    }

    [Fact]
    public async Task DeleteRemovesTheMappingAtTheWebhookAndFromTheTable()
    {
        var page = Open(2);
        ClickTile(page, "Firewall", ".edit-button");
        ClickButton(Dialog(page, "Firewall Mappings").QuerySelectorAll("tr").First(r => r.TextContent.Contains("Meraki")), "Delete");
        Until(page, () => Assert.DoesNotContain("Meraki", Dialog(page, "Firewall Mappings").TextContent));
        // Mapping 3, the Meraki row, must be gone from customer 2's stored mappings as well as
        // from the table.
        Assert.DoesNotContain(await client.GetMappings(2, 0), m => m.Id == 3);
    }

    [Fact]
    public void SitesDialogLooksUpPostcodesAndAddsANamedSite()
    {
        var page = Open(2);
        // Waits until customer 2's sites have loaded into the selector before opening the Sites
        // dialog.
        Until(page, () => Assert.Contains("Contoso House", page.Find("select.form-select").TextContent));
        ClickTile(page, "Sites", ".edit-button");
        Assert.Contains("9 Market Place", Dialog(page, "Site Name").TextContent);
        ClickButton(Dialog(page, "Site Name"), "Add");
        // Finds the add-site dialog again on every use, since each rerender replaces its elements.
        var lookup = () => Dialog(page, "Add New Site");
        lookup().QuerySelector("input").Change("ZZ9 9ZZ");
        ClickButton(lookup(), "Look Up Address");
        Until(page, () => Assert.Contains("No addresses were found", lookup().TextContent));
        lookup().QuerySelector("input").Change("NE1 3RE");
        ClickButton(lookup(), "Look Up Address");
        Until(page, () => lookup().QuerySelector("select").Change("1"));
        Assert.Equal("10 Quay Street", lookup().QuerySelector("input[placeholder='Address Line 1']").GetAttribute("value"));
        ClickButton(lookup(), "Add Site");
        // Without a site name, the click shows the required message and the dialog stays open.
        Assert.Contains("Site Name is required", lookup().TextContent);
        lookup().QuerySelector("input[placeholder='Site Name']").Change("Quayside");
        var before = Tile(page, "Sites");
        ClickButton(lookup(), "Add Site");
        Until(page, () => Assert.Contains("Quayside", Dialog(page, "Site Name").TextContent));
        // The Sites tile's text, taken before the add, must change once the new site is stored.
        Until(page, () => Assert.NotEqual(before, Tile(page, "Sites")));
    }
}
