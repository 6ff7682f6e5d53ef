/*
 * Receives a project task node from the parent component as a parameter.
 */
using BlazorApp4.Models;
using Microsoft.AspNetCore.Components;

namespace BlazorApp4.Pages;

public partial class ProjectTaskWidget
{
    [Parameter]
    public ProjectTaskNodeModel Node { get; set; }
}
