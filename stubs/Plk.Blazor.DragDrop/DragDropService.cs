// Stand-in for the Plk.Blazor.DragDrop package: the state that its drop zones share.
using Microsoft.Extensions.DependencyInjection;

namespace Plk.Blazor.DragDrop;

/// <summary>
/// The item being dragged and the zone it left; zones re-render when a drop ends.
/// </summary>
public class DragDropService
{
    public object ActiveItem { get; set; }
    public object ActiveZone { get; set; }
    public event Action Dropped;

    public void EndDrop()
    {
        ActiveItem = null;
        ActiveZone = null;
        Dropped?.Invoke();
    }
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazorDragDrop(this IServiceCollection services) => services.AddScoped<DragDropService>();
}
