/*
 * Represents a deliverable within a project, with its team, agent, target date, linked order lines
 * and UI state flags. The site fields are assembled on demand into SiteFullAddress, and HasSite is
 * derived from that string. Setting any single non-blank site part is therefore enough for the
 * deliverable to count as having a site.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BlazorApp4.Models;

public class HaloDeliverable
{
  public int DeliverableId { get; set; }
  public int ProjectId { get; set; }
  public string Title { get; set; }
  public string Team { get; set; }
  public string Agent { get; set; }
  public DateTime? TargetDate { get; set; }
  /// <summary>
  /// Starts as an empty list, so callers can add lines without creating it first.
  /// </summary>
  public List<OrderLines> AssociatedOrderLines { get; set; } = [];

  public bool IsCollapsed { get; set; } = false;

  /// <summary>
  /// Toggles rather than sets; two calls return IsCollapsed to its starting value.
  /// </summary>
  public void Collapse()
  {
    IsCollapsed = !IsCollapsed;
  }

  public bool IsLoading { get; set; } = false;
  public string ProjectTemplate { get; set; }
  public string HaloProjectTemplates { get; set; }
  public bool HasChanged { get; set; }
  /// <summary>
  /// Recomputed on every read by building SiteFullAddress; true when at least one site part is
  /// non-blank.
  /// </summary>
  public bool HasSite { get => !string.IsNullOrWhiteSpace(SiteFullAddress); }
  public string SiteName { get; set; }
  public string SiteAddressLn1 { get; set; }
  public string SiteAddressLn2 { get; set; }
  public string SiteAddressLn3 { get; set; }
  public string SiteAddressLn4 { get; set; }  
  public string SiteAddressLn5 { get; set; }
  public string SiteAddressCountry { get; set; }
  public string SiteAddressPostcode { get; set; }
  public string SiteFullAddress 
  { 
      // Non-blank parts are joined with ", " in a fixed order, with postcode before country.
      // Whitespace-only parts are skipped, but kept parts are not trimmed. Example: SiteName
      // "North", blank lines and postcode "P1" give "North, P1"; all parts blank give an empty
      // string.
      get {
          List<string> fullAddress = new();

          if(!string.IsNullOrWhiteSpace(SiteName)) fullAddress.Add(SiteName);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn1)) fullAddress.Add(SiteAddressLn1);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn2)) fullAddress.Add(SiteAddressLn2);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn3)) fullAddress.Add(SiteAddressLn3);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn4)) fullAddress.Add(SiteAddressLn4);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn5)) fullAddress.Add(SiteAddressLn5);
          if(!string.IsNullOrWhiteSpace(SiteAddressPostcode)) fullAddress.Add(SiteAddressPostcode);
          if(!string.IsNullOrWhiteSpace(SiteAddressCountry)) fullAddress.Add(SiteAddressCountry);

          return string.Join(", ", fullAddress);
      }
  }
}
