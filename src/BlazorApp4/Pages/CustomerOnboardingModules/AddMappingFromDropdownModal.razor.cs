/*
 * Shows a modal in which the user picks an unmapped asset for the current customer and hands the
 * chosen key to the parent through the AddNewMapping callback. ShowAsync starts loading the
 * unknown assets from the onboarding client and opens the modal right away, and the list fills in
 * when the load finishes and re-renders. Only assets whose MappingType matches the selected
 * mapping type's Id and that have an AccountKey are offered, sorted by key. Picking an option
 * writes it into newMapping.MappingValue, passes it to the callback, then blanks the field again.
 * ShowAsync and HideAsync do nothing until the Modal reference has been captured by a render.
 */
using System.Linq.Expressions;
using BlazorApp4.Client;
using BlazorApp4.Models;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorApp4.Pages.CustomerOnboardingModules;
public class AddMappingFromDropdownModal : ComponentBase {
    [Parameter]
    public Mapping? newMapping { get; set; }
    [Parameter]
    public MappingType? selectedMappingType { get; set; }
    private bool savingMapping { get; set; }
    [Parameter]
    public EventCallback<string> AddNewMapping { get; set; }
    /// <summary>
    /// While true, the body shows a centred spinner in place of the dropdown.
    /// </summary>
    private bool loadingUnknownAssets = false;
    private Modal? internalModal;
    private List<Asset> unknownAssets = new List<Asset>();
    /// <summary>
    /// The client is created once per component instance when its fields are initialized, and
    /// GetUnknownAssets uses it.
    /// </summary>
    private ICustomerOnboardingClient client = n8nClient.GetClient<ICustomerOnboardingClient>("https://api-dev.onboarding.example/webhook/", null);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        builder.AddAttribute(1, "Style", "z-index:10003;");
        builder.AddAttribute(2, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(0, "Please select an unmapped asset to associate with this customer");
        }));
        builder.AddAttribute(3, "BodyTemplate", (RenderFragment)RenderBody);
        builder.AddAttribute(4, "FooterTemplate", (RenderFragment)RenderFooter);
        // The captured Modal is what ShowAsync and HideAsync drive, and both check it for null so
        // that calls made before the first render are ignored.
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

        body.OpenElement(1, "div");
        body.AddAttribute(2, "class", "mb-3");
        body.AddMarkupContent(3, "<label For=\"mappingDescription\">Description</label>");
        if (loadingUnknownAssets)
        {
            body.OpenElement(4, "div");
            body.AddAttribute(5, "class", "text-center");
            body.OpenComponent<Spinner>(6);
            body.AddAttribute(7, "Type", SpinnerType.Border);
            body.CloseComponent();
            body.CloseElement();
        }
        else
        {
            // InputSelect takes ValueExpression together with Value and ValueChanged, because the
            // input base throws without one.
            body.OpenComponent<InputSelect<string>>(8);
            body.AddAttribute(9, "class", "form-select");
            body.AddAttribute(10, "Value", newMapping.MappingValue);
            // Setting MappingValue before OnMappingValueChanged matters because that method reads
            // the value, sends it, and then resets it to "". The select then shows the empty
            // placeholder again, so the next pick counts as a change.
            body.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
            {
                newMapping.MappingValue = value;
                await OnMappingValueChanged();
            }));
            body.AddAttribute(12, "ValueExpression", (Expression<Func<string>>)(() => newMapping.MappingValue));
            body.AddAttribute(13, "ChildContent", (RenderFragment)(options =>
            {
                // The blank disabled option heads the list so that no asset is preselected; after
                // a reset to "" it is the one shown.
                options.AddMarkupContent(0, "<option selected disabled></option>");
                // Assets without an AccountKey are dropped because the key is both the option
                // value and its label. For example, matching keys "B" and "A" are listed as A,
                // then B.
                foreach (var asset in unknownAssets
                    .Where(x => x.MappingType == selectedMappingType?.Id && x.AccountKey != null)
                    .OrderBy(x => x.AccountKey))
                {
                    // Reusing sequence numbers 1 to 3 on every loop pass is how Blazor expects
                    // repeated content to be emitted.
                    options.OpenElement(1, "option");
                    options.AddAttribute(2, "value", asset.AccountKey);
                    options.AddContent(3, asset.AccountKey);
                    options.CloseElement();
                }
                // "notfound" goes through the same ValueChanged path as a real key, so the parent
                // receives it as the mapping value.
                options.AddMarkupContent(4, "<option value=\"notfound\">I can't find my customer</option>");
            }));
            body.CloseComponent();
        }
        body.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder footer)
    {
        footer.OpenComponent<Button>(0);
        footer.AddAttribute(1, "Color", ButtonColor.Secondary);
        footer.AddAttribute(2, "Disabled", savingMapping);
        footer.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, internalModal.HideAsync));
        footer.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        footer.CloseComponent();
    }

    public async Task ShowAsync()
    {
        if (internalModal != null)
        {
            // GetUnknownAssets is not awaited, so the modal opens at once, before the list has
            // arrived.
            GetUnknownAssets();
            await internalModal.ShowAsync();
        }
    }

    public async Task HideAsync()
    {
        if (internalModal != null)
        {
            await internalModal.HideAsync();
        }
    }

    /// <summary>
    /// Only a non-null value is forwarded. Clearing it after the callback returns leaves the
    /// dropdown blank for the next pick.
    /// </summary>
    private async Task OnMappingValueChanged()
    {
        if (newMapping?.MappingValue != null)
        {
            await AddNewMapping.InvokeAsync(newMapping.MappingValue);
            newMapping.MappingValue = "";
        }
    }

    /// <summary>
    /// The fetched list replaces unknownAssets outright instead of being merged into it, and
    /// StateHasChanged re-renders so the spinner gives way to the dropdown. If the load throws, the
    /// only action is a console message.
    /// </summary>
    private async void GetUnknownAssets()
    {
        try
        {
            loadingUnknownAssets = true;
            unknownAssets = await client.GetUnknownAssets();
            loadingUnknownAssets = false;
            StateHasChanged();
        }
        catch
        {
            Console.WriteLine("Error loading Unknown Assets - check n8n");
        }
    }

}
