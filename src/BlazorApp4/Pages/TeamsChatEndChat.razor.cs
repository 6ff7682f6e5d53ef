/*
 * A routed page requiring authorization that displays a static notice. During initialization it
 * calls EndChat on an ITeamsChatClient from n8nClient.GetClient, passing the route Id plus ChatId,
 * AgentId and LoggedInAgentId from the query string. The notice is the same whatever the call
 * does. It may show before the call returns, because Blazor renders when OnInitializedAsync first
 * awaits.
 */
#pragma warning disable 1591

namespace BlazorApp4.Pages
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Net.Http;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    using global::Microsoft.JSInterop;
#nullable restore
#line 3 "Pages\Teams\TeamsChatEndChat.razor"
using BlazorApp4.Client; 

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Authorization.AuthorizeAttribute()]
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/Teams/EndChat/{Id:int}")]
    public class TeamsChatEndChat : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<link href=\'https://fonts.googleapis.com/css?family=Poppins\' rel=\'stylesheet\'>\n\n");
            __builder.AddMarkupContent(1, @"<style type=""text/css"">

    body {
        font-family: Poppins, sans-serif, Roboto;
        zoom: 0.8;
    }
    
</style>

");
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(2);
            __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(4, "Teams Chat: End Chat");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "\n\n");
            __builder.AddMarkupContent(6, "<p>A request has been submitted to remove all members of the chat.</p>\n\n");
            __builder.AddMarkupContent(7, "<p>You may now close this window.</p>");
        }
        #pragma warning restore 1998
#nullable restore
#line 27 "Pages\Teams\TeamsChatEndChat.razor"
       
    /// <summary>
    /// The int constraint on the route means a non-numeric segment never reaches this page.
    /// </summary>
    [Parameter]
    public int Id { get; set; }

    /// <summary>
    /// Passed through unchanged, so a missing ChatId reaches EndChat as null, while missing integer
    /// values arrive as 0.
    /// </summary>
    [SupplyParameterFromQuery]
    [Parameter]
    public string ChatId { get; set; }

    [SupplyParameterFromQuery]
    [Parameter]
    public int AgentId { get; set; }

    [SupplyParameterFromQuery]
    [Parameter]
    public int LoggedInAgentId { get; set; }

    [Inject]
    private NavigationManager NavManager { get; set; }

    [Inject]
    private HttpClient Http { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Created when the component is constructed, outside dependency injection.
    /// </summary>
    private ITeamsChatClient client = n8nClient.GetClient<ITeamsChatClient>();

    protected override async Task OnInitializedAsync()
    {
        // Runs once per component instance. An exception from EndChat escapes OnInitializedAsync
        // to the renderer, and the notice text above does not change either way.
        await client.EndChat(Id, ChatId, AgentId, LoggedInAgentId);
    }

#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
