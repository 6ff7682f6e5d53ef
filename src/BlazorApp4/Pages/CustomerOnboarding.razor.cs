/*
 * Builds a customer onboarding page directly as a Blazor render tree. It shows product pillars and
 * a site dropdown, a grid of mapping tiles with counts, a service catalogue, and a set of modal
 * components. On initialisation it starts the customer-info and service-catalogue loads without
 * awaiting them, then awaits sites, mapping types and a first tile count for all sites. Each load
 * clears a loading flag that BuildRenderTree checks to choose between a spinner and the content.
 * Picking a site or saving a mapping reruns UpdateMappingTiles, which refetches data and recounts
 * every tile; the modals share the page's lists and call back into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using BlazorApp4.Client;
using BlazorApp4.Models;
using BlazorApp4.Pages.CustomerOnboardingModules;
using BlazorBootstrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Text.Json;
using Microsoft.AspNetCore.Components.Forms;

namespace BlazorApp4.Pages
{
    /// <summary>
    /// Access needs an authenticated user, and the route only matches when the segment after
    /// CustomerOnboarding parses as an int.
    /// </summary>
    [Authorize]
    [Route("/CustomerOnboarding/{CustomerId:int}")]
    public class CustomerOnboarding : ComponentBase
    {
        /// <summary>
        /// Every element gets this attribute so the component's isolated CSS rules match it; raw
        /// markup strings below embed it by hand for the same reason, and a new element without it
        /// gets no scoped styling.
        /// </summary>
        private const string CssScope = "b-8kehb9uqbo";

        [SupplyParameterFromQuery]
        [Parameter]
        public string HMAC { get; set; }

        [SupplyParameterFromQuery]
        [Parameter]
        public int LoggedInAgentId { get; set; }

        /// <summary>
        /// Bound from the route segment and passed to every client call that loads or saves data
        /// for this customer.
        /// </summary>
        [Parameter]
        public int CustomerId { get; set; }

        // Data containers
        private Site selectedAddress = new();
        /// <summary>
        /// This one instance is handed to both EditMappingModal and MappingDetailsModal, so edits
        /// made there are what UpdateExistingMapping later reads and sends.
        /// </summary>
        private Mapping editingMapping = new Mapping();
        /// <summary>
        /// Shared by reference with AddMappingModal, AddMappingFromDropdownModal and
        /// MappingDetailsModal.
        /// </summary>
        private Mapping newMapping = new Mapping();
        private CustomerInfo customerInfo = new CustomerInfo();
        /// <summary>
        /// Filled once by InitialiseMappingTiles; UpdateMappingTiles then mutates Count,
        /// LastUpdated and IsLoading on these same objects rather than replacing the list.
        /// </summary>
        private List<MappingType> mappingTiles = new List<MappingType>();
        private List<Mapping> mappings = new List<Mapping>();
        private List<Asset> assets = new List<Asset>();
        private List<Asset> unknownAssets = new List<Asset>();
        private List<Site> sites = new List<Site>();
        private List<ServiceCatalogue> serviceCatalogue = new List<ServiceCatalogue>();

        /// <summary>
        /// Null until a tile is clicked; OpenAssetViewModal and OpenMappingDetailsModal set it
        /// before showing a modal, and AddNewMapping reads its MapsToAssetType.
        /// </summary>
        private MappingType selectedMappingType;
        /// <summary>
        /// Zero means all sites, both in the dropdown and in the site filter inside
        /// UpdateMappingTiles.
        /// </summary>
        private int selectedSiteId;
        /// <summary>
        /// Set to true while a mapping is being saved and reset to false only after a successful
        /// response.
        /// </summary>
        private bool savingMapping;

        /// <summary>
        /// These placeholder instances are replaced by the reference captures in RenderModals once
        /// the first render completes; ShowAsync and HideAsync calls go to whatever instance the
        /// field holds at that moment.
        /// </summary>
        private SiteDetailsModal siteDetailsModal = new SiteDetailsModal();
        private AddSiteModal addSiteModal = new AddSiteModal();
        private MappingDetailsModal mappingDetailsModal = new MappingDetailsModal();
        private AssetViewModal assetViewModal = new AssetViewModal();
        private AddMappingModal addMappingModal = new AddMappingModal();
        private AddMappingFromDropdownModal addMappingFromDropdownModal = new AddMappingFromDropdownModal();
        private AddMappingWithCreationParamsModal addMappingWithCreationParamsModal = new AddMappingWithCreationParamsModal();
        private EditMappingModal editMappingModal = new EditMappingModal();

        // Loading states
        private bool loadingSites = true;
        /// <summary>
        /// Each flag starts true, so the first render shows spinners until the matching load
        /// finishes.
        /// </summary>
        private bool loadingTiles = true;
        private bool loadingServiceCatalogue = true;
        private bool loadingAssets = true;
        private bool loadingCustomerInfo = true;

        /// <summary>
        /// Created once per component instance from a fixed base address and used for every load
        /// and save on this page.
        /// </summary>
        private ICustomerOnboardingClient client = n8nClient.GetClient<ICustomerOnboardingClient>("https://api-dev.onboarding.example/webhook/");

        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private HttpClient HttpClient { get; set; }

        /// <summary>
        /// The top-level sequence numbers stay fixed; each helper opens a region with its number so
        /// its own numbering can restart at 0 without clashing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Customer Onboarding")));
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "product-pillars");
            builder.AddAttribute(4, CssScope);
            // The pillars and the site dropdown are both held back until customer info arrives,
            // even if sites have already loaded.
            if (loadingCustomerInfo)
            {
                RenderSpinner(builder, 5);
            }
            else
            {
                RenderPillars(builder, 6);
                RenderSiteSelection(builder, 7);
            }
            builder.CloseElement();

            if (loadingTiles)
            {
                RenderSpinner(builder, 8);
            }
            else
            {
                RenderMappingTiles(builder, 9);
            }

            // The catalogue shows its own spinner, and the modals always render so their
            // references are captured on the first render.
            RenderServiceCatalogue(builder, 10);
            RenderModals(builder, 11);
        }

        /// <summary>
        /// Wrapped in a region so the same numbering works wherever it is called, including from
        /// inside the tile loop with sequence 20.
        /// </summary>
        private static void RenderSpinner(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-center");
            builder.AddAttribute(2, CssScope);
            builder.OpenComponent<Spinner>(3);
            builder.AddComponentParameter(4, "Type", SpinnerType.Border);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPillars(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pillars-container");
            builder.AddAttribute(2, CssScope);

            // A null ServiceAccountManager is shown as "Not Set".
            RenderPillar(builder, 3, "SAM", value =>
            {
                value.AddMarkupContent(0, "\n");
                value.OpenElement(1, "span");
                value.AddAttribute(2, "class", "label-value");
                value.AddAttribute(3, CssScope);
                value.AddContent(4, customerInfo.ServiceAccountManager ?? "Not Set");
                value.CloseElement();
            });

            // Six boolean pillars, rendered in this order, each as a green check or a red cross.
            var statusPillars = new (string Title, bool Enabled)[]
            {
                ("Cloud", customerInfo.HasCloud),
                ("Connectivity", customerInfo.HasConnectivity),
                ("Mobile", customerInfo.HasMobile),
                ("Security", customerInfo.HasSecurity),
                ("UC", customerInfo.HasUnifiedCommunications),
                ("Uncategorised", customerInfo.HasUncategorised)
            };

            // Every iteration reuses sequences 4 and 5; Blazor diffs by source position, and
            // RenderPillar's region scopes its inner numbers.
            foreach (var pillar in statusPillars)
            {
                builder.AddMarkupContent(4, "\n");
                RenderPillar(builder, 5, pillar.Title, StatusIcon(pillar.Enabled));
            }

            builder.AddMarkupContent(6, "\n");
            RenderPillar(builder, 7, "Managed Services", value =>
            {
                // A null list shows a single red cross, while an empty non-null list shows
                // nothing; product names are de-duplicated, so two levels that both have
                // ProductName "X" give one entry.
                if (customerInfo.RealCARELevels != null)
                {
                    foreach (var productName in customerInfo.RealCARELevels.Select(x => x.ProductName).Distinct())
                    {
                        value.OpenElement(0, "span");
                        value.AddAttribute(1, "class", "label-value");
                        value.AddAttribute(2, CssScope);
                        value.AddMarkupContent(3, $"<i class=\"bi bi-check-square-fill text-success\" {CssScope}></i> ");
                        value.AddContent(4, productName);
                        value.CloseElement();
                    }
                }
                else
                {
                    // Raw markup is not rewritten by CSS isolation, so the scope attribute is
                    // written into the string itself.
                    value.AddMarkupContent(5, $"<span class=\"label-value\" {CssScope}><i class=\"bi bi-x-square-fill text-danger\" {CssScope}></i></span>");
                }
            });

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Puts the title span and then the supplied value fragment inside an info-label div, all
        /// inside one pillar-status-indicator div.
        /// </summary>
        private static void RenderPillar(RenderTreeBuilder builder, int sequence, string title, RenderFragment value)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "pillar-status-indicator");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "info-label");
            builder.AddAttribute(5, CssScope);
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "label-title");
            builder.AddAttribute(8, CssScope);
            builder.AddContent(9, title);
            builder.CloseElement();
            builder.AddContent(10, value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment rather than rendering directly, so it can be passed as a pillar's
        /// value; true gives a green check and false a red cross.
        /// </summary>
        private static RenderFragment StatusIcon(bool enabled) => value =>
        {
            value.AddMarkupContent(0, "\n");
            value.OpenElement(1, "span");
            value.AddAttribute(2, "class", "label-value");
            value.AddAttribute(3, CssScope);
            value.OpenElement(4, "i");
            value.AddAttribute(5, "class", "bi " + (enabled ? "bi-check-square-fill text-success" : "bi-x-square-fill text-danger"));
            value.AddAttribute(6, CssScope);
            value.CloseElement();
            value.CloseElement();
        };

        private void RenderSiteSelection(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "site-selection");
            builder.AddAttribute(2, CssScope);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mb-3 d-flex align-items-center");
            builder.AddAttribute(5, CssScope);

            // ValueExpression tells the input which field it binds; ValueChanged goes through
            // OnSiteSelected, so a change both stores the id and recounts the tiles.
            builder.OpenComponent<InputSelect<int>>(6);
            builder.AddComponentParameter(7, "Value", selectedSiteId);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<int>(this, OnSiteSelected));
            builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<int>>)(() => selectedSiteId));
            builder.AddComponentParameter(10, "class", "form-select me-2");
            builder.AddComponentParameter(11, "ChildContent", (RenderFragment)(options =>
            {
                // The first option always has value 0, labelled as loading or as "All Sites"; 0 is
                // the value UpdateMappingTiles treats as no site filter.
                if (loadingSites)
                {
                    options.AddMarkupContent(0, $"<option value=\"0\" {CssScope}>Loading sites...</option>");
                }
                else
                {
                    options.AddMarkupContent(1, $"<option value=\"0\" selected {CssScope}>All Sites</option>");
                }

                // Site options come from the sites list, which starts empty, so only the first
                // option appears until sites load.
                foreach (var site in sites)
                {
                    options.OpenElement(2, "option");
                    options.AddAttribute(3, "value", site.SiteId);
                    options.AddAttribute(4, CssScope);
                    options.AddContent(5, site.SiteName);
                    options.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderMappingTiles(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mapping-tiles");
            builder.AddAttribute(2, CssScope);

            // Tiles are ordered by name, and hidden tiles are skipped.
            foreach (var tile in mappingTiles.OrderBy(x => x.Name).Where(x => x.IsVisible))
            {
                builder.OpenElement(3, "div");
                // Desaturated only when the tile is NotApplicable and its count is zero; for
                // example, a NotApplicable tile with a count of 3 renders normally.
                builder.AddAttribute(4, "class", "mapping-tile " + (tile.NotApplicable && tile.Count == 0 ? "desaturated" : "") + " " + (tile.IsLoading ? "loading" : ""));
                builder.AddAttribute(5, CssScope);

                builder.OpenElement(6, "div");
                // While loading, the header gets no colour class; after that, TileIsHealthy picks
                // healthy or warning.
                builder.AddAttribute(7, "class", "mapping-tile-header " + (tile.IsLoading ? "" : TileIsHealthy(tile) ? "healthy-tile" : "warning-tile"));
                builder.AddAttribute(8, CssScope);
                builder.OpenComponent<Tooltip>(9);
                builder.AddComponentParameter(10, "Color", TooltipColor.Info);
                builder.AddComponentParameter(11, "Title", tile.TooltipHTML);
                builder.AddComponentParameter(12, "IsHtml", true);
                builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(header => header.AddContent(0, tile.Name)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddMarkupContent(14, "\n");

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "mapping-count");
                // With a zero count, pointer-events are turned off, so an empty tile cannot open
                // the asset view.
                builder.AddAttribute(17, "style", "cursor: pointer; " + (tile.Count == 0 ? "pointer-events: none;" : ""));
                // The lambda captures the loop's tile, so each click handler opens the modal for
                // its own tile.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAssetViewModal(tile)));
                builder.AddAttribute(19, CssScope);
                if (tile.IsLoading)
                {
                    RenderSpinner(builder, 20);
                }
                else
                {
                    builder.AddContent(21, tile.Count);
                    builder.AddMarkupContent(22, $"<br {CssScope}>");
                }
                builder.CloseElement();

                // The timestamp is shown only when one exists and the tile has finished loading.
                if (tile.LastUpdated.HasValue && !tile.IsLoading)
                {
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "tile-last-updated");
                    builder.AddAttribute(25, CssScope);
                    builder.AddMarkupContent(26, $"<i class=\"bi bi-stopwatch\" {CssScope}></i> ");
                    builder.AddContent(27, tile.LastUpdated);
                    builder.CloseElement();
                }

                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "edit-button");
                // The edit button sends the tile to OpenMappingDetailsModal, which picks the site
                // or mapping modal by tile name.
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenMappingDetailsModal(tile)));
                builder.AddAttribute(31, CssScope);
                builder.AddMarkupContent(32, $"<i class=\"bi bi-pencil-square\" {CssScope}></i>");
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderServiceCatalogue(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "service-catalogue");
            builder.AddAttribute(2, CssScope);

            if (loadingServiceCatalogue)
            {
                RenderSpinner(builder, 3);
            }
            else if (serviceCatalogue.Any() && serviceCatalogue.FirstOrDefault().Name != "")
            {
                // Groups by Name in order of first appearance, and within each group orders
                // services by Criticality.
                foreach (var catalogueName in serviceCatalogue.Select(x => x.Name).Distinct())
                {
                    builder.AddContent(4, catalogueName);
                    builder.OpenElement(5, "div");
                    builder.AddAttribute(6, "class", "catalogue-card");
                    builder.AddAttribute(7, CssScope);

                    foreach (var service in serviceCatalogue.Where(x => x.Name == catalogueName).OrderBy(x => x.Criticality))
                    {
                        builder.OpenElement(8, "p");
                        builder.AddAttribute(9, CssScope);
                        builder.OpenElement(10, "a");
                        builder.AddAttribute(11, "href", service.ServiceURL);
                        builder.AddAttribute(12, "target", "_blank");
                        builder.AddAttribute(13, "style", "text-decoration:none;");
                        builder.AddAttribute(14, CssScope);
                        builder.OpenElement(15, "div");
                        builder.AddAttribute(16, "class", "service-tile");
                        builder.AddAttribute(17, CssScope);

                        builder.OpenElement(18, "div");
                        builder.AddAttribute(19, "class", "service-icon");
                        builder.AddAttribute(20, CssScope);
                        // An icon URL ending in "image/" is treated as a missing icon and shown as
                        // a red cross with an explanatory title.
                        if (service.ServiceIconURL.EndsWith("image/"))
                        {
                            builder.AddMarkupContent(21, $"<i class=\"bi bi-x-circle-fill text-danger\" title=\"This icon is missing! Please add an appropriate icon for this item.\" {CssScope}></i>");
                        }
                        else
                        {
                            builder.OpenElement(22, "img");
                            builder.AddAttribute(23, "src", service.ServiceIconURL);
                            builder.AddAttribute(24, CssScope);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.AddMarkupContent(25, "\n");

                        builder.OpenElement(26, "div");
                        builder.AddAttribute(27, "class", "service-content");
                        builder.AddAttribute(28, CssScope);
                        builder.OpenElement(29, "p");
                        builder.AddAttribute(30, CssScope);
                        builder.AddContent(31, service.ServiceName);
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each modal receives the page's shared state as parameters and writes its instance back
        /// into the matching field through a reference capture.
        /// </summary>
        private void RenderModals(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            builder.OpenComponent<AssetViewModal>(0);
            builder.AddComponentParameter(1, "Assets", assets);
            builder.AddComponentParameter(2, "Sites", sites);
            builder.AddComponentParameter(3, "selectedMappingType", selectedMappingType);
            builder.AddComponentParameter(4, "selectedSiteId", selectedSiteId);
            builder.AddComponentReferenceCapture(5, value => assetViewModal = (AssetViewModal)value);
            builder.CloseComponent();

            builder.OpenComponent<AddMappingModal>(6);
            builder.AddComponentParameter(7, "AddNewMapping", EventCallback.Factory.Create<string>(this, AddNewMapping));
            builder.AddComponentParameter(8, "newMapping", newMapping);
            builder.AddComponentParameter(9, "selectedMappingType", selectedMappingType);
            builder.AddComponentReferenceCapture(10, value => addMappingModal = (AddMappingModal)value);
            builder.CloseComponent();

            builder.OpenComponent<AddMappingFromDropdownModal>(11);
            builder.AddComponentParameter(12, "AddNewMapping", EventCallback.Factory.Create<string>(this, AddNewMapping));
            builder.AddComponentParameter(13, "newMapping", newMapping);
            builder.AddComponentParameter(14, "selectedMappingType", selectedMappingType);
            builder.AddComponentReferenceCapture(15, value => addMappingFromDropdownModal = (AddMappingFromDropdownModal)value);
            builder.CloseComponent();

            builder.OpenComponent<AddMappingWithCreationParamsModal>(16);
            // Passes the field's current value; on the first render this is still the placeholder
            // instance, and a captured instance reaches this modal only on a later render.
            builder.AddComponentParameter(17, "addMappingFromDropdownModal", addMappingFromDropdownModal);
            builder.AddComponentParameter(18, "mappingDetailsModal", mappingDetailsModal);
            builder.AddComponentParameter(19, "customerInfo", customerInfo);
            builder.AddComponentParameter(20, "selectedMappingType", selectedMappingType);
            builder.AddComponentParameter(21, "selectedSiteId", selectedSiteId);
            builder.AddComponentParameter(22, "UpdateMappingTiles", EventCallback.Factory.Create(this, UpdateMappingTiles));
            builder.AddComponentReferenceCapture(23, value => addMappingWithCreationParamsModal = (AddMappingWithCreationParamsModal)value);
            builder.CloseComponent();

            builder.OpenComponent<EditMappingModal>(24);
            builder.AddComponentParameter(25, "Sites", sites);
            builder.AddComponentParameter(26, "SelectedMappingType", selectedMappingType);
            builder.AddComponentParameter(27, "EditingMapping", editingMapping);
            builder.AddComponentParameter(28, "UpdateExistingMapping", EventCallback.Factory.Create(this, UpdateExistingMapping));
            builder.AddComponentReferenceCapture(29, value => editMappingModal = (EditMappingModal)value);
            builder.CloseComponent();

            builder.OpenComponent<MappingDetailsModal>(30);
            // Same as above: these sibling references are whatever the fields hold when this
            // render runs.
            builder.AddComponentParameter(31, "addMappingModal", addMappingModal);
            builder.AddComponentParameter(32, "newMapping", newMapping);
            builder.AddComponentParameter(33, "selectedSiteId", selectedSiteId);
            builder.AddComponentParameter(34, "addMappingFromDropdownModal", addMappingFromDropdownModal);
            builder.AddComponentParameter(35, "editMappingModal", editMappingModal);
            builder.AddComponentParameter(36, "editingMapping", editingMapping);
            builder.AddComponentParameter(37, "mappings", mappings);
            builder.AddComponentParameter(38, "selectedMappingType", selectedMappingType);
            builder.AddComponentReferenceCapture(39, value => mappingDetailsModal = (MappingDetailsModal)value);
            builder.CloseComponent();

            builder.OpenComponent<SiteDetailsModal>(40);
            builder.AddComponentParameter(41, "Sites", sites);
            builder.AddComponentParameter(42, "selectedSiteId", selectedSiteId);
            builder.AddComponentParameter(43, "addSiteModal", addSiteModal);
            builder.AddComponentReferenceCapture(44, value => siteDetailsModal = (SiteDetailsModal)value);
            builder.CloseComponent();

            builder.OpenComponent<AddSiteModal>(45);
            builder.AddComponentParameter(46, "Sites", sites);
            builder.AddComponentParameter(47, "selectedAddress", selectedAddress);
            builder.AddComponentParameter(48, "selectedMappingType", selectedMappingType);
            builder.AddComponentParameter(49, "CustomerId", CustomerId);
            // AddSiteModal calls back into GetSites after adding a site, which refreshes the site
            // list but not the tile counts.
            builder.AddComponentParameter(50, "GetSites", EventCallback.Factory.Create(this, GetSites));
            builder.AddComponentReferenceCapture(51, value => addSiteModal = (AddSiteModal)value);
            builder.CloseComponent();

            builder.CloseRegion();
        }

        /// <summary>
        /// GetCustomerInfo and GetServiceCatalogue are async void, so they start here, run
        /// alongside the awaited calls, and each calls StateHasChanged when it finishes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            GetCustomerInfo(CustomerId);
            GetServiceCatalogue();
            // The tiles count the sites, so both are loaded before the first count.
            sites = await client.GetSites(CustomerId);
            loadingSites = false;
            // The tiles must exist before the count, because UpdateMappingTiles only updates the
            // tiles in mappingTiles.
            await InitialiseMappingTiles();
            // Site 0 gives the first count across all sites and leaves "All Sites" selected.
            await OnSiteSelected(0);
        }

        /// <summary>
        /// Failures are only written to the console, and loadingSites keeps whatever value it had.
        /// </summary>
        private async void GetSites()
        {
            try
            {
                sites = await client.GetSites(CustomerId);
                loadingSites = false;
                StateHasChanged();
            }
            catch
            {
                Console.WriteLine("Error loading Sites - check n8n");
            }
        }

        /// <summary>
        /// If the call throws, loadingCustomerInfo stays true and the header keeps showing its
        /// spinner.
        /// </summary>
        private async void GetCustomerInfo(int customerId)
        {
            try
            {
                customerInfo = await client.GetCustomerInfo(customerId);
                loadingCustomerInfo = false;
                StateHasChanged();
            }
            catch
            {
                Console.WriteLine("Error loading Customer Info - check n8n");
            }
        }


        /// <summary>
        /// As with customer info, a failure leaves the catalogue spinner showing.
        /// </summary>
        private async void GetServiceCatalogue()
        {
            try
            {
                serviceCatalogue = await client.GetServiceCatalogue(CustomerId);
                loadingServiceCatalogue = false;
                StateHasChanged();
            }
            catch
            {
                Console.WriteLine("Error loading Service Catalogue - check n8n");
            }
        }


        /// <summary>
        /// Has no try/catch, so a failure here propagates out of OnInitializedAsync.
        /// </summary>
        private async Task InitialiseMappingTiles()
        {
            mappingTiles = await client.GetMappingTypes();
            loadingTiles = false;
            StateHasChanged();
        }

        private async Task OnSiteSelected(int siteId)
        {
            selectedSiteId = siteId;
            await UpdateMappingTiles();
        }

        /// <summary>
        /// Mappings are fetched for the selected site, but assets are fetched for the whole
        /// customer and filtered per tile below.
        /// </summary>
        private async Task UpdateMappingTiles()
        {
            mappings = await client.GetMappings(CustomerId, selectedSiteId);
            assets = await client.GetAssets(CustomerId);

            // Add the customer's sites as entries for the Sites mapping tile
            var siteMapping = new Mapping
            {
                Id = 51735000,
                MappingName = "Sites",
                MappingValue = "",
                RequiresCreation = false,
                SiteId = selectedSiteId,
                AssetType = 0
            };

            // This added mapping has AssetType 0, so TileIsHealthy reports any tile with
            // MapsToAssetType 0 as healthy.
            mappings.Add(siteMapping);

            // Each site becomes an asset with MappingType 23 and LastUpdated set to now, so the
            // tile whose Id is 23 counts sites and shows the refresh time as its last update.
            foreach (var s in sites)
            {
                var newAsset = new Asset
                {
                    Id = s.SiteId,
                    Name = s.SiteName,
                    AssetType = 0,
                    SiteId = s.SiteId,
                    LastUpdated = DateTime.Now,
                    KeyField1 = s.AddressLine1,
                    KeyField2 = s.AddressLine2,
                    KeyField3 = s.AddressLine5,
                    MappingType = 23,
                    AccountKey = "",
                    URL = "https://halo.servicedesk.example/customer?siteid=" + s.SiteId
                };

                assets.Add(newAsset);
            }

            foreach (MappingType tile in mappingTiles)
            {
                // This is a deferred query, re-evaluated by the Count, Any and Max calls below.
                var tileMapping = assets.Where(x => x.MappingType == tile.Id);

                if (tile.IsSiteSpecific)
                {
                    // Only site-specific tiles are filtered; for assets at sites 4, 4 and 7,
                    // selecting site 4 gives a count of 2, and selecting 0 gives 3.
                    tileMapping = tileMapping.Where(x => x.SiteId == selectedSiteId || selectedSiteId == 0);
                }

                tile.Count = tileMapping.Count();
                // Reset first so a tile with no matching assets does not keep an older timestamp.
                tile.LastUpdated = null;

                if (tileMapping.Any())
                {
                    tile.LastUpdated = tileMapping.Max(x => x.LastUpdated);
                }

                tile.IsLoading = false;
            }

            StateHasChanged();
        }



        /// <summary>
        /// The modal gets the new selection through its parameter when the page re-renders after
        /// this handler.
        /// </summary>
        private async Task OpenAssetViewModal(MappingType mappingType)
        {
            selectedMappingType = mappingType;

            await assetViewModal.ShowAsync();
        }

        private async Task OpenMappingDetailsModal(MappingType mappingType)
        {
            selectedMappingType = mappingType;

            // The tile named exactly "Sites" opens the site modal; every other tile opens the
            // mapping details modal.
            if (mappingType.Name == "Sites")
            {
                await siteDetailsModal.ShowAsync();
            }
            else
            {
                await mappingDetailsModal.ShowAsync();
            }
        }

        private async Task AddNewMapping(string mappingValue)
        {

            // The add modals pass "notfound" as a signal to switch to the creation-parameters
            // modal instead of saving.
            if (mappingValue == "notfound")
            {
                await addMappingWithCreationParamsModal.ShowAsync();
                await addMappingModal.HideAsync();
                await addMappingFromDropdownModal.HideAsync();
            }
            else
            {
                savingMapping = true;
                StateHasChanged();

                // A null or empty value is sent as an empty Value with RequiresCreation set to
                // true.
                var newMappingRecord = new NewMapping
                {
                    CustomerId = CustomerId,
                    SiteId = selectedSiteId,
                    AssetType = selectedMappingType.MapsToAssetType,
                    Value = mappingValue ?? "",
                    RequiresCreation = (mappingValue == null || mappingValue == "")
                };

                var serialisedMapping = System.Text.Json.JsonSerializer.Serialize(newMappingRecord);

                // The record goes to the client as a JSON string; if the response is not a
                // success, the error is logged, savingMapping stays true and the add modals stay
                // open.
                var result = await client.AddMapping(serialisedMapping);

                if (result.IsSuccessStatusCode)
                {
                    savingMapping = false;
                    await addMappingModal.HideAsync();
                    await addMappingFromDropdownModal.HideAsync();
                    // A refresh after a successful save updates counts and health for the current
                    // site selection.
                    await UpdateMappingTiles();
                    StateHasChanged();
                }
                else
                {
                    Console.WriteLine("Error adding mapping: " + result.Error);
                }
            }
        }






        /// <summary>
        /// Hides the edit modal first, then sends the values held in editingMapping.
        /// RequiresCreation is true only for an exactly empty value, so a null value is sent as
        /// null with RequiresCreation false.
        /// </summary>
        private async void UpdateExistingMapping()
        {
            savingMapping = true;
            StateHasChanged();

            await editMappingModal.HideAsync();

            var newMappingRecord = new NewMapping
            {
                CustomerId = CustomerId,
                SiteId = editingMapping.SiteId,
                AssetType = editingMapping.AssetType,
                Value = editingMapping.MappingValue,
                RequiresCreation = (editingMapping.MappingValue == "")
            };

            var serialisedMapping = System.Text.Json.JsonSerializer.Serialize(newMappingRecord);

            var result = await client.UpdateMapping(serialisedMapping);

            // Tiles are recounted only on success; on failure, savingMapping stays true.
            if (result.IsSuccessStatusCode)
            {
                savingMapping = false;
                await UpdateMappingTiles();
                StateHasChanged();
            }
            else
            {
                Console.WriteLine("Error editing mapping value: " + result.Error);
            }
        }

        /// <summary>
        /// A tile is healthy if any mapping for the current selection has the tile's asset type, or
        /// if it counts at least one asset; for example, a count of 0 with a matching mapping is
        /// healthy, and neither condition gives a warning.
        /// </summary>
        public bool TileIsHealthy(MappingType tile)
        {
            return (mappings.Any(x => x.AssetType == tile.MapsToAssetType) || tile.Count > 0);
        }
    }
}
