/*
 * Builds a horizontally scrolling menu of the unlocked jelly characters, placed `offset` world
 * units apart under a temporary root that moves when the UI scroll rect is dragged. Show creates
 * the meshes and their click boxes, then a coroutine waits for the first platform and snaps to the
 * current character; Hide destroys them again. The drag callbacks map the content rect's anchored
 * x to the root's world x at 100 pixels per unit and select the character nearest MainPos, then
 * snap on release. The chars, charsId and transforms lists are kept parallel, and selectedIndex
 * indexes all three, with one extra slot past the end used by the unlock flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUICharacterSelectScreen : GUIScreen, IScrollHelper
{
	[SerializeField]
	private RectTransform contentRect;

	[SerializeField]
	private GUIBoxRaycaster charBoxLink;

	[SerializeField]
	private Button playBtn;

	[SerializeField]
	private Button unlockBtn;

	[SerializeField]
	private Button repaintBtn;

	[SerializeField]
	private Button options;

	[SerializeField]
	private Transform firstLaunchRoot;

	[SerializeField]
	private Image newJellyAvailable;

	[SerializeField]
	private List<GameObject> hideOnUnlocked;

	[SerializeField]
	private List<GameObject> hideOnLocked;

	[SerializeField]
	private RectTransform noMoneyShakeRoot;

	[SerializeField]
	private Image muteImage;

	[SerializeField]
	private Sprite offImage;

	[SerializeField]
	private Sprite onImage;

	[SerializeField]
	private Button muteAll;

	[SerializeField]
	private Button rateUs;

	[SerializeField]
	private Button leaderboards;

	/// <summary>
	/// Temporary parent created in GenerateChars for every mesh, point parent and click box; moving
	/// it scrolls them together, and DestroyChars destroys it.
	/// </summary>
	private Transform moveRoot;

	/// <summary>
	/// Content-rect pixels per character gap: offset 3 times the 100 pixels-per-unit scale used for
	/// anchored positions, so scroll width and world spacing agree.
	/// </summary>
	private int sizePerUnit = 300;

	private float offset = 3f;

	/// <summary>
	/// Index shared by chars, charsId and transforms; it can equal chars.Count when the free slot
	/// after the last character is shown.
	/// </summary>
	private int selectedIndex;

	/// <summary>
	/// Cleared while a snap or scroll tween runs; every button handler and OnScrollDrag ignore
	/// input until the tween's completion sets it back.
	/// </summary>
	private bool CanSwipe;

	/// <summary>
	/// Set when a drag starts and cleared only in the end-drag snap tween's completion callback.
	/// </summary>
	public static bool DragInProgress;

	/// <summary>
	/// World point where the selected character rests; during a drag, the character whose central
	/// point is nearest to it becomes selected.
	/// </summary>
	private Vector3 MainPos
	{
		get
		{
			return Vector3.up * 3.45f;
		}
	}

	private List<GUIBoxRaycaster> boxes = new List<GUIBoxRaycaster>();

	private List<Transform> transforms = new List<Transform>();

	private List<JellyMesh> chars = new List<JellyMesh>();

	private List<CharId> charsId = new List<CharId>();

	private bool isCurrentUnLocked = false;

	private Character cachedCharacter;

	/// <summary>
	/// True when the free slot past the last character is selected. The setter touches the two
	/// object lists only when the value actually changes.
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

	private Character CachedCharacter
	{
		get
		{
			if (cachedCharacter == null)
			{
				cachedCharacter = MonoBehaviourSingleton<Character>.Instance;
			}
			return cachedCharacter;
		}
	}

	/// <summary>
	/// Static events and button listeners added here are all removed in OnDisable, so enable and
	/// disable must stay paired to avoid duplicate handlers.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		GUIScreenManager.OnForceScreenChanged += GUIScreenManager_OnForceScreenChanged;
		GUIBoxRaycaster.OnCharClicked += GUIBoxRaycaster_OnCharClicked;
		SoundManager.OnMusicOn += SoundManager_SoundMusic;
		SoundManager.OnSoundOn += SoundManager_SoundMusic;
		GUIPopupManager.OnPopupClosed += GUIPopupManager_OnPopupClosed;
		playBtn.onClick.AddListener(delegate
		{
			if (CanSwipe)
			{
				MonoBehaviourSingleton<GameAnalyticsManager>.Instance.LogEvent("PlayClick");
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				// The id is written before SetSelectedCharacter removes that mesh from the lists
				// and hands it to Character, and the Game screen is shown only after that
				// hand-off.
				MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId = charsId[selectedIndex];
				SetSelectedCharacter();
				MonoBehaviourSingleton<GUIScreenManager>.Instance.ShowScreenWithId(ScreenId.Game);
			}
		});
		unlockBtn.onClick.AddListener(delegate
		{
			if (CanSwipe)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				UnlockButtonClick();
			}
		});
		repaintBtn.onClick.AddListener(delegate
		{
			if (CanSwipe)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId = charsId[selectedIndex];
				MonoBehaviourSingleton<GUIScreenManager>.Instance.ForceShowScreen(ScreenId.CharRepaint);
			}
		});
		options.onClick.AddListener(delegate
		{
			if (CanSwipe)
			{
				// Click boxes stay hidden while Options is open; GUIPopupManager_OnPopupClosed
				// turns them back on.
				EnableBoxesOnCharacters(false);
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				MonoBehaviourSingleton<GUIPopupManager>.Instance.ShowPopupWithId(PopupId.Options);
			}
		});
		muteAll.onClick.AddListener(delegate
		{
			if (CanSwipe)
			{
				// Treats sound and music as one switch: if either is on, both go off; both turn on
				// only when both were off.
				if (SoundManager.IsSoundOn || SoundManager.IsMusicOn)
				{
					SoundManager.IsSoundOn = false;
					SoundManager.IsMusicOn = false;
					muteImage.sprite = offImage;
				}
				else
				{
					SoundManager.IsSoundOn = true;
					SoundManager.IsMusicOn = true;
					muteImage.sprite = onImage;
				}
			}
		});
		rateUs.onClick.AddListener(delegate
		{
			if (CanSwipe)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				MonoBehaviourSingleton<GCManager>.Instance.RateUs();
			}
		});
		leaderboards.onClick.AddListener(delegate
		{
			if (CanSwipe)
			{
				MonoBehaviourSingleton<SoundManager>.Instance.PlayButtonClick();
				MonoBehaviourSingleton<GCManager>.Instance.ShowLeaderBoards();
			}
		});
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		playBtn.onClick.RemoveAllListeners();
		unlockBtn.onClick.RemoveAllListeners();
		repaintBtn.onClick.RemoveAllListeners();
		options.onClick.RemoveAllListeners();
		muteAll.onClick.RemoveAllListeners();
		rateUs.onClick.RemoveAllListeners();
		leaderboards.onClick.RemoveAllListeners();
		GUIScreenManager.OnForceScreenChanged -= GUIScreenManager_OnForceScreenChanged;
		GUIBoxRaycaster.OnCharClicked -= GUIBoxRaycaster_OnCharClicked;
		SoundManager.OnMusicOn -= SoundManager_SoundMusic;
		SoundManager.OnSoundOn -= SoundManager_SoundMusic;
		GUIPopupManager.OnPopupClosed -= GUIPopupManager_OnPopupClosed;
	}

	public void OnScrollDrag()
	{
		if (!CanSwipe)
		{
			return;
		}
		// Converts pixels to world units; for example, anchored x -600 puts the root at -6, which
		// brings index 2 under MainPos.
		float x = contentRect.anchoredPosition.x / 100f;
		if (moveRoot != null)
		{
			moveRoot.localPosition = new Vector3(x, 0f, 0f);
		}
		// Only characters within 10 units qualify; if none are that close, index 0 is selected.
		float shortDistance = 10f;
		int newIndex = 0;
		int oldIndex = selectedIndex;
		for (int i = 0; i < transforms.Count; i++)
		{
			float distance = Vector3.Distance(transforms[i].position, MainPos);
			if (distance < shortDistance)
			{
				shortDistance = distance;
				newIndex = i;
			}
		}
		NewCharSelected(newIndex);
		// The select sound plays only when the nearest character changes, not on every drag frame.
		if (selectedIndex != oldIndex)
		{
			MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSourcesTwo, "jellySelect", Vector3.zero);
		}
	}

	public void OnScrollEndDrag()
	{
		CanSwipe = false;
		if (moveRoot != null)
		{
			// Snaps both the rect and the root to the selected slot; index 2 gives anchored x -600
			// and a root x of -6 reached over 0.2 s.
			contentRect.anchoredPosition = new Vector2(-offset * selectedIndex * 100f, 0f);
			LeanTween.move(moveRoot.gameObject, new Vector3(-offset * selectedIndex, 0f, 0f), 0.2f).setOnComplete(delegate
			{
				CanSwipe = true;
				DragInProgress = false;
			});
		}
	}

	public void OnScrollStartDrag()
	{
		DragInProgress = true;
		CanSwipe = true;
		LeanTween.cancel(moveRoot.gameObject);
	}

	/// <summary>
	/// Takes the forced character when one is given, otherwise a new one from CharacterManager; a
	/// null result adds nothing. The mesh is placed one gap right of the last transform, so at
	/// least one character must exist, at y 6 with physics on. It is appended to all parallel lists
	/// and given a click box. Coins are charged CharacterCost only when no character was forced.
	/// </summary>
	public JellyMesh CreateNewChar(CharId forceChar)
	{
		CharsWithId charsWithId = forceChar != CharId.None ? MonoBehaviourSingleton<CharacterManager>.Instance.GetForcedCharacter(forceChar) : MonoBehaviourSingleton<CharacterManager>.Instance.GetNewCharacter();
		if (charsWithId != null)
		{
			MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId = charsWithId.charId;
			Vector3 pos = Vector3.right * offset + transforms[transforms.Count - 1].position;
			pos.y = 6f;
			JellyMesh jellyMesh = Instantiate(charsWithId.mesh.gameObject, pos, Quaternion.identity).GetComponent<JellyMesh>();
			jellyMesh.SetPosition(pos);
			jellyMesh.SetKinematic(false);
			charsId.Add(charsWithId.charId);
			transforms.Add(jellyMesh.CentralPoint.CachedTransform);
			SetParents(jellyMesh);
			SetBoxStats(charsWithId.charId, pos);
			MonoBehaviourSingleton<BonusManager>.Instance.AddCoins(forceChar != CharId.None ? 0 : -MonoBehaviourSingleton<CharacterManager>.Instance.CharacterCost);
			return jellyMesh;
		}
		return null;
	}

	/// <summary>
	/// Resets the scroll to x 0 before the meshes are built. The first-launch root shows only once
	/// the tutorial's first launch is complete and no unlock is forced. ParentPlatform runs after
	/// GenerateChars because it needs moveRoot.
	/// </summary>
	public override void Show(bool immediately = false, Action action = null)
	{
		CheckMuteButton();
		Vector2 anchoredPosition = contentRect.anchoredPosition;
		anchoredPosition.x = 0f;
		contentRect.anchoredPosition = anchoredPosition;
		CheckNewJelly();
		firstLaunchRoot.gameObject.SetActive(MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete);
		if (GUIResultScreen.IsUnlockForced)
		{
			firstLaunchRoot.gameObject.SetActive(false);
		}
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSources, "menu_fade_in", Vector3.zero);
		base.Show(immediately, action);
		CachedCharacter.IsDead = false;
		GenerateChars();
		StartCoroutine("ParentPlatform");
	}

	/// <summary>
	/// Only Hide destroys the meshes; ForceHide keeps them and just disables their boxes, so a
	/// forced screen can appear over the row and return to it.
	/// </summary>
	public override void Hide(bool immediately = false, Action action = null)
	{
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSources, "menu_fade_out", Vector3.zero);
		base.Hide(immediately, action);
		DestroyChars();
		LeanTween.cancel(newJellyAvailable.gameObject);
	}

	public override void ForceShow(bool immediately = false, Action action = null)
	{
		CheckMuteButton();
		CheckNewJelly();
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSources, "menu_fade_in", Vector3.zero);
		base.ForceShow(immediately, action);
		firstLaunchRoot.gameObject.SetActive(MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete);
		if (GUIResultScreen.IsUnlockForced)
		{
			firstLaunchRoot.gameObject.SetActive(false);
		}
		EnableBoxesOnCharacters(true);
	}

	public override void ForceHide(bool immediately = false, Action action = null)
	{
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSources, "menu_fade_out", Vector3.zero);
		base.ForceHide(immediately, action);
		EnableBoxesOnCharacters(false);
		LeanTween.cancel(newJellyAvailable.gameObject);
	}

	/// <summary>
	/// Requires selectedIndex to point at a real character, not the free slot.
	/// </summary>
	public CharId GetSelectedCharId()
	{
		return charsId[selectedIndex];
	}

	public JellyMesh GetSelectedCharRenderer()
	{
		return chars[selectedIndex];
	}

	private void GUIPopupManager_OnPopupClosed(PopupId obj)
	{
		if (obj == PopupId.Options)
		{
			EnableBoxesOnCharacters(true);
		}
	}

	private void SoundManager_SoundMusic(bool obj)
	{
		CheckMuteButton();
	}

	private void CheckMuteButton()
	{
		if (SoundManager.IsSoundOn || SoundManager.IsMusicOn)
		{
			muteImage.sprite = onImage;
		}
		else
		{
			muteImage.sprite = offImage;
		}
	}

	/// <summary>
	/// The badge shows when coins cover CharacterCost and some character is still locked.
	/// Cancelling first and resetting the scale to 1 keeps pulse tweens from stacking; the pulse
	/// ping-pongs between scales 1 and 1.1.
	/// </summary>
	private void CheckNewJelly()
	{
		LeanTween.cancel(newJellyAvailable.gameObject);
		CharacterManager cm = MonoBehaviourSingleton<CharacterManager>.Instance;
		bool isNewJellyAvailable = MonoBehaviourSingleton<BonusManager>.Instance.Coins >= cm.CharacterCost && cm.UnlockedIds.Count < cm.GetAllCharacters().Count;
		newJellyAvailable.gameObject.SetActive(isNewJellyAvailable);
		if (isNewJellyAvailable)
		{
			newJellyAvailable.rectTransform.localScale = Vector3.one;
			LeanTween.scale(newJellyAvailable.rectTransform, Vector3.one * 1.1f, 0.5f).setEase(LeanTweenType.easeInOutBounce).setLoopPingPong();
		}
	}

	/// <summary>
	/// Freezes the previous selection and releases physics on the new one. An index at or past
	/// chars.Count means the free slot, so no mesh is touched.
	/// </summary>
	private void NewCharSelected(int index)
	{
		if (selectedIndex < chars.Count)
		{
			SetKinematicCurrentChar(true);
		}
		selectedIndex = index;
		if (selectedIndex < chars.Count)
		{
			SetKinematicCurrentChar(false);
			IsCurrentUnLocked = false;
		}
		else
		{
			IsCurrentUnLocked = true;
		}
	}

	/// <summary>
	/// Stores the current id before any scrolling changes selectedIndex. On first launch the unlock
	/// screen opens at once; otherwise the row scrolls to the free slot over 0.35 s while the
	/// unlock screen is shown.
	/// </summary>
	private void UnlockButtonClick(bool firstLaunch = false)
	{
		MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId = charsId[selectedIndex];
		if (firstLaunch)
		{
			MonoBehaviourSingleton<GUIScreenManager>.Instance.ForceShowScreen(ScreenId.CharUnlock);
			return;
		}
		ScrollToFreeSpace(delegate
		{
		}, 0.35f);
		MonoBehaviourSingleton<GUIScreenManager>.Instance.ForceShowScreen(ScreenId.CharUnlock);
	}

	/// <summary>
	/// Falls back to index 0 when the id is absent.
	/// </summary>
	private int GetCharacterIndex(CharId id)
	{
		for (int i = 0; i < charsId.Count; i++)
		{
			if (charsId[i] == id)
			{
				return i;
			}
		}
		return 0;
	}

	private void GUIBoxRaycaster_OnCharClicked(CharId obj)
	{
		// Clicks on the already selected character are ignored. The current character is frozen
		// before the scroll, and the selection is updated only when the tween ends.
		if (CanSwipe && charsId[selectedIndex] != obj)
		{
			SetKinematicCurrentChar(true);
			ScrollToChar(obj, delegate
			{
				NewCharSelected(GetCharacterIndex(obj));
			}, false, 0.5f);
		}
	}

	/// <summary>
	/// Returns the first platform's listener transforms to that platform before moveRoot is
	/// destroyed; this happens only when more than one platform has been generated.
	/// </summary>
	private void UnparentPlatform()
	{
		if (MonoBehaviourSingleton<PlatformManager>.Instance.GeneratedPlatforms.Count > 1)
		{
			Platform platform = MonoBehaviourSingleton<PlatformManager>.Instance.GeneratedPlatforms[0];
			FirstPlatformHelper component = platform.GetComponent<FirstPlatformHelper>();
			if (component != null)
			{
				for (int i = 0; i < component.Listeners.Count; i++)
				{
					component.Listeners[i].CachedTransform.parent = platform.CachedTransform;
				}
			}
		}
	}

	/// <summary>
	/// Waits frame by frame until a platform exists, then parents the first platform's listeners to
	/// moveRoot so they scroll with the row, then jumps without a tween to the current character.
	/// </summary>
	private IEnumerator ParentPlatform()
	{
		while (MonoBehaviourSingleton<PlatformManager>.Instance.GeneratedPlatforms.Count == 0)
		{
			yield return null;
		}
		Platform platform = MonoBehaviourSingleton<PlatformManager>.Instance.GeneratedPlatforms[0];
		FirstPlatformHelper pfh = platform.GetComponent<FirstPlatformHelper>();
		if (pfh != null)
		{
			for (int i = 0; i < pfh.Listeners.Count; i++)
			{
				pfh.Listeners[i].CachedTransform.parent = moveRoot;
			}
		}
		ScrollToChar(MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId, null, true);
	}

	/// <summary>
	/// Creates one mesh per unlocked id that appears in the full character list; unknown ids are
	/// skipped. The first slot sits at MainPos and each later placed character one more offset to
	/// the right. For example, three ids give x 0, 3 and 6 at y 3.45.
	/// </summary>
	private void GenerateChars()
	{
		CanSwipe = false;
		List<CharsWithId> allCharacters = MonoBehaviourSingleton<CharacterManager>.Instance.GetAllCharacters();
		List<CharId> unlockedIds = MonoBehaviourSingleton<CharacterManager>.Instance.UnlockedIds;
		moveRoot = new GameObject().transform;
		moveRoot.position = Vector3.zero;
		selectedIndex = 0;
		int placedAfterFirst = 0;
		for (int i = 0; i < unlockedIds.Count; i++)
		{
			CharsWithId charsWithId = allCharacters.Find(x => x.charId == unlockedIds[i]);
			if (charsWithId == null)
			{
				continue;
			}
			Vector3 pos = i == 0 ? MainPos : Vector3.right * offset * (placedAfterFirst + 1) + MainPos;
			// The current character's mesh replaces Character's existing mesh. The new instance is
			// assigned before the old mesh and its point parent are destroyed. Before the first
			// launch is complete, it starts 15 units up and kinematic instead of at its slot.
			if (charsWithId.charId == MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId)
			{
				Transform pointParent = CachedCharacter.Mesh.PointParent;
				JellyMesh mesh = CachedCharacter.Mesh;
				Vector3 startPos = MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete ? pos : Vector3.up * 15f;
				CachedCharacter.Mesh = Instantiate(charsWithId.mesh.gameObject, startPos, Quaternion.identity).GetComponent<JellyMesh>();
				CachedCharacter.Mesh.SetPosition(startPos);
				CachedCharacter.Mesh.SetKinematic(!MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete);
				CachedCharacter.Mesh.CachedRenderer.material = MonoBehaviourSingleton<RepaintManager>.Instance.GetMaterialForCharid(charsWithId.charId);
				charsId.Add(charsWithId.charId);
				transforms.Add(CachedCharacter.Mesh.CentralPoint.CachedTransform);
				SetParents(CachedCharacter.Mesh);
				SetBoxStats(charsWithId.charId, pos);
				Destroy(mesh.gameObject);
				Destroy(pointParent.gameObject);
			}
			else
			{
				JellyMesh jellyMesh = Instantiate(charsWithId.mesh);
				jellyMesh.CachedRenderer.material = MonoBehaviourSingleton<RepaintManager>.Instance.GetMaterialForCharid(charsWithId.charId);
				jellyMesh.SetPosition(pos);
				// Other characters become kinematic only after 0.1 s, so for that moment they are
				// under physics.
				LeanTween.delayedCall(0.1f, delegate
				{
					jellyMesh.SetKinematic(true);
				});
				charsId.Add(charsWithId.charId);
				transforms.Add(jellyMesh.CentralPoint.CachedTransform);
				SetParents(jellyMesh);
				SetBoxStats(charsWithId.charId, pos);
			}
			if (i > 0)
			{
				placedAfterFirst++;
			}
		}
		// Width spans the gaps between characters; three characters give 600 pixels, which matches
		// the -600 anchored position of the last index.
		contentRect.sizeDelta = new Vector2(sizePerUnit * (chars.Count - 1), 0f);
		CanSwipe = true;
		// On the first launch, and when an unlock is forced, the unlock flow starts by itself
		// after the screen transition time.
		if (!MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete)
		{
			LeanTween.delayedCall(MaxTransitionTime, delegate
			{
				UnlockButtonClick(true);
			});
		}
		if (GUIResultScreen.IsUnlockForced)
		{
			LeanTween.delayedCall(MaxTransitionTime, delegate
			{
				UnlockButtonClick();
			});
		}
	}

	/// <summary>
	/// Boxes go back to the pool. Any character within 8 units of Character's mesh plays a death
	/// effect in its colour before being destroyed. A mesh already handed over by
	/// SetSelectedCharacter is no longer in chars and survives.
	/// </summary>
	private void DestroyChars()
	{
		for (int i = 0; i < boxes.Count; i++)
		{
			MonoBehaviourSingleton<PoolManager>.Instance.MoveObjectToPool(charBoxLink.name, boxes[i]);
		}
		JellyMesh mesh = MonoBehaviourSingleton<Character>.Instance.Mesh;
		for (int i = chars.Count - 1; i >= 0; i--)
		{
			float distance = Vector3.Distance(chars[i].CentralPoint.CachedTransform.position, mesh.CentralPoint.CachedTransform.position);
			if (distance < 8f)
			{
				ColorType colorType = MonoBehaviourSingleton<RepaintManager>.Instance.GetColorTypeForCharId(charsId[i]);
				CachedCharacter.FXHelper.PlayDeathCollision(transforms[i].position, colorType);
			}
			Destroy(chars[i].gameObject);
		}
		UnparentPlatform();
		if (moveRoot != null)
		{
			Destroy(moveRoot.gameObject);
		}
		charsId.Clear();
		chars.Clear();
		transforms.Clear();
		boxes.Clear();
	}

	/// <summary>
	/// Removes the selected entry from chars, charsId and transforms; boxes are left as they are.
	/// Character then takes the mesh, its point parent moves to the scene root, and its reference
	/// bodies get interpolation for gameplay.
	/// </summary>
	private void SetSelectedCharacter()
	{
		JellyMesh jellyMesh = chars[selectedIndex];
		chars.Remove(jellyMesh);
		charsId.Remove(charsId[selectedIndex]);
		transforms.Remove(transforms[selectedIndex]);
		CachedCharacter.Mesh = jellyMesh;
		jellyMesh.CachedTransform.parent = CachedCharacter.CachedTransform;
		jellyMesh.PointParent.parent = null;
		for (int i = 0; i < jellyMesh.ReferencePoints.Count; i++)
		{
			jellyMesh.ReferencePoints[i].Body3D.interpolation = RigidbodyInterpolation.Interpolate;
		}
	}

	/// <summary>
	/// CharId.None means the current CharacterManager id, and an id not in the list leaves
	/// selectedIndex unchanged. With force, the root is placed at once and action runs
	/// synchronously. Otherwise it tweens with easeOutBack and then plays the select sound and runs
	/// action.
	/// </summary>
	private void ScrollToChar(CharId id, Action action, bool force = false, float time = 0.2f)
	{
		id = id != CharId.None ? id : MonoBehaviourSingleton<CharacterManager>.Instance.CurrentCharId;
		CanSwipe = false;
		for (int i = 0; i < charsId.Count; i++)
		{
			if (charsId[i] == id)
			{
				selectedIndex = i;
				break;
			}
		}
		IsCurrentUnLocked = false;
		SetKinematicCurrentChar(false);
		contentRect.anchoredPosition = new Vector2(-offset * selectedIndex * 100f, 0f);
		if (force)
		{
			moveRoot.position = new Vector3(-offset * selectedIndex, 0f, 0f);
			CanSwipe = true;
			if (action != null)
			{
				action();
			}
			return;
		}
		LeanTween.move(moveRoot.gameObject, new Vector3(-offset * selectedIndex, 0f, 0f), time).setOnComplete(delegate
		{
			MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(MonoBehaviourSingleton<GUIScreenManager>.Instance.SoundSourcesTwo, "jellySelect", Vector3.zero);
			CanSwipe = true;
			if (action != null)
			{
				action();
			}
		}).setEase(LeanTweenType.easeOutBack);
	}

	/// <summary>
	/// Before the first launch is complete, meshes keep the kinematic state they were created with.
	/// </summary>
	private void SetKinematicCurrentChar(bool isKinematic)
	{
		if (MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete)
		{
			chars[selectedIndex].SetKinematic(isKinematic);
		}
	}

	/// <summary>
	/// Selects the slot one past the last character and widens the content by one gap so the rect
	/// can reach it; for example, three characters give index 3, width 900 and anchored x -900.
	/// </summary>
	private void ScrollToFreeSpace(Action action, float time = 0.2f)
	{
		CanSwipe = false;
		selectedIndex = charsId.Count;
		contentRect.sizeDelta = new Vector2(sizePerUnit * chars.Count, 0f);
		contentRect.anchoredPosition = new Vector2(-offset * selectedIndex * 100f, 0f);
		LeanTween.move(moveRoot.gameObject, new Vector3(-offset * selectedIndex, 0f, 0f), time).setOnComplete(delegate
		{
			CanSwipe = true;
			if (action != null)
			{
				action();
			}
		});
	}

	/// <summary>
	/// Reacts only when leaving CharUnlock. It restores the normal width, then moves to the last
	/// index, where new characters are appended, if one was bought, or back to the current
	/// character otherwise. The bought flag is then cleared.
	/// </summary>
	private void GUIScreenManager_OnForceScreenChanged(ScreenId previous, ScreenId next)
	{
		if (previous != ScreenId.CharUnlock)
		{
			return;
		}
		contentRect.sizeDelta = new Vector2(sizePerUnit * (chars.Count - 1), 0f);
		if (GUICharUnlockScreen.IsCharBought)
		{
			CanSwipe = false;
			selectedIndex = charsId.Count - 1;
			contentRect.anchoredPosition = new Vector2(-offset * selectedIndex * 100f, 0f);
			LeanTween.move(moveRoot.gameObject, new Vector3(-offset * selectedIndex, 0f, 0f), 0.5f).setOnComplete(delegate
			{
				CanSwipe = true;
			}).setEase(LeanTweenType.easeOutBack);
		}
		else
		{
			ScrollToChar(CharId.None, null, false, 0.5f);
		}
		GUICharUnlockScreen.IsCharBought = false;
	}

	/// <summary>
	/// The box sits at y 3.5 under the character's x and is parented to moveRoot so it scrolls with
	/// the row. Its ConnectedCharId is the id that OnCharClicked reports.
	/// </summary>
	private void SetBoxStats(CharId id, Vector3 pos)
	{
		pos.y = 3.5f;
		GUIBoxRaycaster box = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(charBoxLink.name, charBoxLink) as GUIBoxRaycaster;
		box.CachedTransform.position = pos;
		box.CachedTransform.parent = moveRoot;
		box.ConnectedCharId = id;
		boxes.Add(box);
	}

	/// <summary>
	/// Adds only to chars; callers add to charsId and transforms themselves so that the lists stay
	/// aligned.
	/// </summary>
	private void SetParents(JellyMesh mesh)
	{
		chars.Add(mesh);
		mesh.CachedTransform.parent = moveRoot;
		mesh.PointParent.parent = moveRoot;
	}

	private void EnableBoxesOnCharacters(bool enable)
	{
		for (int i = 0; i < boxes.Count; i++)
		{
			boxes[i].gameObject.SetActive(enable);
		}
	}
}
