using BlazorApp4.Models;
using Refit;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface IProjectTreeInterface
    {

        /// <summary>
        /// Returns the tree nodes for one project id.
        /// </summary>
        [Get("/api/ProjectTree/halo/{ProjectId}")]
        Task<List<ProjectTree>> GetHaloProjectTree(int ProjectId);

    }
}
