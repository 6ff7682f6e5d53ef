/*
 * Shows a form modal for editing the name and description of the mapping the parent passes in as
 * EditingMapping. Both inputs write straight into that object on each change, so the parent's
 * object holds the edits as they are made. Save only invokes the parent's UpdateExistingMapping
 * callback, where the change is applied. Cancel hides the modal without restoring the object's
 * earlier values. The Modal is captured on render so ShowAsync and HideAsync can open and close
 * it.
 */
using BlazorBootstrap;
using BlazorApp4.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BlazorApp4.Pages.CustomerOnboardingModules
{
    public class EditMappingModal : ComponentBase
    {
        private Modal internalModal = default!;
        [Parameter] public IEnumerable<Site> Sites { get; set; }
        /// <summary>
        /// Only its Name is read, for the title "Edit &lt;name&gt; Mapping".
        /// </summary>
        [Parameter] public MappingType SelectedMappingType { get; set; } = default!; // store MappingType
        /// <summary>
        /// The body reads this object's properties with no null check, so the parent has to supply
        /// it before the modal renders.
        /// </summary>
        [Parameter] public Mapping EditingMapping { get; set; } = default!; // Store user input from the form
        /// <summary>
        /// The Save button invokes this callback with no arguments, so the parent reads the edits
        /// from the EditingMapping object it shares with this component.
        /// </summary>
        [Parameter] public EventCallback UpdateExistingMapping { get; set; } = default!; // execute logic from parent

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            // A z-index of 10003 is one above the details modal's 10002, so this modal stacks on
            // top when opened from it.
            builder.AddComponentParameter(1, "Style", "z-index:10003;");
            builder.AddComponentParameter(2, "HeaderTemplate", new RenderFragment(BuildHeader));
            builder.AddComponentParameter(6, "BodyTemplate", new RenderFragment(BuildBody));
            builder.AddComponentParameter(26, "FooterTemplate", new RenderFragment(BuildFooter));
            builder.AddComponentReferenceCapture(38, value => internalModal = (Modal)value);
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(3, "\nEdit ");
            builder.AddContent(4, SelectedMappingType?.Name);
            builder.AddMarkupContent(5, " Mapping\n");
        }

        private void BuildBody(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "mb-3");
            builder.AddAttribute(9, "b-2thmtzv9be");
            builder.AddMarkupContent(10, "<label for=\"mappingName\" b-2thmtzv9be>Name</label>\n");
            builder.OpenComponent<InputText>(11);
            builder.AddComponentParameter(12, "class", "form-control");
            // Value, ValueChanged and ValueExpression together bind the input to
            // EditingMapping.MappingName. Each change assigns the new string to the shared object.
            builder.AddComponentParameter(13, "Value", EditingMapping.MappingName);
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EditingMapping.MappingName = value));
            builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => EditingMapping.MappingName));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "mb-3");
            builder.AddAttribute(19, "b-2thmtzv9be");
            builder.AddMarkupContent(20, "<label for=\"mappingDescription\" b-2thmtzv9be>Description</label>\n");
            // The field labelled Description is bound to MappingValue.
            builder.OpenComponent<InputTextArea>(21);
            builder.AddComponentParameter(22, "class", "form-control");
            builder.AddComponentParameter(23, "Value", EditingMapping.MappingValue);
            builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EditingMapping.MappingValue = value));
            builder.AddComponentParameter(25, "ValueExpression", (Expression<Func<string>>)(() => EditingMapping.MappingValue));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(27);
            builder.AddComponentParameter(28, "Color", ButtonColor.Primary);
            // Save forwards the click straight to the parent's callback. This component neither
            // hides itself nor checks the input here.
            builder.AddComponentParameter(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateExistingMapping));
            builder.AddComponentParameter(30, "ChildContent", new RenderFragment(content => content.AddContent(31, "Save")));
            builder.CloseComponent();
            builder.AddMarkupContent(32, "\n");
            builder.OpenComponent<Button>(33);
            builder.AddComponentParameter(34, "Color", ButtonColor.Secondary);
            // Cancel binds to the HideAsync of the Modal instance captured when this footer
            // fragment renders, not to the guarded HideAsync of this component.
            builder.AddComponentParameter(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, internalModal.HideAsync));
            builder.AddComponentParameter(36, "ChildContent", new RenderFragment(content => content.AddContent(37, "Cancel")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens the modal. It does nothing until the Modal has been captured.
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
