using System;
using System.IO;
using System.Linq;
using BouncePlayer;
using Dalmevia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static TestGame;

/// <summary>The Android side (jobs 16 SDK coin packs, 17, 18, 19, 21, 23) from the player, then the SDK callback rules.</summary>
public class AndroidTests : IDisposable
{
    /// <summary>After each test: the device's default settings, unpaid payments, and no pending quit.</summary>
    public void Dispose()
    {
        // FlowTests start games through TestGame.Start without this class's Start, so the variable
        // is removed here rather than left pointing at this test's settings file for their games.
        Environment.SetEnvironmentVariable("STANDIN_DEVICE_SETTINGS", null);
        // The coin pack test relies on payments starting unpaid before it turns paying on.
        AndroidDevice.PayNextPayments(false);
        // A null target works only because the property is static; the back-key test leaves it
        // true.
        typeof(Application).GetProperty("QuitRequested").SetValue(null, false);
    }

    /// <summary>A fresh game; settings (JSON) replace the device stand-in's settings file, prefs seed the PlayerPrefs file.</summary>
    static GamePlayer Start(string settings = null, string prefs = null)
    {
        string data = TestGame.NewDataFolder();
        string file = settings == null ? null : Path.Combine(TestGame.NewDataFolder(), "device.json");
        if (settings != null) File.WriteAllText(file, settings);
        if (prefs != null) File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs);
        Environment.SetEnvironmentVariable("STANDIN_DEVICE_SETTINGS", file);
        // Cleared on every Start, a second Start in the same test included, so each game's asserts
        // see only its own records.
        foreach (var list in new[] { AndroidDevice.Calls, AndroidDevice.Videos, AndroidDevice.Interstitials, AndroidDevice.Natives, AndroidDevice.Payments, AndroidDevice.RedemptionCodes, AndroidDevice.Toasts })
            list.Clear();
        return TestGame.Start(data);
    }

    /// <summary>
    /// Evaluated on each use, so after a later Start in the same test it reads from whatever the
    /// call returns then.
    /// </summary>
    static MArchiveModule Archive { get { return V.ArchiveModule<MArchiveModule>(); } }

    [Fact]
    public void ExtraBallsVideoAtTheStartOfAPlayedLevelGivesFiveBalls()
    {
        GamePlayer player = Start();
        // A score on stage index 1 marks the first level as played, the case in which the start
        // panel offers the extra-balls video.
        Archive.SetStageScoreByIndexToJson(1, 50);
        Click(player, "home_panel(Clone)/play_button");
        Click(player, "gamestart_panel(Clone)/addball_button");
        Assert.Equal(new[] { "gift" }, AndroidDevice.Videos);
        Assert.False(V.UIModule().IsPanelOnTop(V.Panel<MGameStartPanel>()));
        // After the one "gift" video the start panel is no longer on top and the screen shows the
        // ball text X3+5.
        Assert.Contains("X3+5", player.Screen());
    }

    [Fact]
    public void StartLevelInterstitialFollowsTheOnlineParametersAndNotAfterAdsAreRemoved()
    {
        GamePlayer player = Start();
        // At 3 the play button brings no interstitial, at 4 the "main" one; each case needs a
        // fresh game, as only Start clears the interstitial list.
        Archive.MADStartLevel = 3;
        Click(player, "home_panel(Clone)/play_button");
        Assert.Empty(AndroidDevice.Interstitials);

        player = Start();
        Archive.MADStartLevel = 4;
        Click(player, "home_panel(Clone)/play_button");
        Assert.Equal(new[] { "main" }, AndroidDevice.Interstitials);

        player = Start();
        Archive.MADStartLevel = 4;
        Click(player, "home_panel(Clone)/shop_button");
        AndroidDevice.PayNextPayments(true);
        // The click must land, and being paid, the Remove Ads purchase then stops the interstitial
        // even with the parameter at 4.
        Assert.True(Pointer.Click(UnityEngine.Object.FindObjectsOfType<MStorePurchaseCompView>().First(v => v.BPrice_text.text == "Remove Ads").price_button.gameObject));
        // Idle lets the payment answer arrive before the shop is closed.
        player.Idle();
        V.UIModule().ClosePanel<MShopPanel>();
        player.Idle();
        Click(player, "home_panel(Clone)/play_button");
        Assert.Empty(AndroidDevice.Interstitials);
    }

    [Fact]
    public void AnIdleScreenGetsTheBannerAndAfterThirtySecondsTheNoActionInterstitial()
    {
        GamePlayer player = Start();
        player.Frames(31 * 60);
        Assert.True(AndroidDevice.BannerShown);
        Assert.Contains("noaction", AndroidDevice.Interstitials);
    }

    [Fact]
    public void FailedLevelResultAsksForTheNativeAdOfTheFailedPage()
    {
        GamePlayer player = Start();
        StartLevel(player).Deal2OverGame();
        // Native ad requests are recorded as text ending in the page after a comma; only the
        // failed page is asked for.
        player.Idle();
        Assert.Contains(AndroidDevice.Natives, n => n.EndsWith(",failed"));
        Assert.DoesNotContain(AndroidDevice.Natives, n => n.EndsWith(",success"));
    }

    [Fact]
    public void CoinPackPaidThroughTheSdkGrantsItsCoinsOnlyWhenPaid()
    {
        GamePlayer player = Start();
        Click(player, "home_panel(Clone)/shop_button");
        Button pack = UnityEngine.Object.FindObjectsOfType<MStorePurchaseCompView>()
            .First(v => v.BPrice_text.text == "220").price_button;
        int coins = Archive.GameCoin;

        // With payments unpaid the click still sends product "2" to the device, but the coins stay
        // as they were.
        Assert.True(Pointer.Click(pack.gameObject));
        player.Idle();
        Assert.Equal(new[] { "2" }, AndroidDevice.Payments);
        Assert.Equal(coins, Archive.GameCoin);

        // Paid this time, the same pack adds its 220 coins and the gift tips panel comes to the
        // top.
        AndroidDevice.PayNextPayments(true);
        Assert.True(Pointer.Click(pack.gameObject));
        player.Idle();
        Assert.Equal(coins + 220, Archive.GameCoin);
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MGiftTipsPanel>()));
    }

    [Fact]
    public void GoingToTheMarketGivesItsRewardOnce()
    {
        GamePlayer player = Start();
        int coins = Archive.GameCoin;
        Click(player, "home_panel(Clone)/rate_market_button");
        Click(player, "gotoMarket_panel(Clone)/rate_button");
        Assert.Contains(Application.OpenedUrls, u => u.StartsWith("market://"));
        Assert.Equal(coins + 500, Archive.GameCoin);
        Assert.DoesNotContain("rate_market_button", player.Screen());
        Assert.False(Archive.CanGotoRate());
    }

    [Fact]
    public void ResultAfterTheThirdGameAsksForStarsAndFourOrFiveStarsOpenTheStore()
    {
        // checkCtrl off and the in_app_opts parameter passed as its string; two games already
        // counted, so the failed game here is the third.
        GamePlayer player = Start("{\"checkCtrl\":false,\"onlineParams\":{\"in_app_opts\":\"{rate_pop=3}{rate_pop_type=1}\"}}");
        Archive.PlayChallengeTrack = 2;
        StartLevel(player).Deal2OverGame();
        player.Idle();
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MStarRatePanel>()));
        Click(player, "starrate_panel(Clone)/gstar5_button");
        Assert.True(Archive.IsRate);
        Assert.Contains(Application.OpenedUrls, u => u.Contains("play.google.com/store/apps/details"));
    }

    [Fact]
    public void RedemptionRefusesAnEmptyCodeWithAToastAndTheServiceRefusesAnyOther()
    {
        GamePlayer player = Start();
        int coins = Archive.GameCoin;
        Click(player, "home_panel(Clone)/setting_button");
        Click(player, "setting_panel(Clone)/redemption_button");
        // Pressing submit with the field empty gives one toast and sends no code.
        Click(player, "redemption_panel(Clone)/redemption_button");
        Assert.Equal(new[] { "Please enter a code" }, AndroidDevice.Toasts);
        Assert.Empty(AndroidDevice.RedemptionCodes);

        // The type command answers an empty string when it succeeds; the typed code is then sent
        // once, and the service's answer adds no coins.
        Assert.Equal("", player.Command("type code_inputfield GIFT2024"));
        Click(player, "redemption_panel(Clone)/redemption_button");
        Assert.Equal(new[] { "GIFT2024" }, AndroidDevice.RedemptionCodes);
        Assert.Equal(coins, Archive.GameCoin);
    }

    [Fact]
    public void OnlineSwitchShowsTheContactButtonAndANewOnlineVersionOpensTheUpdatePrompt()
    {
        // The kefu switch plus an upgrade_tips version, with check2updateurl set in the prefs, put
        // the update panel on top at start; its ok button opens the store page.
        GamePlayer player = Start("{\"switches\":{\"kefu\":true},\"onlineParams\":{\"upgrade_tips\":\"{version=2}\"}}", "{\"check2updateurl\":1}");
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MObvevanVersonPanel>()));
        Click(player, "verson_panel(Clone)/ok_button");
        Assert.Contains(Application.OpenedUrls, u => u.Contains("play.google.com/store/apps/details"));
        Click(player, "home_panel(Clone)/setting_button");
        Assert.Contains("setting_panel(Clone)/aboutus_button", player.Screen());

        // Without the settings the same prefs leave the home panel on top, and the settings panel
        // has no aboutus button.
        player = Start(null, "{\"check2updateurl\":1}");
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MHomePanel>()));
        Click(player, "home_panel(Clone)/setting_button");
        Assert.DoesNotContain("aboutus_button", player.Screen());
    }

    [Fact]
    public void BackKeyOnTheHomeScreenExitsThroughTheSdk()
    {
        GamePlayer player = Start();
        // Back on the home screen calls showExit() and asks the application to quit; Dispose
        // clears that request.
        Assert.Equal("", player.Command("back"));
        Assert.Contains("showExit()", AndroidDevice.Calls);
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void AnSdkAnswerRunsTheActionRegisteredForItsKindOnce()
    {
        GamePlayer player = Start();
        int rewards = 0;
        // Two ShowVideo calls before the idle give one run in all of the action registered for the
        // "video" kind.
        MagicSingleton<SDKManager>.Instance.AddAction("video", () => rewards++);
        MagicSingleton<SDKManager>.Instance.ShowVideo("free");
        MagicSingleton<SDKManager>.Instance.ShowVideo("free");
        player.Idle();
        Assert.Equal(1, rewards);
    }

    [Fact]
    public void ShopRemoveAdsAndSuperAimPaidThroughTheSdkAreGranted()
    {
        GamePlayer player = Start();
        Click(player, "home_panel(Clone)/shop_button");
        AndroidDevice.PayNextPayments(true);
        foreach (MStorePurchaseCompView item in UnityEngine.Object.FindObjectsOfType<MStorePurchaseCompView>().Where(v => v.BPrice_text.text == "Remove Ads" || v.BPrice_text.text == "Super Aim"))
            Assert.True(Pointer.Click(item.price_button.gameObject));
        player.Idle();
        // Sorted because the clicks follow the order FindObjectsOfType returns, which the test
        // does not fix.
        Assert.Equal(new[] { "20001", "20002" }, AndroidDevice.Payments.OrderBy(p => p));
        Assert.True(Archive.IsRemovedAd());
        Assert.True(Archive.IsSuperAimPlayer());
    }
}
