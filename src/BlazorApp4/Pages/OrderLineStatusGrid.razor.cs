/*
 * Renders a page for one project id that lists its order lines, grouped by order and then by
 * parent, and lets the user select lines and move them into a purchasing or invoicing status. On
 * first initialization and on Reload, GetOrderLineStatus fetches the lines and the customer's
 * sites through a typed client into component state, and BuildRenderTree draws everything from
 * that state. Checkbox selections, the chosen site, the address fields and the billing date are
 * held in fields. The two submit handlers copy these onto the selected lines, serialize the lines
 * to JSON and send them. A successful submit reloads the data, and each response outcome is
 * reported through the toast list.
 */
using BlazorApp4.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using BlazorApp4.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BlazorBootstrap;

namespace BlazorApp4.Pages
{
    /// <summary>
    /// The int constraint means only numeric ids match this route, and the matched value is bound
    /// to Id.
    /// </summary>
    [Route("/Project/OrderLineStatusGrid/{Id:int}")]
    public class OrderLineStatusGrid : ComponentBase
    {
        [Parameter] public int Id { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private HttpClient Http { get; set; }

        /// <summary>
        /// Created once per component instance by a field initializer, before any parameter is set,
        /// so it cannot depend on Id; every load and submit call goes through it.
        /// </summary>
        private IOrderLineStatusInterface client = n8nClient.GetClient<IOrderLineStatusInterface>("https://api-dev.vendor.example/webhook/", null);
        /// <summary>
        /// The Toasts component receives this same list instance, so ShowToast only has to append
        /// to it and re-render.
        /// </summary>
        private readonly List<ToastMessage> _messages = new();
        /// <summary>
        /// Source of every table row and of the selection state, which lives in each entry's
        /// IsSelected flag; a reload replaces the whole list, so selections made on the previous
        /// entries are not carried over.
        /// </summary>
        private List<OrderLineStatus> OrderLineStatuses { get; set; } = new List<OrderLineStatus>();
        /// <summary>
        /// Each site type holds its own Sites; the dropdown and HandleSiteSelection both read the
        /// nested sites from here.
        /// </summary>
        private List<SiteTypes> SiteTypes { get; set; } = new List<SiteTypes>();
        private bool IsSaving { get; set; }
        private bool IsLoading { get; set; }
        private bool ShowBudgets { get; set; }
        /// <summary>
        /// Starts at the local time when the component is created and is copied onto every selected
        /// line by SetAwaitingInvoicing.
        /// </summary>
        private DateTime BillingStartDate { get; set; } = DateTime.Now;
        private string SiteAddressLn1 { get; set; }
        private string SiteAddressLn2 { get; set; }
        private string SiteAddressLn3 { get; set; }
        private string SiteAddressLn4 { get; set; }
        private string SiteAddressPostcode { get; set; }
        /// <summary>
        /// Stays 0 until a site is picked; 0 and 9999 clear the address fields in
        /// HandleSiteSelection, and 9999 and 9998 skip the address check in SetPurchasingRequired.
        /// </summary>
        private int SelectedSiteId { get; set; }

        /// <summary>
        /// Hand-written render tree: each sequence number is a fixed constant tied to its place in
        /// the code, not to a loop iteration, so Blazor's diff can match frames between renders;
        /// inside loops the same numbers repeat for every item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<link href=\"https://fonts.googleapis.com/css?family=Poppins\" rel=\"stylesheet\">\n\n");
            builder.AddMarkupContent(1, "<style type=\"text/css\">\n    body {\n        font-family: Poppins, sans-serif, Roboto;\n    }\n    .table {\n        width:100%;\n        text-align:center;\n    }\n    td {\n        height: 50px;\n        vertical-align: middle\n    }\n    .align-left {\n        text-align:left;\n    }\n</style>\n\n");

            builder.OpenComponent<PageTitle>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(title => title.AddContent(4, "Order Line Status")));
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\n");

            builder.OpenComponent<Toasts>(6);
            builder.AddAttribute(7, "class", "p-3");
            builder.AddAttribute(8, "Messages", _messages);
            builder.AddAttribute(9, "Placement", ToastsPlacement.TopRight);
            builder.AddAttribute(10, "AutoHide", true);
            builder.AddAttribute(11, "Delay", 6000);
            builder.AddAttribute(12, "StackLength", 20);
            builder.CloseComponent();

