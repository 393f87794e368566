/*
 * Drives ConfigManager's static jobs against the new-game save that SceneTest's constructor loads:
 * promo rotation, daily reset, timed events, account and VIP levels, exp fragments, progress
 * read-outs and power-difference scaling. Tests move time in three ways. They rewrite the save's
 * "firstLaunch" ticks, sync FirebaseMP's server clock, or advance the Engine. Each test then calls
 * one job and reads back the save, the categorized inventory config or UI text. Start() reloads
 * the save from disk, so edits that must survive a restart are saved first, and checks after a
 * bare Start show what the preceding call wrote itself.
 */
using System;
using Firebase.Analytics;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>ConfigManager's jobs and their rules, on the shipped config and new-game save.</summary>
public class ConfigTests : SceneTest {
    /// <summary>
    /// The three packs the daily roll chooses from once the starter days are over; a day-4 roll
    /// must land on one of them.
    /// </summary>
    static readonly string[] Daily = { "daily_gold", "daily_gem", "daily_cube" };
    /// <summary>
    /// A property rather than a stored field, so every read reaches the save object that Start()
    /// last loaded.
    /// </summary>
    static JsonData Save { get { return ConfigManager.DATA_GAMESAVE; } }
    /// <summary>
    /// Server time, which Start() syncs to the machine clock and FirebaseMP.Sync moves; every date
    /// in these tests derives from it.
    /// </summary>
    static DateTime Now { get { return FirebaseMP.GetServerTime(); } }

    /// <summary>
    /// Sets first launch that many days before server now, so RefreshPromo sees a game of that age:
    /// day 0 offers starter_1, day 1 starter_2, day 3 all three starters and day 4 a daily roll.
    /// </summary>
    static void SetDays(int days) {
        Save["firstLaunch"] = Now.AddDays(-days).Ticks;
    }

    /// <summary>
    /// Joins the save's promo.packIds with ';' after each id, so one pack reads "starter_1;" and an
    /// empty list reads "".
    /// </summary>
    static string Packs() {
        string packs = "";
        for (int i = 0; i < Save["promo"]["packIds"].Count; i++)
            packs += Save["promo"]["packIds"][i] + ";";
        return packs;
    }

    /// <summary>
    /// The "promo" category of the categorized inventory config; only the offered pack keeps a
    /// "discount" key there.
    /// </summary>
    static JsonData Promos { get { return ConfigManager.categorizedInventoryConfig["promo"]; } }

    // Promo rotation
    [Fact]
    public void PromoOffersTodaysStarterPackOthersWithoutDiscount() {
        Save["promoSeen"] = true;
        ConfigManager.RefreshPromo();
        Assert.Equal("starter_1;", Packs());
        Assert.Equal(3, Promos.Count);
        Assert.Equal(50, Promos["starter_1"]["discount"].ToInt());
        Assert.False(Promos["starter_2"].ContainsKey("discount"));
        // starter_2 loses its discount only in the categorized config; CONFIG_Equips still holds
        // it, so the refresh leaves the base equip entry alone.
        Assert.True(ConfigManager.CONFIG_Equips["promo_pack"]["starter_2"].ContainsKey("discount"));
        Assert.False(Save["promoSeen"].ToBool());
    }

    [Fact]
    public void PromoStarterDayLastStarterDayAndDailyRoll() {
        // The later calls pass true as the third argument, which makes RefreshPromo roll again
        // although the server day hasn't changed.
        SetDays(1);
        ConfigManager.RefreshPromo();
        Assert.Equal("starter_2;", Packs());
        SetDays(3);
        ConfigManager.RefreshPromo(true, null, true);
        Assert.Equal("starter_1;starter_2;starter_3;", Packs());
        SetDays(4);
        ConfigManager.RefreshPromo(true, null, true);
        string pack = Packs().TrimEnd(';');
        Assert.Contains(pack, Daily);
        Assert.Equal(3, Promos.Count);
        foreach (string id in Daily)
            Assert.Equal(id == pack, Promos[id].ContainsKey("discount"));
    }

