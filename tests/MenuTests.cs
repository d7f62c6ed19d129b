/*
 * Covers the menu flow that comes before a run: the free first craft on first launch, choosing a
 * jelly, and the mute-all button. Each test starts the game from prefs set beforehand and taps or
 * drags the UI, then checks what the managers report and what was written back to PlayerPrefs.
 * Restart rebuilds the scene on the same saved data, showing which settings outlive a relaunch.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>First launch and character select: crafting the first jelly, choosing a jelly, mute-all.</summary>
public class MenuTests : GameTest
{
    private CharacterManager Chars => MonoBehaviourSingleton<CharacterManager>.Instance;

    [Fact]
    public void FirstLaunchCraftsTheFirstJellyForFreeAndComesBackToCharacterSelect()
    {
        // The 30 coins must still be there at the end, showing the first jelly is given without
        // payment.
        PlayerPrefs.SetInt("Coins", 30);
        StartGame(firstLaunchDone: false);
        Tap("Main/charSelect", 1.5f);
        Assert.True(Shown("CharUnlock"));
        Assert.False(MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete);

        // No tap is needed: the first craft plays on its own and returns to character select
        // within about 6 seconds.
        Run(6f);
        Assert.True(Shown("CharSelect"));
        Assert.False(Shown("CharUnlock"));
        Assert.True(MonoBehaviourSingleton<TutorialManager>.Instance.IsFirstLaunchComplete);
        Assert.Equal(1, PlayerPrefs.GetInt("IsFirstLaunch"));
        Assert.Equal(30, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(new List<CharId> { CharId.Jelly1 }, Chars.UnlockedIds);
    }

    [Fact]
    public void SwipeAndTapOnABoxChooseTheJellyThatPlayStartsWith()
    {
        // Three jellies owned, so the select screen can scroll to Jelly2 and has a box for Jelly3.
        PlayerPrefs.SetString("UnlockedChars", "[1,2,3]");
        StartGame();
        Tap("Main/charSelect");
        ScrollDragListener drag = Find<ScrollDragListener>("CharSelect/contentRect");
        drag.OnBeginDrag(new PointerEventData(null));
        // A 300-pixel leftward drag moves the selection one step, from Jelly1 to Jelly2.
        drag.OnDrag(new PointerEventData(null) { delta = new Vector2(-300f, 0f) });
        drag.OnEndDrag(new PointerEventData(null));
        Run(1f);
        GUICharacterSelectScreen screen = Find<GUICharacterSelectScreen>("CharSelect");
        Assert.Equal(CharId.Jelly2, screen.GetSelectedCharId());

        // The boxes list is private, so it is read by reflection; renaming that field would break
        // this test.
        var boxes = (List<GUIBoxRaycaster>)typeof(GUICharacterSelectScreen).GetField("boxes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        // A tap on a 3D box is simulated by sending OnMouseUp to it, as the engine would on a
        // click.
        boxes.Find(b => b.ConnectedCharId == CharId.Jelly3).SendMessage("OnMouseUp");
        Run(1f);
        Assert.Equal(CharId.Jelly3, screen.GetSelectedCharId());
        // Choosing on the select screen changes only the highlighted jelly; the current character
        // stays Jelly1 until play is tapped.
        Assert.Equal(CharId.Jelly1, Chars.CurrentCharId);

        Tap("CharSelect/playBtn");
        Assert.Equal(CharId.Jelly3, Chars.CurrentCharId);
        // Play stores the chosen jelly's number under CurrentChar.
        Assert.Equal(3, PlayerPrefs.GetInt("CurrentChar"));
        Assert.True(Shown("Game"));
        Assert.True(GameManager.IsGameStarted);
    }

    [Fact]
    public void MuteAllTurnsSoundAndMusicOffAndOnAndKeepsIt()
    {
        StartGame();
        Tap("Main/charSelect");
        Tap("CharSelect/muteAll");
        Assert.False(SoundManager.IsSoundOn);
        Assert.False(SoundManager.IsMusicOn);
        // The default of 1 in this read means a 0 can only come from a stored value.
        Assert.Equal(0, PlayerPrefs.GetInt("musicOn", 1));
        Assert.Equal("offImage", Find<Image>("CharSelect/muteImage").sprite.name);

        Restart();
        Assert.False(SoundManager.IsSoundOn);
        Tap("Main/charSelect");
        Assert.Equal("offImage", Find<Image>("CharSelect/muteImage").sprite.name);
        Tap("CharSelect/muteAll");
        Assert.Equal("onImage", Find<Image>("CharSelect/muteImage").sprite.name);
        // Unmuting writes both flags back as 1, so sound and music are on again after the next
        // start.
        Assert.Equal(1, PlayerPrefs.GetInt("soundOn"));
        Assert.Equal(1, PlayerPrefs.GetInt("musicOn"));
    }
}
