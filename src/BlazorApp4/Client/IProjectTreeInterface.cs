/*
 * Refit client fetching a project's tree by ProjectId.
 */
using BlazorApp4.Models;
using Refit;

namespace BlazorApp4.Client;

public interface IProjectTreeInterface
{
    [Get("/GetHaloProjectTree/?ProjectId={ProjectId}")]
    Task<List<ProjectTree>> GetHaloProjectTree(int ProjectId);
}
