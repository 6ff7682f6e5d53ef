/*
 * Backs a Teams chat widget for the record named by the route Id, taking agent ids, an end-user id
 * and an HMAC from the query string. Initialization builds a chat client with the HMAC, then loads
 * the chat list and the external-chat check concurrently, each re-rendering when its result
 * arrives. The join, end and create actions open new browser tabs on other Teams routes,
 * forwarding the same ids and HMAC. The AI summary actions fetch a summary into shared state and
 * post it back through the same client.
 */
using BlazorApp4.Client;
using BlazorApp4.Models.TeamsChat;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BlazorApp4.Pages;

[Route("/Teams/Widget/{Id:int}")]
public partial class TeamsChat
{
    /// <summary>
    /// Reset to null at the start of each load and replaced with the fetched list when the call
    /// returns.
    /// </summary>
    private List<TeamsChatStatus> teamsChatStatuses;
    /// <summary>
    /// The three create-chat actions read its AzureTenantId and AzureUserId, so they depend on
    /// CheckIfExternalChatIsPossible having completed.
    /// </summary>
    private TeamsChatIsChatPossible ExternalChatPossibleStatus;

    private string AISummary;
    private bool LoadingAISummary;
    private bool SummaryPosted;

    [Inject]
    private HttpClient Http { get; set; }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    [Parameter]
    public int Id { get; set; }

    [SupplyParameterFromQuery]
    [Parameter]
    public int AgentId { get; set; }

    [SupplyParameterFromQuery]
    [Parameter]
    public int LoggedInAgentId { get; set; }

    [SupplyParameterFromQuery]
    [Parameter]
    public int EndUserId { get; set; }

    [SupplyParameterFromQuery]
    [Parameter]
    public string HMAC { get; set; }

    private ITeamsChatClient client;
    protected override async Task OnInitializedAsync()
    {
        // Every later request goes through this client, so it must exist before either loader
        // runs.
        client = n8nClient.GetClient<ITeamsChatClient>("https://n8n.example/webhook/", HMAC);

        // Both run at once; awaiting them lets the framework see a failed request.
        await Task.WhenAll(LoadChats(), CheckIfExternalChatIsPossible());
    }

    private async Task LoadChats()
    {
        teamsChatStatuses = null;
        var chats = await client.GetTeamsChatStatus(Id, LoggedInAgentId);

        teamsChatStatuses = chats.ToList();

        // The loaders run concurrently, so each requests its own render and its result can show
        // before the other finishes.
        StateHasChanged();
    }

    /// <summary>
    /// Uses the caller's target agent rather than AgentId, unlike EndChat and the create actions.
    /// </summary>
    private async Task JoinChat(string chatId, int TargetAgentId)
    {
        // Navigate to the GetChat URL (JoinChat page usage)
        await JSRuntime.InvokeVoidAsync("open", $"/Teams/JoinChat/{Id}/?ChatId={System.Web.HttpUtility.UrlEncode(chatId)}&AgentId={TargetAgentId}&LoggedInAgentId={LoggedInAgentId}&HMAC={HMAC}", "_blank");
    }
    /// <summary>
    /// Clears the old summary and raises the loading flag before awaiting; if the request throws,
    /// the flag stays true and no render is requested.
    /// </summary>
    private async Task GenerateAISummary(string chatId)
    {
        AISummary = null;
        LoadingAISummary = true;
        AISummary = await client.GenerateAISummary(Id, chatId, LoggedInAgentId);
        LoadingAISummary = false;
        StateHasChanged();
    }

    /// <summary>
    /// Posts the stored AISummary field only when it holds non-whitespace text, and sets
    /// SummaryPosted only after the post completes.
    /// </summary>
    private async Task AddAISummaryToTicket(string aiSummary)
    {
        if (!String.IsNullOrWhiteSpace(AISummary))
        {
            await client.PostAISummary(Id, AISummary, LoggedInAgentId);
            SummaryPosted = true;
        }
    }

    private async Task CheckIfExternalChatIsPossible()
    {
        ExternalChatPossibleStatus = await client.IsExternalChatPossible(Id, EndUserId, LoggedInAgentId);

        StateHasChanged();
    }

    private async Task EndChat(string chatId)
    {
        // The chat id is URL-encoded because it is placed in the query string.
        await JSRuntime.InvokeVoidAsync("open", $"/Teams/EndChat/{Id}/?ChatId={System.Web.HttpUtility.UrlEncode(chatId)}&AgentId={AgentId}&LoggedInAgentId={LoggedInAgentId}&HMAC={HMAC}", "_blank");
    }

    private async Task CreateNewChat()
    {
        // Navigate to the CreateChat URL
        await JSRuntime.InvokeVoidAsync("open", $"/Teams/CreateChat/{Id}/?Template=None&InviteEndUser=true&InviteAgent=false&AgentId={AgentId}&LoggedInAgentId={LoggedInAgentId}&AzureTenantId={ExternalChatPossibleStatus.AzureTenantId}&AzureUserId={ExternalChatPossibleStatus.AzureUserId}&HMAC={HMAC}", "_blank");
    }

    /// <summary>
    /// Same as CreateNewChat except InviteAgent is true, so AgentId is also invited.
    /// </summary>
    private async Task CreateNewChatWithAgent()
    {
        // Navigate to the CreateChat URL
        await JSRuntime.InvokeVoidAsync("open", $"/Teams/CreateChat/{Id}/?Template=None&InviteEndUser=true&InviteAgent=true&AgentId={AgentId}&LoggedInAgentId={LoggedInAgentId}&AzureTenantId={ExternalChatPossibleStatus.AzureTenantId}&AzureUserId={ExternalChatPossibleStatus.AzureUserId}&&HMAC={HMAC}", "_blank");
    }

    /// <summary>
    /// Passes LoggedInAgentId as AgentId, so the invited agent is the logged-in one.
    /// </summary>
    private async Task CreateNewChatWithMyself()
    {
        // Navigate to the CreateChat URL
        await JSRuntime.InvokeVoidAsync("open", $"/Teams/CreateChat/{Id}/?Template=None&InviteEndUser=true&InviteAgent=true&AgentId={LoggedInAgentId}&LoggedInAgentId={LoggedInAgentId}&AzureTenantId={ExternalChatPossibleStatus.AzureTenantId}&AzureUserId={ExternalChatPossibleStatus.AzureUserId}&HMAC={HMAC}", "_blank");
    }



}
