/*
 * Drives purchases through the game's buttons and its IAP module, with `StandInStore` (Unity IAP
 * products) and `AndroidDevice` (SDK payments) deciding whether the next purchase or payment is
 * paid. Each test boots a fresh game through `TestGame.Start`, optionally switches a payer to pay,
 * clicks, and then checks archive flags, coin counts and screen text. `Dispose` switches both
 * payers back to unpaid, so a paying store never carries over into a test that expects the
 * default.
 */
using System;
using System.Linq;
using BouncePlayer;
using Dalmevia;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static TestGame;

/// <summary>Purchases through the game's own code: Unity IAP answers unpaid unless a test sets the store to pay.</summary>
public class PurchaseTests : IDisposable
{
    public void Dispose()
    {
        // xUnit makes a new instance for each test and disposes it afterwards, so both resets run
        // after every test, whichever payer that test switched on.
        StandInStore.PayNextPurchases(false);
        AndroidDevice.PayNextPayments(false);
    }

    /// <summary>
    /// Fetched on each access rather than cached, so it always returns the module of the game run
    /// that `TestGame.Start` last restarted.
    /// </summary>
    static MArchiveModule Archive { get { return V.ArchiveModule<MArchiveModule>(); } }

    /// <summary>A purchase button, then one second: the store answers and the game's tips show (an error tip closes itself after three).</summary>
    static void Buy(GamePlayer player, string path)
    {
        // An empty reply means the touch was taken; any other text fails the assertion.
        Assert.Equal("", player.Command("click " + path));
        // Runs a fixed 60 frames instead of `Idle`, so the answer's tip, including an error tip
        // that closes itself, is still on screen when the test reads it.
        player.Frames(60);
    }

    [Fact]
    public void UnpaidPurchasesFromPauseAndResultGrantNothing()
    {
        GamePlayer player = TestGame.Start();
        Click(player, "player_button");
        Click(player, "restore_button");
        // The restore button must not report an unavailable store, which shows the store finished
        // setting up.
        Assert.DoesNotContain("The store is not available", player.Screen());
        player.Command("back");
        player.Idle();

        GamingScene scene = StartLevel(player);
        Click(player, "pause_button");
        Click(player, "pause_panel(Clone)/removead_button");
        Click(player, "pause_panel(Clone)/superaim_button");
        // Unpaid purchases are still asked of the store: the last two recorded product ids must be
        // these two, in click order.
        Assert.Equal(new[] { "com.standin.bounce.removeads", "com.standin.bounce.superaim" }, StandInStore.Purchases.Skip(StandInStore.Purchases.Count - 2));
        Click(player, "pause_panel(Clone)/right_button");
        scene.Deal2OverGame();
        player.Idle();
        Click(player, "over_panel(Clone)/superaim_button");
        // The result panel's super aim goes through `AndroidDevice` payments, not the IAP store.
        Assert.Equal("6", AndroidDevice.Payments.Last());
        Assert.False(Archive.IsRemovedAd());
        Assert.False(Archive.IsSuperAimPlayer());
    }

    [Fact]
    public void PausePanelSellsRemoveAdsAndSuperAimWhenTheStorePays()
    {
        GamePlayer player = TestGame.Start();
        StandInStore.PayNextPurchases(true);
        StartLevel(player);
        Click(player, "pause_button");
        Buy(player, "pause_panel(Clone)/removead_button");
        // `Buy` is used here rather than `Click`, so the confirmation tip is still readable.
        Assert.True(Archive.IsRemovedAd());
        Assert.Contains("Ads removed!", player.Screen());
        Click(player, "error_tips_panel(Clone)/close_button");
        Click(player, "pause_panel(Clone)/superaim_button");
        Assert.True(Archive.IsSuperAimPlayer());
        Assert.Contains("Super Aim unlocked for good", player.Screen());

        // Closed through the UI module instead of a button.
        V.UIModule().ClosePanel<MSuperAimTipPanel>();
        Click(player, "pause_panel(Clone)/right_button");
        Click(player, "pause_button");
        // Once super aim is owned, the reopened pause panel no longer offers it.
        Assert.Null(player.FindButton("pause_panel(Clone)/superaim_button"));
    }

    [Fact]
    public void ResultPanelSuperAimIsGrantedWhenTheSdkPays()
    {
        GamePlayer player = TestGame.Start();
        AndroidDevice.PayNextPayments(true);
        StartLevel(player).Deal2OverGame();
        player.Idle();
        Click(player, "over_panel(Clone)/superaim_button");
        Assert.True(Archive.IsSuperAimPlayer());
        Assert.Contains("Super Aim unlocked for good", player.Screen());
    }

