/*
 * Moves the content horizontally by each drag delta and passes begin, drag and end on to the
 * screen. The screen must implement IScrollHelper for these calls to work.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drags a screen's scroll content horizontally and tells the screen (an IScrollHelper) about it.
/// </summary>
public class ScrollDragListener : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private GUIScreen screen;

    public void OnBeginDrag(PointerEventData eventData)
    {
        (screen as IScrollHelper).OnScrollStartDrag();
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 position = content.anchoredPosition;
        // Keeps x between minus the content width and 0. For example, with width 800 and x at
        // -790, a delta of -30 stops at -800.
        position.x = Mathf.Clamp(position.x + eventData.delta.x, -content.sizeDelta.x, 0f);
        content.anchoredPosition = position;
        (screen as IScrollHelper).OnScrollDrag();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        (screen as IScrollHelper).OnScrollEndDrag();
    }
}