    [Fact]
    public void DailyPromoWeightGetsBonusOfHighestDiamondThresholdMet() {
        // With every base weight zeroed, only the diamond-threshold bonus decides. A new game's
        // diamonds make daily_gem win, while 600 diamonds meet a higher threshold whose bonus goes
        // to daily_gold, and the lower threshold no longer counts.
        SetDays(4);
        foreach (string id in Daily)
            ConfigManager.promoGroupConfig["daily"][id]["weight"] = 0;
        ConfigManager.RefreshPromo();
        Assert.Equal("daily_gem;", Packs());
        Save["diamond"] = 600;
        ConfigManager.RefreshPromo(true, null, true);
        Assert.Equal("daily_gold;", Packs());
    }

    [Fact]
    public void ForcedRerollSwapsOutTheExcludedPack() {
        // Excluding starter_1 on day 0 leaves no starter to offer, so packIds is empty and
        // starter_1 loses its discount.
        ConfigManager.RefreshPromo(true, "starter_1");
        Assert.Equal("", Packs());
        Assert.False(Promos["starter_1"].ContainsKey("discount"));
        SetDays(3);
        // Day 3 normally offers all three starters, yet starter_1 stays out, so the exclusion
        // outlasts the roll that set it.
        ConfigManager.RefreshPromo(true, null, true);
        Assert.Equal("starter_2;starter_3;", Packs());

        SetDays(4);
        // With daily_cube unweighted only gold and gem remain, so excluding whichever was rolled
        // must yield the other.
        ConfigManager.promoGroupConfig["daily"]["daily_cube"]["weight"] = 0;
        ConfigManager.RefreshPromo(true, null, true);
        string pack = Packs();
        ConfigManager.RefreshPromo(true, pack.TrimEnd(';'));
        Assert.Equal(pack == "daily_gold;" ? "daily_gem;" : "daily_gold;", Packs());
    }

    [Fact]
    public void PromoKeepsItsPacksAndSeenBadgeUntilDueAcrossRestart() {
        // The offer is marked seen after the roll and saved, so the restart shows whether the
        // packs and badge were kept rather than rerolled.
        ConfigManager.RefreshPromo();
        Save["promoSeen"] = true;
        ConfigManager.SaveGame();
        Start();
        ConfigManager.RefreshPromo();
        Assert.Equal("starter_1;", Packs());
        Assert.Equal(50, Promos["starter_1"]["discount"].ToInt());
        Assert.True(Save["promoSeen"].ToBool());
        // With false as the first argument, even a roll forced by the third argument leaves
        // promoSeen true.
        ConfigManager.RefreshPromo(false, null, true);
        Assert.True(Save["promoSeen"].ToBool());
    }

    // Daily reset
    [Fact]
    public void DailyResetZeroesCountersAndRenewsSaleQueueFromRemoteConfig() {
        // The sale queue and the fetched remote values are statics that outlive a test, so the
        // finally restores them even if DailyRefresh throws.
        string queue = ConfigManager.popUpSaleQueue;
        Save["refreshed"]["promo"] = 2;
        Save["refreshed"]["limited"] = 1;
        Save["TX_scansToday"] = 3;
        Save["TX_epicsToday"] = 1;
        SBRemoteConfig.fetched[RemoteConfigKey.ads_seq] = "ppo";
        try {
            ConfigManager.DailyRefresh();
        } finally {
            SBRemoteConfig.fetched.Clear();
            ConfigManager.popUpSaleQueue = queue;
        }
        // Both "refreshed" counters are zeroed in place, keeping their keys and their order.
        Assert.Equal("{\"promo\":0,\"limited\":0}", Save["refreshed"].ToJsonFresh());
        Assert.Equal(0, Save["TX_scansToday"].ToInt() + Save["TX_epicsToday"].ToInt());
        Assert.Equal("ppo", Save["popUpSaleQueue"].ToString());
    }

    [Fact]
    public void DailyResetRunsOncePerServerDayUnlessForcedAcrossRestart() {
        // The first call marks today as done. After a restart, a plain call on the same server day
        // changes nothing, true forces a reset, and a clock one day ahead lets a plain call run
        // again.
        ConfigManager.DailyRefresh();
        Save["refreshed"]["promo"] = 2;
        ConfigManager.SaveGame();
        Start();
        ConfigManager.DailyRefresh();
        Assert.Equal(2, Save["refreshed"]["promo"].ToInt());
        ConfigManager.DailyRefresh(true);
        Assert.Equal(0, Save["refreshed"]["promo"].ToInt());
        Save["refreshed"]["promo"] = 2;
        FirebaseMP.Sync(Now.AddDays(1));
        ConfigManager.DailyRefresh();
        Assert.Equal(0, Save["refreshed"]["promo"].ToInt());
    }

