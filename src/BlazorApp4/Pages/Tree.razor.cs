/*
 * A diagram page that loads a project tree for the route's ProjectId through IProjectTreeInterface
 * and draws each deliverable's tasks as nodes on a BlazorDiagram. The diagram object is built
 * before the data request, cascaded to a DiagramCanvas as a fixed value, and then filled with
 * nodes and links once the data arrives. Within a deliverable, tasks are placed in a row ordered
 * by TaskSequenceInt, and each task is linked from the tasks carrying the next-lower sequence.
 * TypeInference holds the helper that builds the CascadingValue with the diagram's type inferred.
 */
#pragma warning disable 1591

namespace BlazorApp4.Pages
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Net.Http;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
#nullable restore
#line 1 "Pages\Tree.razor"
using System.Text.Json; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "Pages\Tree.razor"
using BlazorApp4.Client; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "Pages\Tree.razor"
using BlazorApp4.Models; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "Pages\Tree.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "Pages\Tree.razor"
using Blazor.Diagrams; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "Pages\Tree.razor"
using Blazor.Diagrams.Components.Widgets; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "Pages\Tree.razor"
using Blazor.Diagrams.Core.Geometry; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "Pages\Tree.razor"
using Blazor.Diagrams.Core.Models; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "Pages\Tree.razor"
using Blazor.Diagrams.Core.Models.Base; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "Pages\Tree.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 11 "Pages\Tree.razor"
using Blazor.Diagrams.Core.Routers; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "Pages\Tree.razor"
using Blazor.Diagrams.Core.PathGenerators; 

#line default
#line hidden
#nullable disable
#nullable restore
#line 13 "Pages\Tree.razor"
using Blazor.Diagrams.Options; 

