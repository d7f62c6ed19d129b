/*
 * Four tests here check the options popup, sound restored after a promo, and the result-screen
 * gift. PlayUntilGiftOffered plays at most ten runs until the gift panel shows, and ClaimGift taps
 * it and returns the coins gained. The gift tests seed the saved click count or next-gift time to
 * force each gift value: 25, then 20, then 15.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Options popup, sound settings around a promo, and the gift from the result screen.</summary>
public class ServiceTests : GameTest
{
    private void PlayUntilGiftOffered()
    {
        int i = 0;
        do
        {
            // The first pass starts from the main screen; later passes replay from the result
            // screen, with 3 seconds each for the run to end.
            Tap(Shown("Result") ? "Result/replayBtn" : "Main/playBtn", 3f);
        }
        while (++i < 10 && !Shown("Result/giftRoot"));
        Assert.True(Shown("Result/giftRoot"));
    }

    private int ClaimGift()
    {
        int coins = BonusManager.Instance.Coins;
        Tap("Result/giftButton");
        Assert.Equal(BonusManager.Instance.Coins.ToString(), Label("Result/currentCoins"));
        // Claiming clears the ready state until the next gift time.
        Assert.False(NotificationManager.IsGiftReady);
        return BonusManager.Instance.Coins - coins;
    }

    [Fact]
    public void OptionsPopupIgnoresTapsWhileOpeningNoAdsStaysUnpaidRestoreShowsItsMessageAndCloseClosesIt()
    {
        StartGame();
        Tap("Main/charSelect");
        Tap("CharSelect/options", 0.1f);
        // The close tap comes 0.1 seconds into the opening, while taps are ignored, so the popup
        // stays open.
        Tap("Options/closeBtn");
        Assert.True(Shown("Options"));

        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Tap("Options/noAdsBtn");
            Tap("Options/restoreBtn");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.False(HeyzapManager.Instance.IsNoAdsBought);
        // NotEqual also passes when the key was never written and reads as 0.
        Assert.NotEqual(1, PlayerPrefs.GetInt("NoAdsBought"));
        Assert.Contains("AndroidMessage: Restore purchases: ", output.ToString());

        Tap("Options/closeBtn");
        Assert.False(Shown("Options"));
        Assert.True(Shown("CharSelect"));

        // A popup shown while the options close stays shown, and the options still count as closed.
        Tap("CharSelect/options");
        Tap("Options/closeBtn", 0.1f);
        GUIPopupManager.Instance.ShowPopupWithId(PopupId.Money);
        Run(0.5f);
        Assert.True(Shown("Money"));
        Assert.False(Shown("Options"));
        // The private boxes list on the character-select screen is read by reflection; every box
        // must be active again after the options close.
        var boxes = (List<GUIBoxRaycaster>)typeof(GUICharacterSelectScreen).GetField("boxes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<GUICharacterSelectScreen>("CharSelect"));
        Assert.NotEmpty(boxes);
        Assert.All(boxes, b => Assert.True(b.gameObject.activeSelf));
    }

    [Fact]
    public void PromoMutesSoundAndMusicWhileOpenThenRestoresEachAndTheyAreKept()
    {
        StartGame();
        // Music is off before the promo, so it stays false in every recorded pair.
        SoundManager.IsMusicOn = false;
        var heard = new List<(bool sound, bool music)>();
        // The handler ignores its argument and records the two static flags each time OnSoundOn is
        // raised.
        Action<bool> record = on => heard.Add((SoundManager.IsSoundOn, SoundManager.IsMusicOn));
        SoundManager.OnSoundOn += record;
        try
        {
            KetchappPromo.RequestKetchappPromo();
        }
        finally
        {
            SoundManager.OnSoundOn -= record;
        }
        // Sound is first muted with music still off, then sound alone is turned back on.
        Assert.Equal(new[] { (false, false), (true, false) }, heard);

        Restart();
        Assert.True(SoundManager.IsSoundOn);
        // After a restart, the saved settings keep sound on and music off.
        Assert.False(SoundManager.IsMusicOn);
    }

    [Fact]
    public void GiftOnTheResultScreenGives25AndSchedulesTheNext()
    {
        StartGame();
        PlayUntilGiftOffered();
        Assert.Equal(25, ClaimGift());
        Assert.Equal(1, NotificationManager.GiftClickedTimes);
        long next = long.Parse(PlayerPrefs.GetString("NextGiftTime"));
        // NextGiftTime holds UTC ticks as a string, expected 5 to 7 hours after the claim.
        Assert.InRange(next, DateTime.UtcNow.AddHours(5).Ticks, DateTime.UtcNow.AddHours(7).Ticks);
        Assert.False(Find<UnityEngine.UI.Button>("Result/giftButton").enabled);
    }

    [Fact]
    public void GiftDropsBy5DownTo15AndIsReadyAgainOnceItsTimeHasPassed()
    {
        // Starting at one earlier click makes the next gift 20, which is 5 less than 25.
        PlayerPrefs.SetInt("GiftClickedTimes", 1);
        StartGame();
        Assert.True(NotificationManager.IsGiftReady);
        PlayUntilGiftOffered();
        Assert.Equal(20, ClaimGift());

        // A time one minute in the past makes the gift ready again.
        PlayerPrefs.SetString("NextGiftTime", DateTime.UtcNow.AddMinutes(-1).Ticks.ToString());
        Assert.True(NotificationManager.IsGiftReady);
        NotificationManager.GiftClickedTimes = 4;
        PlayUntilGiftOffered();
        // With 4 earlier clicks the value stays at the floor of 15, and the count rises to 5.
        Assert.Equal(15, ClaimGift());
        Assert.Equal(5, NotificationManager.GiftClickedTimes);
    }
}
