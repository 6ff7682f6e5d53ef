
/*
 * Models for Teams chat. One says whether a chat with a user is possible, with success and warning
 * flags, a message and the user's Azure and Teams details. Another gives the status of a chat tied
 * to a fault, with message counts and participants. The last is a participant whose initials come
 * from their name.
 */
namespace BlazorApp4.Models.TeamsChat
{
    public class TeamsChatIsChatPossible
    {
        public bool Success { get; set; } = false;
        public bool Warning { get; set; } = false;
        public string Message { get; set; }

        public string? AzureUserId { get; set; }
        public string? AzureTenantId { get; set; }

        public DateTime? TeamsLastActive { get; set; }
        public double TeamsLastActiveDaysAgo { get; set; }

        public string? Email { get; set; }
        public string? UserPrincipalname { get; set; }
    }

    public class TeamsChatStatus
    {
        public int FaultId { get; set; }
        public int ELId { get; set; }
        public string? TeamsChatId { get; set; }
        public string? ChatName { get; set; }
        public int RecentMessageCount { get; set; }
        public int MessageCount { get; set; }
        public DateTime? LatestMessageTimestamp { get; set; }
        public List<TeamsChatParticipant> Participants { get; set; }
    }

    public class TeamsChatParticipant
    {
        public string Name { get; set; }
        public int? AgentId { get; set; }
        public int? UserId { get; set; }

        /// <summary>
        /// Takes the first letter of the first two space-separated words: "Service Desk Team" gives
        /// "SD". A one-word name gives one letter.
        /// </summary>
        public string Initials { get 
            {
                var name = Name.Split(' ');
                
                if(name.Length > 1)
                {
                    return $"{name[0][0]}{name[1][0]}";                                        
                }
                
                return $"{name[0][0]}";
                
            }
        
        }
    }

}