#line default
#line hidden
#nullable disable
    using global::Blazor.Diagrams.Core.Anchors;
    using global::Blazor.Diagrams.Core.Controls.Default;
    [global::Microsoft.AspNetCore.Components.RouteAttribute("/Tree/{ProjectId:int}")]
    public class Tree : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<link href=\'https://fonts.googleapis.com/css?family=Poppins\' rel=\'stylesheet\'>\n\n");
            __builder.AddMarkupContent(1, "<style type=\"text/css\">\n\n    body {\n        font-family: Poppins, sans-serif, Roboto;\n    }\n\n</style>\n\n");
            __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.PageTitle>(2);
            __builder.AddAttribute(3, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(4, "Tree");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(5, "\n\n");
            __builder.AddMarkupContent(6, "<style type=\"text/css\">\n    .diagram-container {\n        width: 100%;\n        height: 100vh;\n        border: 1px solid black; /* Just visual */\n    }\n</style>\n\n");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "diagram-container");
            // IsFixed is true, so descendants receive this Diagram reference once and are not told
            // if the property is later reassigned. Nodes and links are therefore added to the same
            // object instead.
            __Blazor.BlazorApp4.Pages.Tree.TypeInference.CreateCascadingValue_0<global::Blazor.Diagrams.BlazorDiagram>(__builder, 9, 10, 
#nullable restore
#line 53 "Pages\Tree.razor"
                        Diagram

#line default
#line hidden
#nullable disable
            , 11, 
#nullable restore
#line 53 "Pages\Tree.razor"
                                  true

#line default
#line hidden
#nullable disable
            , 12, (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // The canvas obtains the diagram from the cascading value rather than from a
                // parameter.
                __builder2.OpenComponent<global::Blazor.Diagrams.Components.DiagramCanvas>(13);
                __builder2.AddAttribute(14, "Widgets", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<global::Blazor.Diagrams.Components.Widgets.SelectionBoxWidget>(15);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseElement();
        }
        #pragma warning restore 1998
#nullable restore
#line 59 "Pages\Tree.razor"
       
    [Parameter]
    public int ProjectId { get; set; }

    /// <summary>
    /// Replaced by the first fetched tree, so it becomes null when the request returns no trees.
    /// </summary>
    public ProjectTree projectTree = new();

    private BlazorDiagram Diagram { get; set; }

    private bool IsSaving { get; set; }
    private bool IsLoading { get; set; }

    [Inject]
    private HttpClient Http { get; set; }

    private IProjectTreeInterface client = n8nClient.GetClient<IProjectTreeInterface>();

    protected override async Task OnInitializedAsync()
    {
        // Enables zooming with Inverse set, and snaps dragged link ends to ports within a radius
        // of 100.
        var options = new BlazorDiagramOptions
            {
                Zoom = { Enabled = true, Inverse = true },
                Links = { EnableSnapping = true, SnappingRadius = 100 }
            };

        // Assigned before the first await, so the render that happens while GetHaloProjectTree is
        // pending already has a non-null diagram to cascade.
        Diagram = new BlazorDiagram(options);

        // Nodes of type ProjectTaskNodeModel draw with ProjectTaskWidget instead of the default
        // node widget.
        Diagram.RegisterComponent<ProjectTaskNodeModel, ProjectTaskWidget>();

        // Create nodes
        var projectTrees = await client.GetHaloProjectTree(ProjectId);

        projectTree = projectTrees.FirstOrDefault();

        // A null tree or a null Deliverables list falls back to an empty list, so the loop simply
        // does nothing.
        foreach (Deliverable deliverable in projectTree?.Deliverables ?? new())
        {
            var orderedTasks = deliverable.Tasks.OrderBy(p => p.TaskSequenceInt).ToList();

            int iPos = 0;

            foreach (var task in orderedTasks)
            {
                // The first task sits at x 0 and each later one 400 further right: indexes 0, 1
                // and 2 give x 0, 400 and 800, all at y 300.
                double x = iPos * (iPos == 0 ? 100 : 400);
                double y = 300;
                task.Position = new Point(x, y);
                Diagram.Nodes.Add(task);
                // Both ports are created for every task in the deliverable before any links are
                // made, because the linking loop below looks them up by alignment.
                task.AddPort(PortAlignment.Left);
                task.AddPort(PortAlignment.Right);

                iPos++;
            }

            foreach (var node in deliverable.Tasks)
            {
                // Finds the TaskSequence string of the task with the highest TaskSequenceInt below
                // this node's, or "0" when no task is lower. With sequences 1, 2, 2 and 3, node 3
                // gets the TaskSequence of the first task numbered 2 in descending order.
                string priorTaskSequence = deliverable.Tasks.Where(p => p.TaskSequenceInt < node.TaskSequenceInt).OrderByDescending(p => p.TaskSequenceInt)?.FirstOrDefault()?.TaskSequence ?? "0";

                // Matching by the string picks up every task sharing it, so if both tasks numbered
                // 2 carry the same TaskSequence, both link to task 3.
                foreach (var priorNode in deliverable.Tasks.Where(p => p.TaskSequence == priorTaskSequence))
                {
                    var from = node.GetPort(PortAlignment.Left);
                    var to = priorNode.GetPort(PortAlignment.Right);

                    if (to is not null)
                    {
                        var anchorFrom = new SinglePortAnchor(from);
                        var anchorTo = new SinglePortAnchor(to);
                        // The link runs from the prior task's right port to this task's left port.
                        var link = Diagram.Links.Add(new LinkModel(anchorTo, anchorFrom));

                        // Attaches a remove button at the midpoint of the link's path.
                        Diagram.Controls.AddFor(link).Add(new RemoveControl(new global::Blazor.Diagrams.Core.Positions.LinkPathPositionProvider(0.5)));
                        link.Router = new OrthogonalRouter();
                    }
                }
            }
        }

        // Requests a render so the canvas picks up the nodes and links added after the await.
        StateHasChanged();
    }

#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
namespace __Blazor.BlazorApp4.Pages.Tree
{
    #line hidden
    internal static class TypeInference
    {
        /// <summary>
        /// Opens a CascadingValue&lt;TValue&gt; and sets Value, IsFixed and ChildContent with the
        /// sequence numbers passed in. Making the method generic lets TValue be inferred from the
        /// argument.
        /// </summary>
        public static void CreateCascadingValue_0<TValue>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, TValue __arg0, int __seq1, global::System.Boolean __arg1, int __seq2, global::Microsoft.AspNetCore.Components.RenderFragment __arg2)
        {
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.CascadingValue<TValue>>(seq);
        __builder.AddAttribute(__seq0, "Value", __arg0);
        __builder.AddAttribute(__seq1, "IsFixed", __arg1);
        __builder.AddAttribute(__seq2, "ChildContent", __arg2);
        __builder.CloseComponent();
        }
    }
}
