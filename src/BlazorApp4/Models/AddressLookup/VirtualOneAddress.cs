/*
 * Holds one address lookup result as plain string properties: reference numbers, organisation and
 * premises, street, town and locality, postcode, district and coordinates. Latitude and longitude
 * are strings too, not numbers.
 */
namespace BlazorApp4.Models.AddressLookup
{
    public class VirtualOneAddress
    {
        public string addressReferenceNum { get; set; }
        public string uprn { get; set; }
        public string organisationName { get; set; }
        public string premisesName { get; set; }
        public string subPremises { get; set; }
        public string thoroughfareName { get; set; }
        public string postTown { get; set; }
        public string locality { get; set; }
        public string country { get; set; }
        public string postcode { get; set; }
        public string addressQualifier { get; set; }
        public string districtCode { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
    }
}
