/*
 * Wires the popup's three buttons each time it is enabled. Each click plays the button sound, then
 * either hides this popup through GUIPopupManager or passes no-ads or restore to StoreManager.
 * Disabling removes the listeners, so repeated enables do not stack handlers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options popup: close, no ads and restore purchases.
/// </summary>
public class GUIOptionsPopup : GUIPopup
{
    [SerializeField]
    private Button closeBtn, noAdsBtn, restoreBtn;

    protected override void OnEnable()
    {
        base.OnEnable();
        closeBtn.onClick.AddListener(() =>
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
            MonoBehaviourSingleton<GUIPopupManager>.Instance.HidePopupWithId(Id);
        });
        noAdsBtn.onClick.AddListener(() =>
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
            MonoBehaviourSingleton<StoreManager>.Instance.NoAdsClicked();
        });
        restoreBtn.onClick.AddListener(() =>
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
            MonoBehaviourSingleton<StoreManager>.Instance.RestoreClicked();
        });
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // This removes every runtime listener on these buttons, including any added by other code.
        closeBtn.onClick.RemoveAllListeners();
        noAdsBtn.onClick.RemoveAllListeners();
        restoreBtn.onClick.RemoveAllListeners();
    }
}
