/*
 * Refit client returning a pick list's details as untyped JSON elements.
 */
using System.Text.Json;
using Refit;

namespace BlazorApp4.Client;

public interface IPickListInterface
{
    [Post("/Projects/GetPicklistDetails")]
     Task<List<JsonElement>> GetPicklistDetails(string PickListId);
}
