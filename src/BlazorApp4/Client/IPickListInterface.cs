using BlazorApp4.Models;
using Refit;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Blazor.Diagrams.Models;

namespace BlazorApp4.Client
{
    public interface IPickListInterface
    {

        /// <summary>
        /// Results stay as raw JsonElement values, so no model shape is enforced on them.
        /// </summary>
        [Get("/api/PickList/statuses/{PickListId}")]
        Task<List<JsonElement>> GetPicklistDetails(string PickListId);

    }
}
