/*
 * Shows a read-only, extra-large modal that lists the assets of one mapping type, optionally
 * narrowed to one site, with a link for each asset. BuildRenderTree hands the header, body and
 * footer builders to the Modal as templates and captures the Modal instance, so ShowAsync and
 * HideAsync can drive it later. The parent supplies the assets, sites, selected mapping type and
 * site id as parameters, and the templates read them again each time they render. The parent opens
 * the modal through ShowAsync, and the footer's Close button calls HideAsync.
 */
using BlazorBootstrap;
using BlazorApp4.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BlazorApp4.Pages.CustomerOnboardingModules
{
    public class AssetViewModal : ComponentBase
    {
        /// <summary>
        /// Set by the reference capture once the Modal has rendered and null before that, which is
        /// why ShowAsync and HideAsync check it first.
        /// </summary>
        private Modal internalModal = default!;

        [Parameter] public IEnumerable<Asset> Assets { get; set; }
        [Parameter] public IEnumerable<Site> Sites { get; set; }
        /// <summary>
        /// Its Id is matched against each asset's MappingType, and its IsSiteSpecific flag decides
        /// whether the site filter and the site suffix in the title apply.
        /// </summary>
        [Parameter] public MappingType selectedMappingType { get; set; } = default!;
        /// <summary>
        /// Zero means no site is chosen, so the title gets no site suffix and the body lists assets
        /// from every site.
        /// </summary>
        [Parameter] public int selectedSiteId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each builder call carries a sequence number that the renderer uses to match frames
            // between renders, so every call site keeps its own fixed, distinct number.
            builder.OpenComponent<Modal>(0);
            builder.AddComponentParameter(1, "Size", ModalSize.ExtraLarge);
            builder.AddComponentParameter(2, "HeaderTemplate", new RenderFragment(BuildHeader));
            builder.AddComponentParameter(4, "BodyTemplate", new RenderFragment(BuildBody));
            builder.AddComponentParameter(37, "FooterTemplate", new RenderFragment(BuildFooter));
            // Stores the rendered Modal so the public ShowAsync and HideAsync can reach it.
            builder.AddComponentReferenceCapture(43, value => internalModal = (Modal)value);
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            // For example, a type named "Servers" that is site specific, with selectedSiteId 4 and
            // site 4 named "North", gives "Servers for North". Site id 0 or a type that is not
            // site specific gives just "Servers". If no site has that id, the null name
            // concatenates as empty, leaving "Servers for ".
            builder.AddContent(3, selectedMappingType?.Name
                + ((selectedMappingType?.IsSiteSpecific ?? false) && selectedSiteId != 0
                    ? " for " + Sites.FirstOrDefault(x => x.SiteId == selectedSiteId)?.SiteName
                    : ""));
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            // The "No assets found" message depends only on Assets being null or empty. If assets
            // exist but none pass the filters below, a table with headers and no rows renders.
            if (Assets != null && Assets.Any())
            {
                builder.OpenElement(5, "table");
                builder.AddAttribute(6, "class", "mapping-table");
                builder.AddAttribute(7, "b-6mbkn0u0qk");
                builder.AddMarkupContent(8, "<thead b-6mbkn0u0qk><tr b-6mbkn0u0qk><th b-6mbkn0u0qk>Name</th>\n<th b-6mbkn0u0qk>Key Field 1</th>\n<th b-6mbkn0u0qk>Key Field 2</th>\n<th b-6mbkn0u0qk>Key Field 3</th>\n<th b-6mbkn0u0qk>URL</th></tr></thead>\n");
                builder.OpenElement(9, "tbody");
                builder.AddAttribute(10, "b-6mbkn0u0qk");
                // Only assets whose MappingType equals the selected type's Id are listed.
                foreach (var asset in Assets.Where(a => a.MappingType == selectedMappingType?.Id))
                {
                    // A row is kept when the type is not site specific, when the asset is on the
                    // chosen site, or when no site is chosen. With a site-specific type and site 4
                    // chosen, an asset on site 4 shows and one on site 7 does not. With site 0,
                    // both show.
                    if (selectedMappingType?.IsSiteSpecific == false || asset.SiteId == selectedSiteId || selectedSiteId == 0)
                    {
                        builder.OpenElement(11, "tr");
                        builder.AddAttribute(12, "b-6mbkn0u0qk");

                        builder.OpenElement(13, "td");
                        builder.AddAttribute(14, "b-6mbkn0u0qk");
                        builder.AddContent(15, asset.Name);
                        builder.CloseElement();
                        builder.AddMarkupContent(16, "\n");

                        builder.OpenElement(17, "td");
                        builder.AddAttribute(18, "b-6mbkn0u0qk");
                        builder.AddContent(19, asset.KeyField1);
                        builder.CloseElement();
                        builder.AddMarkupContent(20, "\n");

                        builder.OpenElement(21, "td");
                        builder.AddAttribute(22, "b-6mbkn0u0qk");
                        builder.AddContent(23, asset.KeyField2);
                        builder.CloseElement();
                        builder.AddMarkupContent(24, "\n");

                        builder.OpenElement(25, "td");
                        builder.AddAttribute(26, "b-6mbkn0u0qk");
                        builder.AddContent(27, asset.KeyField3);
                        builder.CloseElement();
                        builder.AddMarkupContent(28, "\n");

                        builder.OpenElement(29, "td");
                        builder.AddAttribute(30, "b-6mbkn0u0qk");
                        builder.OpenElement(31, "a");
                        // The cell shows only an icon, not the URL as text, and the link opens in
                        // a new tab.
                        builder.AddAttribute(32, "href", asset.URL);
                        builder.AddAttribute(33, "target", "_blank");
                        builder.AddAttribute(34, "b-6mbkn0u0qk");
                        builder.AddMarkupContent(35, "🔗");
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                }
                // Closes the tbody and then the table opened above, in that order.
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(36, "<p b-6mbkn0u0qk>No assets found.</p>");
            }
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(38);
            builder.AddComponentParameter(39, "Color", ButtonColor.Secondary);
            // Close runs this component's HideAsync, which checks that a Modal has been captured.
            builder.AddComponentParameter(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideAsync));
            builder.AddComponentParameter(41, "ChildContent", new RenderFragment(content => content.AddContent(42, "Close")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens the modal. It does nothing if the Modal has not rendered and been captured yet.
        /// </summary>
        public async Task ShowAsync()
        {
            if (internalModal is not null)
            {
                await internalModal.ShowAsync();
            }
        }

        public async Task HideAsync()
        {
            if (internalModal is not null)
            {
                await internalModal.HideAsync();
            }
        }

    }
}
