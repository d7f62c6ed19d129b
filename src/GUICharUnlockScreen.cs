/*
 * Runs a character-crafting screen. On show it resets the machine, lowers a crane holding a jelly
 * blank (zagotovka) and spins it. Buttons let the player cancel, pay coins, watch a rewarded video
 * or claim a social-link character. TryToBuyCharacter checks coins and ownership, then starts a
 * chained LeanTween timeline: it drops the blank, closes and spins the machine halves, makes the
 * new character through the character-select screen and returns to that screen. isUnlockInProgress
 * and the static IsCharBought lock buttons and repeat crafts between ForceShow and ForceHide, and
 * coin, video and promo events are subscribed in OnEnable and released in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUICharUnlockScreen : GUIScreen
{
	[SerializeField]
	private Vector3 pipeSpawnPos;

	[SerializeField]
	private Vector3 pipeFinalPos;

	[SerializeField]
	private RectTransform noMonkeyShakeRoot;

	[SerializeField]
	private CraneConfig crane;

	[SerializeField]
	private JellyMesh zagotovkaLink;

	[SerializeField]
	private Transform craftLight;

	[SerializeField]
	private CrafterMachine machine;

	[SerializeField]
	private AudioSource craftSource;

	[SerializeField]
	private AudioSource craneSource;

	[SerializeField]
	private AudioSource loopedRotating;

	[SerializeField]
	private Button unlock;

	[SerializeField]
	private Button cancel;

	[SerializeField]
	private Text currentCoins;

	[SerializeField]
	private Transform firstLaunchRoot;

	[SerializeField]
	private UIElementsFading unlockFader;

	[SerializeField]
	private UIElementsFading offerFader;

	[SerializeField]
	private BounceAndScaleTween bounceVideoRoot;

	[SerializeField]
	private Button offerButton;

	[SerializeField]
	private Button btnFacebook;

	[SerializeField]
	private Button btnTwitter;

	[SerializeField]
	private Text jellysCount;

	[SerializeField]
	private RectTransform unlockRoot;

	[SerializeField]
	private RectTransform comingSoonRoot;

	/// <summary>
	/// Set when a craft starts. Every button listener ignores clicks while it is true, and only
	/// ForceShow and ForceHide clear it.
	/// </summary>
	private bool isUnlockInProgress;

	/// <summary>
	/// CharId.None means a normal coin purchase. The social buttons set it to their character, so
	/// TryToBuyCharacter skips the ownership and price guards and CreateNewChar receives that id.
	/// </summary>
	private CharId forceCharCreate = CharId.None;

	/// <summary>
	/// Blank instance made from zagotovkaLink in ShowCraneWithColba. RemoveZagotovka destroys it
	/// when the crane leaves or after the craft drops it.
	/// </summary>
	private JellyMesh zagotovka;

	/// <summary>
	/// Static and public; set when a craft begins and cleared in each ForceShow. After the first
	/// launch it allows at most one coin craft per showing.
	/// </summary>
	public static bool IsCharBought { get; set; }

	/// <summary>
	/// Captured in Awake from the first crane pipka and reapplied to every pipka when the crane is
	/// shown or hidden.
	/// </summary>
	private Material DefaultMaterial { get; set; }

	/// <summary>
	/// Counts distinct unlocked ids other than the Facebook and Twitter characters and compares
	/// them with the total character count minus two. For example, 12 characters with 10 such ids
	/// unlocked gives 10 &lt;= 10, so the result is true.
	/// </summary>
	private bool IsAllCharsBought
	{
		get
		{
			List<CharId> boughtIds = new List<CharId>();
			List<CharId> unlockedIds = MonoBehaviourSingleton<CharacterManager>.Instance.UnlockedIds;
			for (int i = 0; i < unlockedIds.Count; i++)
			{
				CharId id = unlockedIds[i];
				if (!boughtIds.Contains(id) && id != CharacterManager.FacebookChar && id != CharacterManager.TwitterChar)
				{
					boughtIds.Add(id);
				}
			}
			return MonoBehaviourSingleton<CharacterManager>.Instance.GetAllCharacters().Count - 2 <= boughtIds.Count;
		}
	}

	private void Awake()
	{
		// Awake runs before any show, so the material is recorded before ShowCraneWithColba or
		// HideCraneWithColba assign pipka materials.
		DefaultMaterial = crane.pipkas[0].sharedMaterial;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		BonusManager.OnCoinsChanged += BonusManager_OnCoinsChanged;
		HeyzapManager.OnVideoShowed += HeyzapManager_OnVideoShowed;
		KetchappPromo.OnShowPromo += KetchappPromo_OnShowPromo;
		// Each listener added here is removed with RemoveAllListeners in OnDisable, so re-enabling
		// the screen does not stack duplicate handlers.
		cancel.onClick.AddListener(delegate
		{
			if (!isUnlockInProgress)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				HideCraneWithColba(LeanTweenType.easeInBack, 0.5f);
				MonoBehaviourSingleton<GUIScreenManager>.Instance.ForceShowScreen(ScreenId.CharSelect);
			}
		});
		unlock.onClick.AddListener(delegate
		{
			if (!isUnlockInProgress)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				TryToBuyCharacter();
			}
		});
		offerButton.onClick.AddListener(delegate
		{
			if (!isUnlockInProgress)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				WatchVideo();
			}
		});
		btnFacebook.onClick.AddListener(delegate
		{
			if (!isUnlockInProgress)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				// Hides its own button and the video offer and opens the page. TryToBuyCharacter
				// then crafts regardless of coins or ownership because forceCharCreate is no
				// longer None.
				forceCharCreate = CharacterManager.FacebookChar;
				btnFacebook.gameObject.SetActive(false);
				EnableOfferButton(false, false);
				MonoBehaviourSingleton<IdsManager>.Instance.OpenFacebookPage();
				TryToBuyCharacter();
			}
		});
		btnTwitter.onClick.AddListener(delegate
		{
			if (!isUnlockInProgress)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				forceCharCreate = CharacterManager.TwitterChar;
				btnTwitter.gameObject.SetActive(false);
				EnableOfferButton(false, false);
				MonoBehaviourSingleton<IdsManager>.Instance.OpenInstagramPage();
				TryToBuyCharacter();
			}
		});
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		BonusManager.OnCoinsChanged -= BonusManager_OnCoinsChanged;
		HeyzapManager.OnVideoShowed -= HeyzapManager_OnVideoShowed;
		KetchappPromo.OnShowPromo -= KetchappPromo_OnShowPromo;
		cancel.onClick.RemoveAllListeners();
		unlock.onClick.RemoveAllListeners();
		offerButton.onClick.RemoveAllListeners();
		btnFacebook.onClick.RemoveAllListeners();
		btnTwitter.onClick.RemoveAllListeners();
	}

	/// <summary>
	/// When the promo reports false while the loading popup is still up, the popup is dismissed at
	/// once instead of waiting for the 3-second call in ShowAndHideLoadingPopup.
	/// </summary>
	private void KetchappPromo_OnShowPromo(bool obj)
	{
		if (!obj && MonoBehaviourSingleton<GUIPopupManager>.Instance.IsLoadingEnabled)
		{
			MonoBehaviourSingleton<GUIPopupManager>.Instance.ShowLoadingPopup(false, true);
		}
	}

	/// <summary>
	/// Euler angles for tentacle i: each tentacle is turned a further 120 degrees around Y. Opened
	/// tilts +10 on X and closed tilts -10, so index 2 gives (10, 240, 0) opened and (-10, 240, 0)
	/// closed.
	/// </summary>
	private Vector3 TentacleOpened(int index)
	{
		return Vector3.up * index * 120f + Vector3.right * 10f;
	}

	private Vector3 TentacleClosed(int index)
	{
		return Vector3.up * index * 120f + Vector3.left * 10f;
	}

	/// <summary>
	/// Started by name from HeyzapManager_OnVideoShowed; hides the shake root for 1.5 s while the
	/// money popup plays.
	/// </summary>
	private IEnumerator HideMoneyRoot()
	{
		noMonkeyShakeRoot.gameObject.SetActive(false);
		yield return new WaitForSeconds(1.5f);
		noMonkeyShakeRoot.gameObject.SetActive(true);
	}

	private void HeyzapManager_OnVideoShowed(bool obj)
	{
		EnableOfferButton(false, false);
		if (obj)
		{
			// StartMoney is read before AddCoins, so the popup starts from the old total and adds
			// COINS_FOR_VIDEO on top.
			GUIMoneyPopup.StartMoney = MonoBehaviourSingleton<BonusManager>.Instance.Coins;
			GUIMoneyPopup.GiveMoneyCount = HeyzapManager.COINS_FOR_VIDEO;
			MonoBehaviourSingleton<GUIPopupManager>.Instance.ShowPopupWithId(PopupId.Money);
			StartCoroutine("HideMoneyRoot");
			MonoBehaviourSingleton<BonusManager>.Instance.AddCoins(HeyzapManager.COINS_FOR_VIDEO);
		}
		// Runs whether or not the video paid out, passing whether coins are still below
		// CharacterCost.
		unlockFader.FadeOut(false, MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<CharacterManager>.Instance.CharacterCost);
	}

	private void WatchVideo()
	{
		if (MonoBehaviourSingleton<HeyzapManager>.Instance.IsVideoAvailable)
		{
			MonoBehaviourSingleton<HeyzapManager>.Instance.ShowVideo();
		}
	}

	/// <summary>
	/// enabled only toggles clicks; visibility comes from offerFader, with FadeOut paired to enable
	/// and FadeIn to disable. The bounce tween is cancelled either way, so enabling restarts it
	/// from the start.
	/// </summary>
	private void EnableOfferButton(bool enable, bool immediately)
	{
		offerButton.enabled = enable;
		if (enable)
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

	private void TryToBuyCharacter()
	{
		// Both guards apply only after the first launch and without a forced social character, so
		// the tutorial craft and the social crafts ignore ownership and cost nothing.
		if ((IsAllCharsBought || IsCharBought) && MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete && forceCharCreate == CharId.None)
		{
			return;
		}
		if (MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<CharacterManager>.Instance.CharacterCost && MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete && forceCharCreate == CharId.None)
		{
			// The tween is cancelled and the scale reset before the punch, so repeated clicks do
			// not compound the scale.
			LeanTween.cancel(noMonkeyShakeRoot.gameObject);
			noMonkeyShakeRoot.localScale = Vector3.one;
			LeanTween.scale(noMonkeyShakeRoot, Vector3.one * 0.5f, 0.3f).setEase(LeanTweenType.punch);
			if (MonoBehaviourSingleton<HeyzapManager>.Instance.IsVideoAvailable)
			{
				EnableOfferButton(true, false);
			}
			return;
		}
		MonoBehaviourSingleton<GameAnalyticsManager>.Instance.LogEvent("Craft_on_session_", MonoBehaviourSingleton<GameAnalyticsManager>.Instance.CurrentSession);
		MonoBehaviourSingleton<GameAnalyticsManager>.Instance.LogEvent("Money_on_craft", MonoBehaviourSingleton<BonusManager>.Instance.Coins);
		// Set before the timeline starts so the buttons stay locked throughout. Nothing in this
		// chain clears isUnlockInProgress; that waits for ForceShow or ForceHide.
		IsCharBought = true;
		isUnlockInProgress = true;
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(craftSource, "jellyCraft1", Vector3.zero, false);
		AnimationCurve tweenEase = MonoBehaviourSingleton<CurvesManager>.Instance.GetCurveById("lolEasy");
		ShowCraftParts(true);
		unlockFader.FadeIn(false);
		// The halves slide to ±2.3 in 0.4 s. On completion the looping crane spin is cancelled and
		// the tentacles open over 0.15 s.
		LeanTween.moveX(machine.leftRoot, -2.3f, 0.4f).setEase(LeanTweenType.easeOutSine);
		LeanTween.moveX(machine.rightRoot, 2.3f, 0.4f).setOnComplete(delegate
		{
			EnableRotateSound(false);
			CancelTweens();
			for (int i = 0; i < crane.parts.Count; i++)
			{
				LeanTween.rotateLocal(crane.parts[i].gameObject, TentacleOpened(i), 0.15f);
			}
			LeanTween.delayedCall(0.15f, delegate
			{
				// Detaching the blank from the crane and making its bodies non-kinematic lets
				// physics drop it. It is destroyed 0.2 s later as the crane rises over 1 s.
				zagotovka.PointParent.parent = null;
				for (int i = 0; i < zagotovka.ReferencePoints.Count; i++)
				{
					zagotovka.ReferencePoints[i].Body3D.isKinematic = false;
				}
				MonoBehaviourSingleton<RepaintManager>.Instance.CurrentCharColor = ColorType.Amber;
				ParticlesHelper splash = MonoBehaviourSingleton<Character>.Instance.FXHelper.PlayCraftSplash(Vector3.up * 5.9f);
				LeanTween.delayedCall(0.2f, delegate
				{
					RemoveZagotovka();
					HideCraneWithColba(LeanTweenType.easeOutQuad, 1f);
				});
				// Meanwhile the halves snap shut in 0.1 s, punch and push the sticks in over 0.5
				// s. The circles then spin three turns (1080 degrees) and the sticks one turn,
				// both over 1.5 s.
				LeanTween.moveX(machine.leftRoot, 0f, 0.1f);
				LeanTween.moveX(machine.rightRoot, 0f, 0.1f).setOnComplete(delegate
				{
					LeanTween.moveLocalX(machine.leftRoot, -0.1f, 0.3f).setEase(LeanTweenType.punch);
					LeanTween.moveLocalX(machine.rightRoot, 0.1f, 0.2f).setEase(LeanTweenType.punch);
					LeanTween.moveLocalX(machine.leftStick, -0.55f, 0.5f).setEase(tweenEase);
					LeanTween.moveLocalX(machine.rightStick, -0.55f, 0.5f).setEase(tweenEase).setOnComplete(delegate
					{
						LeanTween.rotateAroundLocal(machine.leftCircle, Vector3.left, 1080f, 1.5f).setEase(LeanTweenType.easeInOutSine);
						LeanTween.rotateAroundLocal(machine.rightCircle, Vector3.right, 1080f, 1.5f).setEase(LeanTweenType.easeInOutSine);
						LeanTween.rotateAroundLocal(machine.leftStick, Vector3.right, 360f, 1.5f).setEase(tweenEase);
						LeanTween.rotateAroundLocal(machine.rightStick, Vector3.left, 360f, 1.5f).setEase(tweenEase).setOnComplete(delegate
						{
							LeanTween.delayedCall(0.3f, delegate
							{
								GUICharacterSelectScreen characterSelectScreen = MonoBehaviourSingleton<GUIScreenManager>.Instance.GetScreenById(ScreenId.CharSelect) as GUICharacterSelectScreen;
								// On the first launch the existing Character mesh is reused and
								// only repositioned. Afterwards the character-select screen
								// creates a new character with forceCharCreate.
								JellyMesh jelly = !MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete ? MonoBehaviourSingleton<Character>.Instance.Mesh : characterSelectScreen.CreateNewChar(forceCharCreate);
								// Reparenting to PointParent makes the splash follow the jelly.
								splash.CachedTransform.parent = jelly.PointParent;
								if (!MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete)
								{
									MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete = true;
									SetJellyToRightPosition(jelly);
									// The promo and its loading popup are requested only with a
									// network connection and when no-ads has not been bought.
									if (Application.internetReachability != NetworkReachability.NotReachable && !MonoBehaviourSingleton<HeyzapManager>.Instance.IsNoAdsBought)
									{
										ShowAndHideLoadingPopup();
										KetchappPromo.RequestKetchappPromo();
									}
								}
								// The land effect plays at 0.3 s and CharSelect is shown at 0.5 s,
								// while the halves slide out to ±5 over 0.4 s.
								LeanTween.delayedCall(0.3f, delegate
								{
									ParticlesHelper landFx = MonoBehaviourSingleton<Character>.Instance.FXHelper.PlayMenuLandFx(Vector3.up * 2.95f);
									landFx.CachedTransform.parent = jelly.PointParent;
								});
								LeanTween.delayedCall(0.5f, delegate
								{
									MonoBehaviourSingleton<GUIScreenManager>.Instance.ForceShowScreen(ScreenId.CharSelect);
								});
								LeanTween.moveX(machine.leftRoot, -5f, 0.4f).setEase(LeanTweenType.easeInQuad);
								LeanTween.moveX(machine.rightRoot, 5f, 0.4f).setEase(LeanTweenType.easeInQuad);
							});
						});
					});
				});
			});
		}).setEase(LeanTweenType.easeOutSine);
	}

	private void ShowAndHideLoadingPopup()
	{
		// The popup stays up at most 3 s. The delayed call hides it only if it is still shown,
		// since the promo handler may already have closed it.
		MonoBehaviourSingleton<GUIPopupManager>.Instance.ShowLoadingPopup(true, false);
		LeanTween.delayedCall(3f, delegate
		{
			if (MonoBehaviourSingleton<GUIPopupManager>.Instance.IsLoadingEnabled)
			{
				MonoBehaviourSingleton<GUIPopupManager>.Instance.ShowLoadingPopup(false, true);
			}
		});
	}

	private void SetJellyToRightPosition(JellyMesh jelly)
	{
		// Lifts the reused mesh to height 6 and turns off kinematic so it falls into the menu.
		jelly.SetPosition(Vector3.up * 6f, true);
		jelly.SetKinematic(false, false);
	}

	/// <summary>
	/// Called before the craft to stop the looping crane spin, and in ForceShow to drop tweens left
	/// from a previous showing.
	/// </summary>
	private void CancelTweens()
	{
		LeanTween.cancel(crane.crane.gameObject);
		for (int i = 0; i < crane.parts.Count; i++)
		{
			LeanTween.cancel(crane.parts[i].gameObject);
		}
		for (int i = 0; i < machine.allParts.Count; i++)
		{
			LeanTween.cancel(machine.allParts[i]);
		}
	}

	private void ShowCraftParts(bool show)
	{
		machine.leftRoot.SetActive(show);
		machine.rightRoot.SetActive(show);
	}

	private void BonusManager_OnCoinsChanged(int current, int previous)
	{
		SetCoins();
	}

	private void SetCoins()
	{
		currentCoins.text = MonoBehaviourSingleton<BonusManager>.Instance.Coins.ToString();
	}

	private void SetMachineDefaults()
	{
		// Halves go back to local ±3 and circles and sticks to local zero, undoing the craft
		// tweens.
		machine.leftRoot.transform.localPosition = Vector3.left * 3f;
		machine.rightRoot.transform.localPosition = Vector3.right * 3f;
		machine.leftCircle.transform.localPosition = Vector3.zero;
		machine.rightCircle.transform.localPosition = Vector3.zero;
		machine.rightStick.transform.localPosition = Vector3.zero;
		machine.leftStick.transform.localPosition = Vector3.zero;
	}

	private void RemoveZagotovka()
	{
		// Destroys both the blank and its PointParent, because the craft detaches PointParent and
		// it becomes a separate object.
		if (zagotovka != null)
		{
			Destroy(zagotovka.PointParent.gameObject);
			Destroy(zagotovka.gameObject);
		}
	}

	private void ShowCraneWithColba()
	{
		SetMachineDefaults();
		// The crane starts at height 14 rotated 30 degrees, the same height HideCraneWithColba
		// raises it back to.
		crane.crane.eulerAngles = Vector3.up * 30f;
		crane.crane.position = Vector3.up * 14f;
		crane.crane.gameObject.SetActive(true);
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(craftSource, "jellyCraft2", Vector3.zero, false);
		for (int i = 0; i < crane.parts.Count; i++)
		{
			LeanTween.rotateLocal(crane.parts[i].gameObject, TentacleClosed(i), 0.15f);
		}
		for (int i = 0; i < crane.pipkas.Count; i++)
		{
			crane.pipkas[i].sharedMaterial = DefaultMaterial;
		}
		// The blank is placed 0.21 above the crane, its PointParent is parented to the crane and
		// its bodies are kept kinematic, so it rides the crane until released.
		zagotovka = Instantiate(zagotovkaLink);
		zagotovka.CachedTransform.position = crane.crane.position + Vector3.up * 0.21f;
		zagotovka.PointParent.parent = crane.crane;
		for (int i = 0; i < zagotovka.ReferencePoints.Count; i++)
		{
			zagotovka.ReferencePoints[i].Body3D.isKinematic = true;
		}
		zagotovka.SetPosition(crane.crane.position + Vector3.up * 0.21f, true);
		// Drops to 7.5 in 0.8 s. On the first launch the craft then starts with no button press;
		// otherwise the crane loops a 360-degree turn every 3 s with the rotate sound.
		LeanTween.moveY(crane.crane.gameObject, 7.5f, 0.8f).setEase(LeanTweenType.easeOutBack).setOnComplete(delegate
		{
			if (!MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete)
			{
				TryToBuyCharacter();
			}
			else
			{
				LeanTween.rotateAround(crane.crane.gameObject, Vector3.up, 360f, 3f).setLoopClamp();
				EnableRotateSound(true);
			}
		});
	}

	private void EnableRotateSound(bool enable)
	{
		if (enable)
		{
			// The source is activated either way but plays only when sound is on; when disabling,
			// Stop comes before deactivation.
			loopedRotating.gameObject.SetActive(enable);
			if (SoundManager.IsSoundOn)
			{
				loopedRotating.Play();
			}
		}
		else
		{
			loopedRotating.Stop();
			loopedRotating.gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// Raises the crane to 14 over time. On completion it restores pipka materials, hides the crane
	/// and removes the blank. Cancel passes 0.5 s with easeInBack and the craft passes 1 s with
	/// easeOutQuad.
	/// </summary>
	private void HideCraneWithColba(LeanTweenType ease, float time)
	{
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSourcesTwo, "craftCancel", Vector3.zero, false);
		LeanTween.moveY(crane.crane.gameObject, 14f, time).setOnComplete(delegate
		{
			for (int i = 0; i < crane.pipkas.Count; i++)
			{
				crane.pipkas[i].sharedMaterial = DefaultMaterial;
			}
			crane.crane.gameObject.SetActive(false);
			RemoveZagotovka();
		}).setEase(ease);
	}

	/// <summary>
	/// Each social button shows only while its character is not yet unlocked.
	/// </summary>
	private void CheckFreeJellyButtons()
	{
		List<CharId> unlockedIds = MonoBehaviourSingleton<CharacterManager>.Instance.UnlockedIds;
		btnFacebook.gameObject.SetActive(!unlockedIds.Contains(CharacterManager.FacebookChar));
		btnTwitter.gameObject.SetActive(!unlockedIds.Contains(CharacterManager.TwitterChar));
	}

	public override void ForceShow(bool immediately = false, Action action = null)
	{
		GUIResultScreen.IsUnlockForced = false;
		// For example "7 / 12"; the count includes the social characters.
		jellysCount.text = MonoBehaviourSingleton<CharacterManager>.Instance.UnlockedIds.Count + " / " + MonoBehaviourSingleton<CharacterManager>.Instance.GetAllCharacters().Count;
		forceCharCreate = CharId.None;
		CheckFreeJellyButtons();
		CancelTweens();
		unlockFader.FadeIn(true);
		EnableOfferButton(false, true);
		// Captured for onShown, which runs after the base show.
		bool allCharsBought = IsAllCharsBought;
		unlockRoot.gameObject.SetActive(!IsAllCharsBought);
		comingSoonRoot.gameObject.SetActive(IsAllCharsBought);
		Action onShown = delegate
		{
			if (allCharsBought)
			{
				unlockFader.FadeOut(false, true);
			}
			else
			{
				unlockFader.FadeOut(false, MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<CharacterManager>.Instance.CharacterCost);
			}
			// The video offer appears after the show only if some character is still locked, the
			// first launch is done, coins fall short of CharacterCost and a video is available.
			if (MonoBehaviourSingleton<CharacterManager>.Instance.UnlockedIds.Count < MonoBehaviourSingleton<CharacterManager>.Instance.GetAllCharacters().Count && MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete && MonoBehaviourSingleton<BonusManager>.Instance.Coins < MonoBehaviourSingleton<CharacterManager>.Instance.CharacterCost && MonoBehaviourSingleton<HeyzapManager>.Instance.IsVideoAvailable)
			{
				EnableOfferButton(true, false);
			}
		};
		base.ForceShow(immediately, onShown);
		// Cleared before ShowCraneWithColba, whose tween calls TryToBuyCharacter on the first
		// launch.
		IsCharBought = false;
		isUnlockInProgress = false;
		SetCoins();
		ShowCraneWithColba();
		craftLight.gameObject.SetActive(true);
		// firstLaunchRoot is shown only once the first launch is complete.
		firstLaunchRoot.gameObject.SetActive(MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete);
	}

	public override void ForceHide(bool immediately = false, Action action = null)
	{
		base.ForceHide(immediately, action);
		ShowCraftParts(false);
		EnableRotateSound(false);
		isUnlockInProgress = false;
		// Each fader is faded only if it is not already faded; this screen's craft parts, rotate
		// sound and light are turned off.
		if (!unlockFader.isFaded)
		{
			unlockFader.FadeIn(false);
		}
		if (!offerFader.isFaded)
		{
			EnableOfferButton(false, false);
		}
		craftLight.gameObject.SetActive(false);
	}

	/// <summary>
	/// Scene references to the two machine halves. allParts lists the objects whose tweens
	/// CancelTweens stops.
	/// </summary>
	[Serializable]
	public class CrafterMachine
	{
		public GameObject leftRoot;

		public GameObject leftCircle;

		public GameObject leftStick;

		public GameObject rightRoot;

		public GameObject rightCircle;

		public GameObject rightStick;

		public List<GameObject> allParts;
	}
}
