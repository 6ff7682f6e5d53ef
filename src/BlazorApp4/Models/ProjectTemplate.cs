/*
 * A project template's id and name, with optional team and agent ids.
 */
namespace BlazorApp4.Models
{
    public class ProjectTemplate
    {
        public int? TemplateID { get; set; }
        public string? TemplateName { get; set; }
        public int? TeamId { get; set; }
        public int? AgentId { get; set; }
    }
    
    
}
