/*
 * Groups a list of sites under a site type name.
 */
namespace BlazorApp4.Models
{
    public class SiteTypes
    {

        public string SiteType { get; set; }

       public List<Site> Sites { get; set; }
       
    }


 
}
