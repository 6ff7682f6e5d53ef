/*
 * Holds a product search term and its results. Each result has cost, suggested sell price and an
 * optional list of stock entries, one per distributor, giving level, cost, delivery charge and
 * notes.
 */
namespace BlazorApp4.Models.CPQ
{
    public class DistributorStockModalModel
    {
        public string? SearchTerm { get; set; }
        public List<DistributorSearchResult> SearchResults { get; set; } = new List<DistributorSearchResult>();
    }

    public class DistributorSearchResult
    {
        public string? SKU { get; set; }
        public string? Title { get; set; }
        public string? ProductId { get; set; }
        public string? Category { get; set; }
        public decimal Cost { get; set; }
        public decimal SuggestedSell { get; set; }
        /// <summary>
        /// May be null, unlike SearchResults, which starts as an empty list.
        /// </summary>
        public List<StockAvailability>? StockAvailability { get; set; }
    }

    public class StockAvailability
    {
        public string? Distributor { get; set; }
        public int StockLevel { get; set; }
        public decimal Cost { get; set; }
        public decimal Delivery { get; set; }
        public string Notes { get; set; }
    }

}
