/*
 * Raises a static event with its color when a mouse press on its collider is released, unless a
 * repaint drag is in progress.
 */
using UnityEngine;

public class GUIBankaRaycaster : PoolableObject 
{
    public ColorType ConnectedColor { get; set; }
    public static event System.Action<ColorType> OnBankaClicked;

    private void OnMouseUp()
    {
        if (GUICharRepaint.DragInProgress)
        {
            return;
        }
        if (OnBankaClicked != null)
        {
            OnBankaClicked(ConnectedColor);
        }
    }
}
