/*
 * Describes an order line's invoicing and purchasing status, together with its order, parent, site
 * and billing details, plus a selection flag.
 */
using System;

namespace BlazorApp4.Models;

public class OrderLineStatus
{
  public int Id { get; set; }
  public Guid? OrderLineId { get; set; }
  public string OrderLineTitle { get; set; }
  public decimal? OrderLineQty { get; set; }
  public string OrderLineInvoiceStatus { get; set; }
  public string OrderNumber { get; set; }
  public Guid OrderId { get; set; }
  public string ParentId { get; set; }
  public string ParentName { get; set; }
  public string OrderLinePONumber { get; set; }
  public string PurchasingStatus { get; set; }
  public DateTime? MaxDeliveryDueDate { get; set; }
  /// <summary>
  /// Defaults to the local time when the object is created, so a new instance never holds
  /// DateTime.MinValue here.
  /// </summary>
  public DateTime BillingStartDate { get; set; } = DateTime.Now;
  public bool IsSelected { get; set; }
  public Site Site { get; set; }
  public bool QuoteIsWon { get; set; } = false;
  public Guid? AccountId { get; set; }
  public decimal? TimeBudget { get; set; } = null;
}
