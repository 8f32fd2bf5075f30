/*
 * Tests single rules inside this process instead of through the host. The constructor points
 * PERSISTENT_DATA_PATH at a new temp folder, switches to the invariant culture and sends Console
 * output into _out; Dispose undoes all three and destroys the objects Inactive made. Console.Out,
 * the culture and the environment belong to the whole process, so these swaps rely on the assembly
 * setting that turns off parallel tests. Tests read what was printed through Lines(), clearing the
 * buffer first where earlier output would get in the way, and StartAnalytics brings up the
 * providers a single time for the whole process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AlreNor.Libs.JSON;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.ExternalServices.IAP;
using AlreNor.Services.MetaGame.Shop;
using DashValley.Ui.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules, branches and error paths the jobs rest on, in process. Each test gets a fresh data folder
/// and reads what the providers and Debug print. Static state lives on between tests, so each uses keys,
/// levels and mode names of its own.
/// </summary>
public sealed class RuleTests : IDisposable
{
    const string NoAds = "com.alrenor.dashvalley.noads";
    /// <summary>
    /// Receives everything written to Console during a test; tests clear its StringBuilder to start
    /// reading afresh.
    /// </summary>
    readonly StringWriter _out = new StringWriter();
    readonly TextWriter _oldOut = Console.Out;
    readonly string _oldPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
    readonly CultureInfo _oldCulture = CultureInfo.CurrentCulture;
    readonly List<GameObject> _made = new List<GameObject>();
    /// <summary>
    /// Ten hex characters of a new Guid, put into keys, mode names and event names so entries left
    /// by other tests cannot match this test's.
    /// </summary>
    readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 10);

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own data folder and its
    /// own capture.
    /// </summary>
    public RuleTests()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("dash-rules-").FullName);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.SetOut(_out);
    }

    public void Dispose()
    {
        Console.SetOut(_oldOut);
        CultureInfo.CurrentCulture = _oldCulture;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _oldPath);
        foreach (var go in _made) UnityEngine.Object.Destroy(go);
    }

    // An inactive object: its components do not wake, so no singleton or global listener is set.
    GameObject Inactive(string name)
    {
        var go = new GameObject("rt-" + name);
        go.SetActive(false);
        _made.Add(go);
        return go;
    }

    /// <summary>
    /// Trimming '\r' lets each line be compared whole, whatever line ending Console writes.
    /// </summary>
    List<string> Lines() => _out.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToList();

    // The providers as the game starts them, once a process (each Init adds them again); one frame lets Tenjin's Start run.
    static bool _analyticsStarted;
    void StartAnalytics()
    {
        if (!_analyticsStarted) AnalyticsCenter.Init();
        _analyticsStarted = true;
        EngineLoop.Frame(0f);
        // Clearing after the frame drops the start-up lines, so Lines() then holds only what the
        // test itself causes.
        _out.GetStringBuilder().Clear();
    }

    [Theory]
    [InlineData(false, 5, 7, 1, false)] // stage 2 sits on 7's cycle but before the offset
    [InlineData(false, 5, 7, 11, true)] // stage 12 = 7 + 5
    [InlineData(false, 5, 3, 3, false)] // stage 4: past the offset, off the cycle
    [InlineData(true, 3, 2, 2, true)]   // session wins count from 0, not one-based
    public void StageModulo_MatchesTheCycleFromTheOffsetOnly(bool session, int modulo, int offset, int count, bool expected)
    {
        var stage = Inactive("stage").AddComponent<MyStageController>();
        // Session checks set NbStageSession and stage checks set CurrentStage. In the data
        // comments a stage is CurrentStage + 1, so 11 is stage 12, which is offset 7 plus one
        // cycle of 5; session counts are taken as they are.
        if (session)
        {
            stage.NbStageSession = count;
            Assert.Equal(expected, stage.IsStageSessionModulo(modulo, offset));
        }
        else
        {
            stage.CurrentStage = count;
            Assert.Equal(expected, stage.IsStageModulo(modulo, offset));
        }
    }

    [Fact]
    public void GameEvents_CountAttemptsAboveTheBestClearedLevel_RetriesByLevel_AndSaveAndLoadThem()
    {
        StartAnalytics();
        var mode = "rt-mode-" + _id;
        // A random even level from 200000 to 1799998; level + 1 is the second level played.
        int level = new System.Random().Next(100000, 900000) * 2;
        void Play(int lvl, COMPLETION_STATUS status)
        {
            GameEvents.StartGame(mode, lvl);
            GameEvents.EndGame(status, 0f, "(Spike");
        }
        // Keeps only Facebook lines of this test's mode; the comma after the mode stops a longer
        // mode name that begins the same way from matching.
        List<string> Sent(string evt) => Lines().Where(l => l.StartsWith("[Facebook] " + evt) && l.Contains("{mode=" + mode + ",")).ToList();
        string Line(string evt, int lvl) => "[Facebook] " + evt + " {mode=" + mode + ", level=" + lvl + "}";

        Play(level, COMPLETION_STATUS.FAIL);
        Play(level, COMPLETION_STATUS.FAIL);
        Play(level, COMPLETION_STATUS.COMPLETE);  // third attempt clears the level
        Play(level + 1, COMPLETION_STATUS.FAIL);  // attempts start again from 1
        Play(level, COMPLETION_STATUS.FAIL);      // a cleared level replayed is a retry
        Play(level, COMPLETION_STATUS.COMPLETE);  // and stays one when completed again

        // Trace: attempts 1, 2 and 3 at level, the third clearing it, then attempt 1 at level + 1.
        // The two later plays of the cleared level send retry instead, and reached goes out only
        // once, for the clear.
        Assert.Equal(new[] { Line("game attempt 1", level), Line("game attempt 2", level), Line("game attempt 3", level), Line("game attempt 1", level + 1) },
            Sent("game attempt"));
        Assert.Equal(new[] { Line("game reached", level) }, Sent("game reached"));
        Assert.Equal(new[] { Line("game retry", level), Line("game retry", level) }, Sent("game retry"));

        var saved = DataCache.GetJSONObject("EVENTS_CACHEKEY");
        Assert.NotNull(saved);
        // After the six plays the saved object holds 2 retries under the level's own key, the
        // cleared level for the mode, and 1 attempt for the mode, which is the failed try at level
        // + 1.
        Assert.Equal(2, (int)saved[level.ToString()]);
        Assert.Equal(level, (int)saved["lastStageCleared"][mode]);
        Assert.Equal(1, (int)saved["numberOfAttempt"][mode]);

        // Loading happens once a process; forgetting the counters makes the next end of game read them back.
        foreach (var name in new[] { "numberOfRetry", "numberOfAttempt", "lastStageCleared" })
            typeof(GameEvents).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Clearing here leaves only the two plays below in Lines().
        _out.GetStringBuilder().Clear();
        Play(level + 1, COMPLETION_STATUS.FAIL);
        Play(level, COMPLETION_STATUS.FAIL);
        // Attempt 2 continues the saved count of 1, and the level's saved retries go from 2 to 3.
        // This shows the forgotten counters were read back from the cache.
        Assert.Equal(new[] { Line("game attempt 2", level + 1) }, Sent("game attempt"));
        Assert.Equal(new[] { Line("game retry", level) }, Sent("game retry"));
        Assert.Equal(3, (int)DataCache.GetJSONObject("EVENTS_CACHEKEY")[level.ToString()]);
    }

    [Fact]
    public void AdsEvents_KeyIsActionAndType_LocationOnlyWhenGiven_FailCarriesErrorOnly()
    {
        StartAnalytics();
        AdsEvents.InterstitialShown("menu");
        AdsEvents.InterstitialShown("");
        AdsEvents.RewardedFailed("no fill");
        // Only UnityAnalytics lines are compared, and in the order they were sent.
        Assert.Equal(new[]
        {
            "[UnityAnalytics] shown interstitial {location=menu}",
            "[UnityAnalytics] shown interstitial {}",
            "[UnityAnalytics] fail rewarded {error=no fill}",
        }, Lines().Where(l => l.StartsWith("[UnityAnalytics] ")));
    }

    [Fact]
    public void FacebookAndUnityProviders_SplitColonKeys_FacebookSendsTheFloatValue()
    {
        // The providers are built directly, without StartAnalytics. "a:b:c" becomes event a with
        // name=b and key2=c added after the given keys, and Facebook prints the value 3 after the
        // event name and leaves it out of the braces.
        new FacebookAnalytics().SendEvent("a:b:c", new Dictionary<string, object> { ["value"] = 3f, ["x"] = "y" });
        new FacebookAnalytics().SendEvent("plain", null);
        // No value here; the fourth part of the key goes on to key3.
        new UnityAnalytics().SendEvent("u:v:w:z", null);

        var lines = Lines();
        Assert.Contains("[Facebook] a 3 {x=y, name=b, key2=c}", lines);
        Assert.Contains("[Facebook] plain {}", lines);
        Assert.Contains("[UnityAnalytics] u {name=v, key2=w, key3=z}", lines);
    }

    [Theory]
    [InlineData("START_GAME", "fail", false, "progression Start stage 4")]
    [InlineData("END_GAME", "fail", false, "progression Fail stage 4 score=12")]
    [InlineData("END_GAME", "win", false, "progression Complete stage 4 score=12")]
    [InlineData("EARNED_RESOURCES", null, false, "resource Source coins 5 skin sheep")]
    [InlineData("SPENT_RESOURCES", null, false, "resource Sink coins 5 skin sheep")]
    [InlineData("rt design", null, false, "design rt design 1")]
    [InlineData("rt design", null, true, "design rt design 3")]
    public void GameAnalyticsProvider_ChoosesTheEventKindByKey(string key, string status, bool withValue, string expected)
    {
        // One dictionary holds the fields of every event kind, so each row shows which fields its
        // kind reads. status picks Fail or Complete for END_GAME, and START_GAME prints no score.
        var parameters = new Dictionary<string, object>
        {
            ["progression01"] = "stage", ["progression02"] = 4, ["status"] = status, ["score"] = 12f,
            ["name"] = "coins", ["amount"] = 5f, ["itemType"] = "skin", ["itemId"] = "sheep",
        };
        // A design event prints 1 without a value and the given 3 with one.
        if (withValue) parameters["value"] = 3f;
        new GameAnalyticsProvider().SendEvent(key, parameters);
        Assert.Equal(new[] { "[GameAnalytics] " + expected }, Lines().Where(l => l.StartsWith("[GameAnalytics] ")));
    }

    [Fact]
    public void AnalyticsCenter_EveryProviderGetsTheFloatValue_TheCallersDictionaryStaysAsGiven_AndAProviderFailureStopsNoOther()
    {
        StartAnalytics();
        var caller = new Dictionary<string, object> { ["level"] = 4 };
        AnalyticsCenter.SendEvent("rt float " + _id, 7f, caller);
        AnalyticsCenter.SendEvent("rt plain " + _id, caller);  // as "game reached" follows "game attempt"
        var lines = Lines();
        // Facebook casts the boxed value to float and takes it out of its copy; the providers after it still get it.
        Assert.Contains("[Facebook] rt float " + _id + " 7 {level=4}", lines);
        Assert.Contains("[GameAnalytics] design rt float " + _id + " 7", lines);
        Assert.Contains("[Tenjin] rt float " + _id + " 7", lines);
        // The second send reuses the caller's dictionary, and UnityAnalytics still prints only
        // level, so the first send left no value key in it.
        Assert.Contains("[UnityAnalytics] rt plain " + _id + " {level=4}", lines);
        Assert.Contains("[Tenjin] rt plain " + _id, lines);
        Assert.DoesNotContain(lines, l => l.StartsWith("Exception: "));

        // An achievement's int count reaches the providers as a float value.
        GameEvents.AchievementUnlocked("rt achievement " + _id, 3);
        lines = Lines();
        Assert.Contains("[Facebook] achievement unlocked 3 {name=rt achievement " + _id + "}", lines);
        Assert.Contains("[GameAnalytics] design achievement unlocked 3", lines);
        Assert.DoesNotContain(lines, l => l.StartsWith("Exception: "));

        // Facebook, the first provider, cannot cast a boxed int: logged, and the others still get the event.
        _out.GetStringBuilder().Clear();
        AnalyticsCenter.SendEvent("rt int " + _id, new Dictionary<string, object> { ["value"] = 2 });
        lines = Lines();
        // The exception shows up as a printed line; had it escaped SendEvent, the call above would
        // already have failed the test.
        Assert.Contains(lines, l => l.StartsWith("Exception: InvalidCastException"));
        Assert.DoesNotContain(lines, l => l.StartsWith("[Facebook] rt int"));
        Assert.Contains("[UnityAnalytics] rt int " + _id + " {value=2}", lines);
        Assert.Contains("[Tenjin] rt int " + _id + " 2", lines);
    }

    [Fact]
    public void DataCache_ShortEntryExpires_MinusOneStays_AbsentIsNull()
    {
        string shortKey = "rt-short-" + _id, foreverKey = "rt-forever-" + _id;
        // The last argument is the lifetime: 1 for the short entry, and -1 for one that does not
        // expire.
        DataCache.CacheJSONObject(shortKey, new JSONObject().Add("v", 1), 1);
        DataCache.CacheJSONObject(foreverKey, new JSONObject().Add("v", 2), -1);
        Assert.Null(DataCache.GetJSONObject("rt-absent-" + _id));
        Assert.Equal(1, (int)DataCache.GetJSONObject(shortKey)["v"]);

        var clock = Stopwatch.StartNew();  // whole-second expiry: gone within two seconds
        // Polls every 100 ms and gives up after 2.5 s, so the test fails only if the entry is
        // still there by then.
        while (DataCache.GetJSONObject(shortKey) != null && clock.ElapsedMilliseconds < 2500)
            Thread.Sleep(100);
        Assert.Null(DataCache.GetJSONObject(shortKey));
        Assert.Equal(2, (int)DataCache.GetJSONObject(foreverKey)["v"]);
    }

    [Fact]
    public void UserDataSaver_SharesModulesByName_ScoreRaisesBestStageOnlyWhenHigher()
    {
        Assert.Same(UserDataSaver.AddModule<ScoreSaveModule>("score"), UserDataSaver.AddModule<ScoreSaveModule>("score"));
        var name = "rt-score-" + _id;
        var first = UserDataSaver.AddModule<ScoreSaveModule>(name);
        var second = UserDataSaver.AddModule<ScoreSaveModule>(name);
        var other = UserDataSaver.AddModule<ScoreSaveModule>(name + "-other");

        // Trace: setting 5 makes the best 5; 3 lowers the score but leaves the best at 5; 8 raises
        // both to 8. Writes through first are read through second, which shares its module.
        first.Score = 5;
        Assert.Equal(5, second.Score);
        Assert.Equal(0, other.Score);
        first.Score = 3;
        Assert.Equal(3, second.Score);
        Assert.Equal(5, second.GetBestScore("stage"));
        first.Score = 8;
        Assert.Equal(8, second.GetBestScore("stage"));

        // Read back from the USER_DATA cache entry, keyed by module name, with no save call in
        // between.
        var saved = DataCache.GetJSONObject("USER_DATA")[name];  // Score writes through at once
        Assert.Equal(8, (int)saved["score"]);
        Assert.Equal(8, (int)saved["best_stage"]);
    }

    [Fact]
    public void EventListenerPool_DropsSubscribersOfDestroyedObjects_AndNotifiesAnUnchangedValue()
    {
        var pool = EventListenerCenter.GetPool("rt-pool-" + _id);
        GameObject gone = new GameObject("rt-gone"), kept = new GameObject("rt-kept");
        _made.Add(kept);
        var got = new List<string>();
        pool.SubscribeUntilDestroy<int>("k", gone, v => got.Add("gone" + v));
        pool.SubscribeUntilDestroy<int>("k", kept, v => got.Add("kept" + v));
        UnityEngine.Object.Destroy(gone);
        EngineLoop.Frame(0f);

        pool.SetValueAndForceNotify("k", 1);
        pool.SetValueAndForceNotify("k", 1);
        // Setting the same value 1 twice notifies kept twice; no call reaches gone, which was
        // destroyed a frame before.
        Assert.Equal(new[] { "kept1", "kept1" }, got);
    }

    [Fact]
    public void TimeManager_PauseStopsTime_SlowMotionAskedWhilePausedComesOnUnpause()
    {
        var time = Inactive("time").AddComponent<MyTimeManager>();
        try
        {
            // Trace: pause sets timeScale and fixedDeltaTime to 0, and slow motion asked while
            // paused keeps them at 0. Unpause brings 0.08 and a fixedDeltaTime of 0.08 × 0.02 =
            // 0.0016, and normal time gives 1.
            time.SetPause();
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, Time.fixedDeltaTime);
            time.StartSlowmotion();
            Assert.Equal(0f, Time.timeScale);
            time.UnsetPause();
            Assert.Equal(0.08f, Time.timeScale);
            Assert.Equal(0.08f * 0.02f, Time.fixedDeltaTime, 6);
            time.StartNormalTime();
            Assert.Equal(1f, Time.timeScale);
        }
        finally
        {
            // Time scale and fixed step are global, so they go back to 1 and 0.02 even when an
            // assert fails.
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
        }
    }

    [Fact]
    public void LevelTexts_ShowTheStageOverTheNextTen()
    {
        var ui = Inactive("ui").AddComponent<MyUIController>();
        var texts = new[] { Inactive("t1").AddComponent<TextMeshProUGUI>(), Inactive("t2").AddComponent<TextMeshProUGUI>() };
        ui._levelText.AddRange(texts);
        // The number shown is the argument plus 1: 8 gives 9/10, while 9 gives 10, which already
        // moves the total on to 20.
        ui.UpdateLevelTexts(8);
        Assert.All(texts, t => Assert.Equal("9/10", t.text));
        ui.UpdateLevelTexts(9);
        Assert.All(texts, t => Assert.Equal("10/20", t.text));
    }

    [Fact]
    public void Shop_LocalActivate_SelectsOnlyOwnedSlots_AndExactlyOne()
    {
        var shop = Inactive("shop").AddComponent<MyShopController>();
        // The title field is private, so it is read and set by reflection.
        var titleField = typeof(MyCustomShopProductComponent).GetField("_productTitle", BindingFlags.NonPublic | BindingFlags.Instance);
        // Each slot gets three images and a title text on its own inactive object, then joins
        // shop.Slots in creation order.
        MyCustomShopProductComponent Slot(bool owned, bool activated)
        {
            var go = Inactive("slot");
            var slot = go.AddComponent<MyCustomShopProductComponent>();
            slot._productImage = go.AddComponent<Image>();
            slot._background = go.AddComponent<Image>();
            slot._border = go.AddComponent<Image>();
            titleField.SetValue(slot, go.AddComponent<Text>());
            slot.LocalIsOwned = owned;
            slot.LocalIsActivated = activated;
            shop.Slots.Add(slot);
            return slot;
        }
        string Title(MyCustomShopProductComponent s) => ((Text)titleField.GetValue(s)).text;
        var selected = Slot(true, true);
        var owned = Slot(true, false);
        var locked = Slot(false, false);

        // Activating the locked slot changes nothing: the first slot stays the only one selected.
        shop.LocalActivateProduct(locked);
        Assert.Equal(new[] { true, false, false }, shop.Slots.Select(s => s.LocalIsActivated));

        shop.LocalActivateProduct(owned);
        Assert.Equal(new[] { false, true, false }, shop.Slots.Select(s => s.LocalIsActivated));
        // The slot that was selected now reads complete; the locked one still holds the stub
        // Text's empty default.
        Assert.Equal(new[] { "complete", "selected", "" }, new[] { Title(selected), Title(owned), Title(locked) });
    }

    [Fact]
    public void ShopPage_KeepsTheSkinsTaggedWithItsTag()
    {
        var page = Inactive("page").AddComponent<ClassicShopPage>();
        page.CathegoryTag = "rewarded";
        List<ShopProduct> products = null;
        // products is asserted right after Then returns, so the promise has to settle at once.
        page.GetProducts().Then(list => { products = list; });
        Assert.NotNull(products);
        // Sorted before comparing, so the order the page keeps does not matter.
        Assert.Equal(new[] { "astrosheep", "cloudsheep" }, products.Select(p => p.ProductId).OrderBy(id => id));
        Assert.Same(products, page.ShopProducts);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoAdsPurchase_IsBoughtOnlyWhenTheStoreAnswersPaid(bool paid)
    {
        StartAnalytics();
        // The store's answer is a static switch, put back to false in finally so later tests see
        // an unpaid store.
        Store.StoreClient.AnswersPaid = paid;
        try
        {
            bool bought = false;
            Exception refused = null;
            // Then records success and Catch records the error. Both are checked right after, so
            // the promise settles within Buy.
            IAPManager.Instance.Buy(NoAds).Then(() => { bought = true; }).Catch(e => { refused = e; });
            Assert.Equal(paid, bought);
            Assert.Equal(!paid, refused != null);

            _out.GetStringBuilder().Clear();
            Inactive("ads").AddComponent<MyAdsManager>().BuyNoAdsNoPromise();
            var lines = Lines();
            // try buy is sent either way; buy and buy no ads are sent only when paid, and error
            // buy with a reason only when not paid.
            Assert.Contains("[UnityAnalytics] try buy {item=" + NoAds + "}", lines);
            Assert.Equal(paid, lines.Contains("[UnityAnalytics] buy {item=" + NoAds + "}"));
            Assert.Equal(paid, lines.Contains("[UnityAnalytics] buy no ads {}"));
            Assert.Equal(!paid, lines.Any(l => l.StartsWith("[UnityAnalytics] error buy {item=" + NoAds + ", reason=")));
        }
        finally
        {
            Store.StoreClient.AnswersPaid = false;
        }
    }
}
