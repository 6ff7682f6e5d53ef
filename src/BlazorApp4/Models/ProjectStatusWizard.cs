/*
 * Models project status data at three levels: project, deliverable and task. ProjectStatusTree
 * nests nodes through Children, and Status says at which levels a status may be used.
 * ProjectStatusWizard flattens one project, deliverable and task into a single row. The container
 * classes hold their lists under a property named data.
 */
using System.Collections.Generic;

namespace BlazorApp4.Models;

public class ProjectStatusTree
{
  public int Id { get; set; }
  public string TicketType { get; set; }
  public string Name { get; set; }
  public string Status { get; set; }
  /// <summary>
  /// No initializer, so a node without children may hold null rather than an empty list.
  /// </summary>
  public List<ProjectStatusTree> Children { get; set; }
  
}

public class Status
{
  public int StatusId { get; set; }
  public string Name { get; set; }
  /// <summary>
  /// Each flag allows the status at one level, and a status can be allowed at several levels at
  /// once.
  /// </summary>
  public bool AvailableForProject { get; set; }
  public bool AvailableForDeliverable { get; set; }
  public bool AvailableForTask { get; set; }
}

public class StatusContainer
{
  public List<Status> data { get; set; }
}

public class ProjectStatusWizard
{
  public int ProjectId { get; set; }
  public int ProjectStatus { get; set; }
  public string ProjectName { get; set; }
  public string ProjectAgent { get; set; }
  public int? ProjectAgentId { get; set; }

  /// <summary>
  /// Deliverable and task fields are nullable, so a row can describe a project that has no
  /// deliverable or task.
  /// </summary>
  public int? DeliverableId { get; set; }
  public int? DeliverableStatus { get; set; }
  public string DeliverableName { get; set; }
  public string DeliverableAgent { get; set; }
  public int? DeliverableAgentId { get; set; }
  public int? DeliverableNotInvoicedCount { get; set; }
  public decimal? DeliverableNotInvoicedSell { get; set; }

  public int? TaskId { get; set; }
  public int? TaskStatus { get; set; }
  public string TaskName { get; set; }
  public string TaskAgent { get; set; }
  public int? TaskAgentId { get; set; }

}

public class ProjectStatusDataContainer
{
  public List<ProjectStatusWizard> data { get; set; }
}
