using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button over the whole game screen: a tap anywhere.
/// </summary>
public class UIFullScreenButton : MonoBehaviour
{
    public static event Action OnFullScreenButtonClick;

    [SerializeField]
    private Button button;

    private void OnEnable()
    {
        button.onClick.AddListener(Click);
    }

    private void OnDisable()
    {
        button.onClick.RemoveAllListeners();
    }

    private void Click()
    {
        if (OnFullScreenButtonClick != null)
        {
            OnFullScreenButtonClick();
        }
    }
}
