/*
 * Runs the end-of-run result screen. On Show it bumps the per-session and persisted game counters,
 * fills the score and coin texts, lets CheckProposal pick at most one offer (rewarded video, rate
 * prompt, gift or unlock) and tweens the score font up. The share button toggles a sharing view:
 * snapshot previews fly out from the share button, and tapping one lifts it, reads its render
 * texture into a Texture2D and opens the Android share intent. Every handler shares the
 * inTransition flag, so taps are ignored while these tweens run. Awake must record the previews'
 * editor layout before Show's HideSharingScreens(true) collapses them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class GUIResultScreen : GUIScreen
{
    /// <summary>
    /// One share preview: the rect that gets animated, the image that shows a snapshot, and the
    /// button that selects it.
    /// </summary>
    [Serializable]
    public class RawImageConfig
    {
        public RectTransform childTrans;
        public RawImage image;
        public Button btn;
    }

    /// <summary>
    /// The local position, Euler rotation and scale a preview rests at while the sharing view is
    /// open. Each is captured once in Awake.
    /// </summary>
    [Serializable]
    public class RawImagesTransformConfig
    {
        public RawImageConfig config;
        public Vector3 pos;
        public Vector3 rot;
        public Vector3 scale;

        public RawImagesTransformConfig(RawImageConfig cfg, Vector3 p, Vector3 r, Vector3 s)
        {
            config = cfg;
            pos = p;
            rot = r;
            scale = s;
        }
    }

    /// <summary>
    /// Font sizes for the current score. Show tweens it from 70 to 120 and Hide tweens it from 120
    /// down to 0.
    /// </summary>
    private const float startSize = 70f;
    private const float endSize = 120f;

    [SerializeField]
    private Button homeBtn;
    [SerializeField]
    private Button replayBtn;
    [SerializeField]
    private Button optionsBtn;
    [SerializeField]
    private Button sharingBtn;
    [SerializeField]
    private Text topScore;
    [SerializeField]
    private Text currentScore;
    [SerializeField]
    private Text currentCoins;
    [SerializeField]
    private Text highScoreText;
    [SerializeField]
    private Image newJellyAvailable;
    [SerializeField]
    private Button cancelBtn;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Transform screensRoot;
    [SerializeField]
    private RectTransform shareButtonRoot;
    /// <summary>
    /// Drives the fly-out, fly-back and selection animations. picsPreview below receives the
    /// snapshot textures in SnapshotManager index order.
    /// </summary>
    [SerializeField]
    private List<RawImageConfig> configs;
    [SerializeField]
    private List<RawImage> picsPreview;
    [SerializeField]
    private UIElementsFading adMoneyFader;
    [SerializeField]
    private Button adMoneyButton;
    [SerializeField]
    private Transform adMoneyRoot;
    [SerializeField]
    private UIElementsFading rateusFader;
    [SerializeField]
    private Button rateUsButton;
    [SerializeField]
    private Transform rateUsRoot;
    [SerializeField]
    private UIElementsFading giftFader;
    [SerializeField]
    private Button giftButton;
    [SerializeField]
    private Transform giftRoot;
    [SerializeField]
    private BounceAndScaleTween bounceGiftRoot;
    [SerializeField]
    private BounceAndScaleTween bounceVideoRoot;
    [SerializeField]
    private UIElementsFading unlockFader;
    [SerializeField]
    private Button unlockButton;
    [SerializeField]
    private Transform unlockRoot;
    [SerializeField]
    private RectTransform unlockIcon;
    [SerializeField]
    private RectTransform noMoneyRoot;
    [SerializeField]
    private Button facebookBtn;
    [SerializeField]
    private Button twitterBtn;
    [SerializeField]
    private Button leaderboards;
    [SerializeField]
    private RectTransform playJJRoot;
    [SerializeField]
    private Button playJJBtn;


    /// <summary>
    /// The last readback made for sharing. It is destroyed before the next one is read, so only one
    /// such texture stays alive.
    /// </summary>
    private Texture2D selectedTexture;
    /// <summary>
    /// Length of each preview's fly-out tween. The fly-back uses half of it.
    /// </summary>
    private float showTime = 0.15f;
    /// <summary>
    /// True while a sharing or preview tween sequence runs. Every button handler and ButtonPressed
    /// check it first.
    /// </summary>
    private bool inTransition;

    /// <summary>
    /// Filled in SnapshotsConfigsStart, so index i holds the texture shown in picsPreview[i].
    /// </summary>
    private List<RenderTexture> textures = new List<RenderTexture>();

    /// <summary>
    /// The single offer this result screen shows. It is None when no rule in CheckProposal matched,
    /// including the run where an interstitial fires instead.
    /// </summary>
    public enum ResultProposal
    {
        None,
        RateUs,
        Money,
        Gift,
        Unlock
    }


    /// <summary>
    /// Sibling index, position and rotation of the tapped preview before it is lifted, used to put
    /// it back on deselect. ClickedIndex also indexes textures.
    /// </summary>
    private int ClickedIndex { get; set; }
    private Vector3 ClickedRotate { get; set; }
    private Vector3 ClickedPosition { get; set; }

    private RawImageConfig SelectedConfig { get; set; }
    private ResultProposal CurrentProposal { get; set; }
    /// <summary>
    /// Once true, ShowCurrentProposal keeps the offer faded and its button disabled even when asked
    /// to show it. This stops closing the sharing view from reviving an offer already used.
    /// </summary>
    private bool IsProposalClicked { get; set; }
    /// <summary>
    /// Cleared on every Show and set by UnlockClicked just before switching to character select.
    /// </summary>
    public static bool IsUnlockForced { get; set; }
    /// <summary>
    /// Persisted through PlayerPrefs, so unlike the session counters below it survives restarts.
    /// The rate prompt needs it above 12.
    /// </summary>
    public static int GamesPlayed
    {
        get { return PlayerPrefs.GetInt(GAMES_PLAYED, 0); }
        set { PlayerPrefs.SetInt(GAMES_PLAYED, value); }
    }

    private List<RawImagesTransformConfig> endConfigs = new List<RawImagesTransformConfig>();
    private const string HIGH_SCORE_KEY = "highScore";
    private const string NEW_HIGH_SCORE_KEY = "newHighScore";
    private const string GAMES_PLAYED = "GamesPlayed";
    /// <summary>
    /// The cross-promo square is considered only when this is above 1 and a multiple of 3, that is
    /// on games 3, 6, 9 and so on.
    /// </summary>
    private int GamesPlayedThisSession = 0;
    /// <summary>
    /// Decided in CheckProposal on each Show. ShowHidePromo does nothing unless it is true.
    /// </summary>
    private bool showKetchappPromoThisRun = false;
    /// <summary>
    /// Flips on every replay, so SetRandomConfig runs on every second replay. Starting from true,
    /// replay 1 sets it false without a change and replay 2 picks a random preset.
    /// </summary>
    private bool PresetChanged = true;

	/// <summary>
	/// Games since each offer last fired. All are incremented in Show, and each is reset to 0 only
	/// by the rule that uses it.
	/// </summary>
	private int gamesPlayedForVideo = 0;
	private int gamesPlayedForRate = 0;
	private int gamesPlayedForInterstitial = 0;
	private int gamesPlayedForGift = 0;
	private int gamesPlayedForJJLink = 0;

    /// <summary>
    /// Lazily cached rect of the cancel button, which is also the tinted overlay behind a lifted
    /// preview.
    /// </summary>
    RectTransform sharingFade;
    private RectTransform SharingFade
    {
        get
        {
            if (sharingFade == null)
            {
                sharingFade = cancelBtn.GetComponent<RectTransform>();
            }
            return sharingFade;
        }
    }

    private bool isSharingPictureSelected;
    /// <summary>
    /// The setter animates only on a real change, so assigning the current value has no effect.
    /// </summary>
    private bool IsSharingPictureSelected
    {
        get
        {
            return isSharingPictureSelected;
        }
        set
        {
            if (value != isSharingPictureSelected)
            {
                isSharingPictureSelected = value;

                // Raised here and lowered only in the last tween callback of either branch.
                inTransition = true;
                CancelTweens();
                if (isSharingPictureSelected)
                {
                    cancelBtn.gameObject.SetActive(true);
                    ClickedIndex = SelectedConfig.childTrans.GetSiblingIndex();
                    ClickedPosition = SelectedConfig.childTrans.localPosition;
                    ClickedRotate = SelectedConfig.childTrans.localEulerAngles;

                    // In a UI hierarchy the sibling order sets the draw order, so slot 3 draws the
                    // preview after the siblings placed before it.
                    SelectedConfig.childTrans.SetSiblingIndex(3);
                    LeanTween.color(SharingFade, new Color(.13f, .34f, .65f, .6f), MaxTransitionTime*.5f);
                    LeanTween.scale(SelectedConfig.childTrans, Vector3.one, MaxTransitionTime * .5f);
                    LeanTween.rotate(SelectedConfig.childTrans.gameObject, Vector3.zero, MaxTransitionTime * .5f);
                    // The move runs in two stages: to the centre, then 10 units up with an
                    // overshoot ease. Sharing starts only after both stages end.
                    LeanTween.move(SelectedConfig.childTrans, Vector3.zero, MaxTransitionTime * .5f).setOnComplete(() =>
                    {
                        LeanTween.move(SelectedConfig.childTrans, Vector3.up * 10f, MaxTransitionTime * .5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
                        {
                            if (selectedTexture != null)
                                Destroy(selectedTexture);
                            // The texture is chosen by the preview's sibling index from before the
                            // lift, not by its position in configs.
                            selectedTexture = GetTexture2d(textures[ClickedIndex]);
                            string txt = "sharing".Translate();
                            // The translated text carries the placeholder "XXXXXX", which is
                            // replaced with the current score.
                            txt = txt.Replace("XXXXXX", Player.Instance.CurrentScore.ToString());

                            AndroidSocialGate.StartShareIntent("share".Translate(), txt + " " + IdsManager.AppLinkAndroid, selectedTexture, string.Empty);
                            inTransition = false;
                        });
                    });
                }
                else
                {
                    // The overlay fades to alpha 0, and the cancel button is switched off only
                    // when the fade completes, so the overlay stays visible while it fades.
                    LeanTween.color(SharingFade, new Color(.13f, .34f, .65f, 0f), MaxTransitionTime * .5f).setOnComplete(()=> { cancelBtn.gameObject.SetActive(false); });
                    SelectedConfig.childTrans.SetSiblingIndex(ClickedIndex);
                    // The pre-lift scale was never saved, so the open-state scale recorded in
                    // Awake is used instead.
                    LeanTween.scale(SelectedConfig.childTrans, endConfigs.Find(x => x.config == SelectedConfig).scale, MaxTransitionTime * .5f);
                    LeanTween.rotate(SelectedConfig.childTrans.gameObject, ClickedRotate, MaxTransitionTime * .5f);
                    LeanTween.move(SelectedConfig.childTrans, ClickedPosition, MaxTransitionTime * .5f).setOnComplete(() => { inTransition = false; });
                }
            }
        }
    }

    private bool isSharingDisplayed;
    /// <summary>
    /// Opening hides the offer root and its offer at once, then flies the previews out. Closing
    /// restores the root, flies the previews back and fades the offer in unless it was already
    /// clicked.
    /// </summary>
    private bool IsSharingDisplayed
    {
        get
        {
            return isSharingDisplayed;
        }
        set
        {
            if (value != isSharingDisplayed)
            {
                isSharingDisplayed = value;
                CancelTweens();
                if (isSharingDisplayed)
                {
                    ShowCurrentRoot(false);
                    ShowSharingScreens();
                    ShowCurrentProposal(false, true);
                }
                else
                {
                    ShowCurrentRoot(true);
                    HideSharingScreens(false);
                    ShowCurrentProposal(true, false);
                }
            }
        }
    }

    /// <summary>
    /// Records each preview's laid-out transform as its open-state target. This must happen before
    /// anything moves the previews, because HideSharingScreens(true) overwrites the live values.
    /// </summary>
    void Awake()
    {
        for (var i = 0; i < configs.Count; i++)
        {
            var icp = configs[i];
            endConfigs.Add(new RawImagesTransformConfig(icp, icp.childTrans.localPosition, icp.childTrans.localEulerAngles, icp.childTrans.localScale));
        }
    }

    /// <summary>
    /// Subscriptions and listeners added here are removed in OnDisable, so each enable adds exactly
    /// one set.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        BonusManager.OnCoinsChanged += BonusManager_OnCoinsChanged;
        HeyzapManager.OnVideoShowed += HeyzapManager_OnVideoShowed;
        GUIPopupManager.OnPopupClosed += GUIPopupManager_OnPopupClosed;
        StoreManager.OnProductPurchased += StoreManager_OnProductPurchased;

        homeBtn.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                GUIScreenManager.Instance.ShowScreenWithId(ScreenId.CharSelect);
                // Cleared after the screen switch, the same order UnlockClicked uses.
                GameManager.IsGameStarted = false;
            }
        });

        replayBtn.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                GUIScreenManager.Instance.ShowScreenWithId(ScreenId.Game);
                Character.Instance.IsDead = false;
                if (!PresetChanged)
                {
                    PresetManager.Instance.SetRandomConfig();
                    PresetChanged = true;
                }
                else
                {
                    PresetChanged = false;
                }
            }
        });
        adMoneyButton.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                // Set before the video starts, so later ShowCurrentProposal(true, ...) calls will
                // not re-enable the offer.
                IsProposalClicked = true;
                WatchVideo();
            }
        });
        rateUsButton.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                IsProposalClicked = true;
                GCManager.Instance.RateUs();
                ShowCurrentProposal(false,false);
            }
        });
        giftButton.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                IsProposalClicked = true;
                ShowHidePromo(false);
                GiftClicked();
                ShowCurrentProposal(false, false);
            }
        });
        unlockButton.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                IsProposalClicked = true;
                UnlockClicked();
                ShowCurrentProposal(false, false);
            }
        });
        optionsBtn.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                ShowHidePromo(false);
                SoundManager.Instance.PlayButtonClick();
                GUIPopupManager.Instance.ShowPopupWithId(PopupId.Options);
            }
        });

        sharingBtn.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                 // Toggles the sharing view and hides the cross-promo square while the view is
                 // open.
                 IsSharingDisplayed = !isSharingDisplayed;
                ShowHidePromo(!IsSharingDisplayed);
            }
        });

        cancelBtn.onClick.AddListener(() =>
        {
            // Acts only while a preview is lifted, and it lowers that preview.
            if (!inTransition && IsSharingPictureSelected)
            {
                SoundManager.Instance.PlayButtonClick();
                IsSharingPictureSelected = false;
            }
        });
        facebookBtn.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                IdsManager.Instance.OpenFacebookPage();
            }
        });

        twitterBtn.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                IdsManager.Instance.OpenInstagramPage();
            }
        });

        leaderboards.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                GCManager.Instance.ShowLeaderBoards();
            }
        });

        playJJBtn.onClick.AddListener(() =>
        {
            if (!inTransition)
            {
                SoundManager.Instance.PlayButtonClick();
                IdsManager.OpenJJLink();
            }
        });


        // The loop declares btn inside its body, so each closure captures its own button rather
        // than the last one.
        for (var i = 0; i < configs.Count; i++)
        {
            var btn = configs[i].btn;
            btn.onClick.AddListener(() =>
            {
                SoundManager.Instance.PlayButtonClick();
                ButtonPressed(btn);
            });
        }
    }

    /// <summary>
    /// forceHide skips the no-ads check in ShowHidePromo, so the square is removed even when
    /// IsNoAdsBought is already true.
    /// </summary>
    private void StoreManager_OnProductPurchased(StoreManager.ProductKeyWithId arg1, bool arg2)
    {
        if (showKetchappPromoThisRun)
        {
            ShowHidePromo(false, true);
        }
    }

    /// <summary>
    /// isCrossPromoShowed guards against showing or removing twice. On screens at least 1920 px
    /// tall both sizes are divided by 1.25. At 1080x1920 the square is 1080*.34/1.25 = 293.76 by
    /// 1920*.054/1.25 = 82.944.
    /// </summary>
    private void ShowHidePromo(bool show, bool forceHide = false)
    {
        if (!HeyzapManager.Instance.IsNoAdsBought || forceHide)
        {
            if (show && showKetchappPromoThisRun)
            {
                if (!isCrossPromoShowed)
                {
                    KetchappPromo.ShowKetchappSquare(Screen.height >= 1920 ? Screen.width * .34f / 1.25f : Screen.width * .34f, Screen.height >= 1920 ? Screen.height * .054f / 1.25f : Screen.height * .054f);
                    isCrossPromoShowed = true;
                }
            }
            else if (isCrossPromoShowed && showKetchappPromoThisRun)
            {
                isCrossPromoShowed = false;
                KetchappPromo.RemoveKetchappSquare();
            }
        }
    }

    private bool isCrossPromoShowed;

    /// <summary>
    /// Toggles the current offer's root and restarts its idle animation, even when hiding it. For
    /// Unlock the icon is reset to -10 degrees on z and scale 1 before ping-pong rotate and scale
    /// tweens begin.
    /// </summary>
    private void ShowCurrentRoot(bool show)
    {
        if (CurrentProposal == ResultProposal.Money)
        {
            adMoneyRoot.gameObject.SetActive(show);
            bounceVideoRoot.CancelTween();
            bounceVideoRoot.StartTween(true);
        }
        else if (CurrentProposal == ResultProposal.RateUs)
        {
            rateUsRoot.gameObject.SetActive(show);
        }
        else if (CurrentProposal == ResultProposal.Gift)
        {
            giftRoot.gameObject.SetActive(show);
            bounceGiftRoot.CancelTween();
            bounceGiftRoot.StartTween(true);
        }
        else if (CurrentProposal == ResultProposal.Unlock)
        {
            unlockRoot.gameObject.SetActive(show);
            LeanTween.cancel(unlockIcon.gameObject);
            unlockIcon.localEulerAngles = Vector3.back * 10f;
            unlockIcon.localScale = Vector3.one;
            LeanTween.rotate(unlockIcon, 20f, .3f).setLoopPingPong();
            LeanTween.scale(unlockIcon, Vector3.one * 1.05f, .2f).setEase(LeanTweenType.easeInQuad).setLoopPingPong();
        }
    }

    /// <summary>
    /// RemoveAllListeners also clears any runtime listeners added elsewhere to these buttons;
    /// persistent listeners set in the inspector are kept.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        BonusManager.OnCoinsChanged -= BonusManager_OnCoinsChanged;
        HeyzapManager.OnVideoShowed -= HeyzapManager_OnVideoShowed;
        GUIPopupManager.OnPopupClosed -= GUIPopupManager_OnPopupClosed;
        StoreManager.OnProductPurchased -= StoreManager_OnProductPurchased;

        homeBtn.onClick.RemoveAllListeners();
        replayBtn.onClick.RemoveAllListeners();
        optionsBtn.onClick.RemoveAllListeners();
        sharingBtn.onClick.RemoveAllListeners();
        rateUsButton.onClick.RemoveAllListeners();
        adMoneyButton.onClick.RemoveAllListeners();
        giftButton.onClick.RemoveAllListeners();
        unlockButton.onClick.RemoveAllListeners();
        facebookBtn.onClick.RemoveAllListeners();
        twitterBtn.onClick.RemoveAllListeners();
        leaderboards.onClick.RemoveAllListeners();
        cancelBtn.onClick.RemoveAllListeners();
        playJJBtn.onClick.RemoveAllListeners();

        for (var i = 0; i < configs.Count; i++)
        {
            configs[i].btn.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Order matters here. Counters are bumped first so CheckProposal sees this game, and previews
    /// are snapped shut before the offer is chosen. Snapshot loading and the score pop are deferred
    /// into the action handed to base.Show.
    /// </summary>
    public override void Show(bool immediately = false, Action action = null)
    {
        IsUnlockForced = false;
        gamesPlayedForRate++;
        gamesPlayedForVideo++;
        gamesPlayedForInterstitial++;
        gamesPlayedForGift++;
        GamesPlayedThisSession++;
		gamesPlayedForJJLink++;
        GamesPlayed++;
        GameAnalyticsManager.Instance.SessionGamesUp();

        CancelTweens();
        HideSharingScreens(true);
        CheckNewJelly();
        CheckProposal();
        var showAction = new Action(() =>
        {
            if (action != null)
                action();
            SnapshotsConfigsStart();
            LeanTween.scale(currentScore.rectTransform, Vector3.one + Vector3.up * .3f, .3f).setEase(LeanTweenType.easeOutBack);
        });
        cancelBtn.gameObject.SetActive(false);
        base.Show(immediately, showAction);
        SetScoresAndMoney();
        // When TopScore exceeds CapturedScore, the label reads as a new high score and
        // TopScoreBeatenCount is incremented.
        if (Player.Instance.TopScore > Player.Instance.CapturedScore)
        {
            Player.Instance.TopScoreBeatenCount++;
            highScoreText.text = NEW_HIGH_SCORE_KEY.Translate();
        }
        else
        {
            highScoreText.text = HIGH_SCORE_KEY.Translate();
        }
        currentScore.rectTransform.localScale = Vector3.one;
        currentScore.gameObject.SetActive(true);
        currentScore.fontSize = (int)startSize;
        // The tween goes from 70 to 120 over 0.65 of MaxTransitionTime. Each step truncates to int
        // because fontSize is an int.
        LeanTween.value(currentScore.gameObject, startSize, endSize, MaxTransitionTime * 0.65f)
                .setOnUpdate((float val) =>
                {
                    currentScore.fontSize = (int)val;
                });
        GCManager.Instance.UpdateTopScore();
    }

    /// <summary>
    /// The sharing view is closed through its setter so the previews fly back. The offer is hidden
    /// immediately, and the score font shrinks to 0 before the text is deactivated.
    /// </summary>
    public override void Hide(bool immediately = false, Action action = null)
    {
        base.Hide(immediately, action);
        if (IsSharingDisplayed)
        {
            IsSharingDisplayed = !IsSharingDisplayed;
        }
        ShowHidePromo(false);
        ShowCurrentProposal(false, true);
        playJJRoot.gameObject.SetActive(false);
        LeanTween.value(currentScore.gameObject, endSize, 0f, MaxTransitionTime * .65f)
            .setOnUpdate((float val) =>
            {
                currentScore.fontSize = (int)val;
            }).setOnComplete(() =>
            {
                currentScore.gameObject.SetActive(false);
            });
        LeanTween.cancel(newJellyAvailable.gameObject);
    }

    /// <summary>
    /// Resets all four offers to faded and disabled, then checks the rules in priority order, and
    /// the first match wins. Video needs 5 games and an available video. The interstitial needs 5
    /// games and no no-ads purchase, and it leaves CurrentProposal as None. Rate needs 5 games,
    /// more than 12 in total, and no earlier rating. Gift needs 3 games and a ready gift. Unlock
    /// needs affordable coins and a locked character, and it has no counter. Lower-priority
    /// counters keep growing while a higher rule fires.
    /// </summary>
    private void CheckProposal()
    {
        CurrentProposal = ResultProposal.None;

        adMoneyFader.FadeIn(true);
        adMoneyButton.enabled = false;

        rateusFader.FadeIn(true);
        rateUsButton.enabled = false;

        giftFader.FadeIn(true);
        giftButton.enabled = false;

        unlockFader.FadeIn(true);
        unlockButton.enabled = false;

        IsProposalClicked = false;

        adMoneyRoot.gameObject.SetActive(false);
        rateUsRoot.gameObject.SetActive(false);
        giftRoot.gameObject.SetActive(false);
        unlockRoot.gameObject.SetActive(false);
        playJJRoot.gameObject.SetActive(false);
        // Parked off-screen at x = -500 so the later slide to x = -210 comes in from the left.
        playJJRoot.anchoredPosition = new Vector2(-500, 340);

        if (gamesPlayedForVideo >= 5 && HeyzapManager.Instance.IsVideoAvailable)
        {
            adMoneyRoot.gameObject.SetActive(true);
            CurrentProposal = ResultProposal.Money;
            bounceVideoRoot.SetDefaults(false);
            gamesPlayedForVideo = 0;
        }
        else if (gamesPlayedForInterstitial >= 5 && !HeyzapManager.Instance.IsNoAdsBought)
        {
            HeyzapManager.Instance.ShowInterstitial();
            gamesPlayedForInterstitial = 0;
        }
        else if (gamesPlayedForRate >= 5 && GamesPlayed > 12 && !GCManager.Instance.IsRateUsDone)
        {
            rateUsRoot.gameObject.SetActive(true);
            CurrentProposal = ResultProposal.RateUs;
            gamesPlayedForRate = 0;
        }
        else if (gamesPlayedForGift >= 3 && NotificationManager.IsGiftReady)
        {
            giftRoot.gameObject.SetActive(true);
            bounceGiftRoot.SetDefaults(true);
            CurrentProposal = ResultProposal.Gift;
            gamesPlayedForGift = 0;
        }
        else if (BonusManager.Instance.Coins >= CharacterManager.Instance.CharacterCost && CharacterManager.Instance.UnlockedIds.Count < CharacterManager.Instance.GetAllCharacters().Count)
        {
            unlockRoot.gameObject.SetActive(true);
            unlockIcon.localEulerAngles = Vector3.back * 10f;
            unlockIcon.localScale = Vector3.one;
            CurrentProposal = ResultProposal.Unlock;
        }

        if (!HeyzapManager.Instance.IsNoAdsBought)
        {
            // Example: on the 6th game this session with the square ready, the square is shown and
            // the playJJ slide below is skipped.
            if (KetchappPromo.IsSquareReady && GamesPlayedThisSession > 1 && GamesPlayedThisSession % 3 == 0)
            {
                showKetchappPromoThisRun = true;
                ShowHidePromo(true);
            }
            else
            {
                showKetchappPromoThisRun = false;
                if (!KetchappPromo.IsSquareReady)
                {
                    KetchappPromo.FetchKetchappSquare();
                }
                // The playJJ slide runs only when ads are on and the square is not shown this run,
                // and it resets its counter after firing at 5.
                if (gamesPlayedForJJLink >= 5)
                {
              
                    playJJRoot.gameObject.SetActive(true);
                    
					LeanTween.move(playJJRoot, new Vector3(-210f, 340f, 0), MaxTransitionTime).setEase(LeanTweenType.easeInOutCirc).setOnComplete(() =>
                        {
                            LeanTween.move(playJJRoot, Vector3.right * 10f, MaxTransitionTime * .5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
                        {                         
                        });
                    });
                        
                    gamesPlayedForJJLink = 0;
                }
            }
        }

        // Fades in whichever offer was chosen; with None it does nothing.
        ShowCurrentProposal(true, false);
    }

    /// <summary>
    /// FadeIn is always paired with disabling the button and FadeOut with enabling it, so in this
    /// code FadeOut reveals an offer. The immediately flag is passed to the fader unchanged.
    /// </summary>
    private void ShowCurrentProposal(bool show, bool immediately)
    {
        if (CurrentProposal == ResultProposal.RateUs)
        {
            if (show && !IsProposalClicked)
            {
                rateusFader.FadeOut(immediately);
                rateUsButton.enabled = true;
            }
            else
            {
                rateusFader.FadeIn(immediately);
                rateUsButton.enabled = false;
            }
        }
        else if (CurrentProposal == ResultProposal.Money)
        {
            if (show && !IsProposalClicked)
            {
                adMoneyFader.FadeOut(immediately);
                adMoneyButton.enabled = true;
                bounceVideoRoot.StartTween(true);
            }
            else
            {
                adMoneyFader.FadeIn(immediately);
                adMoneyButton.enabled = false;
            }
        }
        else if (CurrentProposal == ResultProposal.Gift)
        {
            if (show && !IsProposalClicked)
            {
                giftFader.FadeOut(immediately);
                giftButton.enabled = true;
                bounceGiftRoot.StartTween(true);
            }
            else
            {
                giftFader.FadeIn(immediately);
                giftButton.enabled = false;
            }
        }
        else if (CurrentProposal == ResultProposal.Unlock)
        {
            if (show && !IsProposalClicked)
            {
                unlockFader.FadeOut(immediately);
                unlockButton.enabled = true;
                LeanTween.rotate(unlockIcon, 20f, .3f).setLoopPingPong();
                LeanTween.scale(unlockIcon, Vector3.one * 1.05f, .2f).setEase(LeanTweenType.easeInQuad).setLoopPingPong();
            }
            else
            {
                unlockFader.FadeIn(immediately);
                unlockButton.enabled = false;
            }
        }
    }

    /// <summary>
    /// The button is disabled whatever the outcome. Only a true argument grants COINS_FOR_VIDEO;
    /// StartMoney is read before AddCoins so the popup starts from the old balance, and the
    /// interstitial counter is reset.
    /// </summary>
    private void HeyzapManager_OnVideoShowed(bool obj)
    {
        adMoneyButton.enabled = false;
        adMoneyFader.FadeIn();
        if (obj)
        {
            GUIMoneyPopup.StartMoney = BonusManager.Instance.Coins;
            GUIMoneyPopup.GiveMoneyCount = HeyzapManager.COINS_FOR_VIDEO;
            GUIPopupManager.Instance.ShowPopupWithId(PopupId.Money);
            StartCoroutine("HideMoneyRoot");
            BonusManager.Instance.AddCoins(HeyzapManager.COINS_FOR_VIDEO);
			gamesPlayedForInterstitial = 0;
        }
        CheckNewJelly();
    }

    /// <summary>
    /// Hides noMoneyRoot for 1.5 s while the money popup plays, then shows it again.
    /// </summary>
    private IEnumerator HideMoneyRoot()
    {
        noMoneyRoot.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        noMoneyRoot.gameObject.SetActive(true);
    }

    private void GiftClicked()
    {
        int n = NotificationManager.GiftClickedTimes;
        // The reward drops by 5 per earlier claim within 15 to 25: n = 0 gives 25, n = 1 gives 20,
        // and n of 2 or more gives 15.
        int money = Mathf.Clamp(25 - n * 5, 15, 25);
        GUIMoneyPopup.StartMoney = BonusManager.Instance.Coins;
        GUIMoneyPopup.GiveMoneyCount = money;
        GUIPopupManager.Instance.ShowPopupWithId(PopupId.Money);
        StartCoroutine("HideMoneyRoot");
        BonusManager.Instance.AddCoins(money);
        NotificationManager.GiftClickedTimes++;
        // Clearing IsGiftReady keeps the gift rule in CheckProposal from firing until it is set
        // true again.
        NotificationManager.IsGiftReady = false;
        giftButton.enabled = false;
        giftFader.FadeIn(false);
        NotificationManager.Instance.ScheduleNotification();
    }

    private void UnlockClicked()
    {
        // Raised before the screen switch so it is already true when character select is shown.
        IsUnlockForced = true;
        GUIScreenManager.Instance.ShowScreenWithId(ScreenId.CharSelect);
        GameManager.IsGameStarted = false;
    }

    private void WatchVideo()
    {
        if (HeyzapManager.Instance.IsVideoAvailable)
        {
            HeyzapManager.Instance.ShowVideo();
        }
    }

    /// <summary>
    /// ReadPixels reads from the active render target, so rTex is made active for the read and the
    /// previous target is restored afterwards. The caller owns the returned texture.
    /// </summary>
    public Texture2D GetTexture2d(RenderTexture rTex)
    {
        var tex = new Texture2D(rTex.width, rTex.height);
        var previous = RenderTexture.active;
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        tex.Apply();
        RenderTexture.active = previous;
        return tex;
    }

    private void BonusManager_OnCoinsChanged(int current, int previous)
    {
        // The event arguments are ignored and the balance is read fresh from BonusManager.
        currentCoins.text = BonusManager.Instance.Coins.ToString();
    }

    private void GUIPopupManager_OnPopupClosed(PopupId obj)
    {
        if (obj == PopupId.Money || obj == PopupId.Options)
        {
            // ShowHidePromo still requires this run's promo flag, so closing these popups brings
            // the square back only on promo runs.
            ShowHidePromo(true);
        }
    }



    private void CheckNewJelly()
    {
        LeanTween.cancel(newJellyAvailable.gameObject);
        var cm = CharacterManager.Instance;
        // Uses the same condition as the Unlock rule in CheckProposal: coins cover the character
        // cost and not every character is unlocked.
        var isNewJellyAvailable = BonusManager.Instance.Coins >= cm.CharacterCost && cm.UnlockedIds.Count < cm.GetAllCharacters().Count;
        newJellyAvailable.gameObject.SetActive(isNewJellyAvailable);
        if (isNewJellyAvailable)
        {
            newJellyAvailable.rectTransform.localScale = Vector3.one;
            LeanTween.scale(newJellyAvailable.rectTransform, Vector3.one * 1.1f, .5f).setEase(LeanTweenType.easeInQuad).setLoopPingPong();
        }
    }

    /// <summary>
    /// Stops the tweens on the previews, unlock icon, bounce roots, overlay and playJJ root, so a
    /// new sequence starts from the current transforms.
    /// </summary>
    private void CancelTweens()
    {
        for (int i = 0; i < configs.Count; i++)
        {
            RawImageConfig icp = configs[i];
            LeanTween.cancel(icp.childTrans.gameObject);
        }
        LeanTween.cancel(unlockIcon.gameObject);
        bounceGiftRoot.CancelTween();
        bounceVideoRoot.CancelTween();
        LeanTween.cancel(SharingFade.gameObject);
        LeanTween.cancel(playJJRoot.gameObject);
        
    }

    /// <summary>
    /// The preview tweens start 0.15 s apart, and the flag clears showTime after the last wait.
    /// With 4 previews that is 4*0.15 + 0.15 = 0.75 s.
    /// </summary>
    private IEnumerator ShowWithTimer()
    {
        for (int i = 0; i < endConfigs.Count; i++)
        {
            RawImagesTransformConfig c = endConfigs[i];
            LeanTween.scale(c.config.childTrans, c.scale, showTime);
            LeanTween.move(c.config.childTrans, c.pos, showTime);
            LeanTween.rotate(c.config.childTrans.gameObject, c.rot, showTime);
            yield return new WaitForSeconds(.15f);
            playJJRoot.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(showTime);
        inTransition = false;
    }

    private IEnumerator HideWithTimer()
    {
        // Runs in reverse order with 0.05 s gaps and no wait after index 0. Each tween lasts half
        // of showTime, 0.075 s.
        for (int i = configs.Count-1; i >= 0; i--)
        {
            RawImageConfig ric = configs[i];
            LeanTween.scale(ric.childTrans, Vector3.zero, showTime * .5f);
            LeanTween.move(ric.childTrans, shareButtonRoot.localPosition, showTime * .5f);
            LeanTween.rotate(ric.childTrans.gameObject, Vector3.back * 90f, showTime * .5f);
            if (i != 0)
            {
                yield return new WaitForSeconds(.05f);
            }
        }
        // Runs as soon as the tween for index 0 has been started, without waiting for it to
        // finish.
        screensRoot.gameObject.SetActive(false);
        inTransition = false;
    }

    private void ShowSharingScreens()
    {
        // The root is activated before the coroutine starts so the fly-out tweens are visible.
        screensRoot.gameObject.SetActive(true);
        inTransition = true;
        StartCoroutine("ShowWithTimer");
    }

    private void HideSharingScreens(bool force)
    {
        // Snaps every preview to the collapsed state (at the share button, -90 degrees on z, scale
        // 0), which is where ShowWithTimer starts from.
        if (force)
        {
            for (int i = 0; i < configs.Count; i++)
            {
                RawImageConfig ric = configs[i];
                ric.childTrans.localPosition = shareButtonRoot.localPosition;
                ric.childTrans.localEulerAngles = Vector3.back * 90f;
                ric.childTrans.localScale = Vector3.zero;
            }
            screensRoot.gameObject.SetActive(false);
        }
        else
        {
            inTransition = true;
            StartCoroutine("HideWithTimer");
        }
    }

    private void SetScoresAndMoney()
    {
        topScore.text = Player.Instance.TopScore.ToString();
        currentScore.text = Player.Instance.CurrentScore.ToString();
        currentCoins.text = BonusManager.Instance.Coins.ToString();
    }

    /// <summary>
    /// Takes one texture from SnapshotManager for each picsPreview index, then clears inTransition
    /// so the screen's buttons respond.
    /// </summary>
    private void SnapshotsConfigsStart()
    {
        scoreText.text = Player.Instance.CurrentScore.ToString();
        textures.Clear();
        for (int i = 0; i < picsPreview.Count; i++)
        {
            var rt = SnapshotManager.Instance.GetTexture(i);
            textures.Add(rt);
            picsPreview[i].texture = rt;
        }
        inTransition = false;
    }

    private void ButtonPressed(Button btn)
    {
        // Ignored during a transition, while a preview is already lifted, or while the sharing
        // view is closed.
        if (inTransition ||
            IsSharingPictureSelected
            || !IsSharingDisplayed)
        {
            return;
        }
        // The tapped button is mapped back to its config, which the IsSharingPictureSelected
        // setter then animates.
        SelectedConfig = configs.Find(x => x.btn == btn);
        IsSharingPictureSelected = true;
    }
}
