/*
 * Renders the TreeOptions nodes. Clicking a node with children flips IsExpanded on the shared node
 * object, and clicking a leaf goes to SelectProduct. StateHasChanged then redraws from the flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using BlazorApp4.Models.CPQ;
using System.Collections.Generic;
using System.Linq;

namespace BlazorApp4.Pages.CPQModules
{
	public partial class CPQProductTree : ComponentBase
	{
		[Parameter] public List<ProductTreeNode> TreeOptions { get; set; }

		private void ToggleOrSelect(ProductTreeNode node)
		{
			// A null or empty Children list both count as a leaf.
			if (node.Children is not null && node.Children.Any())
			{
				node.IsExpanded = !node.IsExpanded;
			}
			else
			{
				SelectProduct(node);
			}

			StateHasChanged();
		}

		private void SelectProduct(ProductTreeNode node)
		{
		}

		private void ToggleNode(ProductTreeNode node)
		{
			node.IsExpanded = !node.IsExpanded;
			StateHasChanged();
		}
	}
}
