/*
 * Shows a table of pick list rows for the pick list named in the query string. When the page first
 * loads it asks the web-hook client for that list's details, keeps the returned JSON rows, and
 * renders again. The render shows a loading line while the request runs. After that it draws a
 * table whose fixed header names are also the property names read from each row. Below the title,
 * nothing is drawn when no rows come back.
 */
using BlazorApp4.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace BlazorApp4.Pages
{
    [Authorize]
    [Route("/Project/PickListStatus/")]
    public class PickListStatusGrid : ComponentBase
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// A client is built once for each component instance against a fixed base address, and
        /// every request goes through it.
        /// </summary>
        private IPickListInterface client = n8nClient.GetClient<IPickListInterface>("https://api-dev.webhooks.example/webhook/");

        /// <summary>
        /// This is filled from the query string, so /Project/PickListStatus/?PickListId=123 sets it
        /// to "123"; that value is passed unchanged to the details request.
        /// </summary>
        [SupplyParameterFromQuery]
        [Parameter]
        public string PickListId { get; set; }

        /// <summary>
        /// It starts empty, so Data.Any() is false and no table is drawn until a fetch has stored
        /// rows.
        /// </summary>
        private List<JsonElement> Data { get; set; } = new();
        private bool IsLoading { get; set; }

        protected override async Task OnInitializedAsync()
        {
             await GetData();
        }

        private async Task GetData()
        {
            // The flag is set before the await, so any render during the request shows the loading
            // text.
            IsLoading = true;

            Data = (await client.GetPicklistDetails(PickListId)).ToList();

            IsLoading = false;
            // This queues a render so the table or empty state replaces the loading text.
            StateHasChanged();

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<link href=\"https://fonts.googleapis.com/css?family=Poppins\" rel=\"stylesheet\">\n\n");
            builder.AddMarkupContent(1, "<style type=\"text/css\">\n\n    body {\n        font-family: Poppins, sans-serif, Roboto;\n    }\n    .table {\n        width:100%;\n        text-align:center;\n    }\n    td {\n        height: 50px;\n        vertical-align: middle\n    }\n    .align-left {\n        text-align:left;\n    }\n    \n</style>\n\n");

            builder.OpenComponent<PageTitle>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Pick List Status")));
            builder.CloseComponent();

            // Returning here keeps the table from being drawn while the request is in flight.
            if (IsLoading)
            {
                builder.AddMarkupContent(5, "<p>Loading...</p>");
                return;
            }

            if (Data.Any())
            {
                // Each header text is also the JSON property key read for its cell;
                // JsonElement.GetProperty throws KeyNotFoundException when a row lacks one of
                // these names.
                string[] columns = { "Picklist Ref", "Status", "Collected By", "Item Name", "Stock Item", "Stock Item Number" };

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "table-responsive");
                builder.OpenElement(8, "table");
                builder.AddAttribute(9, "class", "table");

                builder.OpenElement(10, "thead");
                builder.OpenElement(11, "tr");
                // Sequence numbers 12 and 13 repeat on each pass because they mark a position in
                // the code, not a loop iteration.
                foreach (var column in columns)
                {
                    builder.OpenElement(12, "th");
                    builder.AddContent(13, column);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(14, "\n                ");

                builder.OpenElement(15, "tbody");
                foreach (var row in Data)
                {
                    builder.OpenElement(16, "tr");
                    foreach (var column in columns)
                    {
                        builder.OpenElement(17, "td");
                        // JsonElement.ToString gives the bare value for strings and the raw JSON
                        // text otherwise, so {"Status":"Open"} shows Open and {"Stock Item
                        // Number":42} shows 42.
                        builder.AddContent(18, row.GetProperty(column).ToString());
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();

                // The first close ends the table and the second ends the responsive wrapper div.
                builder.CloseElement();
                builder.CloseElement();
            }
        }

    }

}
