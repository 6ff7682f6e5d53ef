/*
 * Lets a user pick one of a customer's open projects, found by the numeric route id. The user can
 * then either go to a deliverable wizard for it or notify the agent assigned to it. Up to three
 * further route segments are joined with slashes into an order number, which is passed to both the
 * wizard address and the notification. GetData sets IsLoading before its first await, stores the
 * list, clears the flag and asks for a render. The page therefore shows a spinner, then one entry
 * per project with a link and two buttons, or an alert. Client errors go only to the console.
 */
using BlazorApp4.Client;
using BlazorApp4.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BlazorApp4.Pages
{
    /// <summary>
    /// The four routes accept zero to three order segments; HaloProjectId must parse as an int or
    /// no route matches.
    /// </summary>
    [Route("/Project/Existing/{HaloProjectId:int}")]
    [Route("/Project/Existing/{HaloProjectId:int}/{OrderNumber}")]
    [Route("/Project/Existing/{HaloProjectId:int}/{OrderNumber}/{OrderNumber2}")]
    [Route("/Project/Existing/{HaloProjectId:int}/{OrderNumber}/{OrderNumber2}/{OrderNumber3}")]
    public class ProjectExistingDeliverable : ComponentBase
    {
        // Inject services if needed
        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        // Declare route parameters
        [Parameter]
        public int HaloProjectId { get; set; }
        [Parameter]
        public string OrderNumber { get; set; }
        [Parameter]
        public string OrderNumber2 { get; set; }
        [Parameter]
        public string OrderNumber3 { get; set; }

        /// <summary>
        /// Both the project lookup and the notification go through this one client built at
        /// construction.
        /// </summary>
        private IExistingProjectInterface client = n8nClient.GetClient<IExistingProjectInterface>("https://api-dev.webhooks.example/webhook/");
        /// <summary>
        /// It stays an empty list if the fetch throws, which leads to the "no open Projects" alert.
        /// </summary>
        private List<ExistingProjectTicketReference> data { get; set; } = new();
        private bool IsLoading { get; set; }

        /// <summary>
        /// Missing segments are null and join as empty text, so no segments give "//", one segment
        /// "Q" gives "Q//", and /Project/Existing/5/Q/2000/123 gives "Q/2000/123".
        /// </summary>
        private string FullOrderNumber => OrderNumber + "/" + OrderNumber2 + "/" + OrderNumber3;

        private void NavigateToProjectWizard(int ProjectId)
        {
            // Only the exact "//" (no order segments at all) switches to the fixed default;
            // partial values such as "Q//" pass through as they are.
            string sOrderNumber = FullOrderNumber == "//" ? "Q/2000/99999" : FullOrderNumber;

            // There is no "?" in the address, so the order number's slashes become extra path
            // segments; forceLoad false keeps navigation client-side, and replace false adds a
            // history entry.
            Navigation.NavigateTo($"/Project/DeliverableWizard/{ProjectId}/FromProjectId={HaloProjectId}&OrderNumber={sOrderNumber}"
                                    , false
                                    , false);
        }

        /// <summary>
        /// The parameter OrderNumber hides the route property; the button passes FullOrderNumber
        /// here. Failures are only written to the console, and the page shows no success or error.
        /// </summary>
        private async void NotifyPM(int TicketId, int? AgentId, string AgentName,  string OrderNumber)
        {
            try
            {
                await client.NotifyPM(TicketId, AgentId, AgentName, OrderNumber);
            }
            catch
            {
                Console.WriteLine("Error notifying the PM - check n8n");
            }
        }
        protected override async Task OnInitializedAsync()
        {
            // GetData returns void, so this finishes without waiting. GetData has already set
            // IsLoading synchronously, so the first render shows the spinner.
            GetData();
        }

        private async void GetData()
        {
            IsLoading = true;
            // When the call throws, data keeps its earlier value and the code still falls through
            // to clear the flag and render.
            try
            {
                data = await client.GetExistingOpenProjects(HaloProjectId);
            }
            catch
            {
                Console.WriteLine("Error loading the existing open Projects - check n8n");
            }
            IsLoading = false;
            // A render is requested here because the framework's render after initialization has
            // already happened before the list arrived.
            StateHasChanged();

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<link href='https://fonts.googleapis.com/css?family=Poppins' rel='stylesheet'>\n\n");
            builder.AddMarkupContent(1, "<style type=\"text/css\">\n\n    body {\n        font-family: Poppins, sans-serif, Roboto;\n    }\n\n</style>\n\n");

            builder.OpenComponent<PageTitle>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Link to Existing Deliverable")));
            builder.CloseComponent();

            if (IsLoading)
            {
                builder.AddMarkupContent(5, "<div class=\"text-center position-absolute top-50 start-50 translate-middle\"><p>Loading Customer's existing open Project details...</p>\n        <div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div></div>");
                return;
            }

            builder.AddMarkupContent(6, "<h2>Link Quote Lines to an existing Halo Project</h2>");
            builder.AddMarkupContent(7, "<p>Select an existing open Project for this customer:</p>");

            // A null result from the client, an empty list and a failed fetch all skip to the
            // alert at the end.
            if (data != null && data.Any())
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "list-group");

                // Each foreach iteration has its own ticket variable, so each button's lambda acts
                // on that row's ticket.
                foreach (var ticket in data)
                {
                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "list-group-item list-group-item-action");

                    builder.OpenElement(12, "span");
                    builder.AddAttribute(13, "style", "font-weight:bold; width: 100px; display: inline-block;");
                    builder.AddContent(14, ticket.TicketId);
                    builder.CloseElement();
                    builder.AddContent(15, " ");
                    builder.AddContent(16, ticket.Name);
                    builder.AddMarkupContent(17, "<br>\n\n                    ");

                    builder.OpenElement(18, "div");
                    builder.AddAttribute(19, "style", "padding-left: 100px; padding-bottom: 10px;");

                    builder.OpenElement(20, "a");
                    // The ticket id is appended as a query value, and target _blank opens it in a
                    // new tab.
                    builder.AddAttribute(21, "href", "https://halo.helpdesk.example/ticket?id=" + ticket.TicketId.ToString());
                    builder.AddAttribute(22, "class", "btn btn-sm btn-outline-info");
                    builder.AddAttribute(23, "target", "_blank");
                    builder.AddMarkupContent(24, "\n                            Open ");
                    builder.AddContent(25, ticket.TicketId);
                    builder.CloseElement();
                    builder.AddMarkupContent(26, "\n                        ");

                    builder.OpenElement(27, "button");
                    builder.AddAttribute(28, "class", "btn btn-sm btn-outline-info");
                    // Creating the callback with this as receiver makes the component render again
                    // after the click handler runs.
                    builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToProjectWizard(ticket.TicketId)));
                    builder.AddMarkupContent(30, "\n                            Link Sales Order to Deliverables\n                        ");
                    builder.CloseElement();
                    builder.AddMarkupContent(31, "\n                        ");

                    builder.OpenElement(32, "button");
                    builder.AddAttribute(33, "class", "btn btn-sm btn-outline-info");
                    // FullOrderNumber is read when the button is clicked, not when the list is
                    // drawn.
                    builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NotifyPM(ticket.TicketId, ticket.AgentId, ticket.AgentName, FullOrderNumber)));
                    builder.AddMarkupContent(35, "\n                            Notify PM (");
                    builder.AddContent(36, ticket.AgentName);
                    builder.AddMarkupContent(37, ")\n                        ");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                // Returning here keeps the empty-result alert from also being drawn under a
                // populated list.
                return;
            }

            builder.AddMarkupContent(38, "<div class=\"alert alert-danger\" role=\"alert\">\n            No open Projects found for this customer.\n        </div>");
        }
    }



}
