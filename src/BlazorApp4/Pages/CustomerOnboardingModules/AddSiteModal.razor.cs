/*
 * Renders a modal dialog for adding a site to a customer, building its markup by hand with
 * RenderTreeBuilder and Blazor Bootstrap components. The parent calls ShowAsync, which clears the
 * form and opens the captured Modal. A postcode lookup through the onboarding client fills
 * addressOptions, and choosing an entry copies its address into newSite. AddSite checks the site
 * name, serializes newSite to JSON and sends it through the same client. On success it runs the
 * parent's GetSites callback, increments selectedMappingType.Count and closes the dialog. The
 * savingSite and performingPostcodeLookup flags swap parts of the body for spinners while those
 * calls are pending.
 */
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Text.Json;
using BlazorBootstrap;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorApp4.Pages.CustomerOnboardingModules
{
    /// <summary>
    /// Derives from ComponentBase and overrides BuildRenderTree directly. Every element it emits
    /// carries ScopeAttribute so that scoped styles still match.
    /// </summary>
    public class AddSiteModal : ComponentBase
    {
        // Scoped CSS attribute applied to the component's own elements
        private const string ScopeAttribute = "b-w7d0vli8z2";

        [Parameter]
        public List<BlazorApp4.Models.Site> Sites { get; set; }

        /// <summary>
        /// Bound as the dropdown's value. OnAddressSelected reassigns it locally to the chosen
        /// lookup entry, so after a pick it no longer refers to the object the parent passed in.
        /// </summary>
        [Parameter]
        public BlazorApp4.Models.Site selectedAddress { get; set; }
        /// <summary>
        /// Only its Count is touched, incremented by one after each successful save; the parent
        /// sees the change through the shared object.
        /// </summary>
        [Parameter]
        public BlazorApp4.Models.MappingType selectedMappingType { get; set; }

        /// <summary>
        /// Copied into newSite.CustomerId in AddSite just before serialization, so the value
        /// present at save time is the one sent.
        /// </summary>
        [Parameter]
        public int CustomerId { get; set; }  // This parameter will be passed from the parent component

        /// <summary>
        /// Awaited after a successful create, so the parent's reload finishes before the modal is
        /// hidden.
        /// </summary>
        [Parameter]
        public EventCallback GetSites { get; set; }  // This parameter will be passed from the parent component

        /// <summary>
        /// Every form input reads from and writes to this object. ShowAsync replaces it with a
        /// fresh instance, so values do not carry over between openings.
        /// </summary>
        private BlazorApp4.Models.Site newSite = new BlazorApp4.Models.Site();  // Create a Site object
        /// <summary>
        /// Holds the last non-empty lookup result. A lookup that returns no addresses leaves the
        /// previous list in place.
        /// </summary>
        private List<BlazorApp4.Models.Site> addressOptions = new List<BlazorApp4.Models.Site>();
        /// <summary>
        /// Bound to the lookup input and passed unchanged to LookupPostcode.
        /// </summary>
        private string postcodeLookup = "";

        /// <summary>
        /// Created once per component instance and shared by the lookup and the save calls.
        /// </summary>
        private BlazorApp4.Client.ICustomerOnboardingClient client = BlazorApp4.Client.n8nClient.GetClient<BlazorApp4.Client.ICustomerOnboardingClient>("https://api-dev.onboarding.example/webhook/", null);

        private bool showSiteNameError = false; // Controls the visibility of the site name error
        private bool performingPostcodeLookup = false;
        private bool savingSite = false;

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, so it stays null until the first
        /// render. ShowAsync and HideAsync do nothing while it is null.
        /// </summary>
        private Modal internalModal;

        /// <summary>
        /// Body and footer are passed as RenderFragment delegates rather than rendered inline. They
        /// run whenever the Modal renders its templates, so they always read the current field
        /// values.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Modal>(0);
            builder.AddAttribute(1, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(2, "\n        Add New Site\n    ")));
            builder.AddAttribute(3, "BodyTemplate", (RenderFragment)RenderBody);
            builder.AddAttribute(4, "FooterTemplate", (RenderFragment)RenderFooter);
            // Captures the Modal instance after it is created; ShowAsync, HideAsync, the Close
            // button and AddSite all use this reference.
            builder.AddComponentReferenceCapture(5, value => internalModal = (Modal)value);
            builder.CloseComponent();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            // While a save is in progress the whole form is replaced by a spinner. The entered
            // values stay in newSite.
            if (savingSite)
            {
                RenderSpinner(builder, 0);
                return;
            }

            // Postcode lookup
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "mb-3");
            builder.AddAttribute(3, ScopeAttribute);
            // Written as raw markup, so the scope attribute has to be embedded in the string by
            // hand.
            builder.AddMarkupContent(4, $"<label For=\"postcodeLookup\" {ScopeAttribute}>Postcode Lookup</label>\n                ");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "input-group");
            builder.AddAttribute(7, ScopeAttribute);
            // A null placeholder means the placeholder parameter is omitted altogether.
            RenderTextInput<InputText>(builder, 8, null, postcodeLookup, value => postcodeLookup = value, () => postcodeLookup);
            builder.OpenComponent<Button>(9);
            builder.AddComponentParameter(10, "Color", ButtonColor.Primary);
            // The click goes through an EventCallback. Blazor re-renders when the handler first
            // yields and again when it completes, which is what makes the lookup spinner appear
            // and then disappear.
            builder.AddComponentParameter(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PerformPostcodeLookup));
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, "Look Up Address")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Lookup results
            if (performingPostcodeLookup)
            {
                RenderSpinner(builder, 14);
            }
            else if (addressOptions.Any())
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "mb-3");
                builder.AddAttribute(17, ScopeAttribute);
                // When the first lookup entry has SiteId 999999, only that entry's AddressLine1 is
                // shown as a plain label instead of a dropdown. For example, a result of one entry
                // with SiteId 999999 and AddressLine1 "X" renders just "X".
                var firstAddress = addressOptions.FirstOrDefault();
                if (firstAddress.SiteId == 999999)
                {
                    builder.OpenElement(18, "label");
                    builder.AddAttribute(19, ScopeAttribute);
                    builder.AddContent(20, firstAddress.AddressLine1);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenComponent<InputSelect<int>>(21);
                    // The selected value is read from selectedAddress at every render, so the
                    // dropdown shows either the parent-supplied address or the last one picked.
                    builder.AddComponentParameter(22, "Value", selectedAddress.SiteId);
                    builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<int>(this, OnAddressSelected));
                    builder.AddComponentParameter(24, "ValueExpression", (Expression<Func<int>>)(() => selectedAddress.SiteId));
                    builder.AddComponentParameter(25, "class", "form-select");
                    builder.AddAttribute(26, "ChildContent", (RenderFragment)(options =>
                    {
                        // A leading option whose value attribute is empty, placed ahead of the
                        // real entries.
                        options.AddMarkupContent(27, $"<option value {ScopeAttribute}>Select an address...</option>");
                        // The fixed sequence numbers inside the loop are valid because each
                        // iteration emits the same shape of elements.
                        foreach (var address in addressOptions)
                        {
                            options.OpenElement(28, "option");
                            // SiteId is both the option value and the key OnAddressSelected uses
                            // to find the entry. With duplicate ids, the first match wins.
                            options.AddAttribute(29, "value", address.SiteId);
                            options.AddAttribute(30, ScopeAttribute);
                            options.AddContent(31, address.FormattedAddressShort);
                            options.CloseElement();
                        }
                    }));
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }

            // Site name
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "mb-3");
            builder.AddAttribute(34, ScopeAttribute);
            // Not wrapped with RenderField because the error message below must sit inside the
            // same div as this input.
            RenderTextInput<InputText>(builder, 35, "Site Name", newSite.SiteName, value => newSite.SiteName = value, () => newSite.SiteName);
            if (showSiteNameError)
            {
                // Appears after an attempted save with a blank name. It is cleared on the next
                // passing attempt or by this component's HideAsync.
                builder.AddMarkupContent(36, $"<div class=\"text-danger\" {ScopeAttribute}>Site Name is required</div>");
            }
            builder.CloseElement();

            // Delivery address
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "main-address");
            builder.AddAttribute(39, ScopeAttribute);
            RenderField<InputText>(builder, 40, "Address Line 1", newSite.AddressLine1, value => newSite.AddressLine1 = value, () => newSite.AddressLine1);
            RenderField<InputText>(builder, 41, "Address Line 2", newSite.AddressLine2, value => newSite.AddressLine2 = value, () => newSite.AddressLine2);
            RenderField<InputText>(builder, 42, "Address Line 3", newSite.AddressLine3, value => newSite.AddressLine3 = value, () => newSite.AddressLine3);
            // The model has no named city or postcode fields, so City maps to AddressLine4 and
            // Postcode to AddressLine5. The same mapping applies to the invoice fields.
            RenderField<InputText>(builder, 43, "City", newSite.AddressLine4, value => newSite.AddressLine4 = value, () => newSite.AddressLine4);
            RenderField<InputText>(builder, 44, "Postcode", newSite.AddressLine5, value => newSite.AddressLine5 = value, () => newSite.AddressLine5);
            builder.CloseElement();

            // Invoice address switch
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "mb-3");
            builder.AddAttribute(47, ScopeAttribute);
            builder.AddMarkupContent(48, $"<label for=\"differentInvoiceAddress\" {ScopeAttribute}>Invoice Address is different to Delivery Address</label>\n                ");
            builder.OpenComponent<Switch>(49);
            builder.AddComponentParameter(50, "Value", newSite.DifferentInvoiceAddress);
            // Turning the switch off hides the invoice fields, but any values already typed remain
            // in newSite and are still serialized.
            builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => newSite.DifferentInvoiceAddress = value));
            builder.AddComponentParameter(52, "ValueExpression", (Expression<Func<bool>>)(() => newSite.DifferentInvoiceAddress));
            builder.CloseComponent();
            builder.CloseElement();

            if (newSite.DifferentInvoiceAddress)
            {
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "invoice-address");
                builder.AddAttribute(55, ScopeAttribute);
                RenderField<InputText>(builder, 56, "Invoice Address Line 1", newSite.InvoiceAddressLine1, value => newSite.InvoiceAddressLine1 = value, () => newSite.InvoiceAddressLine1);
                RenderField<InputText>(builder, 57, "Invoice Address Line 2", newSite.InvoiceAddressLine2, value => newSite.InvoiceAddressLine2 = value, () => newSite.InvoiceAddressLine2);
                RenderField<InputText>(builder, 58, "Invoice Address Line 3", newSite.InvoiceAddressLine3, value => newSite.InvoiceAddressLine3 = value, () => newSite.InvoiceAddressLine3);
                RenderField<InputText>(builder, 59, "City", newSite.InvoiceAddressLine4, value => newSite.InvoiceAddressLine4 = value, () => newSite.InvoiceAddressLine4);
                RenderField<InputText>(builder, 60, "Postcode", newSite.InvoiceAddressLine5, value => newSite.InvoiceAddressLine5 = value, () => newSite.InvoiceAddressLine5);
                builder.CloseElement();
            }

            // Site details
            RenderField<InputText>(builder, 61, "Site Phone Number", newSite.PhoneNumber, value => newSite.PhoneNumber = value, () => newSite.PhoneNumber);
            RenderField<InputText>(builder, 62, "Site Access Code", newSite.SiteAccessCode, value => newSite.SiteAccessCode = value, () => newSite.SiteAccessCode);
            // InputTextArea satisfies the helper's InputBase<string> constraint, so the notes
            // field uses the same binding path as the text fields.
            RenderField<InputTextArea>(builder, 63, "Notes", newSite.Notes, value => newSite.Notes = value, () => newSite.Notes);
        }

        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Button>(0);
            builder.AddComponentParameter(1, "Color", ButtonColor.Secondary);
            // Both buttons are disabled while savingSite is true, which prevents a second submit
            // or a close mid-save.
            builder.AddComponentParameter(2, "Disabled", savingSite);
            // Calls Modal.HideAsync directly rather than this component's HideAsync, so closing
            // here leaves showSiteNameError as it was.
            builder.AddComponentParameter(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, internalModal.HideAsync));
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, "Close")));
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\n        ");
            builder.OpenComponent<Button>(7);
            builder.AddComponentParameter(8, "Color", ButtonColor.Primary);
            builder.AddComponentParameter(9, "Disabled", savingSite);
            // Lets the Button show "Saving..." in place of its label during a save.
            builder.AddComponentParameter(10, "Loading", savingSite);
            builder.AddComponentParameter(11, "LoadingText", "Saving...");
            builder.AddComponentParameter(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddSite));
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(content => content.AddContent(14, "Add Site")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps its output in a region so its internal sequence numbers 0 to 4 cannot clash with
        /// the caller's. That is why it can be called at sequence 0 and at 14.
        /// </summary>
        private void RenderSpinner(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-center");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenComponent<Spinner>(3);
            builder.AddComponentParameter(4, "Type", SpinnerType.Border);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        // Renders a text input wrapped in a form group
        private void RenderField<TInput>(RenderTreeBuilder builder, int sequence, string placeholder, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
            where TInput : InputBase<string>
        {
            // The region isolates the inner sequence numbers, allowing callers to use one outer
            // number per field, for example 40 to 44 for the delivery address.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mb-3");
            builder.AddAttribute(2, ScopeAttribute);
            RenderTextInput<TInput>(builder, 3, placeholder, value, setValue, valueExpression);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Binds the input through Value, a ValueChanged callback wrapping setValue, and
        /// ValueExpression. The expression lets the form components identify the bound field.
        /// </summary>
        private void RenderTextInput<TInput>(RenderTreeBuilder builder, int sequence, string placeholder, string value, Action<string> setValue, Expression<Func<string>> valueExpression)
            where TInput : InputBase<string>
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TInput>(0);
            if (placeholder != null)
            {
                builder.AddComponentParameter(1, "placeholder", placeholder);
            }
            builder.AddComponentParameter(2, "class", "form-control");
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        // Method to show the modal from the parent
        public async Task ShowAsync()
        {
            if (internalModal != null)
            {
                // Clears the form and the previous lookup results before opening. postcodeLookup,
                // showSiteNameError and selectedAddress are not reset.
                newSite = new BlazorApp4.Models.Site();
                addressOptions = new List<Models.Site>();
                await internalModal.ShowAsync();  // Show the modal
            }

        }

        public async Task HideAsync()
        {
            // Access  modal's HideAsync
            if (internalModal != null)
            {
                // Clears the error before hiding, so the next opening does not start with the
                // message visible.
                showSiteNameError = false;
                await internalModal.HideAsync();  // Call the modal's HideAsync
            }
        }



        // Event triggered when an address is selected from the dropdown
        private void OnAddressSelected(int selectedAddressId)
        {
            // An id of 0 leaves newSite untouched.
            if (selectedAddressId != 0)
            {
                // An id with no matching entry gives null, and nothing is copied.
                selectedAddress = addressOptions.FirstOrDefault(a => a.SiteId == selectedAddressId);
                if (selectedAddress != null)
                {
                    // Autofill the new site with the selected address details
                    newSite.SiteName = selectedAddress.SiteName;
                    // SiteName is overwritten too, so a name typed before the pick is replaced by
                    // the lookup entry's name.
                    newSite.AddressLine1 = selectedAddress.AddressLine1;
                    newSite.AddressLine2 = selectedAddress.AddressLine2;
                    newSite.AddressLine3 = selectedAddress.AddressLine3;
                    newSite.AddressLine4 = selectedAddress.AddressLine4;
                    newSite.AddressLine5 = selectedAddress.AddressLine5;
                }
            }
        }

        // Method to add the new site
        private async Task AddSite()
        {
            // Validate the Site Name
            if (string.IsNullOrWhiteSpace(newSite.SiteName))
            {
                // StateHasChanged is called explicitly because returning before any await would
                // otherwise depend on the callback's automatic re-render alone.
                showSiteNameError = true;  // Show the error message
                StateHasChanged();
                return;
            }

            // The body switches to the spinner and the buttons are disabled once the handler
            // reaches its first await.
            savingSite = true;

            // Associate the site with the customer
            newSite.CustomerId = CustomerId;
           
            // If validation passes, hide the error and add the site
            showSiteNameError = false;

            // Serialize the new site object to JSON
            string newSiteJson = System.Text.Json.JsonSerializer.Serialize(newSite);

            // The whole site object, including any hidden invoice fields, is sent as a single JSON
            // string.
            var result = await client.CreateSite(newSiteJson);

            // Only a success status refreshes the parent and closes the dialog. On failure the
            // form stays open with the entered values intact.
            if (result.IsSuccessStatusCode)
            {

                // Trigger reload of sites in parent component
                await GetSites.InvokeAsync();
                // Applied only after GetSites has completed, so the count rises by exactly one per
                // successful save.
                selectedMappingType.Count = selectedMappingType.Count + 1;
                StateHasChanged();
                // Closes the Modal directly. This skips this component's HideAsync, so the error
                // flag reset there does not run.
                await internalModal.HideAsync();


                // Reset after hiding so that the next opening shows the form; the callback's
                // closing re-render applies the change.
                savingSite = false;
            }
            else
            {
                // Handle error
                Console.WriteLine($"Error adding site: {result.Error}");
                // Re-enables the buttons so the user can retry; the error is written only to the
                // console.
                savingSite = false;
            }

        }

        // Method to perform postcode lookup and display a list of addresses
        private async Task PerformPostcodeLookup()
        {
            // Shows the spinner in place of any earlier results while the lookup runs.
            performingPostcodeLookup = true;
            var addresses = await client.LookupPostcode(postcodeLookup);

            // An empty result leaves addressOptions unchanged, so the previous addresses reappear
            // once the spinner clears.
            if (addresses.Any())
            {
                addressOptions = addresses;
            }
            performingPostcodeLookup = false;
        }

    }


}
