/*
 * Describes a customer with a set of service flags and a list of product entries held as
 * RealCARELevels items. All flags start false and the list starts empty, so a new CustomerInfo can
 * be read before anything is filled in.
 */
using System.Collections.Generic;

namespace BlazorApp4.Models
{
    public class CustomerInfo
    {
        public int Id { get; set; }
        public string CustomerName { get; set; } = "";
        /// <summary>
        /// No initializer, so this stays null until set, unlike CustomerName.
        /// </summary>
        public string ServiceAccountManager { get; set; }

        public bool HasCloud { get; set; } = false;
        public bool HasConnectivity { get; set; } = false;
        public bool HasManagedServices { get; set; } = false;
        public bool HasMobile { get; set; } = false;
        public bool HasSecurity { get; set; } = false;
        public bool HasUnifiedCommunications { get; set; } = false;
        public bool HasUncategorised { get; set; } = false;
        public List<RealCARELevels> RealCARELevels { get; set; } = new List<RealCARELevels>();
    }

    public class RealCARELevels
    {
        public string Id { get; set; } = "";
        public string ProductName { get; set; } = "";
    }
}