    // Timed events
    [Fact]
    public void EventRunsConfiguredDurationAndRepeatsOnSchedule() {
        // ftx2 runs three days and recurs every seven. Started at t0, it ends at t0+3d, and
        // CheckEventSchedules returns false until t0+7d, when it restarts the event and stores
        // t0+14d as "next".
        DateTime t0 = Now;
        ConfigManager.StartGameEvent(GameEvent.ftx2);
        Assert.True(ConfigManager.IsGameEventGoing(GameEvent.ftx2));
        Assert.Equal(t0.AddDays(3), ConfigManager.GetEventEndDate(GameEvent.ftx2));
        Engine.Advance(3 * 86400);
        Assert.False(ConfigManager.IsGameEventGoing(GameEvent.ftx2));
        Assert.True(ConfigManager.IsGameEventEverStarted(GameEvent.ftx2));
        Assert.False(ConfigManager.CheckEventSchedules());
        FirebaseMP.Sync(t0.AddDays(7));
        Assert.True(ConfigManager.CheckEventSchedules());
        Assert.True(ConfigManager.IsGameEventGoing(GameEvent.ftx2));
        Assert.Equal(t0.AddDays(14).Ticks, Save["events"]["ftx2"]["next"].ToLong());
    }

    [Fact]
    public void EventGivenDurationNoRepeatAndOptionalStart() {
        DateTime t0 = Now;
        Assert.Equal(new DateTime(), ConfigManager.GetEventEndDate(GameEvent.server_sale_super));
        // The third argument is a duration in days, so 0.5 gives 12 hours; false leaves the entry
        // without "next", so the event won't repeat.
        ConfigManager.StartGameEvent(GameEvent.server_sale_super, false, 0.5f);
        Assert.Equal(t0.AddHours(12), ConfigManager.GetEventEndDate(GameEvent.server_sale_super));
        Assert.False(Save["events"]["server_sale_super"].ContainsKey("next"));
        // Pushing "start" an hour ahead keeps the event from going until server time reaches it.
        Save["events"]["server_sale_super"]["start"] = t0.AddHours(1).Ticks;
        Assert.False(ConfigManager.IsGameEventGoing(GameEvent.server_sale_super));
        FirebaseMP.Sync(t0.AddHours(1));
        Assert.True(ConfigManager.IsGameEventGoing(GameEvent.server_sale_super));
    }

    [Fact]
    public void StartBeginsFtx2AfterGuiTutorialAndFixesFtx2WithoutNext() {
        Assert.False(ConfigManager.IsGameEventEverStarted(GameEvent.ftx2));
        Save["doneTutorialGUI"] = true;
        ConfigManager.SaveGame();
        Start();
        Assert.True(ConfigManager.IsGameEventGoing(GameEvent.ftx2));
        // An ftx2 entry holding only an "end" one tick past year one is long over and has no
        // "next"; the following Start gives it one and runs it again.
        Save["events"]["ftx2"] = JsonMapper.ToObject("{\"end\":1}");
        ConfigManager.SaveGame();
        Start();
        Assert.True(ConfigManager.IsGameEventGoing(GameEvent.ftx2));
        Assert.True(Save["events"]["ftx2"].ContainsKey("next"));
    }

    // Account level
    [Fact]
    public void AccountExpRaisesLevelScoreNotificationAndProperty() {
        // 169 exp plus the 30 this battle call grants is 199. Level 2 spans 100 to 297 exp, 198
        // wide, so the level is 2 + 99/198 = 2.5, while the leaderboard gets the whole level 2.
        Save["userStats"]["userExp"] = 169;
        ConfigManager.AddAccountExp(AccountExpType.Battle, 2, true);
        Assert.Equal(2, MPLeaderboard.scores[LeaderboardType.acclevel]);
        Assert.Equal("+30 EXP", AccExpNotification.instance.textExp.text);
        Assert.Contains("property AccountLevel=2.5", FirebaseAnalytics.log);
        Start();
        Assert.Equal(2.5f, ConfigManager.GetMyAccountLevel(), 4);
    }

