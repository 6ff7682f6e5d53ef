/*
 * Lists the mappings of one mapping type in a modal and sends the user on to add, edit or delete
 * them. The parent passes in a shared mappings list, the two mapping objects that the add and edit
 * modals are bound to, and references to those modals. This component fills a shared object and
 * then calls the other modal's ShowAsync, so the child modals never receive a row directly.
 * Deletion sends the serialized mapping through the onboarding client, and the row leaves the
 * shared list only on a success status. The type's AllowCreation setting chooses the label and
 * action of the top button.
 */
using BlazorBootstrap;
using BlazorApp4.Client;
using BlazorApp4.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BlazorApp4.Pages.CustomerOnboardingModules
{
    public class MappingDetailsModal : ComponentBase
    {
        private Modal internalModal = default!;
        [Parameter] public MappingType selectedMappingType { get; set; } = default!;
        [Parameter] public Mapping editingMapping { get; set; } = default!;
        /// <summary>
        /// DeleteMapping removes items from this same list instance, so the parent's list changes
        /// as well.
        /// </summary>
        [Parameter] public List<Mapping> mappings { get; set; } = default!;  // store mappings at the tile level so we can update the deatils modal table
        [Parameter] public EditMappingModal editMappingModal { get; set; } = default!; // store the edit modal so we can open it
        [Parameter] public AddMappingModal addMappingModal { get; set; } = default!; // store the Add modal so we can open it
        [Parameter] public AddMappingFromDropdownModal addMappingFromDropdownModal { get; set; } = default!; // store the Add from dropdown modal so we can open it
        [Parameter] public Mapping newMapping { get; set; } = default!; // Store new mapping being made currently
        /// <summary>
        /// Copied into newMapping by ResetNewMapping so a new mapping starts on the current site.
        /// </summary>
        [Parameter] public int selectedSiteId { get; set; }  //store the selected site id for site functions
        /// <summary>
        /// While true, every matching mapping renders as a centered spinner in place of its table
        /// row.
        /// </summary>
        bool savingMapping { get; set; } = false; // determines if should show x 
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!; // implementation required for opening a link with Open Link config
        /// <summary>
        /// Created once per component instance when it is constructed, and used only by
        /// DeleteMapping.
        /// </summary>
        private ICustomerOnboardingClient client = n8nClient.GetClient<ICustomerOnboardingClient>("https://api-dev.onboarding.example/webhook/", null);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            // A z-index of 10002 sits one below the edit modal's 10003, so the edit form opens on
            // top of this list.
            builder.AddComponentParameter(1, "Style", "z-index:10002;");
            builder.AddComponentParameter(2, "Size", ModalSize.ExtraLarge);
            builder.AddComponentParameter(3, "HeaderTemplate", new RenderFragment(BuildHeader));
            builder.AddComponentParameter(6, "BodyTemplate", new RenderFragment(BuildBody));
            builder.AddComponentParameter(52, "FooterTemplate", new RenderFragment(BuildFooter));
            builder.AddComponentReferenceCapture(58, value => internalModal = (Modal)value);
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.AddContent(4, selectedMappingType?.Name);
            builder.AddMarkupContent(5, " Mappings\n");
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            // Only a null list shows "No mappings found". An empty list still shows the Add button
            // and an empty table.
            if (mappings != null)
            {
                builder.OpenComponent<Button>(7);
                builder.AddComponentParameter(8, "Style", "background-color:rgb(26, 20, 73); color:#fff;float:right;");
                builder.AddComponentParameter(9, "Size", ButtonSize.Small);
                builder.AddComponentParameter(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RouteCreateActionForTile));
                builder.AddComponentParameter(11, "ChildContent", new RenderFragment(content =>
                    content.AddContent(12, selectedMappingType.AllowCreation == "Select Unknown Assets" ? "Find" : "Add")));
                builder.CloseComponent();
                builder.AddMarkupContent(13, "\n");

                builder.OpenElement(14, "table");
                builder.AddAttribute(15, "class", "mapping-table");
                builder.AddAttribute(16, "b-j4zqv2wg6j");
                builder.AddMarkupContent(17, "<thead b-j4zqv2wg6j><tr b-j4zqv2wg6j><th b-j4zqv2wg6j>Name</th>\n<th b-j4zqv2wg6j>Description</th>\n<th b-j4zqv2wg6j>Actions</th></tr></thead>\n");
                builder.OpenElement(18, "tbody");
                builder.AddAttribute(19, "b-j4zqv2wg6j");
                // Only mappings whose AssetType equals the selected type's MapsToAssetType are
                // shown.
                foreach (var mapping in mappings.Where(x => x.AssetType == selectedMappingType?.MapsToAssetType))
                {
                    if (savingMapping)
                    {
                        builder.OpenElement(20, "div");
                        builder.AddAttribute(21, "class", "text-center");
                        builder.AddAttribute(22, "b-j4zqv2wg6j");
                        builder.OpenComponent<Spinner>(23);
                        builder.AddComponentParameter(24, "Type", SpinnerType.Border);
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(25, "tr");
                        builder.AddAttribute(26, "b-j4zqv2wg6j");

                        builder.OpenElement(27, "td");
                        builder.AddAttribute(28, "b-j4zqv2wg6j");
                        builder.AddContent(29, mapping.MappingName);
                        builder.CloseElement();
                        builder.AddMarkupContent(30, "\n");

                        builder.OpenElement(31, "td");
                        builder.AddAttribute(32, "b-j4zqv2wg6j");
                        builder.AddContent(33, mapping.MappingValue);
                        builder.CloseElement();
                        builder.AddMarkupContent(34, "\n");

                        builder.OpenElement(35, "td");
                        builder.AddAttribute(36, "b-j4zqv2wg6j");
                        builder.OpenComponent<Button>(37);
                        builder.AddComponentParameter(38, "Color", ButtonColor.Primary);
                        builder.AddComponentParameter(39, "Style", "background-color:rgb(26, 20, 73); color:#fff;");
                        builder.AddComponentParameter(40, "Size", ButtonSize.Small);
                        // Each lambda captures its own loop iteration's mapping, so every Edit
                        // button opens the row it sits in.
                        builder.AddComponentParameter(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditMappingModal(mapping)));
                        builder.AddComponentParameter(42, "ChildContent", new RenderFragment(content => content.AddContent(43, "Edit")));
                        builder.CloseComponent();
                        builder.AddMarkupContent(44, "\n");
                        builder.OpenComponent<Button>(45);
                        builder.AddComponentParameter(46, "Color", ButtonColor.Danger);
                        builder.AddComponentParameter(47, "Size", ButtonSize.Small);
                        // The list is a List that is also enumerated during render. Removal runs
                        // after the webhook answers, outside the render loop, so enumeration is not
                        // interrupted.
                        builder.AddComponentParameter(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteMapping(mapping)));
                        builder.AddComponentParameter(49, "ChildContent", new RenderFragment(content => content.AddContent(50, "Delete")));
                        builder.CloseComponent();
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(51, "<p b-j4zqv2wg6j>No mappings found.</p>");
            }
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(53);
            builder.AddComponentParameter(54, "Color", ButtonColor.Secondary);
            builder.AddComponentParameter(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, internalModal.HideAsync));
            builder.AddComponentParameter(56, "ChildContent", new RenderFragment(content => content.AddContent(57, "Close")));
            builder.CloseComponent();
        }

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

        private async Task OpenAddMappingModal()
        {
            // The parent's own mapping object is filled in place, so the add modal bound to it sees
            // it. Id 0 marks the mapping as new, and the name defaults to the type's name.
            ResetNewMapping();
            await addMappingModal.ShowAsync();
        }

        private async Task OpenAddMappingFromDropdownModal()
        {
            ResetNewMapping();
            await addMappingFromDropdownModal.ShowAsync();
        }

        /// <summary>
        /// Overwrites only these five fields of the shared newMapping and leaves any others as they
        /// were. For a type named "Firewall" with site 4 selected, the result is Id 0, SiteId 4,
        /// the type's MapsToAssetType as AssetType, MappingName "Firewall" and MappingValue "".
        /// </summary>
        private void ResetNewMapping()
        {
            newMapping.Id = 0;
            newMapping.SiteId = selectedSiteId;
            newMapping.AssetType = selectedMappingType.MapsToAssetType;
            newMapping.MappingName = selectedMappingType.Name;
            newMapping.MappingValue = "";
        }

        /// <summary>
        /// "Open Link" calls the browser's window.open with the type's URL in a new window, or
        /// writes a console message when no URL is set. "Select Unknown Assets" opens the dropdown
        /// add modal. Any other value, including null, falls to default and opens the plain add
        /// modal.
        /// </summary>
        private async Task RouteCreateActionForTile()
        {
            switch (selectedMappingType.AllowCreation)
            {
                case "Open Link":
                    if (selectedMappingType.URLToOpen is not null)
                    { await JSRuntime.InvokeVoidAsync("open", selectedMappingType.URLToOpen, "_blank"); }
                    else
                    { Console.WriteLine("Error: tile is set to Open Link on creation, but no URL has been added. Please add a URL for this tile at https://helpdesk.example/config/custom/tables?id=1066"); }
                    break;
                case "Select Unknown Assets":
                    await OpenAddMappingFromDropdownModal();
                    break;
                default:
                    await OpenAddMappingModal();
                    break;
            }
        }

        private async void OpenEditMappingModal(Mapping mapping)
        {
            // The row is copied into the parent's editing mapping, which the edit modal is bound
            // to, so edits in the form do not change the row until the parent applies them.
            editingMapping.Id = mapping.Id;
            editingMapping.MappingName = mapping.MappingName;
            editingMapping.MappingValue = mapping.MappingValue;
            editingMapping.SiteId = mapping.SiteId;
            editingMapping.AssetType = mapping.AssetType;
            // The modal opens only after all five fields are copied, so the form shows the chosen
            // row's values.
            await editMappingModal.ShowAsync();
        }

        private async Task DeleteMapping(Mapping mapping)
        {
            // The whole mapping is serialized with System.Text.Json's default options and sent as
            // the request body.
            var result = await client.DeleteMapping(System.Text.Json.JsonSerializer.Serialize(mapping));

            // Remove the mapping from the list once the webhook has removed it
            if (result.IsSuccessStatusCode)
            {
                // The instance passed in is the one taken from this list during render, so Remove
                // finds it.
                mappings.Remove(mapping);
            }
            else
            {
                // On failure the list is left unchanged, so the row stays visible after the
                // re-render below.
                Console.WriteLine("Error deleting mapping: " + result.Error);
            }
            // Update the UI
            StateHasChanged();
        }


    }
}
