/*
 * Form model for creating a deliverable, checked with data annotations, that also carries UI flags
 * for loading, saving and search. Properties marked JsonIgnore are left out when it is serialized
 * with System.Text.Json. All others are included, among them the site parts and order lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace BlazorApp4.Models;

public class NewDeliverable
{
  public int DeliverableId { get; set; } = 0;

  /// <summary>
  /// Required rejects null and, by default, empty or whitespace-only strings.
  /// </summary>
  [Required]
  public string Title { get; set; }

  /// <summary>
  /// Being nullable, an unselected team stays null and fails Required, whereas a plain int 0 would
  /// pass.
  /// </summary>
  [Required]
  public int? TeamId { get; set; }

  [Required]
  public int? AgentId { get; set; }

  /// <summary>
  /// Search-only state, left out of JSON output like ShowSearch below.
  /// </summary>
  [JsonIgnore]
  public int? SearchAgentId { get; set; }

  [JsonIgnore]
  public bool ShowSearch { get; set; } = false;
  public string ProjectTemplate { get; set; }
  public string Description { get; set; } = "";
  /// <summary>
  /// Defaults to the local time at the moment the object is created.
  /// </summary>
  public DateTime TargetDate { get; set; } = DateTime.Now;
  public bool RequireHolidayAcknowledgement { get; set; }

  /// <summary>
  /// A range from true to true means validation fails with this message unless the value is true.
  /// </summary>
  [Range(typeof(bool), "true", "true", ErrorMessage = "Please acknowledge warning.")]
  public bool AcknowledgeHolidayWarning { get; set; }
  public List<OrderLines> OrderLines { get; set; } = [];
  public bool IsSaving { get; set; }
  public string HaloProjectTemplates { get; set; }
  public bool IsLoadingAgents { get; set; }
  public bool IsLoadingTeams { get; set; }
  public bool IsLoadingAvailability { get; set; }
  public bool IsComplete { get; set; }
  public bool LinkToSite { get; set; } = false;
  public string SiteName { get; set; }
  public string SiteAddressLn1 { get; set; }
  public string SiteAddressLn2 { get; set; }
  public string SiteAddressLn3 { get; set; }
  public string SiteAddressLn4 { get; set; }
  public string SiteAddressLn5 { get; set; }
  public string SiteAddressPostcode { get; set; }
  public string SiteAddressCountry { get; set; }
}
