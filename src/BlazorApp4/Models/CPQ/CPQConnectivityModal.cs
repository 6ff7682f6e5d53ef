/*
 * Holds the state of a connectivity lookup. It starts from a postcode and keeps the addresses
 * found for it and the one picked. It also keeps the leased line availability responses for that
 * address and the one picked.
 */
namespace BlazorApp4.Models.CPQ
{
    public class CPQConnectivityModal
    {
        public string PostCode { get; set; } = "";
        public List<Address> Addresses { get; set; } = new List<Address>();
        /// <summary>
        /// Starts as a blank Address rather than null, so bindings to its fields work before any
        /// pick.
        /// </summary>
        public Address SelectedAddress { get; set; } = new Address();
        public List<LeasedLineAvailability> AvailabilityResponses { get; set; } = new List<LeasedLineAvailability>();
        public LeasedLineAvailability? SelectedAvailabilityResponse { get; set; }
        public IEnumerable<string> Bandwidths
        {
            get
            {
                // Sorts as plain strings with duplicates kept, one per response, so "100" sorts
                // before "20".
                return this.AvailabilityResponses.Select(p => p.Bandwidth).OrderBy(p => p);
            }
        }

    }

    public class LeasedLineAvailability
    {
        public string Supplier { get; set; } = "";
        public string Bandwidth { get; set; } = "";
        public string Zone { get; set; } = "";
        public string LeadTime { get; set; } = "";
        public string SupplierReference { get; set; } = "";

        public int Term { get; set; }
        public decimal Cost { get; set; }
    }

    public class Address
    {
        public Guid AddressId { get; set; }
        public string Name { get; set; } = "";
        public string AddressLine1 { get; set; } = "";
        public string AddressLine2 { get; set; } = "";
        public string AddressLine3 { get; set; } = "";
        public string AddressLine4 { get; set; } = "";
        public string AddressLine5 { get; set; } = "";
        public string PostCode { get; set; } = "";
    }


}
