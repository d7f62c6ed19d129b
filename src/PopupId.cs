/// <summary>
/// Popup identifiers.
/// </summary>
public enum PopupId
{
    Loading,
    Money,
    Options
}
