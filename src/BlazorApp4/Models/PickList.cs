/*
 * A pick list with an optional reference and deliverable id; its item list starts empty, so items
 * can be added straight away.
 */
using System;
using System.Collections.Generic;

namespace BlazorApp4.Models;

public class PickList
{
    public string? Ref { get; set; }
    public Guid Id { get; set; }
    public List<PickListItem> PickListItems {get; set; } = [];
    public int? DeliverableId { get; set; }
}
