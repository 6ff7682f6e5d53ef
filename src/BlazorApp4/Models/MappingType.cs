/*
 * Describes a kind of mapping: how it relates to sites, asset types and a knowledge base id. It
 * also holds display settings such as visibility, tooltip, count and loading state.
 */
using System;

namespace BlazorApp4.Models
{
    public class MappingType
    {
        public int Id { get; set; }
        public bool IsSiteSpecific { get; set; }
        public bool UsesAssetMappingTable { get; set; }
        public bool HasNativeHaloIntegration { get; set; }

        public int MapsToAssetType { get; set; }
        public DateTime? LastUpdated { get; set; }
        public int? KnowledgeBaseId { get; set; }

        public string Name { get; set; } = "";
        /// <summary>
        /// A string, not a bool, defaulting to "Not Set" until a value is assigned.
        /// </summary>
        public string AllowCreation { get; set; } = "Not Set";
        public bool IsVisible { get; set; } = true;
        public string TooltipHTML { get; set; } = "";
        public string URLToOpen { get; set; }
        public int Count { get; set; } = 0;
        public bool NotApplicable { get; set; } = false;
        /// <summary>
        /// A public field rather than a property, so System.Text.Json skips it unless fields are
        /// included. It starts true on every new instance.
        /// </summary>
        public bool IsLoading = true;
    }
}
