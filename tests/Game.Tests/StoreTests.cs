using System;
using System.IO;
using System.Linq;
using GameSparks.StandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// From the start: the catalogue, the store and in-app purchases, spending coins, and lives.
public class StoreTests
{
    private PlayerCommands _cmd;

    private void StartMap(string dataDir = null, bool offline = false)
    {
        _cmd = GameRun.StartMap(dataDir, offline);
    }

    private void Do(params string[] commands)
    {
        foreach (string c in commands) _cmd.Run(c);
    }

    private static T Popup<T>() where T : PopupController { return UIManager.Instance.GetActivePopup<T>(); }

    private static PlayerPersistenceManager Player { get { return PlayerPersistenceManager.Instance; } }

    private static EconomyManager Economy { get { return EconomyManager.Instance; } }

    private static int Owned(string itemId) { return Player.GetItemBalance(itemId); }

    private static string[] Texts(Component root)
    {
        return root.GetComponentsInChildren<TMPro.TMP_Text>().Where(t => t.isActiveAndEnabled).Select(t => t.text).ToArray();
    }

    private static bool Interactable(Component root, string button)
    {
        return root.transform.Find(button).GetComponent<Button>().interactable;
    }

    [Fact]
    public void TheStoreFromTheHudListsItsBundlesWithPricesAndAnUnpaidPurchaseGivesNothing()
    {
        StartMap();
        Do("click CurrencyButton", "wait 1");

        StorePopupController store = Popup<StorePopupController>();
        Assert.NotNull(store);
        StoreItemComponent[] rows = store.GetComponentsInChildren<StoreItemComponent>();
        Assert.Equal(3, rows.Length);
        Assert.Single(store.GetComponentsInChildren<StoreBundleComponent>());
        string[] texts = Texts(store);
        foreach (string shown in new[] { "Handful of coins", "100", "$0.99", "Bag of coins", "550", "$4.99", "Starter bundle", "200", "$2.99", "x200", "x2", "x1" })
            Assert.Contains(shown, texts);

        Do("click BuyButton", "wait 1");
        Assert.Equal(50, Player.HardCurrencyBalance);
        Assert.Equal(0, Owned("ROW_BREAKER"));
        Assert.Same(store, Popup<StorePopupController>());
        Assert.All(rows, row => Assert.True(Interactable(row, "BuyButton")));
    }

    /// <summary>
    /// Enough coins buy the refill; too few open the store over the popup, whose cancel hands the
    /// popup back, and a paid purchase (only a test can make one) is validated by the server, closes
    /// the store and goes on into the refill.
    /// </summary>
    [Fact]
    public void TheLifeRefillPopupRefillsWithCoinsOrOpensTheStoreWhereAPaidPurchaseCompletesIt()
    {
        StartMap();
        Player.ConsumeLife();
        Engine.Run(0.5f);
        Do("click LivesButton", "wait 1");
        LifeRefillPopupController refill = Popup<LifeRefillPopupController>();
        Assert.Contains("12", Texts(refill));
        Do("click BuyButton", "wait 2");
        Assert.Equal(5, Player.CurrentLives);
        Assert.Equal(38, Player.HardCurrencyBalance);
        Assert.Equal(0, Player.PlayerData.NextLifeMs);
        Assert.Null(Popup<LifeRefillPopupController>());

        Player.ConsumeLife();
        Player.ConsumeLife();
        Engine.Run(0.5f);
        Economy.PurchaseVGBundle("ROW_BREAKER_BUNDLE");
        Economy.PurchaseVGBundle("ROW_BREAKER_BUNDLE");
        Engine.Run(0.5f);
        Assert.Equal(8, Player.HardCurrencyBalance);
        Do("click LivesButton", "wait 1", "click BuyButton", "wait 1");
        refill = Popup<LifeRefillPopupController>();
        Assert.NotNull(Popup<StorePopupController>());
        Assert.False(Interactable(refill, "BuyButton"));
        Do("click Cancel", "wait 1");
        Assert.Null(Popup<StorePopupController>());
        Assert.True(Interactable(refill, "BuyButton"));
        Assert.Equal(3, Player.CurrentLives);

        Do("click BuyButton", "wait 1");
        Prime31.GoogleIAB.SetNextPurchasePaidForTest();
        Do("click BuyButton", "wait 2");
        Assert.Null(Popup<StorePopupController>());
        Assert.Null(Popup<LifeRefillPopupController>());
        Assert.Equal(5, Player.CurrentLives);
        Assert.Equal(8 + 200 - 12, Player.HardCurrencyBalance);
        Assert.Equal(6 + 2, Owned("ROW_BREAKER"));
        Assert.Equal(1, Owned("COLOR_BREAKER"));

        // The next purchase is unpaid again.
        Do("click CurrencyButton", "wait 1", "click BuyButton", "wait 1");
        Assert.Equal(196, Player.HardCurrencyBalance);
    }

