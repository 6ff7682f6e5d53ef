// Stand-in for the outside workflow server: the Teams chat, ticket email and network graph webhooks. The AI
// service and the graphing service are not rebuilt: summaries and drafts are put together from the chat's
// messages and the email's text, and a graph is a plain picture naming its type and asset.
using System.Net;
using System.Text.Json.Nodes;

namespace Webhooks;

public static partial class WebhookServer
{
    private static void MapTeamsEmailGraphs(RouteGroupBuilder hooks, JsonObject data)
    {
        var teams = hooks.MapGroup("/TeamsChat");
        JsonNode Chat(HttpRequest r) => Where(data, "Chats", "TeamsChatId", Query(r, "ChatId")).FirstOrDefault(c => c["TicketId"].ToString() == Query(r, "TicketId"));
        JsonObject Member(string agentId, string userId) => agentId != null
            ? new JsonObject { ["Name"] = Where(data, "Agents", "Id", agentId).First()["Name"].DeepClone(), ["AgentId"] = int.Parse(agentId) }
            : new JsonObject { ["Name"] = Where(data, "EndUsers", "UserId", userId).First()["Name"].DeepClone(), ["UserId"] = int.Parse(userId) };

        teams.MapPost("/GetTeamsChatStatus", (HttpRequest r) => Rows(Where(data, "Chats", "TicketId", Query(r, "TicketId")).Select(chat =>
        {
            var sent = chat["Messages"].AsArray().Select(m => DateTime.Now.AddMinutes(-(int)m["MinutesAgo"])).ToList();
            return new JsonObject
            {
                ["FaultId"] = chat["TicketId"].DeepClone(), ["ELId"] = chat["EndUserId"].DeepClone(), ["TeamsChatId"] = chat["TeamsChatId"].DeepClone(), ["ChatName"] = chat["ChatName"].DeepClone(),
                ["MessageCount"] = sent.Count(s => s.Date != DateTime.Today), ["RecentMessageCount"] = sent.Count(s => s.Date == DateTime.Today),
                ["LatestMessageTimestamp"] = sent.Any() ? sent.Max() : null, ["Participants"] = chat["Members"].DeepClone()
            };
        })));
        teams.MapPost("/CreateChat", (HttpRequest r) =>
        {
            var user = Where(data, "EndUsers", "AzureUserId", Query(r, "AzureUserId")).FirstOrDefault(u => Query(r, "AzureUserId") != "");
            if (user == null)
                return Results.NotFound("No Teams user with that id.");
            var members = new JsonArray(Member(null, user["UserId"].ToString()));
            if (string.Equals(Query(r, "InviteAgent"), "true", StringComparison.OrdinalIgnoreCase))
                members.Add(Member(Query(r, "AgentId"), null));
            var chat = new JsonObject
            {
                ["TicketId"] = int.Parse(Query(r, "TicketId")), ["EndUserId"] = user["UserId"].DeepClone(), ["TeamsChatId"] = "19:" + Guid.NewGuid().ToString("N") + "@thread.v2",
                ["ChatName"] = $"Ticket {Query(r, "TicketId")} chat {Where(data, "Chats", "TicketId", Query(r, "TicketId")).Count() + 1} - {user["Name"]}", ["Members"] = members, ["Messages"] = new JsonArray()
            };
            Table(data, "Chats").Add(chat);
            return Results.Text($"Chat {chat["ChatName"]} created.");
        });
        teams.MapPost("/AddAgent", (HttpRequest r) =>
        {
            if (Chat(r) is not { } chat)
                return Results.NotFound("No such chat.");
            if (!chat["Members"].AsArray().Any(m => m["AgentId"]?.ToString() == Query(r, "AgentId")))
                chat["Members"].AsArray().Add(Member(Query(r, "AgentId"), null));
            return Results.Text("Agent added to the chat.");
        });
        teams.MapPost("/EndChat", (HttpRequest r) =>
        {
            if (Chat(r) is not { } chat)
                return Results.NotFound("No such chat.");
            chat["Members"] = new JsonArray();
            return Results.Text("All members were removed from the chat.");
        });
        teams.MapPost("/GenerateAISummary", (HttpRequest r) => Chat(r) is { } chat
            ? Results.Text($"<p><strong>{WebUtility.HtmlEncode(chat["ChatName"].ToString())}</strong>: {chat["Messages"].AsArray().Count} messages.</p><ul>"
                + string.Concat(chat["Messages"].AsArray().Select(m => $"<li>{WebUtility.HtmlEncode(m["From"].ToString())}: {WebUtility.HtmlEncode(m["Text"].ToString())}</li>")) + "</ul>")
            : Results.NotFound("No such chat."));
        teams.MapPost("/PostAISummaryToTicket", async (HttpRequest r) =>
        {
            using var reader = new StreamReader(r.Body);
            Table(data, "TicketNotes").Add(new JsonObject { ["TicketId"] = int.Parse(Query(r, "TicketId")), ["AgentId"] = Query(r, "LoggedInAgentId"), ["Note"] = await reader.ReadToEndAsync() });
            return Results.Text("The summary was added to the ticket.");
        });
        teams.MapPost("/IsExternalChatPossible", (HttpRequest r) =>
        {
            var user = Where(data, "EndUsers", "UserId", Query(r, "EndUserId")).FirstOrDefault();
            if (user?["AzureUserId"] == null)
                return Json(new { Success = false, Warning = false, Message = "This end user has no Microsoft 365 account, so a Teams chat is not possible." });
            var days = (int)user["LastActiveDaysAgo"];
            return Json(new
            {
                Success = days <= 30, Warning = days > 30, AzureUserId = user["AzureUserId"].ToString(), AzureTenantId = user["AzureTenantId"].ToString(),
                Email = user["Email"]?.ToString(), UserPrincipalname = user["Email"]?.ToString(), TeamsLastActive = DateTime.Now.AddDays(-days), TeamsLastActiveDaysAgo = days,
                Message = days <= 30 ? $"{user["Name"]} was active in Teams {days} days ago." : $"{user["Name"]} has not been active in Teams for {days} days, so a chat may not be seen."
            });
        });

        hooks.MapGet("/GetHaloEmails/", (HttpRequest r) => DataRows(Where(data, "Emails", "HaloTicketId", Query(r, "TicketId"))));
        hooks.MapPost("/GetHaloEmailAIResponse/", (HttpRequest r) =>
        {
            var email = Where(data, "Emails", "HaloTicketId", Query(r, "TicketId")).FirstOrDefault(e => e["ActionNumber"].ToString() == Query(r, "ActionNumber"));
            if (email == null)
                return Results.NotFound("No such email.");
            email["AIOutput"] = $"Dear {email["From"].ToString().Split('@')[0]},\n\nThank you for your email about \"{email["Subject"]}\". We have picked this up and will update you shortly.\n\nKind regards,\nService Desk";
            return Json(new JsonObject { ["Success"] = true, ["Content"] = email["AIOutput"].DeepClone() });
        });

        hooks.MapGet("/LibreNMS/Graph", (HttpRequest r) =>
        {
            var type = WebUtility.HtmlEncode(Query(r, "GraphType") is "" ? "device_uptime" : Query(r, "GraphType"));
            var asset = WebUtility.HtmlEncode(Query(r, "AssetId"));
            return Results.Text($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"600\" height=\"200\"><rect width=\"600\" height=\"200\" fill=\"#eef\"/><text x=\"20\" y=\"100\" font-size=\"24\">{type} of asset {asset}</text></svg>", "image/svg+xml");
        });
    }
}