    [Fact]
    public void AccountLevelHasAFractionAMinimumOfOneAndTopsAt50() {
        // 0 exp floors at level 1, 150 exp is 50 into level 2's 198-exp span, 298 begins level 3,
        // and int.MaxValue is capped at 50.
        Assert.Equal(1f, ConfigManager.GetAccountLevel(0), 4);
        Assert.Equal(2f + 50f / 198f, ConfigManager.GetAccountLevel(150), 4);
        Assert.Equal(3f, ConfigManager.GetAccountLevel(298), 4);
        Assert.Equal(50f, ConfigManager.GetAccountLevel(int.MaxValue), 4);
    }

    // VIP
    [Fact]
    public void VipLevelFromBoughtDiamondsGivesTierRewardsAndPopUp() {
        Save["boughtDiamonds"] = 100;
        ConfigManager.RefreshVIP();
        Assert.Equal(120, Save["diamond"].ToInt());
        Assert.Equal(5, Save["inventory"]["potion_hp"].ToInt());
        Assert.Contains("event VIP_Get VIPLevel=1", FirebaseAnalytics.log);
        Assert.Equal("Vip 1", PopUpCongratulationArenaEnd.instance.textNewTitle.text);
        Start();
        Assert.Equal(1, ConfigManager.myVIPLevel);
    }

    [Fact]
    public void VipRisesOneStepPerCallAndThePopUpCloseChainsTheNext() {
        // 1500 bought diamonds qualify for VIP 3, yet each refresh climbs one level. Closing the
        // pop-up runs the next step, and the third close finds nothing higher and leaves it
        // closed.
        Save["boughtDiamonds"] = 1500;
        ConfigManager.RefreshVIP();
        Assert.Equal(1, ConfigManager.myVIPLevel);
        Click("Canvas/PopUpCongratulationArenaEnd/BtnOk");
        Assert.Equal(2, ConfigManager.myVIPLevel);
        Click("Canvas/PopUpCongratulationArenaEnd/BtnOk");
        Assert.Equal(3, ConfigManager.myVIPLevel);
        Assert.Equal("Vip 2", PopUpCongratulationArenaEnd.instance.textOldTitle.text);
        Click("Canvas/PopUpCongratulationArenaEnd/BtnOk");
        Assert.Equal(3, ConfigManager.myVIPLevel);
        Assert.False(PopUpCongratulationArenaEnd.instance.isOpened);
    }

    // Exp fragments
    [Fact]
    public void ExpFragmentDropsOfEnemyClassAndUseGivesClassBonus() {
        // A dropStartSystem of 9 keeps the six generic fragments from dropping at system 3, so
        // only Fire fragments remain.
        for (int i = 1; i <= 6; i++)
            ConfigManager.CONFIG_Equips["fragExp"]["fragExp_" + i]["dropStartSystem"] = 9;
        Assert.Matches("^fragExp_Fire[1-3]$", ConfigManager.GetExpFragDropId(HeroClass.FIRE, 1000, 1000, 3));
        Save["inventory"]["fragExp_Fire1"] = 2;
        // One Fire1 gives Hulk 100 exp but Goku 150, so two give Goku 300, which is level 3.
        // Hulk's use takes gold from 1000 to 800, so each use costs 200, and Goku's two uses leave
        // 600.
        Assert.True(ConfigManager.UseHeroExpFrag("Goku", "fragExp_Fire1", 2));
        Assert.Equal(600, Save["gold"].ToInt());
        Assert.Equal(0, Save["inventory"]["fragExp_Fire1"].ToInt());
        Start();
        Assert.Equal(300, Save["bosses"]["Goku"]["exp"].ToInt());
        Assert.Equal(3, ConfigManager.GetHeroLevel("Goku"));
    }

