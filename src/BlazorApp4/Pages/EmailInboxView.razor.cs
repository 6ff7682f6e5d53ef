/*
 * Shows the emails for one ticket in a two-pane inbox and lets the user request an AI-written
 * reply draft for the selected one. GetEmails loads the list through the shared client and redraws
 * the page itself, calling StateHasChanged before and after its await. Clicking a list entry makes
 * it the selected email shown in the right pane. One flag opens the AI panel, and GetAIResponse
 * fills the selected email's AIOutput while a second flag shows the Thinking indicator.
 * BuildRenderTree reads only these fields, so each handler changes state and the page is
 * re-rendered from it.
 */
using static BlazorApp4.Client.n8nClient;
using BlazorApp4.Client;
using BlazorApp4.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorApp4.Pages
{

    /// <summary>
    /// The int constraint means a path whose last segment is not an integer never reaches this
    /// page; the matched value is bound to HaloTicketId and sent with the list request.
    /// </summary>
    [Route("/Project/EmailInboxView/{HaloTicketId:int}")]
    public class EmailInboxView : ComponentBase
    {
        [Parameter]
        public int HaloTicketId { get; set; }

	  /// <summary>
	  /// Null means nothing is selected and the right pane shows its placeholder; GetEmails sets it
	  /// to null on every load, so a refresh always clears the selection.
	  /// </summary>
	  private Email selectedEmail { get; set; }

    
	  [Inject] private HttpClient Http { get; set; }
	    
	    private string apiKey = "YOUR_API_KEY";
	    /// <summary>
	    /// Built once per component instance from the webhook base address; both the list request
	    /// and the AI request go through it.
	    /// </summary>
	    private IEmailInterface client = GetClient<IEmailInterface>("https://api.example/webhook/");

		  private bool IsSaving { get; set; }

		  private bool IsLoading { get; set; }

        /// <summary>
        /// Decides whether the AI Assistant panel is drawn under the selected email; the AI button
        /// turns it on, Cancel turns it off, and selecting another email turns it off again.
        /// </summary>
        private bool AcknowledgeActionVisible { get; set; }

        /// <summary>
        /// True only while GetAIResponse awaits the service; it swaps the Generate button for the
        /// Thinking indicator.
        /// </summary>
        private bool GeneratingAIResponse { get; set; }
		

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<link href='https://fonts.googleapis.com/css?family=Poppins' rel='stylesheet'>\n\n");
            builder.AddMarkupContent(1, "<style type=\"text/css\">\n\n    body {\n        font-family: Poppins, sans-serif, Roboto;\n    }\n\n    .inbox-container {\n        position:absolute;\n        width:100%;\n        top: 0;\n        left: 0;\n    }\n\n    .email-container {\n        min-height: 400px;\n        max-height: 600px;\n        overflow-y: auto;\n        border: 1px solid #ddd;\n        border-radius: 10px;\n        padding: 10px;\n    }\n\n    .list-group-item {\n        margin-bottom: 8px;\n    }\n\n    .inbox-header {\n        padding-left: 10px;\n        padding-top: 10px;\n        padding-bottom: 18px;\n    }\n\n    .left {\n        position:absolute;\n        top:0;\n        bottom:0;\n        width: 35%;\n        height: calc(100vh - 70px);\n        min-height: calc(100vh - 70px);\n        overflow-y: auto;\n        float:left;\n    }\n\n    .right {\n        margin-left: 35%;\n        padding-top: 10px;\n        padding-left:10px;\n        padding-right: 10px;\n        width: 65%;\n        max-width: 65%;\n        word-wrap: break-word;\n    }\n\n    .email {\n        border-bottom: 1px solid #ddd;\n        width: 100%;\n    }\n\n    .email .subject {\n        font-weight: bold;\n    }\n\n    .rotating  {\n        animation: rotating 1.5s linear infinite;\n    }\n    @keyframes rotating {\n      to{ transform: rotate(360deg); }\n    }\n\n</style>\n\n");
            builder.OpenComponent<PageTitle>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Email")));
            builder.CloseComponent();

            // Returns before any element is opened, so no CloseElement calls are owed; while a
            // load runs, only the font link, the styles and the title are output.
            if (IsLoading)
            {
                builder.AddMarkupContent(5, "<p><em>Loading...</em></p>");
                return;
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "inbox-container");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "left");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "inbox-header");
            builder.OpenElement(12, "button");
            // Refresh reruns the full load, which clears the selection, so the right pane goes
            // back to its placeholder.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetEmails()));
            builder.AddAttribute(14, "class", "btn btn-outline-secondary");
            builder.AddContent(15, "Refresh");
            builder.CloseElement();
            builder.CloseElement();

            // A null list, left by a failed load, renders no entries. Every entry reuses sequence
            // numbers 16 to 40 because those numbers mark positions in this code, not individual
            // emails.
            foreach (Email email in data ?? new List<Email>())
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "list-group");
                // The whole group is clickable, and the lambda captures this loop's email, so each
                // entry selects its own message.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectEmail(email)));
                builder.AddAttribute(19, "role", "tablist");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "list-group-item list-group-item-action flex-column align-items-start");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "d-flex w-100 justify-content-between");
                builder.OpenElement(24, "h5");
                builder.AddAttribute(25, "class", "mb-1");
                builder.OpenElement(26, "strong");
                builder.AddContent(27, email.Subject);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(28, "\n                      ");
                builder.OpenElement(29, "small");
                // The wizard mark flags entries that already hold an AI draft.
                if (!string.IsNullOrEmpty(email.AIOutput))
                {
                    builder.AddMarkupContent(30, "🧙");
                }
                builder.AddContent(31, email.Date.ToShortDateString());
                builder.CloseElement();
                builder.CloseElement();
                // The sender and recipient line appears only when both addresses are present; one
                // address alone is not shown.
                if (!string.IsNullOrEmpty(email.From) && !string.IsNullOrEmpty(email.To))
                {
                    builder.OpenElement(32, "small");
                    builder.AddContent(33, email.From);
                    builder.AddContent(34, " > ");
                    builder.AddContent(35, email.To);
                    builder.CloseElement();
                }
                builder.OpenElement(36, "p");
                builder.AddAttribute(37, "class", "mb-1");
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "style", "max-height: 50px; overflow: hidden;");
                builder.AddContent(40, email.BodyPreview);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // This runs only for a non-null list, so the empty-inbox message appears after a
            // successful load that returned nothing, but not after a failed one.
            if (data != null && data.Count == 0)
            {
                builder.AddMarkupContent(41, "<em>No messages to display</em>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(42, "\n\n        ");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "right");
            if (selectedEmail != null)
            {
                builder.OpenElement(45, "div");
                builder.OpenElement(46, "button");
                // This button only opens the AI panel; no request is made until Generate is
                // pressed inside it.
                builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AcknowledgeActionVisible = true));
                builder.AddAttribute(48, "class", "btn btn-outline-primary");
                builder.AddMarkupContent(49, "\n                        🧙 Send to Customer using AI Assistant\n                    ");
                builder.CloseElement();
                builder.AddMarkupContent(50, "\n\n                    ");
                builder.AddMarkupContent(51, "<button class=\"btn btn-outline-secondary\">\n                        ↩\uFE0F Reply\n                    </button>\n\n                    <hr>");
                builder.CloseElement();

                builder.OpenElement(52, "div");
                builder.OpenElement(53, "div");
                builder.OpenElement(54, "strong");
                builder.AddContent(55, selectedEmail.Subject);
                builder.CloseElement();
                builder.AddMarkupContent(56, "\n                        ");
                // The list shows a short date, but the detail view shows the full date and time in
                // the current culture's format.
                builder.AddContent(57, selectedEmail.Date.ToString());
                if (!string.IsNullOrEmpty(selectedEmail.From) && !string.IsNullOrEmpty(selectedEmail.To))
                {
                    builder.AddMarkupContent(58, "<br>");
                    builder.AddContent(59, selectedEmail.From);
                    builder.AddMarkupContent(60, " > ");
                    builder.AddContent(61, selectedEmail.To);
                }
                builder.CloseElement();
                builder.AddMarkupContent(62, "\n                    ");
                builder.OpenElement(63, "div");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "email-container");
                // The body comes from an outside sender, so its HTML is cleaned of scripts and other active markup.
                builder.AddContent(66, (MarkupString)new Ganss.Xss.HtmlSanitizer().Sanitize(selectedEmail.Body ?? ""));
                builder.CloseElement();
                builder.CloseElement();

                if (AcknowledgeActionVisible)
                {
                    builder.OpenElement(67, "div");
                    builder.AddAttribute(68, "style", "margin-top: 20px;");
                    builder.AddMarkupContent(69, "<h5>AI Assistant</h5>");
                    // The editor shows only when a draft exists, and the Generate button below
                    // shows only when there is none and no request is running; during a request
                    // AIOutput is empty, so the editor is hidden.
                    if (!string.IsNullOrWhiteSpace(selectedEmail.AIOutput))
                    {
                        builder.AddMarkupContent(70, "<div>Draft Message:</div>\n                                ");
                        builder.OpenElement(71, "textarea");
                        builder.AddAttribute(72, "style", "border: 1px solid #ddd; border-radius: 10px; width:100%; height: 500px; font-size: 18px; padding: 15px;");
                        builder.AddAttribute(73, "value", BindConverter.FormatValue(selectedEmail.AIOutput));
                        // Edits are written back to the selected email's AIOutput on change, which
                        // for a textarea is when it loses focus. SetUpdatesAttributeName tells the
                        // renderer that this handler updates value, so the diff keeps the typed
                        // text.
                        builder.AddAttribute(74, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => selectedEmail.AIOutput = value, selectedEmail.AIOutput));
                        builder.SetUpdatesAttributeName("value");
                        builder.CloseElement();
                    }
                    if (GeneratingAIResponse)
                    {
                        builder.AddMarkupContent(75, "<div><span style=\"font-size: 80px;\">\n                                        🧙\n                                    </span>\n                                    <span style=\"font-size: 20px;\">\n                                        Thinking...\n                                    </span></div>");
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(76, "\n                        ");

                    builder.OpenElement(77, "div");
                    if (string.IsNullOrWhiteSpace(selectedEmail.AIOutput))
                    {
                        if (!GeneratingAIResponse)
                        {
                            builder.OpenElement(78, "button");
                            builder.AddAttribute(79, "class", "btn btn-primary");
                            builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetAIResponse(selectedEmail)));
                            builder.AddMarkupContent(81, "🦾 Generate AI Content");
                            builder.CloseElement();
                        }
                    }
                    else
                    {
                        builder.AddMarkupContent(82, "<button class=\"btn btn-primary\">✉\uFE0F Confirm and Send</button>\n                                ");
                        builder.OpenElement(83, "button");
                        builder.AddAttribute(84, "class", "btn btn-outline-info");
                        // Regenerate goes through the same call, which empties AIOutput first. The
                        // current draft, including any edits made in the box, is replaced, and it
                        // stays empty if the new request does not succeed.
                        builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GetAIResponse(selectedEmail)));
                        builder.AddMarkupContent(86, "🦾 Regenerate AI Content");
                        builder.CloseElement();
                    }
                    builder.OpenElement(87, "button");
                    // Cancel only hides the panel; AIOutput is kept, so reopening the panel shows
                    // the same draft.
                    builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AcknowledgeActionVisible = false));
                    builder.AddAttribute(89, "class", "btn btn-outline-secondary");
                    builder.AddMarkupContent(90, "\n                                Cancel\n                            ");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(91, "<p><em>No message selected</em></p>");
            }
            builder.CloseElement();

            builder.CloseElement();
        }

		protected override async Task OnInitializedAsync()
		{
            // Not awaited: GetEmails returns void, so initialisation finishes at once and the
            // loaded list reaches the screen through the StateHasChanged calls inside GetEmails.
            GetEmails();
		}

		private async void GetEmails()
		{
            // The list is reset and the loading flag is set before the request, and
            // StateHasChanged puts the Loading view on screen before the await.
            selectedEmail = null;
            data = new List<Email>();
            IsLoading = true;
            StateHasChanged();
            try
            {
                // Only the data member of the reply is kept, and it replaces the empty list set
                // above.
                data = (await client.GetEmails(HaloTicketId, false)).data;
            }
            catch
            {
                // No list is shown, rather than an empty one that reads as no messages.
                data = null;
                Console.WriteLine("Error loading the emails - check n8n");
            }
            // The loading flag is cleared on both paths, so the page leaves the loading view after
            // a failure as well.
            IsLoading = false;
            StateHasChanged();
		}

        /// <summary>
        /// Runs from a list click, and the event callback re-renders the component after it
        /// returns, so no StateHasChanged is needed here. Resetting the panel flag stops one
        /// email's AI panel from staying open for the next.
        /// </summary>
        private async void SelectEmail(Email toSelect)
        {
            AcknowledgeActionVisible = false;
            selectedEmail = toSelect;

        }

		private async void GetAIResponse(Email email)
        {
            GeneratingAIResponse = true;
            // Emptying the draft first hides the editor, and with GeneratingAIResponse set the
            // buttons are replaced by the Thinking indicator; StateHasChanged shows this before
            // the await.
            email.AIOutput = "";
            StateHasChanged();
            try
            {
                // The ticket and action ids come from the email itself, not from the page's route
                // parameter.
                EmailAIResponse response = await client.GetAIResponse(email.HaloTicketId, email.ActionNumber);
                // A reply with Success false leaves AIOutput empty, so the Generate button comes
                // back, just as it does after an exception.
                if(response.Success)
                {
                    email.AIOutput = response.Content;
                }
            }
            catch
            {
                Console.WriteLine("Error generating the AI response - check n8n");
            }
            // Cleared on failure too, so the Generate button shows again.
            GeneratingAIResponse = false;
            StateHasChanged();

        }

		/// <summary>
		/// Null means the last load failed; an empty list means the load succeeded with no messages
		/// or is still running.
		/// </summary>
		private List<Email>? data { get; set; } = new List<Email>();

		private void Validate()
		{
		}
    }
}
