// Stand-in for the Blazor.Bootstrap package: the enums the app uses, with the values it uses.
namespace BlazorBootstrap;

public enum Alignment { None, Left, Center, Right }
public enum ButtonColor { None, Primary, Secondary, Success, Danger }
public enum ButtonSize { None, Small }
public enum ButtonType { Button, Submit }
public enum DropdownColor { None, Primary }
public enum DropdownItemType { Button }
public enum ModalSize { Regular, Small, Large, ExtraLarge }
public enum ProgressColor { None, Success }
public enum SpinnerType { Border }
public enum ToastType { Info, Success, Warning, Danger }
public enum ToastsPlacement { TopRight }
public enum TooltipColor { None, Info }

/// <summary>
/// One message shown by <see cref="Toasts"/>.
/// </summary>
public class ToastMessage
{
    public ToastType Type { get; set; }
    public string Message { get; set; }
}

internal static class Colors
{
    /// <summary>
    /// Background colour of each colour name, as a CSS value.
    /// </summary>
    public static string Css(string name) => name switch
    {
        "Primary" => "#0d6efd",
        "Secondary" => "#6c757d",
        "Success" => "#198754",
        "Danger" => "#dc3545",
        "Warning" => "#ffc107",
        "Info" => "#0dcaf0",
        _ => "#f8f9fa"
    };

    /// <summary>
    /// The style of a button filled with the named colour, in white text; none for "None".
    /// </summary>
    public static string Fill(string name) => name == "None" ? "" : "background:" + Css(name) + ";color:#fff;";
}
