/*
 * Holds the sold, redeemed and available quantities of one product. Available is set directly, not
 * computed from the other two.
 */
namespace BlazorApp4.Models.CPQ
{
    public class EntitlementModel
    {
        public Guid ProductId { get; set; }
        public string? ProductName { get; set; }
        public decimal QuantitySold { get; set; }
        public decimal QuantityRedeemed { get; set; }
        public decimal Available { get; set; }
    }
}
