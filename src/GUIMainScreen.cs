/*
 * Wires the main screen's two buttons to screen changes. Each button plays the click sound and
 * asks the screen manager to switch screens: play opens the game, the other opens character
 * select. Listeners are added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Profile;

/// <summary>
/// Gui main screen.
/// </summary>
public class GUIMainScreen : GUIScreen
{
    [SerializeField]
    private Button playBtn;

    [SerializeField]
    private Button charSelect;

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        // Listeners are added on every enable, so the matching removal in OnDisable is what keeps
        // a re-enabled screen from stacking duplicate handlers.
        playBtn.onClick.AddListener(() =>
            {
                MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
                
                MonoBehaviourSingleton<GUIScreenManager>.Instance.ShowScreenWithId(ScreenId.Game);
            });

        charSelect.onClick.AddListener(() =>
            {
                MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();                
                MonoBehaviourSingleton<GUIScreenManager>.Instance.ShowScreenWithId(ScreenId.CharSelect);
            });
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        // RemoveAllListeners also clears any listeners attached to these buttons from elsewhere,
        // not just the two added in OnEnable.
        playBtn.onClick.RemoveAllListeners();
        charSelect.onClick.RemoveAllListeners();
    }
}
