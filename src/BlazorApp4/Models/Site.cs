/*
 * A customer site with its address lines, an optional separate invoice address, contact and access
 * details, and a short one-line form of the address.
 */
namespace BlazorApp4.Models
{
    public class Site
    {
        public int SiteId { get; set; }
        public string? SiteName { get; set; }
        public string? AddressLine1 { get; set; }
        public string? AddressLine2 { get; set; }
        public string? AddressLine3 { get; set; }
        public string? AddressLine4 { get; set; }
        public string? AddressLine5 { get; set; }
        public bool DifferentInvoiceAddress { get; set; }
        public string? InvoiceAddressLine1 { get; set; }
        public string? InvoiceAddressLine2 { get; set; }
        public string? InvoiceAddressLine3 { get; set; }
        public string? InvoiceAddressLine4 { get; set; }
        public string? InvoiceAddressLine5 { get; set; }
        public int? CustomerId { get; set; }
        public string? PhoneNumber { get; set; }
        public string? SiteAccessCode { get; set; }
        public string? Notes { get; set; }

        public string FormattedAddressShort
        {
            get
            {
                var parts = new string?[]
                {
                    !string.IsNullOrWhiteSpace(SiteName) ? $"({SiteName})" : "",
                    AddressLine1,
                    AddressLine2,
                    AddressLine4,
                    AddressLine5
                };
                return string.Join(", ", parts.Where(s => !string.IsNullOrWhiteSpace(s)));
            }
        }
    }
}
