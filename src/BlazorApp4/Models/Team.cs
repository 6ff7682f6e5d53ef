/*
 * A team's optional numeric id and its name.
 */
namespace BlazorApp4.Models
{
    public class Team
    {
        public int? id { get; set; }
        public string name { get; set; }

    }
}
