namespace BlazorApp4.Models;

/// <summary>
/// One service of a customer's catalogue; Name is the catalogue it is grouped under.
/// </summary>
public class ServiceCatalogue
{
    public string Name { get; set; }
    public string ServiceName { get; set; }
    public string ServiceURL { get; set; }
    public string ServiceIconURL { get; set; }
    public int Criticality { get; set; }
}
