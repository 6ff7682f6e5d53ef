/*
 * Renders the root page, which the Authorize attribute limits to authorised users, with the
 * browser title Home and a fixed placeholder body.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorApp4.Pages;

[Authorize]
[Route("/")]
public class Home : ComponentBase
{
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenComponent<PageTitle>(0);
    builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Home")));
    builder.CloseComponent();
    builder.AddMarkupContent(3, "\n");
    builder.AddMarkupContent(4, "<body>\n    Nothing here.\n</body>");
  }
}
