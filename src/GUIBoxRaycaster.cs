/*
 * Raises a static event with its character id when a mouse press on its collider is released,
 * unless a selection drag is in progress.
 */
using UnityEngine;

public class GUIBoxRaycaster : PoolableObject 
{
    public CharId ConnectedCharId { get; set; }
    public static event System.Action<CharId> OnCharClicked;

    private void OnMouseUp()
    {
        if (GUICharacterSelectScreen.DragInProgress)
        {
            return;
        }
        if (OnCharClicked != null)
        {
            OnCharClicked(ConnectedCharId);
        }
    }
}
