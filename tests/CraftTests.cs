/*
 * Drives the whole game through its UI from the shop's point of view, checking coins and unlocked
 * jellies in PlayerPrefs. Each test sets coins and unlocked jellies in PlayerPrefs, starts the
 * game and taps through main menu, character select and the unlock or repaint screen. Waits after
 * each tap give the screens' timed transitions a chance to finish before asserting. Restart
 * re-reads the saved data, so the checks after it prove a purchase was persisted and not only held
 * in memory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Crafting and repainting jellies for coins, free social jellies, and coins for a watched video.</summary>
public class CraftTests : GameTest
{
    /// <summary>
    /// Read on each use, so after Restart it gives the newly built manager, not the one from
    /// before.
    /// </summary>
    private CharacterManager Chars => MonoBehaviourSingleton<CharacterManager>.Instance;

    /// <summary>
    /// Fader state is read from the alpha of the fader's "graphics" image: 1 shown, 0.5 dimmed and
    /// 0 hidden in these tests.
    /// </summary>
    private float Alpha(string path) => Find<Image>(path + "/graphics").color.a;

    /// <summary>
    /// Prefs are written before StartGame so the game loads them at start; unlocked is stored as
    /// given and read back by the game as the list of owned jellies.
    /// </summary>
    private void OpenCraft(int coins, string unlocked = "")
    {
        PlayerPrefs.SetInt("Coins", coins);
        PlayerPrefs.SetString("UnlockedChars", unlocked);
        StartGame();
        Tap("Main/charSelect");
        // The 1.5 seconds cover the switch from character select to the unlock screen; a shorter
        // wait would leave CharUnlock not yet active.
        Tap("CharSelect/unlockBtn", 1.5f);
        Assert.True(Shown("CharUnlock"));
    }

    [Fact]
    public void CraftWithEnoughCoinsAddsAJellyForCharacterCostAndKeepsIt()
    {
        OpenCraft(150);
        // With only the starting jelly owned the counter reads one of six.
        Assert.Equal("1 / 6", Label("CharUnlock/jellysCount"));
        Assert.True(Find<UIElementsFading>("CharUnlock/offerFader").isFaded);
        Assert.Equal(1f, Alpha("CharUnlock/unlockFader"));

        // The 6 seconds cover the craft animation and the return to character select.
        Tap("CharUnlock/unlock", 6f);
        Assert.True(Shown("CharSelect"));
        // Coins drop from 150 to 50, which pins the craft price at 100.
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(2, Chars.UnlockedIds.Count);
        CharId crafted = Chars.UnlockedIds[1];
        // Which jelly is crafted is not fixed, so the test only requires one of the three
        // craftable ones.
        Assert.Contains(crafted, new[] { CharId.Jelly2, CharId.Jelly3, CharId.Jelly4 });
        Assert.Equal(crafted, Find<GUICharacterSelectScreen>("CharSelect").GetSelectedCharId());

        // After a restart the crafted jelly must still follow the starting one, which proves it
        // was saved.
        Restart();
        Assert.Equal(new List<CharId> { CharId.Jelly1, crafted }, Chars.UnlockedIds);
    }

    [Fact]
    public void ShortOfCoinsNothingIsCraftedAndAWatchedVideoGivesCoinsCountedInThePopup()
    {
        OpenCraft(30);
        // At 30 coins, below the price of 100, the craft button is dimmed to half alpha and
        // tapping it leaves coins and jellies unchanged.
        Assert.Equal(0.5f, Alpha("CharUnlock/unlockFader"));
        Tap("CharUnlock/unlock", 3f);
        Assert.True(Shown("CharUnlock"));
        Assert.Single(Chars.UnlockedIds);
        Assert.Equal(30, PlayerPrefs.GetInt("Coins"));
        Assert.False(Find<UIElementsFading>("CharUnlock/offerFader").isFaded);
        Assert.Equal(1f, Alpha("CharUnlock/offerFader"));

        Tap("CharUnlock/offerButton", 0.5f);
        // Coins go from 30 to 55, so one watched video is worth 25 coins here.
        Assert.Equal(55, PlayerPrefs.GetInt("Coins"));
        Assert.True(Shown("Money"));
        // The popup starts at the old balance and counts up to the new one within 3 seconds, then
        // closes.
        Assert.Equal("30", Label("Money/currentCoins"));
        Assert.Equal(0f, Alpha("CharUnlock/offerFader"));
        Run(3f);
        Assert.Equal("55", Label("Money/currentCoins"));
        Assert.False(Shown("Money"));

        Tap("CharUnlock/cancel");
        Assert.True(Shown("CharSelect"));
        Assert.False(Shown("CharUnlock"));
    }

    [Fact]
    public void SocialButtonsGiveTheirJellyForFree()
    {
        OpenCraft(0);
        Tap("CharUnlock/btnFacebook", 6f);
        Assert.True(Shown("CharSelect"));
        Assert.Contains(CharId.Facebook, Chars.UnlockedIds);

        Tap("CharSelect/unlockBtn", 1.5f);
        // Once used, a social button is no longer offered.
        Assert.False(Shown("CharUnlock/btnFacebook"));
        Tap("CharUnlock/btnTwitter", 6f);
        Assert.Equal(new List<CharId> { CharId.Jelly1, CharId.Facebook, CharId.Twitter }, Chars.UnlockedIds);
        // Both social jellies are added with zero coins, so they cost nothing.
        Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void WithEveryJellyBoughtTheScreenSaysSoAndCraftDoesNothing()
    {
        // All four craftable ids already owned, so the screen shows its coming-soon part in place
        // of the craft controls.
        OpenCraft(500, "[1,2,3,4]");
        Assert.True(Shown("CharUnlock/comingSoonRoot"));
        Assert.False(Shown("CharUnlock/unlockRoot"));
        Tap("CharUnlock/unlock", 6f);
        Assert.True(Shown("CharUnlock"));
        Assert.Equal(500, PlayerPrefs.GetInt("Coins"));
        // No new character is left to give, so a tap on craft changes neither coins nor jellies.
        Assert.Null(Chars.GetNewCharacter());
        Assert.Equal(4, Chars.UnlockedIds.Count);
    }

    [Fact]
    public void RepaintKeepsTheChosenColourForRepaintCostAndShortOfCoinsOffersAVideo()
    {
        PlayerPrefs.SetInt("Coins", 80);
        StartGame();
        Tap("Main/charSelect");
        Tap("CharSelect/repaintBtn", 3f);
        Assert.True(Shown("CharRepaint"));
        ScrollDragListener drag = Find<ScrollDragListener>("CharRepaint/contentRect");
        drag.OnBeginDrag(new PointerEventData(null));
        // A 300-pixel leftward drag moves the colour list one step, to the colour the assertions
        // below expect.
        drag.OnDrag(new PointerEventData(null) { delta = new Vector2(-300f, 0f) });
        drag.OnEndDrag(new PointerEventData(null));
        Run(0.5f);
        Tap("CharRepaint/repaint", 4f);
        Assert.True(Shown("CharSelect"));
        // 80 minus 50 coins, so a repaint costs 50.
        Assert.Equal(30, PlayerPrefs.GetInt("Coins"));
        Assert.Equal("Cherry", Find<GUICharacterSelectScreen>("CharSelect").GetSelectedCharRenderer().CachedRenderer.sharedMaterial.name);
        // The chosen colour is saved under CHARS_COLORS keyed by the jelly's name.
        Assert.Contains("\"Jelly1\":2", PlayerPrefs.GetString("CHARS_COLORS"));
        Restart();
        Assert.Equal(ColorType.Cherry, MonoBehaviourSingleton<RepaintManager>.Instance.GetColorTypeForCharId(CharId.Jelly1));

        Tap("Main/charSelect");
        Tap("CharSelect/repaintBtn", 3f);
        // With 30 coins, below the repaint price, the tap keeps the repaint screen open and leaves
        // coins and colour as they were.
        Tap("CharRepaint/repaint", 2f);
        Assert.True(Shown("CharRepaint"));
        Assert.Equal(30, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(ColorType.Cherry, MonoBehaviourSingleton<RepaintManager>.Instance.GetColorTypeForCharId(CharId.Jelly1));
        // Short of coins, the video offer is shown rather than faded out.
        Assert.False(Find<UIElementsFading>("CharRepaint/offerFader").isFaded);

        Tap("CharRepaint/cancel", 2f);
        Assert.True(Shown("CharSelect"));
        Assert.False(Shown("CharRepaint"));
    }
}