    [Fact]
    public void GatedFragmentsNeverDropAndUseNeedsGold() {
        // At system 0, fragments whose dropStartSystem isn't reached never appear, so 200 rolls
        // only give fragExp_1 to 3 or Ice1 and Ice2.
        for (int i = 0; i < 200; i++)
            Assert.Matches("^fragExp_([1-3]|Ice[12])$", ConfigManager.GetExpFragDropId(HeroClass.ICE, 500, 3000, 0));
        Assert.True(ConfigManager.UseHeroExpFrag("Hulk", "fragExp_Fire1"));
        Assert.Equal(100, Save["bosses"]["Hulk"]["exp"].ToInt());
        // This use fails and changes neither gold nor exp.
        Assert.False(ConfigManager.UseHeroExpFrag("Hulk", "fragExp_6"));
        Assert.Equal(800, Save["gold"].ToInt());
        Assert.Equal(100, Save["bosses"]["Hulk"]["exp"].ToInt());
    }

    // Read-outs
    [Fact]
    public void ProgressReadOutsOfTheNewGame() {
        Assert.Equal(5442, ConfigManager.GetAccountPower());
        Assert.Equal("Ironman", ConfigManager.GetStrongestHero().heroId);
        Assert.Equal("Goku;Hulk;Ironman;", ConfigManager.GetHeroesString());
        Assert.False(ConfigManager.IsHeroUnlocked("Thor"));
        Save["bosses"]["Thor"]["fightsAgainst"] = 4;
        Assert.Equal(4, ConfigManager.GetHeroFightsAgainst("Thor"));
        Save["galaxy"][0]["planets"][0]["defeatedEnemies"] = JsonMapper.ToObject("[\"a\",\"b\"]");
        Save["galaxy"][0]["planets"][1]["defeatedEnemies"].Add("c");
        // Defeated enemies are summed over planets: two on planet 0 plus the one added to planet 1
        // make 3.
        Assert.Equal(3, ConfigManager.GetTotalGalaxyWonNodes());
        Assert.Equal(0, ConfigManager.GetFurthestSystem());
        // A system lists its planets furthest first, as baseMapIds lists its maps: a new game holds the last one.
        Assert.Equal(2, ConfigManager.GetFurthestPlanet(0));
        Save["TX_nextScan"] = Now.AddHours(1).Ticks;
        Assert.Equal(TimeSpan.FromHours(1), ConfigManager.GetTXScanCooldown());
        Assert.Contains(ConfigManager.GetRandomEmblemId(), new[] { "emblem_1", "emblem_2" });
    }

    [Fact]
    public void FurthestProgressStopsAtFirstLockedAndReadOutFloors() {
        // System 2 stays locked, so the furthest system is 1 although system 3 is unlocked.
        Save["galaxy"][1]["isUnlocked"] = true;
        Save["galaxy"][3]["isUnlocked"] = true;
        Assert.Equal(1, ConfigManager.GetFurthestSystem());
        Save["TX_nextScan"] = Now.AddHours(-1).Ticks;
        Assert.Equal(TimeSpan.Zero, ConfigManager.GetTXScanCooldown());
        // With every base hero locked there is no strongest hero, and account power is 0.
        foreach (string id in ConfigManager.baseHeroIds)
            Save["bosses"][id]["unlocked"] = false;
        Assert.Null(ConfigManager.GetStrongestHero());
        Assert.Equal(0, ConfigManager.GetAccountPower());
        Save["galaxy"][0]["planets"][1]["isUnlocked"] = true;
        Assert.Equal(1, ConfigManager.GetFurthestPlanet(0));
    }

    // Power-difference scaling
    [Fact]
    public void PowerDifferenceScalesAndWeakerEnemyCutsExpFaster() {
        // A 100-power gap gives 0.5 either way when the first power is higher; when it is lower,
        // -0.5 becomes -10/11 once the fourth argument is true.
        Assert.Equal(0.5f, ConfigManager.CalcPRD(0.01f, 200, 100, false), 4);
        Assert.Equal(0.5f, ConfigManager.CalcPRD(0.01f, 200, 100, true), 4);
        Assert.Equal(-0.5f, ConfigManager.CalcPRD(0.01f, 100, 200, false), 4);
        Assert.Equal(-10f / 11f, ConfigManager.CalcPRD(0.01f, 100, 200, true), 4);
        Assert.Equal(50f, ConfigManager.CalcPRDVal(100, -0.5f), 4);
    }
}
