/*
 * Shows a modal that builds a NewMapping for a mapping that must be created, not chosen from
 * existing assets, and sends it to the onboarding client as JSON. ShowAsync fills the mapping from
 * customerInfo, selectedSiteId and the selected mapping type, so those parameters must be set
 * first. The form is offered only when the asset type is 12, where a patching choice becomes a
 * "PatchingPolicy" creation parameter; other types get a notice instead. On a successful save it
 * hides itself, the dropdown modal and the details modal, then asks the parent to refresh its
 * mapping tiles. During the request savingMapping shows a spinner and disables both buttons.
 */
using BlazorApp4.Client;
using BlazorApp4.Models;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Text.Json;

namespace BlazorApp4.Pages.CustomerOnboardingModules;
public class AddMappingWithCreationParamsModal : ComponentBase {
    [Parameter]
    public int? selectedSiteId { get; set; }
    [Parameter]
    public MappingType? selectedMappingType { get; set; }
    [Parameter]
    public CustomerInfo? customerInfo { get; set; }
    [Parameter]
    public MappingDetailsModal? mappingDetailsModal { get; set; }
    [Parameter]
    public AddMappingFromDropdownModal? addMappingFromDropdownModal { get; set; }
    [Parameter]
    public EventCallback UpdateMappingTiles { get; set; }

    private bool savingMapping { get; set; }
    /// <summary>
    /// ShowAsync rebuilds this object and HideAsync resets it. Cancel calls the inner Modal's
    /// HideAsync directly, so it skips the reset, but the next ShowAsync starts fresh anyway.
    /// </summary>
    private NewMapping newMappingWithCreationParams = new ();
    private ICustomerOnboardingClient client = n8nClient.GetClient<ICustomerOnboardingClient>("https://api-dev.onboarding.example/webhook/", null);
    private Modal? internalModal;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddAttribute(1, "Style", "z-index:10003;");
        builder.AddAttribute(2, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(0, "Please select options to create a new mapping");
        }));
        builder.AddAttribute(3, "BodyTemplate", (RenderFragment)RenderBody);
        builder.AddAttribute(4, "FooterTemplate", (RenderFragment)RenderFooter);
        builder.AddComponentReferenceCapture(5, value => internalModal = (Modal)value);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder body)
    {
        if (savingMapping)
        {
            body.OpenComponent<Spinner>(0);
            body.CloseComponent();
            return;
        }

        // For any asset type other than 12, nothing is rendered beyond the notice, and Save sends
        // the mapping with no creation parameters added.
        if (newMappingWithCreationParams.AssetType == 12)
        {
            body.OpenElement(1, "div");
            body.AddAttribute(2, "class", "mb-3");
            body.AddMarkupContent(3, "<label For=\"patchingDropdown\">Select Patching Option</label>");
            body.OpenElement(4, "select");
            body.AddAttribute(5, "class", "form-control");
            body.AddAttribute(6, "id", "patchingDropdown");
            // The handler receives the chosen option's value. For example, picking "Monday
            // Patching" calls AddCreationParameters("PatchingPolicy", "3").
            body.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
            {
                AddCreationParameters("PatchingPolicy", e.Value?.ToString());
            }));
            // The empty hidden option is selected first, so no policy is recorded until the user
            // actually picks one.
            body.AddMarkupContent(8, "<option value=\"\" selected disabled hidden></option>");
            body.AddMarkupContent(9, "<option value=\"1\">No Patching</option>");
            body.AddMarkupContent(10, "<option value=\"2\">Manual Patching</option>");
            body.AddMarkupContent(11, "<option value=\"3\">Monday Patching</option>");
            body.AddMarkupContent(12, "<option value=\"4\">Wednesday Patching</option>");
            body.CloseElement();
            body.CloseElement();
            return;
        }

        body.AddMarkupContent(13, "<p class=\"text-danger\">Manual creation is not available for this tile yet.</p>");
    }

    private void RenderFooter(RenderTreeBuilder footer)
    {
        footer.OpenComponent<Button>(0);
        footer.AddAttribute(1, "Color", ButtonColor.Primary);
        footer.AddAttribute(2, "Disabled", savingMapping);
        footer.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewMappingWithParams));
        footer.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Save")));
        footer.CloseComponent();

        footer.OpenComponent<Button>(5);
        footer.AddAttribute(6, "Color", ButtonColor.Secondary);
        footer.AddAttribute(7, "Disabled", savingMapping);
        footer.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, internalModal.HideAsync));
        footer.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        footer.CloseComponent();
    }

    public async Task ShowAsync()
    {
        if (internalModal != null)
        {

            // customerInfo and selectedMappingType are read without null checks. The customer's
            // name becomes the mapping value, and RequiresCreation marks the mapping as one to be
            // created.
            newMappingWithCreationParams = new NewMapping()
            {
                CustomerId = customerInfo.Id,
                SiteId = selectedSiteId,
                AssetType = selectedMappingType.MapsToAssetType,
                Value = customerInfo.CustomerName,
                RequiresCreation = true
            };

            await internalModal.ShowAsync();
        }
    }

    public async Task HideAsync()
    {
        if (internalModal != null)
        {
            newMappingWithCreationParams = new NewMapping();

            await internalModal.HideAsync();
        }
    }

    private async void AddNewMappingWithParams()
    {

        // The flag is set and rendered before the await, so the spinner and disabled buttons
        // appear while the request is in flight.
        savingMapping = true;
        StateHasChanged();

        // Serialize NewMapping object and send it to the API
        var json = System.Text.Json.JsonSerializer.Serialize(newMappingWithCreationParams);
        // A request that fails to send comes back as an unsuccessful response, so it takes the error
        // branch below, which clears savingMapping.
        var sendMappingResult = await client.AddMapping(json);

        if (sendMappingResult.IsSuccessStatusCode)
        {
            // Handle success scenario
            savingMapping = false;
            // The modals are hidden innermost first, and only then is the tile refresh invoked.
            await internalModal.HideAsync();
            await addMappingFromDropdownModal.HideAsync();
            await mappingDetailsModal.HideAsync();
            await UpdateMappingTiles.InvokeAsync();
            StateHasChanged();
        }
        else
        {
            // Handle error scenario
            Console.WriteLine("Error adding mapping: " + sendMappingResult.Error);
            // Clearing the flag restores the form and buttons, so the user can retry with the same
            // choices.
            savingMapping = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// Each key is kept only once. Choosing "2" and then "4" leaves a single PatchingPolicy entry
    /// with value "4", because the earlier entry is removed before the new one is appended.
    /// </summary>
    private void AddCreationParameters(string key, string value)
    {
        Console.WriteLine("New CreationParams added - Key: " + key + ", Value: " + value);
        // The list is created on first use because a NewMapping built in ShowAsync does not set
        // CreationParams.
        if(newMappingWithCreationParams.CreationParams == null)
        {
            newMappingWithCreationParams.CreationParams = new List<CreationParams>();
        }
        if(newMappingWithCreationParams.CreationParams.Any(x => x.Key == key))
        {
            newMappingWithCreationParams.CreationParams.RemoveAll(x => x.Key == key);
        }
        newMappingWithCreationParams.CreationParams.Add(new CreationParams()
        {
            Key = key,
            Value = value
        });

    }


}