    [Fact]
    public void LimitedPromotionIsQueuedAtItsLevelShownWithItsCountdownAndBought()
    {
        GamePlayer player = TestGame.Start();
        // With three stages unlocked, home offers the level whose `sortIndex` is 3, where the
        // promotion is queued.
        Archive.UnlockedStageCount = 3;
        GamingScene scene = StartLevel(player);
        Assert.Equal(3, ((BaseStageBlockMgr)scene.blockMgr).stageRowdata.sortIndex);
        scene.Deal2OverGame();
        player.Idle();
        string screen = player.Screen();
        Assert.Contains("Starter pack 50% off", screen);
        // The countdown is read right after it starts, so the hours field still shows 23.
        Assert.Matches(@"Limited offer\n  text   23:\d\d:\d\d", screen);

        // Nothing pays yet, so the first buy fails with an error tip. The paid buy that follows
        // adds exactly 600 coins and removes the offer.
        Buy(player, "promotion_panel(Clone)/buy_button");
        Assert.Contains("Purchase failed", player.Screen());
        Click(player, "error_tips_panel(Clone)/close_button");
        int coins = Archive.GameCoin;
        StandInStore.PayNextPurchases(true);
        Buy(player, "promotion_panel(Clone)/buy_button");
        Assert.Equal(coins + 600, Archive.GameCoin);
        Assert.DoesNotContain("Starter pack", player.Screen());
    }

    [Fact]
    public void VipSubscribesOnceAndGivesItsCoins()
    {
        GamePlayer player = TestGame.Start();
        V.UIModule().OpenPanel<MVipFullPanel>(true);
        player.Idle();
        Click(player, "vipfull_panel(Clone)/week_button");
        // An unpaid week click leaves no subscription.
        Assert.False(Archive.IsInSubscriptionState());

        StandInStore.PayNextPurchases(true);
        Click(player, "vipfull_panel(Clone)/week_button");
        Assert.True(Archive.IsInSubscriptionState());
        // A fresh data folder starts at 0 coins, so 300 is the subscription's grant alone.
        Assert.Equal(300, Archive.GameCoin);
        string screen = player.Screen();
        Assert.Contains("You are a VIP", screen);
        Assert.DoesNotContain("vipfull_panel", screen);
        Assert.Contains("home_panel", screen);

        // The count of store requests so far. While subscribed, the month and year buttons must
        // not add to it.
        int asked = StandInStore.Purchases.Count;
        V.UIModule().OpenPanel<MVipFullPanel>(true);
        player.Idle();
        Click(player, "vipfull_panel(Clone)/month_button");
        Click(player, "vipfull_panel(Clone)/year_button");
        Assert.Equal(asked, StandInStore.Purchases.Count);
    }

    [Fact]
    public void FestivalPacksGiveCoinsAndTheirBalls()
    {
        GamePlayer player = TestGame.Start();
        StandInStore.PayNextPurchases(true);
        // Asks for product 30001 directly, without any panel.
        V.IAP().RequestPurchasing(30001);
        player.Idle();
        Assert.Equal(1600, Archive.GameCoin);
        Assert.True(new[] { 11001, 11002, 11003 }.All(Archive.IsUnlockedBall));
        Assert.Contains("hlwreward_panel", player.Screen());

        V.IAP().RequestPurchasing(30002);
        player.Idle();
        // The running total doubles to 3200, so the second pack also gives 1600 coins.
        Assert.Equal(3200, Archive.GameCoin);
        Assert.True(new[] { 12001, 12002, 12003 }.All(Archive.IsUnlockedBall));
        Assert.True(ES3.Load("2018christmaspay", false));
    }

    [Fact]
    public void AnOrderAlreadyRecordedIsNotGrantedAgain()
    {
        GamePlayer player = TestGame.Start();
        StandInStore.PayNextPurchases(true);
        V.IAP().RequestPurchasing(3);
        player.Idle();
        Assert.Equal(600, Archive.GameCoin);

        JObject receipt = JObject.Parse(V.IAP().GetStoreProduct(3).receipt);
        // Each level of the receipt is a JSON string inside JSON: `Payload`, then `json`, then
        // `orderId`, so it is parsed three times.
        string orderId = (string)JObject.Parse((string)JObject.Parse((string)receipt["Payload"])["json"])["orderId"];
        // Recording the order id as done makes the game treat a second delivery of it as already
        // granted, so the coins stay at 600.
        PlayerPrefs.SetString(orderId, "done");
        StandInStore.DeliverAgain("com.standin.bounce.coins600");
        player.Idle();
        Assert.Equal(600, Archive.GameCoin);
    }
}
