/*
 * Keeps the serialized popups, found by Id, and shows at most one current popup behind a shared
 * fade overlay tinted with the preset's previous fog colour. UI input is blocked through the
 * screen manager's event system while a transition runs, and each completion callback unblocks it.
 * The loading popup is handled apart from CurrentPopup, guarded by IsLoadingEnabled, so it can sit
 * over a normal popup. Start hides every other popup at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Popup manager.
/// </summary>
public class GUIPopupManager : MonoBehaviourSingleton<GUIPopupManager>
{
    /// <summary>
    /// The popups.
    /// </summary>
    [SerializeField]
    private List<GUIPopup> popups;

    [SerializeField]
    private Image fade;

    /// <summary>
    /// The popups queue.
    /// </summary>
    private Queue<PopupId> popupsQueue = new Queue<PopupId>();

    /// <summary>
    /// Overlay alpha while a popup is shown; Start and hiding use alpha 0.
    /// </summary>
    private float fadeA = 0.88235294117647058823529411764706f; 

    private bool isInTransition = false;

    /// <summary>
    /// Occurs when on popup closed.
    /// </summary>
    public static event System.Action<PopupId> OnPopupClosed;


    /// <summary>
    /// Gets or sets the current popup.
    /// </summary>
    /// <value>The current popup.</value>
    private GUIPopup CurrentPopup { get; set; }

    // Flag to detect that animation transition in progress
    private bool IsInTransition
    {
        get { return isInTransition; }
        set
        {
            // Only a real change toggles the event system, so setting the same value twice does
            // nothing.
            if (value != isInTransition)
            {
                isInTransition = value;
                if (isInTransition == true)
                {
                    MonoBehaviourSingleton<GUIScreenManager>.Instance.CurrentEventSystem.enabled = false;
                }
                else
                {
                    MonoBehaviourSingleton<GUIScreenManager>.Instance.CurrentEventSystem.enabled = true;
                }
            }
        }
    }


    /// <summary>
    /// Read on every use, so each fade takes the fog colour current at that moment.
    /// </summary>
    private Color CurrentColor { get { return MonoBehaviourSingleton<PresetManager>.Instance.PreviousConfig.fogColor; } }

    private float fadeR { get { return CurrentColor.r; } }
    private float fadeG { get { return CurrentColor.g; } }
    private float fadeB { get { return CurrentColor.b; } }


    /// <summary>
    /// Gets or sets a value indicating whether this instance is loading enabled.
    /// </summary>
    /// <value><c>true</c> if this instance is loading enabled; otherwise, <c>false</c>.</value>
    public bool IsLoadingEnabled { get; set; }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Registers in Awake so other objects' Start can already reach the instance.
        MonoBehaviourSingleton<GUIPopupManager>.Instance = this;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        fade.color = new Color(fadeR, fadeG, fadeB, 0.0f);
        fade.gameObject.SetActive(false);
        HideAllPopups();
    }

    public void ShowLoadingPopup(bool show, bool immidiately = false)
    {
        GUIPopup loading = popups.Find(x => x.Id == PopupId.Loading);

        if (loading != null)
        {
            // IsLoadingEnabled makes repeated calls with the same show value no-ops, for example a
            // second show while loading is already visible.
            if (show == true && IsLoadingEnabled == false)
            {
                IsInTransition = true;
                IsLoadingEnabled = true;
                loading.gameObject.SetActive(true);
                loading.Show(immidiately, () =>
                    {
                        IsInTransition = false;
                    });
            }
            else if (show == false && IsLoadingEnabled == true)
            {
                IsInTransition = true;
                IsLoadingEnabled = false;

                loading.Hide(immidiately, () =>
                    {
                        IsInTransition = false;
                        // Deactivation waits for Hide's action, which runs after the popup's
                        // longest transition time.
                        loading.gameObject.SetActive(false);
                    });
            }
        }
    }
    /// <summary>
    /// Shows the popup with identifier.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void ShowPopupWithId(PopupId id)
    {

        // Passing true runs a pending fade's completion now, so an unfinished close still
        // deactivates the overlay and raises OnPopupClosed before the new fade starts.
        LeanTween.cancel(fade.gameObject, true);
        GUIPopup popup = popups.Find(x => x.Id == id);


        // An unknown id while no popup is current also matches here (null equals null), so the
        // warning below only appears when some popup is current.
        if (popup == CurrentPopup)
        {
            return;
        }

        if (popup != null)
        {
            IsInTransition = true;
            // The previous popup is replaced without being hidden.
            CurrentPopup = popup;
            popup.gameObject.SetActive(true);
            popup.Show(false, () =>
            {
                IsInTransition = false;
            });

            fade.gameObject.SetActive(true);
            LeanTween.color(fade.rectTransform, new Color(fadeR, fadeG, fadeB, fadeA), CurrentPopup.MaxTransitionTime);
        }
        else
        {
            Debug.LogWarning("No popup to show with id = " + id);
        }
    }

    /// <summary>
    /// Hides the popup with identifier.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void HidePopupWithId(PopupId id)
    {
        // Cancelled without completion, so an unfinished fade-in stops at its current alpha.
        LeanTween.cancel(fade.gameObject);
        if (CurrentPopup != null)
        {
            if (CurrentPopup.Id == id)
            {
                IsInTransition = true;
                // The local copy lets the callback deactivate this popup, and it clears
                // CurrentPopup only if no other popup was shown meanwhile.
                GUIPopup popup = CurrentPopup;
                CurrentPopup.Hide(false, () =>
                {
                    IsInTransition = false;
                    popup.gameObject.SetActive(false);
                    if (CurrentPopup == popup)
                    {
                        CurrentPopup = null;
                    }
                });
                // OnPopupClosed fires only when the overlay fade finishes, or early if a new show
                // cancels it.
                LeanTween.color(fade.rectTransform, new Color(fadeR, fadeG, fadeB, 0.0f), CurrentPopup.MaxTransitionTime).setOnComplete(() =>
                {
                    fade.gameObject.SetActive(false);
                    if (OnPopupClosed != null)
                    {
                        OnPopupClosed(id);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Dequeues the screen.
    /// </summary>
    private void DequeueScreen()
    {
        // Shows the next queued popup id, if there is one.
        if (popupsQueue.Count > 0)
        {
            ShowPopupWithId(popupsQueue.Dequeue());
        }
    }

    /// <summary>
    /// Hides all popups.
    /// </summary>
    private void HideAllPopups()
    {
        for (int i = 0; i < popups.Count; i++)
        {
            // The loading popup is skipped; only ShowLoadingPopup controls it.
            if (popups[i].Id != PopupId.Loading)
            {
                popups[i].Hide(true);
                popups[i].gameObject.SetActive(false);
            }
        }
    }



}
