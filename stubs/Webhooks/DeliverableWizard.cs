// Stand-in for the outside workflow server: the existing-project and deliverable wizard webhooks (CRM orders
// and their lines, won quotes, Halo deliverables, templates, teams, agents and their leave).
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static readonly string EmptyGuid = Guid.Empty.ToString();

    private static void MapDeliverableWizard(RouteGroupBuilder hooks, JsonObject data)
    {
        string CustomerOf(string ticketId) => Where(data, "Projects", "TicketId", ticketId).FirstOrDefault()?["CustomerId"]?.ToString();
        JsonNode Line(JsonNode line)
        {
            var order = Where(data, "Orders", "OrderId", line["OrderId"].ToString()).First();
            var copy = line.DeepClone();
            copy["OrderNumber"] = order["OrderNumber"]?.DeepClone();
            copy["OrderTitle"] = order["Title"]?.DeepClone();
            return copy;
        }

        hooks.MapPost("/Projects/GetExistingOpenProjects", (HttpRequest r) =>
            Rows(Where(data, "Projects", "CustomerId", CustomerOf(Query(r, "TicketId"))).Where(p => (bool?)p["Open"] == true)));
        hooks.MapPost("/Project/NotifyPM", (HttpRequest r) =>
        {
            var notice = new JsonObject { ["TicketId"] = Query(r, "TicketId"), ["AgentId"] = Query(r, "AgentId"), ["AgentName"] = Query(r, "AgentName"), ["OrderNumber"] = Query(r, "OrderNumber") };
            Table(data, "Notices").Add(notice);
            return Json(notice);
        });

        hooks.MapGet("/GetHaloDeliverables/", (HttpRequest r) => Rows(Where(data, "Deliverables", "ProjectId", Query(r, "ProjectId")).Select(d =>
        {
            var copy = d.DeepClone();
            copy["AssociatedOrderLines"] = new JsonArray(new JsonObject { ["OrderLineId"] = EmptyGuid });
            return copy;
        })));
        hooks.MapGet("/GetCRMOrder/", (HttpRequest r) => Rows(Where(data, "Orders", "ProjectId", Query(r, "ProjectId"))));
        hooks.MapGet("/GetCRMOrderLinesV2/", (HttpRequest r) => Rows(Where(data, "OrderLines", "OrderId", Query(r, "OrderId")).Select(Line)));
        hooks.MapGet("/GetCustomerQuotes/", (HttpRequest r) =>
            Rows(Where(data, "Orders", "CustomerId", CustomerOf(Query(r, "ProjectId"))).Where(o => (bool?)o["Won"] == true)));
        hooks.MapGet("/GetAssociationsForProject/", (HttpRequest r) =>
        {
            var deliverables = Where(data, "Deliverables", "ProjectId", Query(r, "ProjectId")).Select(d => d["DeliverableId"].ToString()).ToHashSet();
            return Rows(Table(data, "Associations").Where(a => deliverables.Contains(a["TicketId"].ToString())).Select(a =>
            {
                var line = Line(Where(data, "OrderLines", "OrderLineId", a["OrderLineId"].ToString()).First());
                line["TicketId"] = a["TicketId"].DeepClone();
                return line;
            }));
        });
        hooks.MapGet("/GetDeliverableTypes", () => Rows(Table(data, "DeliverableTypes")));
        hooks.MapGet("/GetProjectTemplatesV2", () => Rows(Table(data, "ProjectTemplates")));
        hooks.MapGet("/GetProjectTeams", () => Rows(Table(data, "Teams")));
        hooks.MapGet("/GetProjectTeamMembers/", (HttpRequest r) =>
            Rows(Table(data, "Agents").Where(a => a["Teams"].AsArray().Any(t => t.ToString() == Query(r, "TeamId")))));
        hooks.MapGet("/GetAllTeamMembers", () => Rows(Table(data, "Agents")));
        hooks.MapGet("/CheckTechLeadAvailability/", (HttpRequest r) =>
        {
            var agent = Where(data, "Agents", "Id", Query(r, "AgentId")).FirstOrDefault();
            if (agent == null)
                return Results.NotFound("No such agent.");
            var leave = agent["LeaveInDays"].AsArray().Select(days => DateOnly.FromDateTime(DateTime.Today.AddDays((int)days))).ToArray();
            return Json(new
            {
                Message = leave.Any() ? $"{agent["Name"]} has leave booked on {string.Join(", ", leave)}." : $"{agent["Name"]} has no leave booked in the coming weeks.",
                RequireAcknowledgement = leave.Any(),
                Dates = leave
            });
        });

        hooks.MapPost("/SaveProjectDeliverableChangesV3", async (HttpRequest r) =>
        {
            var saved = new JsonArray();
            foreach (var deliverable in (await Body(r)).AsArray())
            {
                var id = (int)deliverable["DeliverableId"];
                var row = Where(data, "Deliverables", "DeliverableId", id.ToString()).FirstOrDefault();
                if (row == null && id != 0)
                    return Results.NotFound($"No deliverable {id}.");
                if (row == null)
                {
                    id = NextId(data, "Deliverables", "DeliverableId");
                    row = new JsonObject { ["DeliverableId"] = id, ["ProjectId"] = deliverable["ProjectId"].DeepClone(), ["Team"] = deliverable["Team"]?.DeepClone(), ["Agent"] = deliverable["Agent"]?.DeepClone() };
                    Table(data, "Deliverables").Add(row);
                }
                row["Title"] = deliverable["Title"]?.DeepClone();
                var links = Table(data, "Associations");
                foreach (var old in links.Where(a => a["TicketId"].ToString() == id.ToString()).ToList())
                    links.Remove(old);
                foreach (var line in deliverable["AssociatedOrderLines"]?.AsArray() ?? new JsonArray())
                {
                    if (line["Type"]?.ToString() != "Order" && line["OrderLineId"].ToString() != EmptyGuid)
                        links.Add(new JsonObject { ["OrderLineId"] = line["OrderLineId"].DeepClone(), ["TicketId"] = id });
                }
                saved.Add(new JsonObject { ["DeliverableId"] = id, ["Title"] = row["Title"]?.DeepClone() });
            }
            return Json(saved.Count == 1 ? saved[0] : saved);
        });
        hooks.MapPost("/CreateSplitOrderLine", async (HttpRequest r) =>
        {
            var split = await Body(r);
            var existing = Where(data, "OrderLines", "OrderLineId", split["existingOrderLineId"]?.ToString()).FirstOrDefault();
            if (existing == null)
                return Results.NotFound("No such order line.");
            var line = existing.DeepClone();
            line["OrderLineId"] = split["newOrderlineId"].DeepClone();
            line["Title"] = split["orderLineTitle"]?.DeepClone();
            line["Quantity"] = split["splitQuantityFrom"]?.DeepClone();
            existing["Quantity"] = split["splitQuantityTo"]?.DeepClone();
            Table(data, "OrderLines").Add(line);
            return Json(line);
        });
    }
}