    /// <summary>
    /// A paid purchase that the server could not validate stays owned; at the next start it is
    /// validated once the player's data is loaded (not before: that threw), granted and consumed,
    /// and a later start grants nothing more.
    /// </summary>
    [Fact]
    public void APurchaseOwnedAtStartIsGrantedOnceThePlayersDataIsLoaded()
    {
        string data = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        StartMap(data);
        GameSparksServer.Reachable = false;
        Engine.Run(0.5f);
        Prime31.GoogleIAB.SetNextPurchasePaidForTest();
        InAppPurchaseManager.Instance.PurchaseProduct("com.evtatix.game.hard_currency_pack_2", "store");
        Engine.Run(1f);
        Assert.Equal(50, Player.HardCurrencyBalance);
        Application.Quit();
        Engine.Run(0.1f);

        var exceptions = new System.Collections.Generic.List<string>();
        Application.LogCallback log = (message, trace, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += log;
        StartMap(data);
        Engine.Run(1f);
        Application.logMessageReceived -= log;
        Assert.Empty(exceptions);
        Assert.Equal(600, Player.HardCurrencyBalance);
        Application.Quit();
        Engine.Run(0.1f);
        StartMap(data);
        Engine.Run(1f);
        Assert.Equal(600, Player.HardCurrencyBalance);
    }

    [Fact]
    public void AffordabilityFollowsTheWalletAndTheKindOfGood()
    {
        StartMap();
        Assert.True(Economy.CanAffordBundle("REFILL_LIVES_BUNDLE"));
        Assert.True(Economy.CanAffordItem("Fountain_2"));
        // Coin packs are sold by the platform store only; reward bundles have no price; an item must be buyable.
        Assert.False(Economy.CanAffordBundle("HARD_CURRENCY_PACK_1"));
        Assert.False(Economy.CanAffordBundle("LEVEL_REWARD_BUNDLE"));
        Assert.False(Economy.CanAffordItem("ENERGY"));
        Assert.False(Economy.CanAffordBundle("NO_SUCH_BUNDLE"));

        Economy.PurchaseVGBundle("COLOR_BREAKER_BUNDLE");
        Economy.PurchaseVGBundle("COLOR_BREAKER_BUNDLE");
        Engine.Run(0.5f);
        Assert.Equal(20, Player.HardCurrencyBalance);
        Assert.False(Economy.CanAffordItem("Fountain_2"));
        Assert.True(Economy.CanAffordItem("Fountain_1"));
        Player.PlayerData.Currency.Remove("HARD_CURRENCY");
        Assert.False(Economy.CanAffordBundle("FIVE_MOVES_1"));
    }

    /// <summary>
    /// A spend charges coins and the server's reply replaces the inventory; what cannot be afforded
    /// is refused before any request; consuming takes the items at once and the server follows.
    /// </summary>
    [Fact]
    public void SpendingAndConsumingGoThroughTheServerAndTheReplyReplacesTheInventory()
    {
        StartMap();
        bool bought = false, refused = false;
        Economy.PurchaseVGBundle("ROW_BREAKER_BUNDLE", () => bought = true);
        Economy.PurchaseItem("Fountain_1", 1);
        Engine.Run(0.5f);
        Assert.True(bought);
        Assert.Equal(50 - 15 - 20, Player.HardCurrencyBalance);
        Assert.Equal(3, Owned("ROW_BREAKER"));
        Assert.Equal(2, Owned("Fountain_1"));

        Economy.PurchaseItem("Fountain_2", 1, null, () => refused = true);
        Assert.True(refused);
        Engine.Run(0.5f);
        Assert.Contains("The purchase could not be completed. Please try again.", Texts(Popup<MessagePopupController>()));
        Assert.Equal(0, Owned("Fountain_2"));

        Economy.ConsumeItem("ROW_BREAKER", 2);
        Assert.Equal(1, Owned("ROW_BREAKER"));
        refused = false;
        Economy.ConsumeItem("ROW_BREAKER", 2, null, () => refused = true);
        Assert.True(refused);
        Engine.Run(0.5f);
        Assert.Equal(1, Owned("ROW_BREAKER"));
    }

    [Fact]
    public void OfflineTheCatalogueComesFromItsCacheAndSpendsAndTheStoreAskForAConnection()
    {
        string data = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        StartMap(data);
        Application.Quit();
        Engine.Run(0.1f);

        StartMap(data, true);
        Assert.True(GameManager.Instance.IsOffline);
        Assert.Equal(12, Economy.GetBundleInfo("REFILL_LIVES_BUNDLE").GetBundleCurrencyCost("HARD_CURRENCY"));
        Assert.Equal("HARD_CURRENCY_PACK_2", Economy.FindIapBundleInfo("COM.EVTATIX.GAME.HARD_CURRENCY_PACK_2").ItemId);
        Assert.Equal(new[] { 10, 20 }, Economy.GetProgressionIds());

        bool refused = false;
        Economy.PurchaseVGBundle("ROW_BREAKER_BUNDLE", null, () => refused = true);
        Engine.Run(0.5f);
        Assert.True(refused);
        Assert.Contains("You need an internet connection for this. Please check your connection and try again.", Texts(Popup<MessagePopupController>()));
        Assert.Equal(50, Player.HardCurrencyBalance);
        UIManager.Instance.CloseAllPopups();
        Engine.Run(1f);

        Do("click CurrencyButton", "wait 1");
        Assert.Null(Popup<StorePopupController>());
        Assert.NotNull(Popup<MessagePopupController>());
    }

    /// <summary>A listed good of a type this build does not know: the catalogue comes from its cache, as when the listing fails.</summary>
    [Fact]
    public void ACatalogueWithAGoodOfAnUnknownTypeComesFromItsCache()
    {
        string data = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        StartMap(data);
        Application.Quit();
        Engine.Run(0.1f);

        var goods = (JArray)JObject.Parse(File.ReadAllText(GameSparksServer.DataFile))["virtualGoods"];
        goods.Add(new JObject { ["shortCode"] = "SEASON_PASS", ["name"] = "Season pass", ["description"] = "Season pass", ["type"] = "SUBSCRIPTION" });
        File.WriteAllText(GameSparksServer.ConfigPath, new JObject { ["virtualGoods"] = goods }.ToString());
        StartMap(data);
        Assert.Equal(12, Economy.GetBundleInfo("REFILL_LIVES_BUNDLE").GetBundleCurrencyCost("HARD_CURRENCY"));
        Assert.Equal(new[] { 10, 20 }, Economy.GetProgressionIds());
    }

    /// <summary>With no life left, the pre-level popup's Play opens the life refill instead of a level.</summary>
    [Fact]
    public void WithNoLifeLeftPlayOpensTheRefillInsteadOfALevel()
    {
        StartMap();
        for (int i = 0; i < 5; i++) Player.ConsumeLife();
        Do("click PlayButton", "wait 1", "click Play", "wait 1");
        Assert.NotNull(Popup<LifeRefillPopupController>());
        Assert.Equal(0, Player.CurrentLives);
        Assert.False(GameSceneManager.Instance.CurrentSceneType == SceneType.BoardScene);
    }

    /// <summary>
    /// A level's start takes a life and starts a 30-minute clock that gives it back; after time
    /// away the lives due are given at once; unlimited lives take none.
    /// </summary>
    [Fact]
    public void ALifeUsedComesBackAfter30MinutesAndTimeAwayGivesTheLivesDue()
    {
        StartMap();
        Player.ConsumeLife();
        Engine.Run(0.5f);
        long start = PlayerClockManager.CurrentEpoch;
        Assert.Equal(4, Player.CurrentLives);
        Assert.InRange(Player.PlayerData.NextLifeMs - start, 29 * 60000 + 59000, 30 * 60000);

        PlayerClockManager.UpdateTimestamp(start + 29 * 60000);
        Engine.Run(0.5f);
        Assert.Equal(4, Player.CurrentLives);
        PlayerClockManager.UpdateTimestamp(start + 30 * 60000);
        Engine.Run(0.5f);
        Assert.Equal(5, Player.CurrentLives);
        Assert.Equal(0, Player.PlayerData.NextLifeMs);

        // Three lives used, then 75 minutes away (offline, so the device's clock counts): two come back.
        Player.ConsumeLife();
        Player.ConsumeLife();
        Player.ConsumeLife();
        long due = Player.PlayerData.NextLifeMs;
        Engine.Run(0.5f);
        Do("pause");
        GameSparksServer.Reachable = false;
        Engine.Run(0.5f);
        PlayerClockManager.UpdateTimestamp(due - 30 * 60000 + 75 * 60000);
        Do("resume", "wait 0.5");
        Assert.Equal(4, Player.CurrentLives);
        Assert.Equal(due + 60 * 60000, Player.PlayerData.NextLifeMs);

        Player.ActivateUnlimitedLives(TimeSpan.FromHours(1));
        Player.ConsumeLife();
        Assert.Equal(5, Player.CurrentLives);
        PlayerClockManager.UpdateTimestamp(PlayerClockManager.CurrentEpoch + 60 * 60000);
        Engine.Run(0.5f);
        Assert.False(Player.HasInfiniteLives);
        Player.ConsumeLife();
        Assert.Equal(4, Player.CurrentLives);
    }
}
