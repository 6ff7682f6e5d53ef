/*
 * Renders the CPQ pages against the webhook server and checks them through their markup, and calls
 * the HMAC helper directly. The connectivity test takes one page through a found postcode, an
 * unknown postcode, a lookup answered by Drop and a found postcode again, so each later step also
 * shows the page recovering from the one before. WebhookFixture.Answer names one hook and the
 * answer it gets, and the test sets it back to null before the next lookup that must succeed.
 */
using System.Security.Cryptography;
using System.Text;
using BlazorApp4.Helpers;
using BlazorApp4.Pages.CPQModules;

namespace BlazorApp4.Tests;

public class CpqTests : PageTest
{
    [Fact]
    public void ConnectivityLooksUpAddressesAndShowsTheChosenPrice()
    {
        var page = Render<CPQConnectivity>();
        page.Find("#postcode").Change("NE1 3RE");
        page.Find("button").Click();
        // NE1 3RE gives three options in the address select, and the option at index 1 is chosen
        // below.
        Until(page, () => Assert.Equal(3, page.FindAll("label select option").Count));
        Assert.Contains("Tyne Design Ltd", page.Find("label select").TextContent);

        page.Find("label select").Change(page.FindAll("label select option")[1].GetAttribute("value"));
        Assert.Contains("Selected Address: Quayside Offices", page.Markup);
        Assert.Equal(new[] { "Term", "Bandwidth", "Contoso DC", "Sky", "Virgin Media", "Virtual1" }, page.FindAll("thead th").Select(t => t.TextContent));
        page.FindAll("table button").First(b => b.GetAttribute("title") == "On-Net").Click();
        Assert.Contains("btn-success", page.FindAll("table button").First(b => b.GetAttribute("title") == "On-Net").ClassName);
        Assert.Contains("Virgin Media", page.Find(".card").TextContent);

        // An unknown postcode must remove the address select rather than keep the earlier
        // addresses.
        page.Find("#postcode").Change("ZZ1 1ZZ");
        page.Find("button").Click();
        Until(page, () => Assert.Empty(page.FindAll("label select")));

        WebhookFixture.Answer = ("AddressLookup", WebhookFixture.Drop);
        page.Find("button").Click();
        Settle(page);
        WebhookFixture.Answer = null;
        page.Find("#postcode").Change("NE1 3RE");
        page.Find("button").Click();
        Until(page, () => Assert.Equal(3, page.FindAll("label select option").Count));
    }

    [Fact]
    public void CatalogueShowsTheTreeUnderItsTopProductAndTogglesBranches()
    {
        var page = Render<CPQProductCatalogue>();
        Until(page, () => Assert.Equal(new[] { "⬇Connectivity", "⬇Security", "Support hours" }, page.FindAll(".container > div > div > button").Select(b => b.TextContent.Trim())));
        Assert.DoesNotContain("Catalogue", page.Markup);
        var branch = () => page.FindAll("button").First(b => b.TextContent.Contains("Connectivity"));
        branch().Click();
        Assert.Contains("Leased line", page.Markup);
        branch().Click();
        Assert.DoesNotContain("Leased line", page.Markup);
    }

    [Fact]
    public void HmacIsValidOnlyForTheRightCodeAndAKnownAlgorithm()
    {
        // Builds the Base64 HMAC-SHA256 of the same message under a given key, so only code("key")
        // matches the key passed to ValidateHmac. The last case shows that an unknown algorithm
        // name fails even with that matching code.
        var code = (string key) => Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes("ticket=7001")));
        Assert.True(HMACHelper.ValidateHmac("ticket=7001", "key", code("key")));
        Assert.False(HMACHelper.ValidateHmac("ticket=7001", "key", code("other key")));
        Assert.False(HMACHelper.ValidateHmac("ticket=7001", "key", code("key"), "HMACNOPE"));
    }
}