            // While loading, only the stylesheet, title, toasts and a spinner are drawn, and the
            // early return skips the buttons, table and edit panel. Toasts are added before this
            // check, so they stay visible during a reload.
            if (IsLoading)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "text-center position-absolute top-50 start-50 translate-middle");
                builder.OpenElement(15, "p");
                builder.AddContent(16, "Loading Order Lines for Project ");
                builder.AddContent(17, Id);
                builder.CloseElement();
                builder.AddMarkupContent(18, "\n        ");
                builder.AddMarkupContent(19, "<div class=\"spinner-border\" role=\"status\"><span class=\"visually-hidden\">Loading...</span></div>");
                builder.CloseElement();
                return;
            }

            // The warning needs both conditions: with an empty list Any(QuoteIsWon) is false too,
            // but that case shows the empty-table row instead. A single won line is enough to hide
            // the warning.
            if (!OrderLineStatuses.Any(s => s.QuoteIsWon) && OrderLineStatuses.Any())
            {
                builder.AddMarkupContent(20, "<div class=\"alert alert-warning\" role=\"alert\" style=\"text-align:center\">\n            This Quote is not yet Won - please make sure it is set as Won in CRM and then click Reload.\n        </div>");
            }

            builder.OpenElement(21, "div");
            builder.OpenComponent<Button>(22);
            builder.AddAttribute(23, "class", "btn-secondary");
            // Reload reruns the same fetch used at start-up and replaces both the lines and the
            // site list.
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await GetOrderLineStatus()));
            builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, "Reload")));
            builder.CloseComponent();

            // The bulk-action buttons appear only when there is at least one line; CreateNewQuote
            // reads the first line, so it is not offered for an empty list.
            if (OrderLineStatuses != null && OrderLineStatuses.Any())
            {
                builder.AddMarkupContent(27, "<span></span>\n            ");

                builder.OpenComponent<Button>(28);
                builder.AddAttribute(29, "class", "btn-secondary");
                // Sets the flag on each entry; the re-render that follows the event callback
                // updates the checkboxes and shows or hides the edit panel, which depends on any
                // line being selected.
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OrderLineStatuses.ForEach(p => p.IsSelected = true)));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(content => content.AddContent(32, "Select all")));
                builder.CloseComponent();
                builder.AddMarkupContent(33, "\n            ");

                builder.OpenComponent<Button>(34);
                builder.AddAttribute(35, "class", "btn-secondary");
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OrderLineStatuses.ForEach(p => p.IsSelected = false)));
                builder.AddAttribute(37, "ChildContent", (RenderFragment)(content => content.AddContent(38, "Unselect all")));
                builder.CloseComponent();
                builder.AddMarkupContent(39, "\n            ");

                builder.OpenComponent<Button>(40);
                builder.AddAttribute(41, "class", "btn-secondary");
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await CreateNewQuote()));
                builder.AddAttribute(43, "ChildContent", (RenderFragment)(content => content.AddContent(44, "Create new Quote")));
                builder.CloseComponent();
                builder.AddMarkupContent(45, "\n            ");

                builder.OpenComponent<Button>(46);
                builder.AddAttribute(47, "class", "btn-secondary");
                // Only flips the flag; the extra header cell and the per-row budget cells both
                // read ShowBudgets on the next render.
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowBudgets = !ShowBudgets));
                builder.AddAttribute(49, "ChildContent", (RenderFragment)(content => content.AddContent(50, "Toggle Budget Column")));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(51, "table");
            builder.AddAttribute(52, "class", "table table-hover table-sm");
            builder.OpenElement(53, "thead");
            builder.OpenElement(54, "tr");
            builder.AddMarkupContent(55, "<th></th>\n                ");
            builder.AddMarkupContent(56, "<th>Quantity</th>\n                ");
            builder.AddMarkupContent(57, "<th>Purchasing Status</th>\n                ");
            builder.AddMarkupContent(58, "<th>Delivery Due Date</th>\n                ");
            builder.AddMarkupContent(59, "<th>Invoice Status</th>");
            if (ShowBudgets)
            {
                builder.AddMarkupContent(60, "<th>Time Budget</th>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(61, "\n        ");

            builder.OpenElement(62, "tbody");
            // When the list is empty, the foreach below has no groups, so this row is the only
            // content of the body.
            if (!OrderLineStatuses.Any())
            {
                builder.OpenElement(63, "tr");
                builder.OpenElement(64, "td");
                builder.AddAttribute(65, "colspan", "5");
                builder.AddContent(66, "There are no Order Lines associated with Project/Deliverable ");
                builder.AddContent(67, Id);
                builder.CloseElement();
                builder.CloseElement();
            }

            // One header row per OrderNumber, then sub-groups by ParentId inside it. For example,
            // lines with orders A, A, B give two header rows, A then B, in first-appearance order,
            // because GroupBy keeps the source order.
            foreach (var order in OrderLineStatuses.GroupBy(p => p.OrderNumber))
            {
                // All lines in an order group are taken to share the same OrderId; the first one
                // supplies the id used in both links in the header row.
                var orderId = order.First().OrderId.ToString();

                builder.OpenElement(68, "tr");
                builder.OpenElement(69, "td");
                builder.AddAttribute(70, "class", "align-left");
                builder.AddAttribute(71, "colspan", "5");
                builder.OpenElement(72, "strong");
                builder.AddContent(73, order.Key);
                builder.AddContent(74, " ");
                builder.OpenElement(75, "a");
                builder.AddAttribute(76, "class", "btn btn-outline-dark btn-sm");
                builder.AddAttribute(77, "href", "https://crm.vendor.example/CrmOrg/main.aspx?etn=aspire_order&id=" + orderId + "&pagetype=entityrecord");
                builder.AddAttribute(78, "target", "_blank");
                builder.AddContent(79, "Open Quote in CRM");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddContent(80, " ");
                builder.OpenElement(81, "strong");
                builder.OpenElement(82, "a");
                builder.AddAttribute(83, "class", "btn btn-outline-dark btn-sm");
                builder.AddAttribute(84, "href", "https://crmwebextensions.vendor.example/Stock/Stock/StockAllocation/" + orderId + "?type=aspire_order");
                builder.AddAttribute(85, "target", "_blank");
                builder.AddContent(86, "Request Stock");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Assigns a new list sorted by parent name; the outer loop keeps enumerating
                // groups built from the list it started with, so the new order only shows on later
                // renders and in handlers that read the list.
                OrderLineStatuses = OrderLineStatuses.OrderBy(p => p.ParentName).ToList();

                // Lines are grouped by ParentId, not by name; the name from the group's first line
                // is used as the heading.
                foreach (var parent in order.GroupBy(p => p.ParentId))
                {
                    // A group whose first line has no ParentName gets no heading row, and its
                    // lines follow straight after the previous row.
                    if (parent.First().ParentName != null)
                    {
                        builder.OpenElement(87, "tr");
                        builder.OpenElement(88, "td");
                        builder.AddAttribute(89, "class", "align-left");
                        builder.AddAttribute(90, "colspan", "5");
                        builder.OpenElement(91, "strong");
                        builder.AddContent(92, parent.First().ParentName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    foreach (var orderLine in parent)
                    {
                        builder.OpenElement(93, "tr");

                        builder.OpenElement(94, "td");
                        builder.AddAttribute(95, "class", "align-left");
                        builder.OpenElement(96, "label");
                        builder.OpenComponent<InputCheckbox>(97);
                        // Two-way binding written out by hand: Value shows the entry's flag,
                        // ValueChanged writes it back, and ValueExpression identifies the bound
                        // property for the input component.
                        builder.AddAttribute(98, "Value", orderLine.IsSelected);
                        builder.AddAttribute(99, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => orderLine.IsSelected = value));
                        builder.AddAttribute(100, "ValueExpression", (Expression<Func<bool>>)(() => orderLine.IsSelected));
                        builder.CloseComponent();
                        builder.AddContent(101, "\u00A0\u00A0\u00A0- ");
                        builder.AddContent(102, orderLine.OrderLineTitle);
                        builder.AddContent(103, " ");
                        builder.OpenElement(104, "a");
                        builder.AddAttribute(105, "href", "https://crm.vendor.example/CrmOrg/main.aspx?etn=aspire_orderline&id={" + orderLine.OrderLineId.ToString() + "}&pagetype=entityrecord");
                        builder.AddAttribute(106, "target", "_blank");
                        builder.AddAttribute(107, "style", "font-size: 12px; text-decoration: none;");
                        builder.AddMarkupContent(108, "🔗");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(109, "\n                        ");

                        builder.OpenElement(110, "td");
                        builder.AddContent(111, orderLine.OrderLineQty);
                        builder.CloseElement();
                        builder.AddMarkupContent(112, "\n                        ");

                        builder.OpenElement(113, "td");
                        builder.OpenElement(114, "span");
                        builder.AddAttribute(115, "class", "badge");
                        // The same colour rule is used for both status badges; see StyleForStatus.
                        builder.AddAttribute(116, "style", StyleForStatus(orderLine.PurchasingStatus));
                        builder.AddContent(117, orderLine.PurchasingStatus);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(118, "\n                        ");

                        builder.OpenElement(119, "td");
                        // A line with no due date still gets an empty cell, so the columns stay
                        // aligned.
                        if (orderLine.MaxDeliveryDueDate.HasValue)
                        {
                            builder.OpenElement(120, "span");
                            builder.AddAttribute(121, "class", "delivery-due");
                            // The fixed day/month/year pattern with the invariant culture gives
                            // the same text whatever the browser or server culture is.
                            builder.AddContent(122, orderLine.MaxDeliveryDueDate.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.AddMarkupContent(123, "\n                        ");

                        builder.OpenElement(124, "td");
                        builder.OpenElement(125, "span");
                        builder.AddAttribute(126, "class", "badge");
                        builder.AddAttribute(127, "style", StyleForStatus(orderLine.OrderLineInvoiceStatus));
                        builder.AddContent(128, orderLine.OrderLineInvoiceStatus);
                        builder.CloseElement();
                        builder.CloseElement();

                        // Adds the budget cell only when the matching header was added, so the
                        // header and row cell counts stay equal.
                        if (ShowBudgets)
                        {
                            builder.OpenElement(129, "th");
                            if (orderLine.TimeBudget.HasValue)
                            {
                                builder.OpenElement(130, "span");
                                // F2 rounds to two decimals, so a budget of 7.5 shows as "7.50
                                // hours"; a null budget leaves the cell empty.
                                builder.AddContent(131, orderLine.TimeBudget.Value.ToString("F2"));
                                builder.AddContent(132, " hours");
                                builder.CloseElement();
                            }
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(133, "div");
            builder.AddAttribute(134, "class", "container");
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "row");
            // The purchasing and invoicing panel renders only while at least one line is selected,
            // so both submit buttons always have selected lines to send.
            if (OrderLineStatuses.Any(p => p.IsSelected))
            {
                builder.OpenElement(137, "div");
                builder.AddAttribute(138, "class", "col-sm");
                builder.AddMarkupContent(139, "<h3>Purchasing</h3>\n                ");
                builder.OpenComponent<Button>(140);
                builder.AddAttribute(141, "class", "btn btn-primary");
                builder.AddAttribute(142, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetPurchasingRequired));
                builder.AddAttribute(143, "ChildContent", (RenderFragment)(content => content.AddContent(144, "Set Selected Items as Purchasing Required")));
                builder.CloseComponent();
                builder.AddMarkupContent(145, "\n\n                ");

                builder.OpenElement(146, "div");
                builder.AddMarkupContent(147, "<label for=\"sites\">Select a Site: </label>\n                    ");
                builder.OpenElement(148, "select");
                builder.AddAttribute(149, "id", "sites");
                builder.AddAttribute(150, "class", "form-control col-md-4");
                // The select shows SelectedSiteId formatted as text; on change the binder parses
                // the option value back to int, stores it and then runs HandleSiteSelection to
                // fill the address fields.
                builder.AddAttribute(151, "value", BindConverter.FormatValue(SelectedSiteId));
                builder.AddAttribute(152, "onchange", EventCallback.Factory.CreateBinder(this, (int value) =>
                {
                    SelectedSiteId = value;
                    HandleSiteSelection();
                }, SelectedSiteId));
                // Marks value as set by the browser element, so the renderer treats the user's
                // choice as the current value when it diffs the next render.
                builder.SetUpdatesAttributeName("value");
                builder.OpenElement(153, "option");
                builder.CloseElement();
                // Each site type adds an optgroup labelled with its name, followed by one option
                // per site whose value is the site id that the binder parses.
                foreach (var siteType in SiteTypes)
                {
                    builder.OpenElement(154, "optgroup");
                    builder.AddAttribute(155, "label", siteType.SiteType);
                    builder.CloseElement();
                    foreach (var site in siteType.Sites)
                    {
                        builder.OpenElement(156, "option");
                        builder.AddAttribute(157, "value", site.SiteId);
                        builder.AddContent(158, site.SiteName);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();

                // The five address inputs are filled from the chosen site but stay editable;
                // SetPurchasingRequired sends whatever they hold when it is clicked.
                builder.AddMarkupContent(159, "<label>Address Line 1: </label>");
                builder.OpenComponent<InputText>(160);
                builder.AddAttribute(161, "class", "form-control col-md-4");
                builder.AddAttribute(162, "Value", SiteAddressLn1);
                builder.AddAttribute(163, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SiteAddressLn1 = value));
                builder.AddAttribute(164, "ValueExpression", (Expression<Func<string>>)(() => SiteAddressLn1));
                builder.CloseComponent();
                builder.AddMarkupContent(165, "<br>\n                        ");

                builder.AddMarkupContent(166, "<label>Address Line 2: </label>");
                builder.OpenComponent<InputText>(167);
                builder.AddAttribute(168, "class", "form-control col-md-4");
                builder.AddAttribute(169, "Value", SiteAddressLn2);
                builder.AddAttribute(170, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SiteAddressLn2 = value));
                builder.AddAttribute(171, "ValueExpression", (Expression<Func<string>>)(() => SiteAddressLn2));
                builder.CloseComponent();
                builder.AddMarkupContent(172, "<br>\n                        ");

                builder.AddMarkupContent(173, "<label>Address Line 3: </label>");
                builder.OpenComponent<InputText>(174);
                builder.AddAttribute(175, "class", "form-control col-md-4");
                builder.AddAttribute(176, "Value", SiteAddressLn3);
                builder.AddAttribute(177, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SiteAddressLn3 = value));
                builder.AddAttribute(178, "ValueExpression", (Expression<Func<string>>)(() => SiteAddressLn3));
                builder.CloseComponent();
                builder.AddMarkupContent(179, "<br>\n                        ");

                builder.AddMarkupContent(180, "<label>Address Line 4: </label>");
                builder.OpenComponent<InputText>(181);
                builder.AddAttribute(182, "class", "form-control col-md-4");
                builder.AddAttribute(183, "Value", SiteAddressLn4);
                builder.AddAttribute(184, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SiteAddressLn4 = value));
                builder.AddAttribute(185, "ValueExpression", (Expression<Func<string>>)(() => SiteAddressLn4));
                builder.CloseComponent();
                builder.AddMarkupContent(186, "<br>\n                        ");

                builder.AddMarkupContent(187, "<label>Postcode: </label>");
                builder.OpenComponent<InputText>(188);
                builder.AddAttribute(189, "class", "form-control col-md-4");
                builder.AddAttribute(190, "Value", SiteAddressPostcode);
                builder.AddAttribute(191, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SiteAddressPostcode = value));
                builder.AddAttribute(192, "ValueExpression", (Expression<Func<string>>)(() => SiteAddressPostcode));
                builder.CloseComponent();
                builder.AddMarkupContent(193, "<br>");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(194, "\n            ");

                builder.OpenElement(195, "div");
                builder.AddAttribute(196, "class", "col-sm");
                builder.AddMarkupContent(197, "<h3>Invoicing</h3>\n                ");
                builder.OpenComponent<Button>(198);
                builder.AddAttribute(199, "class", "btn btn-primary");
                builder.AddAttribute(200, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetAwaitingInvoicing));
                builder.AddAttribute(201, "ChildContent", (RenderFragment)(content => content.AddContent(202, "Set Selected Items as Awaiting Invoicing")));
                builder.CloseComponent();
                builder.AddMarkupContent(203, "\n                ");
                builder.OpenElement(204, "label");
                builder.AddAttribute(205, "for", "BillingStartDate");
                builder.AddMarkupContent(206, "Billing Start Date:\n                    ");
                builder.OpenElement(207, "input");
                builder.AddAttribute(208, "name", "BillingStartDate");
                builder.AddAttribute(209, "type", "date");
                // A date input reads and writes its value as yyyy-MM-dd, so the same format and
                // invariant culture are used both to show the value and to parse it back in the
                // onchange binder.
                builder.AddAttribute(210, "value", BindConverter.FormatValue(BillingStartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.AddAttribute(211, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => BillingStartDate = value, BillingStartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs once per component instance and loads data for the Id set at that time.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            
            await GetOrderLineStatus();
        }

        /// <summary>
        /// Relies on at least one line being present, since the button is rendered only then; the
        /// account id comes from the first line and is placed into a CRM form address that is
        /// opened in a new browser tab through JS interop.
        /// </summary>
        private async Task CreateNewQuote()
        {
            var accountId = OrderLineStatuses.FirstOrDefault().AccountId;
            var url = $"https://crm.vendor.example/CrmOrg/main.aspx?etc=10008&extraqs=&extraqs=%26_CreateFromId%3d%257b{accountId}%257d%26_CreateFromType%3d1&newWindow=true&pagetype=entityrecord";
            await JSRuntime.InvokeVoidAsync("open", url, "_blank");
        }
        private async Task GetOrderLineStatus()
        {
            // When called from an event or from OnInitializedAsync, Blazor renders at the first
            // incomplete await, so the spinner is shown while both requests run.
            IsLoading = true;
            // Both requests use the project Id and run one after the other; the site list is
            // fetched only after the lines have arrived.
            OrderLineStatuses = (await client.GetOrderLineStatus(Id)).ToList();
            SiteTypes = (await client.GetCustomerSites(Id)).ToList();
            IsLoading = false;
            // Forces a render of the new data even when this method completes outside a render
            // cycle.
            StateHasChanged();
        }
        private void HandleSiteSelection()
        {
            // Site ids 0 and 9999 blank all five fields. Any other id is looked up across every
            // site type; an id with no match leaves the fields as they were.
            if (SelectedSiteId == 0 || SelectedSiteId == 9999)
            {
                // Clear the address fields
                SiteAddressLn1 = "";
                SiteAddressLn2 = "";
                SiteAddressLn3 = "";
                SiteAddressLn4 = "";
                SiteAddressPostcode = "";
            }
            else
            {
                // Flattens all site types into one sequence so that a site id is found whichever
                // group it is listed under.
                var selectedSite = SiteTypes.SelectMany(p => p.Sites).FirstOrDefault(p => p.SiteId == SelectedSiteId);
                if (selectedSite != null)
                {
                    SiteAddressLn1 = selectedSite.AddressLine1;
                    SiteAddressLn2 = selectedSite.AddressLine2;
                    SiteAddressLn3 = selectedSite.AddressLine3;
                    SiteAddressLn4 = selectedSite.AddressLine4;
                    // The postcode field is taken from the site's fifth address line, and
                    // SetPurchasingRequired writes it back to the same property.
                    SiteAddressPostcode = selectedSite.AddressLine5;
                }
            }

            StateHasChanged();
        }

       
        /// <summary>
        /// Puts the page's billing start date on the selected lines, posts them and reports the
        /// outcome in a toast. It is wired straight to the button's onclick, so the page does not
        /// wait for it.
        /// </summary>
        private async void SetAwaitingInvoicing()
        {
            // Deferred query: it is evaluated again for the loop and again when serialized, and
            // both times it yields the same entries because nothing changes IsSelected in between.
            var selectedOrderLineStatuses = OrderLineStatuses.Where(p => p.IsSelected);

         

            if (selectedOrderLineStatuses.Any())
            {
                foreach (var orderline in selectedOrderLineStatuses)
                {
                    // Mutates the shared entries, so the new date also stays on the in-memory
                    // lines if the request fails.
                    orderline.BillingStartDate = BillingStartDate;
                }
            }

            IsSaving = true;
            // Sends the full line objects as a JSON array; an empty selection would serialize as
            // an empty array, but the button is rendered only when a line is selected.
            var json = JsonSerializer.Serialize(selectedOrderLineStatuses);
            var result = await client.SetAwaitingInvoicing(json);
            // OK shows success and reloads, which also clears the selections; 422 is treated as an
            // invalid status change; any other code shows a generic error and writes the client's
            // error text to the console.
            switch (result.StatusCode)
            {
                case HttpStatusCode.OK:
                    ShowToast(ToastType.Success, "The selected Quotelines have been set to Awaiting Invoicing.");
                    await GetOrderLineStatus();
                    break;
                case HttpStatusCode.UnprocessableEntity:
                    ShowToast(ToastType.Warning, "Unable to change status - please make sure the Quote is Won and that the selected Quotelines are not already set to Awaiting Invoicing.");
                    break;
                default:
                    ShowToast(ToastType.Danger, "An error has occurred. If this issue persists, please log a ticket with Application Support.");
                    Console.WriteLine(result.Error);
                    break;
            }
            IsSaving = false;
        }

        /// <summary>
        /// Checks that a delivery address is given, puts a new Site built from the form onto each
        /// selected line, posts the lines and toasts the outcome; like SetAwaitingInvoicing,
        /// onclick calls it without waiting.
        /// </summary>
        private async void SetPurchasingRequired()
        {

            var selectedOrderLineStatuses = OrderLineStatuses.Where(p => p.IsSelected).ToList();
          
            // Validate the selected site and address fields
            if ((SelectedSiteId == 9999 || SelectedSiteId == 9998) ==false && string.IsNullOrWhiteSpace(SiteAddressLn1))
            {
                ShowToast(ToastType.Warning, "Please select or enter a delivery site before setting any quotes to Requires Purchasing.");
                return;
            }
            // Each line gets its own Site instance built from the current form values, so later
            // edits to the form do not change lines that have already been stamped.
            selectedOrderLineStatuses.ForEach(p =>
            {
                p.Site = new Site
                {
                    AddressLine1 = SiteAddressLn1,
                    AddressLine2 = SiteAddressLn2,
                    AddressLine3 = SiteAddressLn3,
                    AddressLine4 = SiteAddressLn4,
                    AddressLine5 = SiteAddressPostcode,
                    SiteId = SelectedSiteId

                };
            });
            // After the awaited call the outcomes follow the same pattern as in
            // SetAwaitingInvoicing: success reloads, 422 warns, and anything else shows an error
            // and logs it.
            IsSaving = true;
            var json = JsonSerializer.Serialize(selectedOrderLineStatuses);
            var result = await client.SetPurchasingRequired(json);
            switch (result.StatusCode)
            {
                case HttpStatusCode.OK:
                    ShowToast(ToastType.Success, "The selected Quotelines have been set to Awaiting Purchasing.");
                    await GetOrderLineStatus();
                    break;
                case HttpStatusCode.UnprocessableEntity:
                    ShowToast(ToastType.Warning, "Unable to change status - please make sure the Quote is Won and that the selected Quotelines are not already set to Requires Purchasing.");
                    break;
                    default:
                    ShowToast(ToastType.Danger, "An error has occurred. If this issue persists, please log a ticket with Application Support.");
                    Console.WriteLine(result.Error);
                    break;
            }
            IsSaving = false;
        }

        /// <summary>
        /// Picks a badge style by substring match, not exact match. For example, "Purchased" and
        /// "Invoiced / Contract Created" give green, "Pending Purchase" and "Awaiting Invoicing"
        /// give amber, and null, blank or any other text gives grey.
        /// </summary>
        private static string StyleForStatus(string status)
        {
            // Checks green first, so a status containing text from both lists is shown green.
            if (!String.IsNullOrWhiteSpace(status) && (status.Contains("Invoiced / Contract Created") || status.Contains("Purchased")))
                return $"min-width:100px; background-color:green";
            else if (!String.IsNullOrWhiteSpace(status) && (status.Contains("Pending Purchase") || status.Contains("Awaiting Invoicing")))
                return $"min-width:100px; background-color:#f0ad4e";

            return $"min-width:100px; background-color:grey";
        }

        private void ShowToast(ToastType toastType, string message)
        {
            // The Toasts component is bound to this list. Adding a message renders the page, so it
            // shows at once, and it auto-hides after the configured delay.
            _messages.Add(CreateToastMessage(toastType, message));
            StateHasChanged();
        }

        /// <summary>
        /// Builds a message with only a type and text; the title, icon and timing come from the
        /// toast component's defaults and the Toasts settings in the markup.
        /// </summary>
        private ToastMessage CreateToastMessage(ToastType toastType, string message)
            => new ToastMessage
            {
                Type = toastType,
                Message = message,
            };

    }
}
