/*
 * Drives the built host end to end, one test per player job. Each test hands a command script,
 * split into parts at ';', to HostSession.Run. Run fails the test on a nonzero exit, on any
 * printed "Exception: ", or on a missed command unless allowMisses is set. The test then checks
 * the raw output, the text of each `show` block, or the player and camera numbers that Place
 * parses. Show indexes count only the script's `show` commands, so inserting one shifts every
 * later index. Tests that pass one NewDataFolder to two runs check what the first process saved.
 */
using System.Linq;
using Xunit;
using static HostSession;

/// <summary>
/// One test a job, each through the built host as a player would drive it.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Each copy ends with "; ", so the result joins straight onto the next command: Repeat("a", 2)
    /// gives "a; a; ", which Run splits into a, a and whatever follows.
    /// </summary>
    static string Repeat(string commands, int times) => string.Concat(Enumerable.Repeat(commands + "; ", times));

    [Fact]
    public void SecondStartShowsTheSavedStageOnTheMainMenu()
    {
        var data = NewDataFolder();
        Run("click Play; down 540 600; up 540 1400; frame 30; hit Finish; click Next", data);
        var main = Run("show", data).Shows[0];
        Assert.Contains("[Play]", main);
        Assert.Contains("LevelText: 2/10", main);
    }

    [Fact]
    public void AimInSlowMotionDashBounceFinishAndNextStage()
    {
        // Show 0 is taken while still aiming, 1 after the release, 2 after the wall, 3 on the
        // finish panel and 4 after Next. The release lies 200 px right of the press and 800 px
        // below it.
        var s = Run("click Play; down 540 600; frame 60; show; up 740 1400; frame 10; show; hit Wall; frame 10; show; hit Finish; show; click Next; show");
        // One real second of aim at time scale 0.08 falls a few hundredths, not 4.9 units.
        Assert.InRange(s.Place(0).py, -0.2f, 0f);
        // After 10 frames the dash must have carried the player more than 1 up and more than 0.2
        // to the right.
        var dash = s.Place(1);
        Assert.True(dash.py > 1 && dash.px > 0.2f, s.Shows[1]);
        // Measured against show 1, not against the start, so the player must end up more than 0.2
        // left of where the dash had taken it.
        Assert.True(s.Place(2).px < dash.px - 0.2f, "the wall turns the dash back: " + s.Shows[2]);
        Assert.Contains("Title: Stage complete", s.Shows[3]);
        Assert.Contains("[Next]", s.Shows[3]);
        Assert.Contains("LevelText: 2/10", s.Shows[4]);
        Assert.DoesNotContain("[Next]", s.Shows[4]);
    }

    [Fact]
    public void DeathPanelRevivesByAdRestartsOrGoesHome()
    {
        // Three Spike deaths. Show 0 is the death panel, 1 follows Revive and 30 frames, 2 follows
        // Restart and 3 follows Home.
        var s = Run("click Play; down 540 600; up 540 1400; frame 20; hit Spike; show; click Revive; frame 30; show; hit Spike; click Restart; show; hit Spike; click Home; show");
        Assert.Contains("[Revive]", s.Shows[0]);
        Assert.Contains("[AdNetwork] revive: rewarded ad watched to the end", s.Output);
        Assert.DoesNotContain("[Revive]", s.Shows[1]);
        Assert.Contains("[Pause]", s.Shows[1]);  // the in-game UI is back, the player waits where its dash began
        Assert.Equal(0f, s.Place(1).py);
        Assert.Contains("[Pause]", s.Shows[2]);
        Assert.DoesNotContain("[Revive]", s.Shows[2]);
        Assert.Equal((0f, 0f), (s.Place(2).px, s.Place(2).py));
        Assert.Contains("[Play]", s.Shows[3]);
        Assert.DoesNotContain("[Revive]", s.Shows[3]);
    }

    [Fact]
    public void EndlessSpawnsPatternsScoresAndKeepsTheBestScore()
    {
        // Gizmos are printed once before the 14 aim-and-dash rounds and once after them. A Spike
        // death and Home then give show 1 on the main menu.
        var s = Run("click Endless; gizmos; " + Repeat("down 540 600; up 540 1400; frame 60", 14) + "show; gizmos; hit Spike; click Home; show");
        // Each part runs from one "> gizmos" echo to the next echo or to the end, so its
        // WireSphere count also takes in any such text printed later in that stretch.
        var gizmos = s.Output.Split("> gizmos").Skip(1).Select(g => Count(g, "WireSphere")).ToArray();
        Assert.True(gizmos[1] > gizmos[0] + 3, "patterns spawn as the player climbs: " + string.Join(",", gizmos));
        // Substring(11) cuts off the 11-character "ScoreText: " prefix; Single fails unless the
        // show has exactly one such line.
        var score = int.Parse(s.Shows[0].Split('\n').Single(l => l.StartsWith("ScoreText: ")).Substring(11));
        // The score is the player's height divided by 30 and truncated: a player at y 95.4 gives
        // 95.4 / 30 = 3.18, so 3.
        Assert.Equal((int)(s.Place(0).py / 30), score);
        Assert.True(score >= 3, s.Shows[0]);
        // The new best score of 3 claims the endless achievement's skin, shown back home.
        Assert.Contains("SkinName: Merino", s.Shows[1]);
    }

    [Fact]
    public void PauseHoldsThePlayerResumeLetsItMove()
    {
        // Pause is clicked straight after the release. Shows 0 and 1 lie 30 frames apart, and show
        // 2 follows Resume and 10 more frames.
        var s = Run("click Play; down 540 600; up 540 1400; click Pause; show; frame 30; show; click Resume; frame 10; show");
        Assert.Contains("[Resume]", s.Shows[0]);
        Assert.DoesNotContain("[Pause]", s.Shows[0]);
        Assert.Equal(s.Place(0).py, s.Place(1).py);
        Assert.Contains("[Pause]", s.Shows[2]);
        Assert.NotEqual(s.Place(1).py, s.Place(2).py);
    }

    [Fact]
    public void BackKeyTogglesQuitPanelLeavesShopIsIgnoredMidRun()
    {
        // Escape is pressed twice on the main menu, then in the shop, then during a run after a
        // dash. Shows 0 to 3 follow these presses in turn.
        var s = Run("key escape; show; key escape; show; click Shop; key escape; show; click Play; down 540 600; up 540 1400; key escape; show");
        Assert.Contains("Quit the game?", s.Shows[0]);
        Assert.DoesNotContain("Quit the game?", s.Shows[1]);
        Assert.Contains("[Play]", s.Shows[2]);
        Assert.DoesNotContain("ClassicSlot", s.Shows[2]);
        Assert.Contains("[Pause]", s.Shows[3]);
        Assert.DoesNotContain("Quit the game?", s.Shows[3]);
    }

    [Fact]
    public void SoundSwitchSwapsButtonsAndIsSaved()
    {
        var data = NewDataFolder();
        var first = Run("show; click Sound; show", data);
        Assert.Contains("[Sound]", first.Shows[0]);
        Assert.DoesNotContain("[SoundOff]", first.Shows[0]);
        Assert.Contains("[SoundOff]", first.Shows[1]);
        Assert.DoesNotContain("[Sound]", first.Shows[1]);
        var second = Run("show; click SoundOff; show", data);
        Assert.Contains("[SoundOff]", second.Shows[0]);
        Assert.Contains("[Sound]", second.Shows[1]);
        Assert.DoesNotContain("[SoundOff]", second.Shows[1]);
    }

    [Fact]
    public void ShopPagesByTagLockedTextAndDoubleClickPlays()
    {
        // Show 0 is the first shop page, 1 follows a click on the second Classic slot, and 2
        // follows a click on the no-ads slot. Shows 3 and 4 follow two clicks on the first Classic
        // slot.
        var s = Run("click Shop; show; click ClassicSlot 2; show; click NoadsSlot; show; click ClassicSlot 1; show; click ClassicSlot 1; show");
        var shop = s.Shows[0];
        var titles = shop.Split('\n').Where(l => l is "Title: Classic" or "Title: Rewarded" or "Title: Legendary");
        Assert.Equal(new[] { "Title: Classic", "Title: Rewarded", "Title: Legendary" }, titles);
        Assert.Equal((6, 2, 1), (Count(shop, "[ClassicSlot"), Count(shop, "[RewardedSlot"), Count(shop, "[NoadsSlot")));
        Assert.Equal(3, Count(shop, "Dot(Clone)"));
        Assert.StartsWith("page 1 of 3", shop);
        // The closing bracket keeps this start text from matching "[ClassicSlot(Clone) 2]", so the
        // line after the first slot is read here, and the next assert reads the second slot's.
        Assert.Equal("Title: selected", LineAfter(shop, "[ClassicSlot(Clone)]"));
        Assert.Equal("Title: ", LineAfter(shop, "[ClassicSlot(Clone) 2]"));
        Assert.Contains("Text: Play 5 games", s.Shows[1]);
        Assert.Contains("Text: Press 20 buttons", s.Shows[2]);  // the locked legendary skin's achievement
        // The first click on the selected slot only marks it; the second plays.
        Assert.Contains("[ClassicSlot(Clone)]", s.Shows[3]);
        Assert.DoesNotContain("Press 20 buttons", s.Shows[3]);
        Assert.Contains("[Pause]", s.Shows[4]);
        Assert.DoesNotContain("ClassicSlot", s.Shows[4]);
    }

    [Fact]
    public void RewardedSkinWaitsForTheNetworkAndIsSelectedAfterItsAd()
    {
        // The first click comes with the network off, so show 0 finds the rewarded slot still
        // loading. After network on and 40 frames, a second click on the same slot plays the ad.
        var s = Run("click Shop; network off; frame 40; click RewardedSlot 1; show; network on; frame 40; click RewardedSlot 1; show");
        Assert.Equal("AdLoading: Loading ad", LineAfter(s.Shows[0], "[RewardedSlot(Clone)]"));
        Assert.Contains("[AdNetwork] shop: rewarded ad watched to the end", s.Output);
        var shop = s.Shows[1];
        Assert.Equal("Title: selected", LineAfter(shop, "[RewardedSlot(Clone)]"));
        Assert.Equal("Title: complete", LineAfter(shop, "[ClassicSlot(Clone)]"));
        Assert.Equal("WatchAd: Watch an ad", LineAfter(shop, "[RewardedSlot(Clone) 2]"));
    }

    [Fact]
    public void NoAdsPurchaseIsRefusedUnpaid()
    {
        // Run fails on any "Exception: " in the output, so the refusal has to come as the store's
        // unpaid answer and an error event, not as a throw.
        var s = Run("click Shop; click NoAds; show");
        Assert.Contains("[Store] purchase com.alrenor.dashvalley.noads: unpaid", s.Output);
        Assert.Contains("[Facebook] error buy {item=com.alrenor.dashvalley.noads, reason=", s.Output);
        Assert.Equal("Title: LEGENDARY SKIN", LineAfter(s.Shows[0], "[NoadsSlot(Clone)]"));
        Assert.Equal("Title: selected", LineAfter(s.Shows[0], "[ClassicSlot(Clone)]"));
    }

    [Fact]
    public void AchievementUnlocksSkinPopupShowsItInShop()
    {
        // One Play, then four rounds of a press and a Spike death, each followed by Restart. Show
        // 0 comes after the last Restart and show 1 after ShowInShop.
        var s = Run("click Play; " + Repeat("down 540 600; hit Spike; click Restart", 4) + "show; click ShowInShop; show");
        Assert.Contains("Title: New skin!", s.Shows[0]);
        Assert.Contains("SkinName: Ram", s.Shows[0]);
        Assert.DoesNotContain("New skin!", s.Shows[1]);
        Assert.Equal("Title: complete", LineAfter(s.Shows[1], "[ClassicSlot(Clone) 3]"));
        Assert.StartsWith("page 1 of 3", s.Shows[1]);
    }

    [Fact]
    public void HubLoginThenAppsPageTabsAndClose()
    {
        // Show 0 follows opening the Hub and 5 frames, show 1 follows Login and 30 frames, and
        // show 2 follows switching to the login tab and closing.
        var s = Run("click Hub; frame 5; show; click Login; frame 30; show; click LoginTab; click Close; show");
        Assert.Contains("[Login]", s.Shows[0]);
        Assert.Contains("[AppsTab]", s.Shows[0]);
        Assert.Contains("HUB_LOGIN_END {TYPE=Facebook, RESULT=Success}", s.Output);
        var apps = s.Shows[1];
        Assert.DoesNotContain("[Login]", apps);
        Assert.Contains("FeaturedTitle: Woolly Jump", apps);
        Assert.Equal(new[] { "Name: Woolly Jump", "Name: Flock Rush", "Name: Meadow Hop" }, apps.Split('\n').Where(l => l.StartsWith("Name: ")));
        // Only the output after the LoginTab click is searched, so a page event sent when the Hub
        // first opened cannot satisfy this check.
        Assert.Contains("[Facebook] HUB_SHOWPAGE {PAGE_NAME=Login}", s.Output.Split("> click LoginTab")[1]);
        Assert.Contains("[Facebook] HUB_CLOSE", s.Output);
        Assert.DoesNotContain("[LoginTab]", s.Shows[2]);
        Assert.Contains("[Play]", s.Shows[2]);
    }

    [Fact]
    public void FourProvidersGetEventsAttemptsCountAcrossRestartTenjinReconnectsOnResume()
    {
        var data = NewDataFolder();
        var first = Run("click Play; down 540 600; hit Spike", data).Output;
        Assert.Contains("[Facebook] game attempt 1 {mode=STAGE, level=0}", first);
        Assert.Contains("[GameAnalytics] design game attempt", first);
        Assert.Contains("[UnityAnalytics] game attempt {mode=STAGE, level=0, value=1}", first);
        Assert.Contains("[Tenjin] game attempt 1", first);
        // This run uses the same folder, so attempt 2 here, from both Facebook and GameAnalytics,
        // shows that the first process's attempt was saved.
        var second = Run("click Play; down 540 600; hit Spike; app pause; app resume", data).Output;
        Assert.Contains("[Facebook] game attempt 2 {mode=STAGE, level=0}", second);
        Assert.Contains("[GameAnalytics] design game attempt 2", second);
        // Searched only after the resume echo, so only a connect that follows the resume counts.
        Assert.Contains("[Tenjin] connect", second.Split("> app resume")[1]);
    }

    [Fact]
    public void CameraFollowsThePlayerUpAndResizesToTheScreen()
    {
        var s = Run("show; click Play; down 540 600; up 540 1400; frame 30; show");
        var (home, up) = (s.Place(0), s.Place(1));
        Assert.True(up.py > 2 && up.cy > home.cy + 2, s.Shows[1]);
        Assert.InRange(up.cy - up.py, 0f, 4f);
        Assert.Equal(10f, home.size);
        // A run given --screen 1080x2400 must report size 12.5 instead of the 10 of the run
        // without it, so the camera size follows the screen passed on the command line.
        Assert.Equal(12.5f, Run("show", args: new[] { "--screen", "1080x2400" }).Place(0).size);
    }

    [Fact]
    public void GamesPlayedTextCountsGames()
    {
        var s = Run("show; click Play; down 540 600; click Pause; click Home; click Play; down 540 600; hit Spike; click Home; show");
        Assert.Contains("GamesPlayed: Games played: 0", s.Shows[0]);
        Assert.Contains("GamesPlayed: Games played: 2", s.Shows[1]);
    }

    [Fact]
    public void GizmosDrawPlayerAndPatternMarkers()
    {
        var output = Run("gizmos").Output;
        // At start a sphere of radius 0.3 sits at the origin, a line runs from the origin to
        // itself with zero length, and a second sphere stands at y 9.
        Assert.Contains("[Gizmos] WireSphere (0.00, 0.00, 0.00) radius 0.3", output);
        Assert.Contains("[Gizmos] Line (0.00, 0.00, 0.00) (0.00, 0.00, 0.00)", output);
        Assert.Contains("[Gizmos] WireSphere (0.00, 9.00, 0.00) radius 0.3", output);
    }

    [Fact]
    public void ClickOnAButtonNotShownIsReportedAndChangesNothing()
    {
        // allowMisses lets the "no active button" line through, which Run's check would otherwise
        // reject; the show then proves the menu is unchanged.
        var s = Run("click Revive; show", allowMisses: true);
        Assert.Contains("no active button Revive", s.Output);
        Assert.Contains("[Play]", s.Shows[0]);
        Assert.DoesNotContain("[Revive]", s.Shows[0]);
    }
}
