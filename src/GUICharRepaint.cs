/*
 * Runs the character repaint screen. ForceShow takes the jelly from the character select screen,
 * builds a row of pooled jars with one jar per color except the character's current one, slides
 * the row in and plays a crane sequence that lifts the jelly. The player picks a jar by dragging
 * (the IScrollHelper callbacks) or by tapping it (OnBankaClicked). The scroll content's anchored x
 * is kept at 100 times the world x of moveRoot. Repainting spends RepaintCost coins and stores the
 * new color; cancelling, or the end of a repaint, lowers the jelly and returns to CharSelect. The
 * shared CanSwipe flag blocks input while crane or scroll tweens run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class GUICharRepaint : GUIScreen, IScrollHelper
{
    /// <summary>
    /// Static, so other classes can read it. Set true when a drag starts and cleared only when the
    /// snap tween after the drag ends.
    /// </summary>
    public static bool DragInProgress = false;
	#region Serialize fields

	[SerializeField]
	private Button repaint, cancel;
    [SerializeField]
    private Text currentCoins;
	[SerializeField]
	private Transform dropsRoot;
	[SerializeField]
	private RectTransform contentRect, noMoneyShakeRoot;
	[SerializeField]
	private List<GameObject> hideOnUnlocked;
	[SerializeField]
	private List<GameObject> hideOnLocked;
    [SerializeField]
    private CraneConfig crane;
    [SerializeField]
    private GUIBankaRaycaster bankaCasterLink;
	[SerializeField]
	private AudioSource craneSource;
	[SerializeField]
	private UIElementsFading repaintCancel, repaintButton;
	[SerializeField]
	private BounceAndScaleTween bounceVideoRoot;
	[SerializeField]
	private UIElementsFading offerFader;
	[SerializeField]
	private Button offerButton;
	[SerializeField]
	private Image blockerImage;

	#endregion
	/// <summary>
	/// Created in GenerateColors and destroyed in DestroyColors. Its local x is 10 while the row is
	/// away and 0 while it is shown.
	/// </summary>
	private Transform Root;
	/// <summary>
	/// Child of Root that carries the jars and raycasters. Its local x is the scroll offset in
	/// world units.
	/// </summary>
	private Transform moveRoot;
	/// <summary>
	/// Index into the parallel lists colors, materials and bankas, which GenerateColors fills in
	/// the same order.
	/// </summary>
	private int selectedIndex;
	/// <summary>
	/// Checked by the button listeners, jar clicks and OnScrollDrag. Cleared while tweens run and
	/// set again in their completion callbacks.
	/// </summary>
	private bool CanSwipe;
	private ParticleSystem[] repaintDrops;
	private List<BankaPoolHelper> bankas = new List<BankaPoolHelper>();
	private List<ColorType> colors = new List<ColorType>();
	private List<Material> materials = new List<Material>();
	private List<GUIBankaRaycaster> bankaCasters = new List<GUIBankaRaycaster>();
	/// <summary>
	/// UI pixels per jar in the scroll content. It equals offset times the 100 px per world unit
	/// used when syncing, so one jar is 3 units, or 300 px.
	/// </summary>
	private int sizePerUnit = 300;
	private float offset = 3;

	#region Properies

	/// <summary>
	/// Only acts when the value changes, and shows the two object lists in opposite states. Its
	/// backing field starts false, so a first assignment of false changes nothing.
	/// </summary>
	private bool IsCurrentUnLocked
	{
		get
		{
			return isCurrentUnLocked;
		}
		set
		{
			if (isCurrentUnLocked != value)
			{
				isCurrentUnLocked = value;
				for (int i = 0; i < hideOnUnlocked.Count; i++)
				{
					hideOnUnlocked[i].SetActive(!isCurrentUnLocked);
				}
				for (int i = 0; i < hideOnLocked.Count; i++)
				{
					hideOnLocked[i].SetActive(isCurrentUnLocked);
				}
			}
		}
	}

	private Vector3 MainPos
	{
		get
		{
			// World point (0, 1, 3.8) where the selected jar rests. GenerateColors places jars
			// relative to it, and OnScrollDrag picks the jar nearest to it.
			return Vector3.up + Vector3.forward * 3.8f;
		}
	}

	private CharId SelectedChar { get; set; }

	private Material DefaultMaterial { get; set; }

	private ParticleSystem[] RepaintDrops
	{
		get
		{
			// Cached on first use. The `true` argument includes inactive children, so this also
			// works while dropsRoot is disabled.
			if (repaintDrops == null)
			{
				repaintDrops = dropsRoot.GetComponentsInChildren<ParticleSystem>(true);
			}
			return repaintDrops;
		}
	}

	/// <summary>
	/// Write-only: true plays every drop system and false stops them, without clearing particles
	/// already emitted.
	/// </summary>
	private bool IsDropsActive
	{
		set
		{
			if (value)
			{
				for (int i = 0; i < RepaintDrops.Length; i++)
				{
					RepaintDrops[i].Play();
				}
			}
			else
			{
				for (int i = 0; i < RepaintDrops.Length; i++)
				{
					RepaintDrops[i].Stop();
				}
			}
		}
	}

	#endregion

	#region Unity callbacks

	private void Awake()
	{
		// Keeps the crane's untinted material so CatchJelly and DropJelly can restore it after
		// RepaintChar tints the crane.
		DefaultMaterial = crane.pipkas [0].sharedMaterial;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		BonusManager.OnCoinsChanged += BonusManager_OnCoinsChanged;
        GUIBankaRaycaster.OnBankaClicked += GUIBankaRaycaster_OnBankaClicked;
        HeyzapManager.OnVideoShowed += HeyzapManager_OnVideoShowed;
        // Each listener is ignored while CanSwipe is false, so clicks during crane or scroll
        // animations do nothing. OnDisable removes all listeners, so enabling again does not stack
        // duplicates.
        cancel.onClick.AddListener(()=>
        {
            if (CanSwipe)
            {
                MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
                CancelButton();
            }
        });
        repaint.onClick.AddListener(()=>
        {
            if (CanSwipe)
            {
                MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
                TryToRepaint();
            }
        });
		offerButton.onClick.AddListener(()=>
        {
            if (CanSwipe)
            {
                MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
                WatchVideo();
            }
        });
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		BonusManager.OnCoinsChanged -= BonusManager_OnCoinsChanged;
        GUIBankaRaycaster.OnBankaClicked -= GUIBankaRaycaster_OnBankaClicked;
        HeyzapManager.OnVideoShowed -= HeyzapManager_OnVideoShowed;
        cancel.onClick.RemoveAllListeners();
        repaint.onClick.RemoveAllListeners();
		offerButton.onClick.RemoveAllListeners();
    }

    #endregion



    /// <summary>
    /// Hides the shake root for 1.5 s while the money popup shows. It is started by name, so it can
    /// be stopped by the same string.
    /// </summary>
    IEnumerator HideMoneyRoot()
    {
        noMoneyShakeRoot.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        noMoneyShakeRoot.gameObject.SetActive(true);
    }

	/// <summary>
	/// When the flag is true, the popup's start value is set before AddCoins, so the popup counts
	/// up from the old balance. In every case the offer is hidden, and the repaint button is
	/// refreshed with "can't afford" set if coins are still below the cost.
	/// </summary>
	void HeyzapManager_OnVideoShowed (bool obj)
	{
		EnableOfferButton(false, false);
		if(obj)
		{
			GUIMoneyPopup.StartMoney = MonoBehaviourSingleton<BonusManager>.Instance.Coins;
			GUIMoneyPopup.GiveMoneyCount = HeyzapManager.COINS_FOR_VIDEO;
			MonoBehaviourSingleton<GUIPopupManager>.Instance.ShowPopupWithId(PopupId.Money);
            StartCoroutine("HideMoneyRoot");
            MonoBehaviourSingleton<BonusManager>.Instance.AddCoins(HeyzapManager.COINS_FOR_VIDEO);
		}
        repaintButton.FadeOut(false, MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<RepaintManager>.Instance.RepaintCost);
	}

	private void WatchVideo()
	{
		if(MonoBehaviourSingleton<HeyzapManager>.Instance.IsVideoAvailable)
		{
			MonoBehaviourSingleton<HeyzapManager>.Instance.ShowVideo();
		}
	}

	/// <summary>
	/// Turns the video offer and its blocker image on or off together. Enabling restarts the bounce
	/// tween from scratch and pairs with offerFader.FadeOut; disabling stops the bounce and pairs
	/// with FadeIn.
	/// </summary>
	private void EnableOfferButton(bool enable, bool immediately)
	{
		blockerImage.enabled = enable;
		offerButton.enabled = enable;
		if(enable)
		{
			bounceVideoRoot.CancelTween();
			bounceVideoRoot.StartTween(true);
			offerFader.FadeOut(immediately, false);
		}
		else
		{
			bounceVideoRoot.CancelTween();
			offerFader.FadeIn(immediately);
		}
	}

    /// <summary>
    /// The jar row slides away while DropJelly runs at the same time. The switch to CharSelect
    /// waits for DropJelly's callback, after the jelly is released.
    /// </summary>
    private void CancelButton()
    {
        MoveMainRoot(false, ()=> 
        {
        });
        DropJelly(()=> 
        {
            MonoBehaviourSingleton<GUIScreenManager>.Instance.ForceShowScreen(ScreenId.CharSelect);
        });
    }

    /// <summary>
    /// Taps on the jar that is already selected, or taps while input is locked, are ignored.
    /// Otherwise the row scrolls over 0.5 s and input opens again in the callback.
    /// </summary>
    private void GUIBankaRaycaster_OnBankaClicked(ColorType obj)
    {
        if(CanSwipe)
        {
            if(colors[selectedIndex] != obj)
            {
                ScrollToColor(obj, ()=> 
                {
                    CanSwipe = true;
                    ShowRepaintButton();
                }, 0.5f);
            }
        }
    }

    /// <summary>
    /// Sets selectedIndex to the first matching color; if none matches, the index is left as it
    /// was. The UI content jumps at once while moveRoot eases. For example, index 2 gives anchored
    /// x -600 and world x -6. Callers must set CanSwipe back to true themselves, because only the
    /// action runs at completion.
    /// </summary>
    private void ScrollToColor(ColorType id, Action action, float time = 0.2f)
    {
        CanSwipe = false;
        for (int i = 0; i < colors.Count; i++)
        {
            if(colors[i]==id)
            {
                selectedIndex = i;
                break;
            }
        }

        contentRect.anchoredPosition = new Vector2(-offset * selectedIndex*100, 0);

        LeanTween.move(moveRoot.gameObject, new Vector3(-offset * selectedIndex, 0, 0), time)
            .setOnComplete(()=>
            {
                MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSources, "jellySelect", Vector3.zero, false);
                if(action != null)
                    action();
            })
            .setEase(LeanTweenType.easeOutBack);
    }

    private void BonusManager_OnCoinsChanged(int current, int previous)
    {
        // Reads the balance from BonusManager instead of using the event arguments.
        currentCoins.text = MonoBehaviourSingleton<BonusManager>.Instance.Coins.ToString();
    }

    private void PunchNoMoneyRoot()
    {
        // Cancels any running punch and resets the scale first, so repeated taps don't start from
        // a scale left mid-punch.
        LeanTween.cancel(noMoneyShakeRoot.gameObject);
        noMoneyShakeRoot.localScale = Vector3.one;
        LeanTween.scale(noMoneyShakeRoot, Vector3.one * 0.5f, 0.3f).setEase(LeanTweenType.punch);
    }

    private void ShowRepaintButton()
    {
    }

    /// <summary>
    /// Root starts at x = 10 and MoveMainRoot(true) then slides it to 0. The color that is already
    /// active is skipped, so j counts only the jars placed. For example, with 5 colors and the
    /// current one second, 4 jars sit at 0, 3, 6 and 9 past MainPos. The local `colors` hides the
    /// field, which is why the field is written as this.colors.
    /// </summary>
    private void GenerateColors()
    {
        Root = new GameObject().transform;
        Root.localPosition = Vector3.right * 10;
        moveRoot = new GameObject().transform;
        moveRoot.parent = Root;
        moveRoot.localPosition = Vector3.zero;
        var banka = MonoBehaviourSingleton<RepaintManager>.Instance.BankaLink;
        var colors = MonoBehaviourSingleton<RepaintManager>.Instance.GetAllColor();
        this.selectedIndex = 0;
        int j = 0;
        ColorType activeColor = MonoBehaviourSingleton<RepaintManager>.Instance.GetColorTypeForCharId (SelectedChar);
        for (int i = 0; i < colors.Count; i++)
        {
            var color = colors[i];
            if(activeColor == color.type)
            {
                continue;
            }
            var b = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(banka.name, banka) as BankaPoolHelper;
            b.CachedTransform.position = Root.localPosition + Vector3.right * offset * j + MainPos;
            // Renderer.sharedMaterials returns an array copy, so the edited array must be assigned
            // back for the first slot's new material to apply.
            var mats = b.Render.sharedMaterials;
            mats[0] = color.mat;
            b.Render.sharedMaterials = mats;
            this.colors.Add(color.type);
            materials.Add(color.mat);
            bankas.Add(b);
            b.CachedTransform.parent = moveRoot;
            SetBoxStats(color.type, b.CachedTransform.position);
            j++;
        }
        // Content width is 300 × (jars − 1). For example, 4 jars give 900 px, so the scroll range
        // ends exactly at the last jar.
        contentRect.sizeDelta = new Vector2((sizePerUnit * (bankas.Count-1)), 0);
        MoveMainRoot(true);
    }

    /// <summary>
    /// Puts a pooled click target at the jar's x and z, with y forced to 3. It is parented to
    /// moveRoot so it scrolls with the jar, and ConnectedColor is the value OnBankaClicked reports.
    /// </summary>
    private void SetBoxStats(ColorType id, Vector3 pos)
    {
        pos.y = 3;
        var caster = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(bankaCasterLink.name, bankaCasterLink) as GUIBankaRaycaster;
        caster.CachedTransform.position = pos;
        caster.CachedTransform.parent = moveRoot;
        caster.ConnectedColor = id;
        bankaCasters.Add(caster);
    }

    /// <summary>
    /// Returns casters and jars to their pools before destroying the roots they were parented
    /// under. It then clears all four lists, so the next GenerateColors starts again at index 0.
    /// </summary>
    private void DestroyColors()
    {
        var pool = MonoBehaviourSingleton<PoolManager>.Instance;
        string bankaName = MonoBehaviourSingleton<RepaintManager>.Instance.BankaLink.name;
        for (int i = 0; i < bankaCasters.Count; i++)
        {
            var caster = bankaCasters[i];
            MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(bankaCasterLink.name, caster);
        }
        for (int i = bankas.Count-1; i >= 0; i--)
        {
            pool.MoveObjectToPool(bankaName, bankas[i]);
        }
        if (moveRoot != null)
        {
            Destroy(moveRoot.gameObject);
        }
        if (Root != null)
        {
            Destroy(Root.gameObject);
        }
        bankaCasters.Clear();
        bankas.Clear();
        colors.Clear();
        materials.Clear();
    }


    private void TryToRepaint()
    {
        // Compares against the character's stored color. When the player can't afford the repaint,
        // it punches the coin display and offers a video only if one is available.
        if (MonoBehaviourSingleton<RepaintManager>.Instance.GetColorTypeForCharId (SelectedChar) == colors[selectedIndex])
        {
            Debug.Log("Color owned");
        }
        else
        {
            if (MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<RepaintManager>.Instance.RepaintCost)
            {
                PunchNoMoneyRoot();
				if(MonoBehaviourSingleton<HeyzapManager>.Instance.IsVideoAvailable)
				{
					EnableOfferButton(true, false);
				}
            }
            else
            {
                RepaintChar();
            }
        }
    }


    /// <summary>
    /// Stops the tweens on the crane body and every tentacle part, including the looping hover
    /// started in CatchJelly, so a new sequence doesn't fight an old one.
    /// </summary>
    private void CancelTweens()
    {
        LeanTween.cancel(crane.crane.gameObject);
        for (int i = 0; i < crane.parts.Count; i++)
        {
            LeanTween.cancel(crane.parts[i].gameObject);
        }
    }

    /// <summary>
    /// A chain of three tweens with the EventSystem disabled throughout. First the crane spins and
    /// moves to z 3.8; there the color is saved, logged and paid for. Next it drops to y 1.4; there
    /// the crane and the character renderer get the new material. Last it rises to y 6 over 1 s and
    /// calls CancelButton, and DropJelly inside it turns input back on.
    /// </summary>
    private void RepaintChar()
    {
        CancelTweens();
        CanSwipe = false;
        MonoBehaviourSingleton<GUIScreenManager>.Instance.CurrentEventSystem.enabled = false;
        repaintCancel.FadeOut(true, false);
        repaint.enabled = true;
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(craneSource, "jellyRepaint1", Vector3.zero, false);

        repaintButton.FadeIn(false);
		AnimationCurve tweenEase = MonoBehaviourSingleton<CurvesManager>.Instance.GetCurveById ("lolEasy");
        ShowDrops (false);
        var timer = 0.5f;
        LeanTween.rotateLocal(crane.crane.gameObject, Vector3.up * 360, 0.5f);
        LeanTween.moveZ(crane.crane.gameObject, 3.8f, timer).setOnComplete(()=> 
        {
            ClearParticles();
            // The event name is built from the ColorType's ToString.
            MonoBehaviourSingleton<GameAnalyticsManager>.Instance.LogEvent("New_color_" + colors[selectedIndex], 1f);
            MonoBehaviourSingleton<RepaintManager>.Instance.SetColorForCharId(SelectedChar, colors[selectedIndex]);
            MonoBehaviourSingleton<Character>.Instance.FXHelper.PlayRepaintSplash(Vector3.up * 2.5f + Vector3.forward * 3.8f);
            // Pays by adding a negative amount, which also raises OnCoinsChanged and refreshes the
            // label.
            MonoBehaviourSingleton<BonusManager>.Instance.AddCoins(-MonoBehaviourSingleton<RepaintManager>.Instance.RepaintCost);
            LeanTween.moveY(crane.crane.gameObject, 1.4f, timer).setOnComplete(()=> 
            {
                var material = MonoBehaviourSingleton<RepaintManager>.Instance.GetMaterialForColorType(colors[selectedIndex]);
                for (int i = 0; i < crane.pipkas.Count; i++)
                {
                    crane.pipkas[i].sharedMaterial = material;
                }

                var character = (MonoBehaviourSingleton<GUIScreenManager>.Instance.GetScreenById(ScreenId.CharSelect) as GUICharacterSelectScreen).GetSelectedCharRenderer().CachedRenderer;
                character.sharedMaterial = materials[selectedIndex];
                ShowDrops(true);
                LeanTween.moveY(crane.crane.gameObject, 6, 1).setOnComplete(()=> 
                {
                    CancelButton();
                }).setEase(tweenEase);
            }).setEase(tweenEase);
        }).setEase(tweenEase);
    }

    /// <summary>
    /// clearAndStop overrides enable: it turns off the root and stops and clears each system.
    /// Otherwise the root is made active and the drops play or stop.
    /// </summary>
    void ShowDrops(bool enable, bool clearAndStop = false)
    {
        if(clearAndStop)
        {
            dropsRoot.gameObject.SetActive(false);
            for (int i = 0; i < RepaintDrops.Length; i++)
            {
                RepaintDrops[i].Stop();
                RepaintDrops[i].Clear();
            }
        }
        else
        {
            dropsRoot.gameObject.SetActive(true);
            IsDropsActive = enable;
        }
    }

    void ClearParticles()
    {
        for (int i = 0; i < RepaintDrops.Length; i++)
        {
            RepaintDrops[i].Clear();
        }
    }

    /// <summary>
    /// Part i is turned i × 120° around Y, so three parts sit at 0, 120 and 240. Opened tilts X to
    /// 30 and closed to −8; for example, TentacleClosed(2) is (−8, 240, 0).
    /// </summary>
    Vector3 TentacleOpened(int index)
    {
        return Vector3.up * index * 120 + Vector3.right * 30;
    }
    Vector3 TentacleClosed(int index)
    {
        return Vector3.up * index * 120 + Vector3.left * 8;
    }

    /// <summary>
    /// A drag of 5 damps every reference point of the jelly while it hangs from the crane; 0
    /// restores free motion.
    /// </summary>
    void SetDrag(bool on, JellyMesh jelly)
    {
        for (int i = 0; i < jelly.ReferencePoints.Count; i++)
        {
            var point = jelly.ReferencePoints[i];
            point.Body3D.drag = on ? 5 : 0;
        }
    }

    bool isCurrentUnLocked;
    /// <summary>
    /// Set in ForceShow from the character select screen. savedParent is where DropJelly puts the
    /// jelly's points back.
    /// </summary>
    JellyMesh jelly;
    Transform savedParent;
    /// <summary>
    /// Going back also returns moveRoot to scroll 0. After the row slides in, if the selected jar's
    /// color equals CurrentCharColor, it scrolls one jar further. Both roots' tweens are cancelled
    /// first, so a reverse move replaces a forward one.
    /// </summary>
    private void MoveMainRoot(bool forward, Action action = null)
    {
        LeanTween.cancel(Root.gameObject);
        LeanTween.cancel(moveRoot.gameObject);
        if(!forward)
            LeanTween.moveLocal(moveRoot.gameObject, Vector3.zero, 0.3f);
        LeanTween.moveLocal(Root.gameObject, forward ? Vector3.zero : Vector3.right*10, 0.3f).setOnComplete(()=> 
        {
            if(action !=null)
            {
                action();
            }

			if(forward && colors [selectedIndex] == MonoBehaviourSingleton<RepaintManager>.Instance.CurrentCharColor)
			{
				ScrollToColor(colors[selectedIndex+1], null, 0.2f);
			}
        });
    }

    /// <summary>
    /// Turns off camera updates and the EventSystem and hides both button groups. Camera updates
    /// come back only at the end of DropJelly.
    /// </summary>
    private void LockControls()
    {
        CanSwipe = false;
        MonoBehaviourSingleton<CameraManager>.Instance.CameraUpdating = false;
        MonoBehaviourSingleton<GUIScreenManager>.Instance.CurrentEventSystem.enabled = false;
        repaintCancel.FadeIn(false);
        repaintButton.FadeIn(false);
    }

    /// <summary>
    /// Resets the crane to y 14, turned 120°, with its default material, then opens the tentacles
    /// and lowers it to y 3.1 over 1 s. When the tentacles close, the jelly is parented to the
    /// crane, made kinematic and damped. After lifting to 6.5 the screen checks coins, offers a
    /// video if the player is short, opens input and starts a hover loop between 6.5 and 6.4.
    /// </summary>
    void CatchJelly()
    {
        crane.crane.eulerAngles = Vector3.up*120;
        crane.crane.position = Vector3.up * 14;
        crane.crane.gameObject.SetActive(true);
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(craneSource, "jellyRepaint2", Vector3.zero, false);
        for (int i = 0; i < crane.pipkas.Count; i++)
        {
            crane.pipkas[i].sharedMaterial = DefaultMaterial;
        }

        LockControls();
        repaint.enabled = false;
        cancel.enabled = false;
        AnimationCurve tweenEase = MonoBehaviourSingleton<CurvesManager>.Instance.GetCurveById("lolGrab");
        var timer = 0.5f;
        CancelTweens();
		for (int i = 0; i < crane.parts.Count; i++)
		{
			LeanTween.rotateLocal(crane.parts[i].gameObject, TentacleOpened(i), 0.15f);
		}
		LeanTween.moveY(crane.crane.gameObject, 3.1f, 1).setOnComplete(()=> 
        {
		    // Parts 1 and up close without a callback. Part 0 carries the continuation, and all of
		    // them take 0.15 s, so they finish together.
		    for (int i = 1; i < crane.parts.Count; i++)
		    {
		        LeanTween.rotateLocal(crane.parts[i].gameObject, TentacleClosed(i), 0.15f);
		    }
		    LeanTween.rotateLocal(crane.parts[0].gameObject, TentacleClosed(0), 0.15f).setOnComplete(()=> 
		    {
		        jelly.PointParent.parent = crane.crane;
		        jelly.CentralPoint.Body3D.isKinematic = true;
		        SetDrag(true, jelly);
		        ShowDrops(true);

                LeanTween.moveY(crane.crane.gameObject, 6.5f, timer).setOnComplete(()=> 
                {
                    if (MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<RepaintManager>.Instance.RepaintCost)
                    {
					    if(MonoBehaviourSingleton<HeyzapManager>.Instance.IsVideoAvailable)
					    {
						    EnableOfferButton(true, false);
					    }
                    }
                    repaintButton.FadeOut(false, MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<RepaintManager>.Instance.RepaintCost);
                    CanSwipe = true;
                    MonoBehaviourSingleton<GUIScreenManager>.Instance.CurrentEventSystem.enabled = true;
                    cancel.enabled = true;
                    repaint.enabled = true;
                    LeanTween.moveY(crane.crane.gameObject, 6.4f, 1.3f)
                        .setLoopPingPong()
                        .setEase(LeanTweenType.easeInOutSine);
                }).setEase(LeanTweenType.easeOutCubic);
            });
        }).setEase(tweenEase);
    }

    /// <summary>
    /// Sends the second screen transition item back to its start, turns the crane back to 120° and
    /// brings it to z 0, then opens the tentacles. On release the jelly goes back to savedParent
    /// and regains physics. Input and the action run right away, while the crane rises to 14 after
    /// a 0.1 s delay and is then hidden, and camera updates resume.
    /// </summary>
    void DropJelly(Action action)
    {
        CancelTweens();
		LockControls();
		EnableOfferButton(false, false);
		ScreenItemTransition t = transitions [1];
		LeanTween.move(t.transform, t.startPosition, t.time);
		var timer = 0.5f;
		AnimationCurve tweenEase = MonoBehaviourSingleton<CurvesManager>.Instance.GetCurveById("lolEasy");

		LeanTween.rotateLocal(crane.crane.gameObject, Vector3.up * 120, 0.5f);
		LeanTween.moveZ(crane.crane.gameObject, 0, timer)
			.setOnComplete(()=>
				{
					MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(craneSource, "repaintCancel", Vector3.zero, false);
					for (int i = 1; i < crane.parts.Count; i++)
					{
						LeanTween.rotateLocal(crane.parts[i].gameObject, TentacleOpened(i), 0.15f);
					}
					LeanTween.rotateLocal(crane.parts[0].gameObject, TentacleOpened(0), 0.15f).setOnComplete(()=>
						{
							jelly.PointParent.parent = savedParent;
							jelly.CentralPoint.Body3D.isKinematic = false;
							SetDrag(false, jelly);
							var landFx = MonoBehaviourSingleton<Character>.Instance.FXHelper.PlayMenuLandFx(Vector3.up * 2.95f);
							landFx.CachedTransform.parent = jelly.PointParent;
							// Waits 0.3 s so the land effect is visible before the drops are
							// cleared and the jelly is set to y 3.43.
							LeanTween.delayedCall(0.3f, ()=>
								{
									ShowDrops(false, true);
									jelly.SetPosition(Vector3.up * 3.43f, true);
								});
							CanSwipe = true;
							MonoBehaviourSingleton<GUIScreenManager>.Instance.CurrentEventSystem.enabled = true;
							repaintCancel.FadeOut(false, false);
							repaint.enabled = false;
							action();

							LeanTween.moveY(crane.crane.gameObject, 14, 0.5f)
								.setOnComplete(()=> 
									{
										for (int i = 0; i < crane.pipkas.Count; i++)
										{
											crane.pipkas[i].sharedMaterial = DefaultMaterial;
										}
										crane.crane.gameObject.SetActive(false);
										MonoBehaviourSingleton<CameraManager>.Instance.CameraUpdating = true;
									})
								.setEase(LeanTweenType.easeInBack).delay = 0.1f;
						});
				})
			.setEase(tweenEase);
    }

    #region IGUIScreenAPI

    public override void ForceShow(bool immediately = false, System.Action action = null)
    {
        // The jelly and its parent are captured before any tween moves them. The selected
        // character id must be read before GenerateColors, which skips that character's current
        // color.
        jelly = (MonoBehaviourSingleton<GUIScreenManager>.Instance.GetScreenById(ScreenId.CharSelect) as GUICharacterSelectScreen).GetSelectedCharRenderer();
        savedParent = jelly.PointParent.parent;
        CancelTweens();
        ShowDrops(false, true);
        repaintCancel.FadeIn(true);
        repaintButton.FadeIn(true);
		EnableOfferButton(false, true);
        base.ForceShow(immediately, action);
        SelectedChar = (MonoBehaviourSingleton<GUIScreenManager>.Instance.GetScreenById(ScreenId.CharSelect) as GUICharacterSelectScreen).GetSelectedCharId();
        currentCoins.text = MonoBehaviourSingleton<BonusManager>.Instance.Coins.ToString();
        // Scroll x is reset to 0 to match selectedIndex 0, which GenerateColors sets.
        var pos = contentRect.anchoredPosition;
        pos.x = 0;
        contentRect.anchoredPosition = pos;
        GenerateColors();
        CatchJelly();
    }

    /// <summary>
    /// DestroyColors returns the pooled jars and casters and clears the lists for the next show.
    /// </summary>
    public override void ForceHide(bool immediately = false, Action action = null)
    {
        base.ForceHide(immediately, action);
        repaintCancel.FadeIn(false);
        repaintButton.FadeIn(false);
        repaint.enabled = true;
        DestroyColors();
    }


    #endregion



    #region IScrollHelper implementation

    /// <summary>
    /// Maps UI pixels to world units (÷100) and then picks the jar nearest MainPos within 10 units.
    /// For example, anchored x −450 puts moveRoot at −4.5, jars 1 and 2 are both 1.5 away, and
    /// strict &lt; keeps index 1. If no jar is within 10, index 0 is chosen. A sound plays only
    /// when the index changes.
    /// </summary>
    public void OnScrollDrag()
    {
        if (!CanSwipe)
            return;
        var x = contentRect.anchoredPosition.x / 100;
        if (moveRoot != null)
        {
            moveRoot.localPosition = new Vector3(x, 0, 0);
        }
        float shortDistance = 10;
        int newIndex = 0;
        int oldIndex = selectedIndex;
        for (int i = 0; i < bankas.Count; i++)
        {
            var pos = bankas[i].CachedTransform;
            float distance = Vector3.Distance(pos.position, MainPos);
            if (distance < shortDistance)
            {
                shortDistance = distance;
                newIndex = i;
            }
        }

        selectedIndex = newIndex;
        if(selectedIndex != oldIndex)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSources, "jellySelect", Vector3.zero, false);
        }
    }

    /// <summary>
    /// Snaps the UI and moveRoot to the chosen jar over 0.2 s with input locked. If moveRoot is
    /// null, CanSwipe stays false and DragInProgress stays true.
    /// </summary>
    public void OnScrollEndDrag()
    {
        ShowRepaintButton();
        CanSwipe = false;
        if (moveRoot != null)
        {
            contentRect.anchoredPosition = new Vector2(-offset * selectedIndex * 100, 0);
            LeanTween.moveLocal(moveRoot.gameObject, new Vector3(-offset * selectedIndex, 0, 0), 0.2f)
                .setOnComplete(()=> 
                    {
                        CanSwipe = true;
                        DragInProgress = false;
                    });
        }
    }

    /// <summary>
    /// Cancels any snap or ScrollToColor tween on moveRoot so the finger takes over, and sets
    /// CanSwipe so OnScrollDrag follows the drag.
    /// </summary>
    public void OnScrollStartDrag()
    {
        DragInProgress = true;
        CanSwipe = true;
        LeanTween.cancel(moveRoot.gameObject);
    }

    #endregion
}
