/*
 * Refit client for project order lines. It reads line statuses, a project's customer sites and
 * networks stock. It moves quote lines to awaiting invoicing or purchasing required, and saves a
 * networks stock pick list.
 */
using BlazorApp4.Models;
using Refit;

namespace BlazorApp4.Client
{
    public interface IOrderLineStatusInterface
    {
        [Get("/Projects/OrderLineStatus?Id={Id}")]
        Task<IEnumerable<OrderLineStatus>> GetOrderLineStatus(int Id);

        [Get("/Projects/GetCustomerSites?ProjectId={ProjectId}")]
        Task<IEnumerable<SiteTypes>> GetCustomerSites(int ProjectId);

        /// <summary>
        /// orderLines is sent as a prebuilt string body, and ApiResponse keeps an error status from
        /// being thrown.
        /// </summary>
        [Post("/Projects/SetQuoteLineToAwaitingInvoicing")]
        [Headers("Accept: application/json")]
        Task<ApiResponse<OrderLineStatus>> SetAwaitingInvoicing([Body] string orderLines);

        [Post("/Projects/SetQuoteLineToPurchasingRequired")]
        [Headers("Accept: application/json")]
        Task<ApiResponse<OrderLineStatus>> SetPurchasingRequired([Body] string orderLines);

        [Get("/Projects/GetNetworksStock")]
        Task<List<NetworksStockSummary>> GetNetworksStock();

        [Post("/Projects/SaveNetworksStockPickList")]
        Task<ApiResponse<string>> SaveNetworksStockPickList(PickList pickList);
    }
}
