using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Switches the gui screens: one screen is active at a time.
/// </summary>
public class GUIScreenManager : MonoBehaviourSingleton<GUIScreenManager>
{
    [SerializeField]
    private List<GUIScreen> screens;

    [SerializeField]
    private ScreenId startScreen;

    [SerializeField]
    private EventSystem eventSystem;

    [SerializeField]
    private AudioSource buttonClickSource;

    [SerializeField]
    private AudioSource soundSources;

    [SerializeField]
    private AudioSource soundSourcesTwo;

    private GUIScreen currentScreen;

    /// <summary>
    /// Raised before a screen is shown with a transition: (current, next).
    /// </summary>
    public static event Action<ScreenId, ScreenId> OnScreenWillBeShown;

    /// <summary>
    /// Raised once a force-shown screen is active: (previous, next).
    /// </summary>
    public static event Action<ScreenId, ScreenId> OnForceScreenChanged;

    public AudioSource ButtonClickSource { get { return buttonClickSource; } }

    public AudioSource SoundSources { get { return soundSources; } }

    public AudioSource SoundSourcesTwo { get { return soundSourcesTwo; } }

    public EventSystem CurrentEventSystem { get { return eventSystem; } }

    private void Awake()
    {
        MonoBehaviourSingleton<GUIScreenManager>.Instance = this;
    }

    private void Start()
    {
        for (int i = 0; i < screens.Count; i++)
        {
            screens[i].gameObject.SetActive(screens[i].Id == startScreen);
        }
        currentScreen = GetScreenById(startScreen);
        currentScreen.Show();
    }

    /// <summary>
    /// Hides the current screen with its transition and shows the screen with the identifier.
    /// </summary>
    public void ShowScreenWithId(ScreenId id)
    {
        GUIScreen previous = currentScreen;
        currentScreen = GetScreenById(id);
        if (OnScreenWillBeShown != null)
        {
            OnScreenWillBeShown(previous.Id, id);
        }
        previous.Hide(false, () => Deactivate(previous));
        currentScreen.gameObject.SetActive(true);
        currentScreen.Show();
    }

    /// <summary>
    /// Force-hides the current screen and force-shows the screen with the identifier.
    /// </summary>
    public void ForceShowScreen(ScreenId id)
    {
        GUIScreen previous = currentScreen;
        currentScreen = GetScreenById(id);
        previous.ForceHide(false, () => Deactivate(previous));
        currentScreen.gameObject.SetActive(true);
        currentScreen.ForceShow();
        if (OnForceScreenChanged != null)
        {
            OnForceScreenChanged(previous.Id, id);
        }
    }

    /// <summary>
    /// Gets the screen with the identifier.
    /// </summary>
    public GUIScreen GetScreenById(ScreenId id)
    {
        return screens.Find(x => x.Id == id);
    }

    private void Deactivate(GUIScreen screen)
    {
        if (screen != currentScreen)
        {
            screen.gameObject.SetActive(false);
        }
    }
}
