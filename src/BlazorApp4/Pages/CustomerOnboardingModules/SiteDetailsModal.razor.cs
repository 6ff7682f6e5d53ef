/*
 * Wraps a BlazorBootstrap Modal that lists the Sites parameter, ordered by SiteId, as a table
 * showing each site's name, its address lines joined together and a link that opens in a new tab.
 * A reference to the inner modal is captured while rendering, and the public ShowAsync and
 * HideAsync forward to it. The Add button sets selectedSiteId and opens the AddSiteModal passed in
 * as a parameter, and the footer's Close button hides this modal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BlazorApp4.Models;

namespace BlazorApp4.Pages.CustomerOnboardingModules
{
    public class SiteDetailsModal : ComponentBase
    {
        [Parameter]
        public IEnumerable<Site>? Sites { get; set; }
        [Parameter]
        public int? selectedSiteId { get; set; }

        /// <summary>
        /// This is assigned by the reference capture once the Modal has rendered. Until then,
        /// ShowAsync and HideAsync do nothing.
        /// </summary>
        BlazorBootstrap.Modal? internalModal;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazorBootstrap.Modal>(0);
            builder.AddComponentParameter(1, "Size", BlazorBootstrap.ModalSize.ExtraLarge);
            builder.AddComponentParameter(2, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(3, "Sites")));
            builder.AddComponentParameter(4, "BodyTemplate", (RenderFragment)RenderBody);
            builder.AddComponentParameter(44, "FooterTemplate", (RenderFragment)RenderFooter);
            // Capturing the reference here is what lets ShowAsync, HideAsync and the footer's
            // Close button reach the inner modal.
            builder.AddComponentReferenceCapture(50, value => internalModal = (BlazorBootstrap.Modal)value);
            builder.CloseComponent();
        }

        // Modal methods
        public async Task ShowAsync() { if (internalModal != null) { await internalModal.ShowAsync(); } }
        public async Task HideAsync() { if (internalModal != null) { await internalModal.HideAsync(); } }

        private async void OpenAddSiteModal() {
            // selectedSiteId is a parameter, so setting it here lasts only until the parent
            // renders again and passes its own value. addSiteModal must have been supplied by the
            // parent before this runs.
            selectedSiteId = 9999;            
            await addSiteModal.ShowAsync();
        }
        [Parameter]
        public AddSiteModal addSiteModal { get; set; }

        private void RenderBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazorBootstrap.Button>(5);
            builder.AddComponentParameter(6, "Style", "background-color:rgb(26, 20, 73); color:#fff;float:right;");
            builder.AddComponentParameter(7, "Size", BlazorBootstrap.ButtonSize.Small);
            builder.AddComponentParameter(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAddSiteModal));
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(10, "Add")));
            builder.CloseComponent();

            // The Add button is rendered first, so it stays available even when there are no sites
            // to show.
            if (Sites == null || !Sites.Any())
            {
                builder.AddMarkupContent(43, "<p>No Sites found! Please add one by clicking the button above.</p>");
                return;
            }

            builder.OpenElement(11, "table");
            builder.AddAttribute(12, "class", "mapping-table");
            builder.AddMarkupContent(14, "<thead><tr><th>Site Name</th><th>Address</th><th>URL</th></tr></thead>");
            builder.OpenElement(15, "tbody");
            foreach (var site in Sites.OrderBy(x => x.SiteId))
            {
                builder.OpenElement(17, "tr");

                builder.OpenElement(19, "td");
                builder.AddContent(21, site.SiteName);
                builder.CloseElement();

                builder.OpenElement(23, "td");
                builder.AddContent(25, string.IsNullOrWhiteSpace(site.AddressLine1) ? "" : site.AddressLine1 + ",");
                builder.AddContent(26, " ");
                builder.AddContent(27, string.IsNullOrWhiteSpace(site.AddressLine2) ? "" : site.AddressLine2 + ",");
                builder.AddContent(28, " ");
                builder.AddContent(29, string.IsNullOrWhiteSpace(site.AddressLine3) ? "" : site.AddressLine3 + ",");
                builder.AddContent(30, " ");
                builder.AddContent(31, string.IsNullOrWhiteSpace(site.AddressLine4) ? "" : site.AddressLine4 + ",");
                builder.AddContent(32, " ");
                builder.AddContent(33, string.IsNullOrWhiteSpace(site.AddressLine5) ? "" : site.AddressLine5);
                builder.CloseElement();

                builder.OpenElement(35, "td");
                builder.OpenElement(37, "a");
                // The link passes the site's id as a query value, and target _blank opens it in a
                // new tab.
                builder.AddAttribute(38, "href", "https://psa.example/customer?siteid=" + site.SiteId);
                builder.AddAttribute(39, "style", "text-decoration:none;");
                builder.AddAttribute(40, "target", "_blank");
                builder.AddMarkupContent(42, "🔗");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazorBootstrap.Button>(45);
            builder.AddComponentParameter(46, "Color", BlazorBootstrap.ButtonColor.Secondary);
            // The method group is bound to whichever modal instance internalModal holds at the
            // moment the footer renders.
            builder.AddComponentParameter(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, internalModal.HideAsync));
            builder.AddComponentParameter(48, "ChildContent", (RenderFragment)(content => content.AddContent(49, "Close")));
            builder.CloseComponent();
        }
    }
}
