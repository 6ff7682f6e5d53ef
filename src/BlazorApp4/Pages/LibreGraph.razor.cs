/*
 * Shows four network graphs for one asset and ticket as images whose addresses point at a webhook
 * endpoint. The asset, ticket and agent ids come from the query string. OnInitializedAsync copies
 * the raw HMAC text out of the current URL, or sends the user to a no-access page when the URL has
 * none. BuildRenderTree then appends the agent id and that text to every image address.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.Specialized;
using System.Web;
namespace BlazorApp4.Pages;

[Authorize]
[Route("/Libre/Graph/")]
public class LibreGraph : ComponentBase
{
  


  [Inject] private NavigationManager NavManager { get; set; }

  [Inject] private HttpClient Http { get; set; }

  [Inject] private IJSRuntime JSRuntime { get; set; }

  [SupplyParameterFromQuery]
  [Parameter]
  public int AssetId { get; set; }
  [SupplyParameterFromQuery]
  [Parameter]
  public int TicketId { get; set; }
  [SupplyParameterFromQuery]
  [Parameter]
  public string HMAC { get; set; }
  [SupplyParameterFromQuery]
  [Parameter]
  public int AgentId { get; set; }
  [SupplyParameterFromQuery]
  [Parameter]
  public int LoggedInAgentId { get; set; }



  /// <summary>
  /// Holds the HMAC exactly as written in the address, escapes included, unlike the decoded HMAC
  /// parameter above; it stays null when the URL has none.
  /// </summary>
  private string HMACRaw { get; set; }

  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    // For AssetId 12 and TicketId 34 this is the address from BaseUrl followed by
    // LibreNMS/Graph?AssetId=12&TicketId=34; any id missing from the query binds as 0.
    string graphUrl = Client.n8nClient.BaseUrl("https://api.example/webhook/") + "LibreNMS/Graph?AssetId=" + AssetId + "&TicketId=" + TicketId;
    // Placed last in every image address, so the HMAC text, which runs to the end of the original
    // query, also ends each request.
    string signature = "LoggedInAgentId=" + LoggedInAgentId + "&HMAC=" + HMACRaw;

    builder.AddMarkupContent(0, "<link href='https://fonts.googleapis.com/css?family=Poppins' rel='stylesheet'>\n\n");
    builder.AddMarkupContent(1, "<style type=\"text/css\">\n\n    body {\n        font-family: Poppins, sans-serif, Roboto;\n    }\n\n</style>\n\n");
    builder.OpenComponent<PageTitle>(2);
    builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Libre Graph")));
    builder.CloseComponent();
    builder.AddMarkupContent(5, "\n\n\n");

    builder.OpenElement(6, "div");
    builder.AddAttribute(7, "style", "display: flex; flex-wrap: wrap;");

    builder.OpenElement(8, "div");
    builder.AddAttribute(9, "style", "flex: 1 0 50%;");
    builder.AddMarkupContent(10, "<h5>Uptime:</h5>\n        ");
    builder.OpenElement(11, "img");
    builder.AddAttribute(12, "style", "max-width:100%");
    // The uptime graph sends no GraphType; the other three put theirs before the signature.
    builder.AddAttribute(13, "src", graphUrl + "&" + signature);
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(14, "\n    ");

    builder.OpenElement(15, "div");
    builder.AddAttribute(16, "style", "flex: 1 0 50%;");
    builder.AddMarkupContent(17, "<h5>Latency:</h5>\n        ");
    builder.OpenElement(18, "img");
    builder.AddAttribute(19, "style", "max-width:100%");
    builder.AddAttribute(20, "src", graphUrl + "&GraphType=device_icmp_perf&" + signature);
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(21, "\n    ");

    builder.OpenElement(22, "div");
    builder.AddAttribute(23, "style", "flex: 1 0 50%;");
    builder.AddMarkupContent(24, "<h5>Traffic:</h5>\n        ");
    builder.OpenElement(25, "img");
    builder.AddAttribute(26, "style", "max-width:100%");
    builder.AddAttribute(27, "src", graphUrl + "&GraphType=device_bits&" + signature);
    builder.CloseElement();
    builder.CloseElement();
    builder.AddMarkupContent(28, "\n    ");

    builder.OpenElement(29, "div");
    builder.AddAttribute(30, "style", "flex: 1 0 50%;");
    builder.AddMarkupContent(31, "<h5>Availability:</h5>\n        ");
    builder.OpenElement(32, "img");
    builder.AddAttribute(33, "style", "max-width:100%");
    builder.AddAttribute(34, "src", graphUrl + "&GraphType=device_availability&" + signature);
    builder.CloseElement();
    builder.CloseElement();

    builder.CloseElement();
  }

  protected override async Task OnInitializedAsync()
  {
    UriBuilder uri = new UriBuilder(NavManager.Uri);
    // The method has no await, so HMACRaw is set before the first render.
    if (uri.Query.Contains("HMAC=")) //HMAC Check
    {
      NameValueCollection qscoll = HttpUtility.ParseQueryString(uri.Query);
      // Takes everything after the first HMAC= up to the end of the query: for
      // ?AssetId=5&LoggedInAgentId=3&HMAC=ab12 this gives ab12, and any parameters after it would
      // be included too.
      string hmacfull = uri.Query.Substring(uri.Query.IndexOf("HMAC=") + 5);


      HMACRaw = hmacfull;




    }
    else
    {
      // Without an HMAC the user is redirected to the no-access route, with the reason in its
      // path.
      NavManager.NavigateTo("/NoAccess/HMAC Missing");
    }
  }


}
