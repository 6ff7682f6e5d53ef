/*
 * Backs a stock-picking page. On initialization it loads a network stock summary through a shared
 * client, sorts it by product name and builds a sorted, distinct list of group tags. The user
 * builds a pick list either one product at a time, by Guid text, or a whole group at once, by a
 * "group:" prefix, and duplicates are refused with an info toast. Saving sends the pick list,
 * copies the returned id and reference into PickList on success, and then shows a modal.
 * NetworkStockSummary must be loaded before items are added, since both add paths look products up
 * in it.
 */
using BlazorApp4.Client;
using BlazorApp4.Models;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using System.Diagnostics.Metrics;
using System.Net.Http;
using System;
using System.Text.Json;
using Refit;
using System.Linq;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorApp4.Pages
{
    public partial class NetworksStock
    {
        private Modal afterSaveModal = default!;

        /// <summary>
        /// A null or empty FilterText shows every option. Otherwise the match is a case-insensitive
        /// substring test, and a null productName is hidden.
        /// </summary>
        public bool SelectionIsVisible(string productName)
        {
            if (string.IsNullOrEmpty(FilterText))
            {
                return true;
            }
            return productName?.Contains(FilterText, StringComparison.OrdinalIgnoreCase) == true;
        }

        [Parameter]
        public int Id { get; set; }

        private List<NetworksStockSummary> NetworkStockSummary { get; set; } = null!;

        private List<string> NetworkStockGroups { get; set; } = null!;

        private bool IsSaving { get; set; } = false;
        private bool IsLoading { get; set; } = false;

        private string FilterText { get; set; } = null!;

        protected override async Task OnInitializedAsync()
        {
            await GetNetworksStock();
        }


        [Inject]
        private HttpClient Http { get; set; }
        /// <summary>
        /// The field initializer creates this single client, and both loading and saving use it.
        /// </summary>
        private IOrderLineStatusInterface client = n8nClient.GetClient<IOrderLineStatusInterface>($"https://api-dev.example/webhook/");

        private void AddPickListItem(string productName)
        {
            if (!string.IsNullOrWhiteSpace(productName))
            {
                var stockProductIdsToAdd = new List<Guid>();
                // A value such as "group:cables" selects every product whose NetworksStockGroups
                // contains "cables".
                if (productName.StartsWith("group:"))
                {
                    var group = productName.Replace("group:", "");
                    var products = NetworkStockSummary.Where(p => p.NetworksStockGroups.Contains(group));
                    stockProductIdsToAdd.AddRange(products.Select(p => p.StockProductId));
                    // Autoselect the quantity of a group - this is a quantity counting a group tag occurrences amongst all group tags on the network level
                    foreach (var product in products)
                    {
                        // This counts each comma-separated tag and keeps the most frequent one.
                        // For example, "a,b,a" gives a:2 and b:1, so the result is (a, 2). An
                        // empty grouping yields a default pair with a null key.
                        var networksStockGroupsCounts = product.NetworksStockGrouping.Split(',', StringSplitOptions.RemoveEmptyEntries)
                                                    .GroupBy(tag => tag)
                                                    .ToDictionary(x => x.Key, by => by.Count())
                                                    .DefaultIfEmpty()
                                                    .MaxBy(kvp => kvp.Value);
                        // The group's count is used only when the chosen group is the most
                        // frequent tag. Otherwise, including for an empty grouping, the quantity
                        // falls back to 1.
                        if (networksStockGroupsCounts.Key == group)
                        {
                            product.RequestedStockCount = networksStockGroupsCounts.Value;
                        } else
                        {
                            product.RequestedStockCount = 1;
                        }
                    }
                }
                else
                {
                    // Guid.Parse throws on text that is not a Guid, and First throws if no loaded
                    // product has that id.
                    var selectedProduct = Guid.Parse(productName);
                    stockProductIdsToAdd.Add(selectedProduct);
                    NetworkStockSummary.First(p => p.StockProductId == selectedProduct).RequestedStockCount = 1;
                }

                foreach (Guid stockProductId in stockProductIdsToAdd)
                {
                    var stagedProduct = NetworkStockSummary.First(p => p.StockProductId == stockProductId);
                    // Products already in the pick list keep their existing RequestedQuantity.
                    // Only a toast is raised, though RequestedStockCount on the shared summary
                    // object has already been overwritten above.
                    if (!PickList.PickListItems.Any(p => p.Item.StockProductId == stockProductId))
                    {
                        PickList.PickListItems.Add(new PickListItem()
                        {
                            Item = stagedProduct,
                            RequestedQuantity = (int)stagedProduct.RequestedStockCount!
                        });
                    }
                    else
                    {
                        ShowToast(ToastType.Info, $"Product '{stagedProduct.StockProductName}' has already been added");
                    }
                }
            }
        }

        private void RemovePickListItem(NetworksStockSummary item)
        {
            // RemoveAll drops every pick-list entry with this product id.
            PickList.PickListItems.RemoveAll(p => p.Item.StockProductId == item.StockProductId);
            // The remove button's handler does not render the page by itself.
            StateHasChanged();
        }

        private async Task GetNetworksStock()
        {
            // IsLoading is set before the await so the page can render a loading state while the
            // call runs.
            IsLoading = true;
            NetworkStockSummary = (await client.GetNetworksStock()).OrderBy(p => p.StockProductName).ToList();
            // Tags are flattened across products, so products tagged {b,a} and {a} give ["a","b"].
            NetworkStockGroups = NetworkStockSummary.SelectMany(p => p.NetworksStockGroups).Distinct().OrderBy(p => p).ToList();
            IsLoading = false;
            StateHasChanged();
        }

        private async void Save(PickList pickList)
        {
            // DeliverableId comes from the route parameter and is set before the request is sent.
            pickList.DeliverableId = Id;

            IsSaving = true;
            var response = await client.SaveNetworksStockPickList(pickList);
            if (response != null)
            {
                if (response.IsSuccessStatusCode)
                {
                    // The success body is expected to be a JSON object with PickListId and Ref
                    // properties. These are written to the PickList property, not to the argument.
                    dynamic resultObject = Newtonsoft.Json.Linq.JObject.Parse(response.Content!);
                    PickList.Id = resultObject.PickListId;
                    PickList.Ref = resultObject.Ref;
                }
            }
            IsSaving = false;
            StateHasChanged();
            // The modal is shown whether the save succeeded, failed or returned null.
            await afterSaveModal.ShowAsync();
        }

        private PickList PickList { get; set; } = new PickList();
        /// <summary>
        /// ShowToast appends to this list, which is presumably bound to the page's toast display.
        /// </summary>
        private List<ToastMessage> messages = new();

        private void ShowToast(ToastType toastType, string message)
        {
            messages.Add(CreateToastMessage(toastType, message));
        }

        private ToastMessage CreateToastMessage(ToastType toastType, string message)
        {
            return new ToastMessage { Type = toastType, Message = message };

        }
    }
}
