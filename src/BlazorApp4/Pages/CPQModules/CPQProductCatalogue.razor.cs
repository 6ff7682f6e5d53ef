/*
 * Loads the flat product list from the client when the component initializes, rebuilds it as a
 * tree, and exposes the top node's children as the roots to display. ConvertToHierarchy first
 * makes one node per id, then links each node into its parent's child list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plk.Blazor.DragDrop;
using BlazorApp4.Client;
using BlazorApp4.Models.CPQ;

namespace BlazorApp4.Pages.CPQModules
{
	public partial class CPQProductCatalogue
	{
		private ICPQClient client = n8nClient.GetClient<ICPQClient>("https://api-dev.catalog.example/webhook/");

		public List<ProductTreeNode> root = new List<ProductTreeNode>();

		protected override async Task OnInitializedAsync()
		{
			root = ConvertToHierarchy(await client.GetProductCatalogue()).Children;
		}

		public static ProductTreeNode ConvertToHierarchy(List<FlatProductTree> flatProducts)
		{
			// Duplicate ids make ToDictionary throw. Only Name is copied onto each node.
			var productMap = flatProducts.ToDictionary(x => x.Id, x => new ProductTreeNode { Name = x.Name });

			foreach (var product in flatProducts)
			{
				var node = productMap[product.Id];

				if (product.ParentId is not null)
				{
					// An item whose parent id is absent from the list is silently left out of the
					// tree.
					if (productMap.ContainsKey(product.ParentId.Value))
					{
						var parentNode = productMap[product.ParentId.Value];

						if (parentNode.Children is null)
						{
							parentNode.Children = new List<ProductTreeNode>();
						}

						parentNode.Children.Add(node);
					}
				}
			}

			// The first parentless item is the root. For example, A(no parent) and B(parent A)
			// return A with Children [B].
			var rootProduct = flatProducts.FirstOrDefault(p => p.ParentId == null);
			return productMap[rootProduct.Id];
		}
	}
}
