// Stand-in for the outside workflow server: the project status wizard and project tree webhooks, over one
// table of project, deliverable and task tickets.
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static void MapProjectStatus(RouteGroupBuilder hooks, JsonObject data)
    {
        IEnumerable<JsonNode> Children(JsonNode ticket) => Where(data, "Tickets", "ParentId", ticket["TicketId"].ToString());

        hooks.MapPost("/Project/ChangeStatusWizard", (HttpRequest r) =>
        {
            var project = Where(data, "Tickets", "TicketId", Query(r, "TicketId")).FirstOrDefault(t => t["Type"].ToString() == "Project");
            if (project == null)
                return Results.NotFound("No such project.");
            var rows = new List<JsonNode>();
            JsonObject Row(JsonNode deliverable, JsonNode task) => new()
            {
                ["ProjectId"] = project["TicketId"].DeepClone(), ["ProjectStatus"] = project["Status"].DeepClone(), ["ProjectName"] = project["Name"].DeepClone(),
                ["ProjectAgent"] = project["Agent"]?.DeepClone(), ["ProjectAgentId"] = project["AgentId"]?.DeepClone(),
                ["DeliverableId"] = deliverable?["TicketId"].DeepClone(), ["DeliverableStatus"] = deliverable?["Status"].DeepClone(), ["DeliverableName"] = deliverable?["Name"].DeepClone(),
                ["DeliverableAgent"] = deliverable?["Agent"]?.DeepClone(), ["DeliverableAgentId"] = deliverable?["AgentId"]?.DeepClone(),
                ["DeliverableNotInvoicedCount"] = deliverable?["NotInvoicedCount"]?.DeepClone(), ["DeliverableNotInvoicedSell"] = deliverable?["NotInvoicedSell"]?.DeepClone(),
                ["TaskId"] = task?["TicketId"].DeepClone(), ["TaskStatus"] = task?["Status"].DeepClone(), ["TaskName"] = task?["Name"].DeepClone(),
                ["TaskAgent"] = task?["Agent"]?.DeepClone(), ["TaskAgentId"] = task?["AgentId"]?.DeepClone()
            };
            foreach (var deliverable in Children(project))
            {
                var tasks = Children(deliverable).ToList();
                rows.AddRange(tasks.Any() ? tasks.Select(task => Row(deliverable, task)) : new[] { Row(deliverable, null) });
            }
            if (!rows.Any())
                rows.Add(Row(null, null));
            return DataRows(rows);
        });
        hooks.MapPost("/Project/ProjectStatus/ChangeStatus", (HttpRequest r) =>
        {
            var ticket = Where(data, "Tickets", "TicketId", Query(r, "TicketId")).FirstOrDefault();
            if (ticket == null)
                return Results.NotFound("No such ticket.");
            ticket["Status"] = int.Parse(Query(r, "NewStatus"));
            (ticket["Notes"] ??= new JsonArray()).AsArray().Add(Query(r, "Message"));
            return Json(ticket);
        });
        hooks.MapGet("/Project/ProjectStatus/GetOpenProjects", () => DataRows(Table(data, "Tickets")
            .Where(t => t["Type"].ToString() == "Project").Select(t => new JsonObject { ["TicketId"] = t["TicketId"].DeepClone(), ["Title"] = t["Name"].DeepClone(), ["Customer"] = t["Customer"]?.DeepClone(), ["Agent"] = t["Agent"]?.DeepClone() })));
        hooks.MapGet("/Project/ProjectStatus/GetStatuses", () => DataRows(Table(data, "Statuses")));
        hooks.MapPost("/Project/ProjectStatus/RequestUpdate", (HttpRequest r) =>
        {
            var request = new JsonObject { ["TicketId"] = Query(r, "TicketId"), ["AgentId"] = Query(r, "AgentId"), ["AgentName"] = Query(r, "AgentName"), ["ticketType"] = Query(r, "ticketType"), ["CustomMessage"] = Query(r, "CustomMessage") };
            Table(data, "UpdateRequests").Add(request);
            return Json(request);
        });

        hooks.MapGet("/GetHaloProjectTree/", (HttpRequest r) => Rows(Where(data, "Tickets", "TicketId", Query(r, "ProjectId")).Where(t => t["Type"].ToString() == "Project").Select(project => new JsonObject
        {
            ["Id"] = project["TicketId"].DeepClone(), ["Title"] = project["Name"].DeepClone(), ["Agent"] = project["AgentId"]?.DeepClone() ?? 0,
            ["Deliverables"] = new JsonArray(Children(project).Select(deliverable => (JsonNode)new JsonObject
            {
                ["Id"] = deliverable["TicketId"].DeepClone(), ["Title"] = deliverable["Name"].DeepClone(), ["Agent"] = deliverable["AgentId"]?.DeepClone() ?? 0,
                ["Tasks"] = new JsonArray(Children(deliverable).Select(task => (JsonNode)new JsonObject
                {
                    ["TaskId"] = task["TicketId"].DeepClone(), ["TaskTitle"] = task["Name"].DeepClone(), ["TaskSequence"] = task["Sequence"]?.DeepClone(),
                    ["AgentId"] = task["AgentId"]?.DeepClone() ?? 0, ["StatusId"] = task["Status"].DeepClone(),
                    ["StartDate"] = task["StartDate"]?.DeepClone(), ["EndDate"] = task["EndDate"]?.DeepClone()
                }).ToArray())
            }).ToArray())
        })));
    }
}
