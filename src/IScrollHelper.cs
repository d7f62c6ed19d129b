/// <summary>
/// A screen that reacts to drags of its scroll content.
/// </summary>
public interface IScrollHelper
{
    void OnScrollStartDrag();

    void OnScrollDrag();

    void OnScrollEndDrag();
}
