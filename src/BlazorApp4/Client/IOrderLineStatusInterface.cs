using Blazor.Diagrams.Models;
using BlazorApp4.Models;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface IOrderLineStatusInterface
    {

        [Get("/api/ordertoinvoice/orderlinestatus/halo/{Id}")]
        Task<IEnumerable<OrderLineStatus>> GetOrderLineStatus(int Id);

        [Get("/api/ordertoinvoice/orderlinestatus/halo/{ProjectId}/sites/summary")]
        Task<IEnumerable<SiteTypes>> GetCustomerSites(int ProjectId);

        /// <summary>
        /// Both status updates take order lines pre-serialized into one string. They return the
        /// ApiResponse wrapper, so callers check the status code rather than catch an exception.
        /// </summary>
        [Put("/api/ordertoinvoice/orderlinestatus/halo/awaitingInvoicing")]
        Task<ApiResponse<OrderLineStatus>> SetAwaitingInvoicing([AliasAs("data")] string orderLines);

        [Put("/api/ordertoinvoice/orderlinestatus/halo/purchaseRequired")]
        Task<ApiResponse<OrderLineStatus>> SetPurchasingRequired([AliasAs("data")] string orderLines);

        [Get("/api/ordertoinvoice/orderlinestatus/networksstock/halo/list")]
        Task<List<NetworksStockSummary>> GetNetworksStock();

        /// <summary>
        /// Unlike the status updates, the pick list is passed as a model, and Refit serializes it
        /// as the request body.
        /// </summary>
        [Post("/api/ordertoinvoice/orderlinestatus/networksstock/halo/list")]
        Task<ApiResponse<string>> SaveNetworksStockPickList([Body] PickList pickList);

    }
}
