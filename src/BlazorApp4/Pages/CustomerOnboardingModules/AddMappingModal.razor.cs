/*
 * Shows a modal where the user types a free-text mapping value for the selected mapping type. The
 * text is bound to newMapping.MappingValue, and Save passes it to the parent through
 * AddNewMapping. The header reads "Add New <type name> Mapping". Save neither closes the modal nor
 * clears the text. Cancel hides the modal, and ShowAsync and HideAsync do nothing until the Modal
 * reference has been captured by a render.
 */
using System.Linq.Expressions;
using BlazorApp4.Models;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorApp4.Pages.CustomerOnboardingModules;
public class AddMappingModal : ComponentBase {
    [Parameter]
    public Mapping? newMapping { get; set; } 
    [Parameter]
    public MappingType? selectedMappingType { get; set; }
    private bool savingMapping { get; set; }

    [Parameter]
    public EventCallback<string> AddNewMapping { get; set; }

    private Modal? internalModal;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Modal>(0);
        // At 10013 this z-index is above the 10003 the other two onboarding modals use, so it
        // stacks on top when they are open together.
        builder.AddAttribute(1, "Style", "z-index:10013;");
        builder.AddAttribute(2, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(0, "Add New ");
            // A null mapping type adds no text, so the header reads "Add New  Mapping" with two
            // spaces.
            header.AddContent(1, selectedMappingType?.Name);
            header.AddMarkupContent(2, " Mapping");
        }));
        builder.AddAttribute(3, "BodyTemplate", (RenderFragment)RenderBody);
        builder.AddAttribute(4, "FooterTemplate", (RenderFragment)RenderFooter);
        builder.AddComponentReferenceCapture(5, value => internalModal = (Modal)value);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder body)
    {
        // While savingMapping is true, the spinner replaces the text area and both footer buttons
        // are disabled.
        if (savingMapping)
        {
            body.OpenElement(0, "div");
            body.AddAttribute(1, "class", "text-center");
            body.OpenComponent<Spinner>(2);
            body.AddAttribute(3, "Type", SpinnerType.Border);
            body.CloseComponent();
            body.CloseElement();
            return;
        }

        body.OpenElement(4, "div");
        body.AddAttribute(5, "class", "mb-3");
        body.AddMarkupContent(6, "<label For=\"mappingDescription\">Description</label>");
        body.OpenComponent<InputTextArea>(7);
        body.AddAttribute(8, "class", "form-control");
        body.AddAttribute(9, "Value", newMapping.MappingValue);
        // InputTextArea raises ValueChanged on the change event, so each edit is written into
        // newMapping when the area loses focus, before Save reads it.
        body.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
        {
            newMapping.MappingValue = value;
        }));
        // The input base requires ValueExpression next to Value and ValueChanged.
        body.AddAttribute(11, "ValueExpression", (Expression<Func<string>>)(() => newMapping.MappingValue));
        body.CloseComponent();
        body.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder footer)
    {
        footer.OpenComponent<Button>(0);
        footer.AddAttribute(1, "Color", ButtonColor.Primary);
        footer.AddAttribute(2, "Disabled", savingMapping);
        // Save only invokes the callback. Hiding the modal and resetting the text are left to the
        // parent.
        footer.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnMappingValueChanged));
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
    /// A null value is skipped, but an empty string is still forwarded to the parent.
    /// </summary>
    private async Task OnMappingValueChanged()
    {
        if (newMapping?.MappingValue != null)
            await AddNewMapping.InvokeAsync(newMapping.MappingValue);
    }

}
