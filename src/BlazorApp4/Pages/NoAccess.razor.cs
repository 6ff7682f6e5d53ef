/*
 * Renders an error page for a denied request, taking the reason from the Error parameter.
 * BuildRenderTree emits font and style markup, sets the browser title, then builds a centred
 * container holding a heading, support advice and a timestamp. The timestamp comes from a field
 * set once when the component instance is created.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorApp4.Pages
{

    [Route ("/NoAccess/{Error}")]
    public class NoAccess : ComponentBase
    {
        private const string FontLink =
            "<link href=\"https://fonts.googleapis.com/css?family=Poppins\" rel=\"stylesheet\">\n";

        private const string PageStyle =
            "<style type=\"text/css\">\n" +
            "    body {\n" +
            "        font-family: poppins, sans-serif, Roboto;\n" +
            "        height: 100%;\n" +
            "        margin: 0;\n" +
            "    }\n" +
            "\n" +
            "    .container {\n" +
            "        display: flex;\n" +
            "        flex-direction: column;\n" +
            "        justify-content: center;\n" +
            "        align-items: center;\n" +
            "        height: 100vh;\n" +
            "        text-align: center;\n" +
            "    }\n" +
            " </style>\n\n";

        private const string SupportAdvice =
            "<p>If this error persists, please contact the Application Support team and provide a description of the action you were attempting.</p>\n    ";

        [SupplyParameterFromQuery]
        [Parameter]
        public string Error { get; set; }

        /// <summary>
        /// Captured at construction, so re-renders of the same instance show the same moment rather
        /// than the current time.
        /// </summary>
        DateTime now = DateTime.Now.ToLocalTime();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, FontLink);
            builder.AddMarkupContent(1, PageStyle);

            builder.OpenComponent<PageTitle>(2);
            // PageTitle sets the browser tab title from its child content fragment.
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Authorisation Error")));
            builder.CloseComponent();

            builder.AddMarkupContent(5, "\n\n");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "container");

            // Each branch uses its own sequence numbers (8 to 10 versus 11), so the renderer can
            // tell the two shapes apart when diffing.
            if (Error != null)
            {
                builder.OpenElement(8, "h3");
                builder.AddContent(9, "No Access: ");
                // AddContent writes the value as encoded text, not markup, so any HTML in the
                // parameter is shown literally.
                builder.AddContent(10, Error);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(11, "<h3>Unspecified Authorisation Error</h3>");
            }

            builder.AddMarkupContent(12, SupportAdvice);

            builder.OpenElement(13, "p");
            builder.AddContent(14, "It would also be helpful to provide them with the current date and time, which is ");
            builder.OpenElement(15, "strong");
            // Day first, then month and four-digit year, followed by a 24-hour time with every
            // field padded to two digits.
            builder.AddContent(16, now.ToString("dd/MM/yyyy HH:mm:ss"));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
