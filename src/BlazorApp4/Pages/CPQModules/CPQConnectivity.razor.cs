/*
 * Builds a step-by-step leased-line quoting form directly into the render tree. It shows a site
 * dropdown and a postcode field with a lookup button, then an address picker, then a
 * term-by-bandwidth price grid per supplier, then a details card. Each later section appears only
 * after the step before it has filled its part of the single model field. Three handlers move the
 * flow forward: LookupPostcode fills model.Addresses, SelectAddress records the address and
 * refills model.AvailabilityResponses, and AddToQuote stores the grid entry that was clicked. A
 * new lookup replaces the address list but leaves any existing grid and selection on screen.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BlazorApp4.Models.CPQ;
using BlazorApp4.Client;

namespace BlazorApp4.Pages.CPQModules
{
    [Route("/CPQ/Connectivity")]
    public class CPQConnectivity : ComponentBase
    {
        /// <summary>
        /// The lookup client is built once, when the component is constructed, so every postcode
        /// lookup from this instance goes through the same client.
        /// </summary>
        private IAddressLookup? addressLookupClient = n8nClient.GetClient<IAddressLookup>("https://api-dev.example/webhook/");
        /// <summary>
        /// All page state lives here, and the conditional sections of BuildRenderTree read it.
        /// SelectAddress calls Clear and Add on AvailabilityResponses with no null check, so the
        /// model must start with that list already created.
        /// </summary>
        private CPQConnectivityModal model = new CPQConnectivityModal();

        [Parameter]
        public string? Message { get; set; } = "Hello from my component!";
        [Parameter]
        public bool ShowMessage { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals tied to source position, so the renderer can
            // match frames between renders. Those inside the loops repeat on each pass, which is
            // how the diff treats repeated content from one source location.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, "<label for=\"postcode\">Select existing site:</label>");
            builder.OpenElement(3, "select");
            builder.AddAttribute(4, "class", "form-select form-select-lg mb-3");
            builder.AddMarkupContent(5, "<option value=\"new\" disabled selected>New Site</option>"
                + "<option value=\"NE1 1AA\">Site A</option>"
                + "<option value=\"NE1 1AA\">Site B</option>"
                + "<option value=\"NE1 1AA\">Site C</option>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "form-group");
            builder.AddMarkupContent(25, "<label for=\"postcode\">Post Code:</label>");
            builder.OpenElement(26, "input");
            builder.AddAttribute(27, "type", "text");
            builder.AddAttribute(28, "class", "form-control");
            builder.AddAttribute(29, "id", "postcode");
            // These three calls together act like @bind. The value is formatted from
            // model.PostCode, the change binder writes the typed text back, and
            // SetUpdatesAttributeName tells the renderer that the browser changes "value" itself.
            // The binding fires on change (blur or Enter), not on each keystroke.
            builder.AddAttribute(30, "value", BindConverter.FormatValue(model.PostCode));
            builder.AddAttribute(31, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => model.PostCode = value, model.PostCode));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "class", "btn btn-primary mt-2");
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LookupPostcode));
            builder.AddContent(36, "Lookup Postcode");
            builder.CloseElement();
            builder.CloseElement();

            // The address section needs a non-empty list, so an empty list from a failed or empty
            // lookup hides it completely.
            if (model.Addresses != null && model.Addresses.Any())
            {
                builder.OpenElement(37, "label");
                builder.AddContent(38, "Confirm Address: ");
                builder.OpenElement(39, "select");
                builder.AddAttribute(40, "class", "form-select form-select-lg mb-3");
                // The chosen option's value is compared with each AddressId's string form. If
                // nothing matches, the current SelectedAddress is used instead. The blank first
                // option has no value attribute, so its value is its empty text, which matches no
                // Guid. Choosing it therefore calls SelectAddress with the current address, and
                // the grid is built again.
                builder.AddAttribute(41, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
                    SelectAddress(model.Addresses.FirstOrDefault(address => address.AddressId.ToString() == e.Value?.ToString()) ?? model.SelectedAddress)));
                // The empty, preselected first option means no address starts out chosen. Without
                // it, picking the first real address would cause no change and so fire no
                // onchange.
                builder.OpenElement(42, "option");
                builder.AddAttribute(43, "selected");
                builder.CloseElement();
                foreach (var address in model.Addresses)
                {
                    builder.OpenElement(44, "option");
                    // The Guid is rendered through ToString, which is the same form the onchange
                    // handler compares against. LookupPostcode creates new ids on every lookup, so
                    // an id means nothing outside the list it came from.
                    builder.AddAttribute(45, "value", address.AddressId);
                    // LookupPostcode never sets Name or AddressLine4. Those slots therefore render
                    // empty, which gives a leading comma and a doubled comma before the postcode.
                    builder.AddContent(46, $"{address.Name}, {address.AddressLine1}, {address.AddressLine2}, {address.AddressLine3}, {address.AddressLine4}, {address.PostCode}");
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // The grid appears only after SelectAddress has filled AvailabilityResponses, and by
            // then SelectedAddress has been set as well.
            if (model.AvailabilityResponses != null && model.AvailabilityResponses.Any())
            {
                builder.OpenElement(57, "p");
                builder.AddContent(58, "Selected Address: ");
                builder.AddContent(59, model.SelectedAddress.AddressLine1);
                builder.AddContent(60, " ");
                builder.AddContent(61, model.SelectedAddress.AddressLine2);
                builder.CloseElement();

                // Each axis holds the distinct values, sorted. Terms sort as numbers, but
                // bandwidths sort as text rather than by rate. Rows are every term paired with
                // every bandwidth, and there is one column per supplier. With the five entries
                // from SelectAddress there are 2 terms, 3 bandwidths and 4 suppliers, so the grid
                // has 6 rows and 24 price cells, of which 5 hold buttons and the rest show "-".
                var terms = model.AvailabilityResponses.Select(p => p.Term).Distinct().OrderBy(p => p);
                var suppliers = model.AvailabilityResponses.Select(p => p.Supplier).Distinct().OrderBy(p => p);
                var bandwidths = model.AvailabilityResponses.Select(p => p.Bandwidth).Distinct().OrderBy(p => p);

                builder.OpenElement(62, "table");
                builder.AddAttribute(63, "class", "table table-bordered");
                builder.OpenElement(64, "thead");
                builder.OpenElement(65, "tr");
                builder.AddMarkupContent(66, "<th>Term</th><th>Bandwidth</th>");
                foreach (var supplier in suppliers)
                {
                    builder.OpenElement(68, "th");
                    builder.AddContent(69, supplier);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(71, "tbody");
                foreach (var term in terms)
                {
                    foreach (var bandwidth in bandwidths)
                    {
                        builder.OpenElement(72, "tr");
                        builder.OpenElement(73, "td");
                        builder.AddContent(74, term);
                        builder.CloseElement();
                        builder.OpenElement(76, "td");
                        builder.AddContent(77, bandwidth);
                        builder.CloseElement();
                        foreach (var supplier in suppliers)
                        {
                            // If several entries share the same supplier, bandwidth and term, only
                            // the first one in list order gets a cell. The others can't be chosen.
                            var availability = model.AvailabilityResponses.FirstOrDefault(p => p.Supplier == supplier && p.Bandwidth == bandwidth && p.Term == term);
                            builder.OpenElement(78, "td");
                            if (availability != null)
                            {
                                builder.OpenElement(79, "button");
                                // The highlight uses reference identity, so it only holds while
                                // the selected object is still in the list; choosing another
                                // address regenerates the list and clears the choice.
                                builder.AddAttribute(80, "class", "btn btn-outline-dark " + (ReferenceEquals(availability, model.SelectedAvailabilityResponse) ? "btn-success" : ""));
                                // availability is declared inside the loop, so each button's
                                // lambda keeps its own entry rather than the last one visited.
                                builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddToQuote(availability)));
                                builder.AddAttribute(82, "title", availability.Zone);
                                // "C2" formats the cost as currency with two decimals in the
                                // current culture. The details card below shows Cost without this
                                // format.
                                builder.AddContent(83, availability.Cost.ToString("C2"));
                                builder.CloseElement();
                            }
                            else
                            {
                                builder.AddMarkupContent(84, "<span>-</span>");
                            }
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // The details card depends only on SelectedAvailabilityResponse, which AddToQuote sets
            // and SelectAddress clears.
            if (model.SelectedAvailabilityResponse != null)
            {
                var selected = model.SelectedAvailabilityResponse;
                builder.OpenElement(85, "div");
                builder.AddMarkupContent(86, "<h4>Details</h4>");
                builder.OpenElement(87, "p");
                builder.AddContent(88, "You have selected:");
                builder.OpenElement(89, "div");
                builder.AddAttribute(90, "class", "card");
                builder.OpenElement(91, "table");
                builder.OpenElement(92, "tbody");

                builder.OpenElement(93, "tr");
                builder.AddMarkupContent(94, "<td style=\"font-weight:bold;\">Bandwidth</td>");
                builder.OpenElement(95, "td");
                builder.AddContent(96, selected.Bandwidth);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(98, "tr");
                builder.AddMarkupContent(99, "<td style=\"font-weight:bold;\">Supplier</td>");
                builder.OpenElement(100, "td");
                builder.AddContent(101, selected.Supplier);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(103, "tr");
                builder.AddMarkupContent(104, "<td style=\"font-weight:bold;\">Lead Time</td>");
                builder.OpenElement(105, "td");
                builder.AddContent(106, selected.LeadTime);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(108, "tr");
                builder.AddMarkupContent(109, "<td style=\"font-weight:bold;\">Cost</td>");
                builder.OpenElement(110, "td");
                builder.AddContent(111, selected.Cost);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(113, "tr");
                builder.AddMarkupContent(114, "<td style=\"font-weight:bold;\">Zone</td>");
                builder.OpenElement(115, "td");
                builder.AddContent(116, selected.Zone);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(118, "tr");
                builder.AddMarkupContent(119, "<td style=\"font-weight:bold;\">Supplier Quote Ref</td>");
                builder.OpenElement(120, "td");
                builder.AddContent(121, selected.SupplierReference);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(123, "<p><span class=\"btn btn-primary\">Add to Quote</span> <span class=\"btn btn-outline-primary\">Cancel</span></p>");
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Clears the list and selection before awaiting so the old addresses disappear;
        /// StateHasChanged is needed because an async void handler's later changes are not rendered
        /// automatically after the first await. A failed lookup leaves the list empty.
        /// </summary>
        private async void LookupPostcode()
        {
            model.Addresses = new List<Address>();
            model.SelectedAddress = new Address();
            try
            {
                var results = await addressLookupClient.AddressLookupVirtualOne(model.PostCode);
                // Each result is given a fresh Guid, used only to match option values in the
                // address picker. The organisation name, premises name and locality fill lines one
                // to three. If mapping throws, the same catch applies, and the cleared list stays
                // in place.
                model.Addresses = results.Select(p => new Address() { 
                    AddressId = Guid.NewGuid(),
                    AddressLine1 = p.organisationName,
                    AddressLine2 = p.premisesName,
                    AddressLine3 = p.locality,
                    PostCode = p.postcode
                }).ToList();
            }
            catch
            {
                // The error goes to the console only. On screen, the address section stays hidden.
                Console.WriteLine("Error looking up the postcode - check n8n");
            }
            StateHasChanged();
        }

        /// <summary>
        /// Clearing before the adds keeps entries from building up across selections. Clearing the
        /// selected entry keeps the details card from showing an option for a different address.
        /// </summary>
        private void SelectAddress(Address address)
        {
            model.SelectedAddress = address;
            model.AvailabilityResponses.Clear();
            model.SelectedAvailabilityResponse = null;
            Random rnd = new Random();
            // rnd.Next(100, 1000) returns 100 to 999, because the upper bound is exclusive, so the
            // first three costs fall in that range. The last two use 100 to 199. A new Random is
            // created on every call, so each selection gives different prices.
            model.AvailabilityResponses.Add(new LeasedLineAvailability { Bandwidth = "100 Mbps", Supplier = "Virgin Media", Cost = rnd.Next(100, 1000), Zone="On-Net", Term = 36 });
            model.AvailabilityResponses.Add(new LeasedLineAvailability { Bandwidth = "1000 Mbps", Supplier = "Sky", Cost = rnd.Next(100, 1000), Zone = "EAD LA", Term = 36 });
            model.AvailabilityResponses.Add(new LeasedLineAvailability { Bandwidth = "100 Mbps", Supplier = "Virtual1", Cost = rnd.Next(100, 1000), Zone = "EAD LA", Term = 36 });
            model.AvailabilityResponses.Add(new LeasedLineAvailability { Bandwidth = "10000 Mbps", Supplier = "Contoso DC", Cost = rnd.Next(100, 200), Zone = "Teesside", Term = 36 });
            model.AvailabilityResponses.Add(new LeasedLineAvailability { Bandwidth = "10000 Mbps", Supplier = "Contoso DC", Cost = rnd.Next(100, 200), Zone = "Teesside", Term = 60 });
        }
        /// <summary>
        /// Only the reference is stored. The re-render that follows the event highlights the
        /// matching button and shows the details card.
        /// </summary>
        private void AddToQuote(LeasedLineAvailability selectedOption) { model.SelectedAvailabilityResponse = selectedOption; }
    }
}
