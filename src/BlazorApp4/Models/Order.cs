/*
 * Models an order and its order lines, including per-line state for dragging, splitting
 * quantities, links to other projects and site addresses. Order.AllOrderLines wraps the order
 * itself as a single root OrderLines node of Type "Order" whose children are the order's lines.
 * This lets the order and its lines be handled as one tree of OrderLines. Lines can also nest
 * through ChildOrderLines and ParentOrderLineId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BlazorApp4.Models;

public class Order
{
    public Guid OrderId { get; set; }
    public string OrderNumber { get; set; }
    public string Title { get; set; }
    public List<OrderLines> OrderLines { get; set; } = [];

    public bool IsCollapsed { get; set; } = false;
    public bool IsLoading { get; set; } = false;

    /// <summary>
    /// Flips IsCollapsed on each call.
    /// </summary>
    public void Collapse()
    {
        IsCollapsed = !IsCollapsed;
    }

    /// <summary>
    /// Builds a fresh one-item list on each read. The root node reuses OrderId as its OrderLineId
    /// and shares the same OrderLines list object as ChildOrderLines, so edits to the children
    /// through the root change this order's list. Other root fields, such as its own OrderId and
    /// quantities, are left at their defaults.
    /// </summary>
    public List<OrderLines> AllOrderLines
    {
        get {
            List<OrderLines> orderLines = [];
            orderLines.Add(new OrderLines {
                Title = Title,
                Type = "Order",
                OrderLineId = OrderId,
                ChildOrderLines = OrderLines
            });

            return orderLines;
        }
    }
}

public class OrderLines
{
  public Guid OrderLineId { get; set; }
  public Guid OrderId { get; set; }
  public string OrderNumber { get; set; }
  public string OrderTitle { get; set; }
  public string Title { get; set; }
  public Guid? ParentOrderLineId { get; set; }
  public string ParentOrderLineName { get; set; }
  public string Type { get; set; }
  /// <summary>
  /// No initializer, so this is null on lines created without children.
  /// </summary>
  public List<OrderLines> ChildOrderLines { get; set; }
  /// <summary>
  /// True only when the line is neither used nor linked to another project.
  /// </summary>
  public bool IsAvailableToDrag => !IsUsed && !IsLinkedToAnotherProject;
  public bool IsUsed { get; set; }
  public bool IsLinkedToAnotherProject { get; set; }
  public int? OtherProjectId { get; set; }
  public string HaloProjectTemplates { get; set; }
  public bool IsLoading { get; set; }
  public decimal? Quantity { get; set; }
  public bool HasFinancialTrackers { get; set; }
  public decimal? QuantityToSplit { get; set; }
  /// <summary>
  /// Lifted decimal arithmetic, so the result is null if either value is null. Example: Quantity 10
  /// and QuantityToSplit 3 give 7; QuantityToSplit null gives null.
  /// </summary>
  public decimal? QuantityRemaining => Quantity - QuantityToSplit;
  public Guid? ParentOrderId { get; set; }
  public int TicketId { get; set; }
  /// <summary>
  /// True when any site part is non-blank, worked out through SiteFullAddress on each read.
  /// </summary>
  public bool HasSite { get => !string.IsNullOrWhiteSpace(SiteFullAddress); }
  public string SiteName { get; set; }
  public string SiteAddressLn1 { get; set; }
  public string SiteAddressLn2 { get; set; }
  public string SiteAddressLn3 { get; set; }
  public string SiteAddressLn4 { get; set; }
  public string SiteAddressLn5 { get; set; }
  public string SiteAddressCountry { get; set; }
  public string SiteAddressPostCode { get; set; }
  public string SiteFullAddress
  {
      get {
          List<string> fullAddress = new();

          if(!string.IsNullOrWhiteSpace(SiteName)) fullAddress.Add(SiteName);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn1)) fullAddress.Add(SiteAddressLn1);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn2)) fullAddress.Add(SiteAddressLn2);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn3)) fullAddress.Add(SiteAddressLn3);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn4)) fullAddress.Add(SiteAddressLn4);
          if(!string.IsNullOrWhiteSpace(SiteAddressLn5)) fullAddress.Add(SiteAddressLn5);
          if(!string.IsNullOrWhiteSpace(SiteAddressPostCode)) fullAddress.Add(SiteAddressPostCode);
          if(!string.IsNullOrWhiteSpace(SiteAddressCountry)) fullAddress.Add(SiteAddressCountry);

          return string.Join(", ", fullAddress);
      }
  }
}
