/*
 * Keeps the time-driven parts of the save tree current and derives player values from it: promo
 * pack rotation, daily counter resets, scheduled game events, account experience and level, VIP
 * tier rewards, and experience-fragment drops and use. Most methods read and write the shared
 * DATA_GAMESAVE JSON tree and read CONFIG_Game, CONFIG_Equips and CONFIG_VIP, with times taken
 * from FirebaseMP. RefreshPromo stores the chosen pack ids and also rebuilds
 * categorizedInventoryConfig["promo"] for the shop. The account-level lookups need
 * CalcAccountLevelReqs to have filled their tables first. The rest of the class holds static
 * tuning values for combat, economy, maps and settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public partial class ConfigManager : MonoBehaviour {

    /// <summary>
    /// Picks today's promo packs and rebuilds the shop's promo category. A refresh rolls new ids
    /// and stores them in DATA_GAMESAVE["promo"]["packIds"]; otherwise the stored ids are reused.
    /// The chosen packs keep their discount, and every other eligible pack is listed as a copy with
    /// "discount" removed. markNew resets "promoSeen" only when a refresh actually ran.
    /// </summary>
    public static void RefreshPromo(bool markNew = true, string forceExcludeItem = null, bool forceRefreshAll = false) {
        // Read before the roll because the daily branch raises pack weights by the player's
        // diamond count through "gemWeight".
        int myCurrentDiamond = DATA_GAMESAVE["diamond"].ToInt();
        long newRefreshedTime = 0;

        DateTime now = FirebaseMP.GetServerTime();

        int days = GetDaysFromFirstLaunch();

        JsonData starterPackIDs = CONFIG_Game["starterPacks"];

        // With 3 starter packs, days 0, 1 and 2 each offer one pack, day 3 offers all of them, and
        // day 4 onward uses the daily weighted roll.
        bool isStarter = days <= starterPackIDs.Count;

        DateTime nextRefresh = new DateTime(DATA_GAMESAVE["promo"]["nextRefresh"].ToLong());
        string keygroup = isStarter ? "starter" : "daily";

        // A refresh runs when it is forced, when no promo was ever stored, when the stored
        // nextRefresh time has been reached, or when an item must be excluded.
        bool deservesRefresh = forceRefreshAll
            || DATA_GAMESAVE["promo"].Count == 0
            || nextRefresh <= now 
            || !string.IsNullOrEmpty(forceExcludeItem);

        List<string> newItemIDs = new List<string>();

        if ( deservesRefresh ) {

            // Exclusions are read before the promo object is cleared below, so the list survives
            // the wipe.
            JsonData excludes = null;
            if (DATA_GAMESAVE["promo"].ContainsKey("exclude")) {
                excludes = DATA_GAMESAVE["promo"]["exclude"];
            }
            if (!string.IsNullOrEmpty(forceExcludeItem)) {
                if (excludes == null) {
                    excludes = JsonMapper.ToObject("[]");
                }
                // The same id is never added twice to the exclusion list.
                if (!excludes.ContainsString(forceExcludeItem)) {
                    excludes.Add(forceExcludeItem);
                }
            }

            // Clear Data
            DATA_GAMESAVE["promo"] = JsonMapper.ToObject("{}");
            // nextRefresh
            DATA_GAMESAVE["promo"]["nextRefresh"] = now.AddDays(1).Ticks;


            if (isStarter) {
                // Only the starter branch writes the exclusion list back into the save, so in the
                // daily branch it applies to this roll only.
                if (excludes != null)
                    DATA_GAMESAVE["promo"]["exclude"] = excludes;

                // add today starter
                // before starter expires
                if (days < starterPackIDs.Count) {
                    string id = starterPackIDs[days].ToString();
                    if (excludes == null || !excludes.ContainsString(id)) {
                        newItemIDs.Add(id);
                    }
                } else {
                    // On the last starter day (days equals the pack count), every starter pack not
                    // excluded is offered at once.
                    for (int i = 0; i < starterPackIDs.Count; i++) {
                        string id = starterPackIDs[i].ToString();
                        if (excludes == null || !excludes.ContainsString(id)) {
                            newItemIDs.Add(id);
                        }
                    }
                }
                
            } else {

                // chances and ids are filled in step, so an index returned by RollChance picks the
                // matching id.
                List<float> chances = new List<float>();
                List<string> ids = new List<string>();
                for ( int i = 0; i < promoGroupConfig[keygroup].Count; i++ ) {
                    if (excludes != null && excludes.ContainsString(promoGroupConfig[keygroup].GetKeyByIndex(i)))
                        continue;
                    JsonData config = promoGroupConfig[keygroup][i];
                    int weight = config["weight"].ToInt();
                    if (config.ContainsKey("gemWeight")) {
                        // Thresholds are scanned from the last key backward, and only the first
                        // one the diamond count reaches adds its bonus. Example: weight 10 with
                        // gemWeight {"100":5,"500":20} and 300 diamonds skips 500, matches 100,
                        // and gives 15.
                        for ( int j = config["gemWeight"].Count - 1; j>=0; j--) {
                            int gem = int.Parse(config["gemWeight"].GetKeyByIndex(j));
                            if (myCurrentDiamond >= gem) {
                                weight += config["gemWeight"][j].ToInt();

                                break;
                            }
                        }
                    }

                    // Packs whose total weight is zero or less never enter the roll.
                    if ( weight >0 ) {
                        chances.Add(weight);
                        ids.Add(promoGroupConfig[keygroup].GetKeyByIndex(i));
                    }
                }

                // When more than one candidate remains, the forced-out item is removed from both
                // lists at the same index so they stay aligned.
                if (chances.Count > 1 && forceExcludeItem != null && ids.Contains(forceExcludeItem)) {
                    chances.RemoveAt(ids.IndexOf(forceExcludeItem));
                    ids.Remove(forceExcludeItem);
                }

                // Exactly one daily pack is rolled. If every candidate was excluded or weighted
                // zero, packIds is stored empty.
                if (chances.Count > 0) {
                    newItemIDs.Add(ids[EvneLin.Utils.RollChance(chances.ToArray())]);
                }
            }

            DATA_GAMESAVE["promo"]["packIds"] = JsonMapper.ToObject("[]");
            if (newItemIDs.Count > 0) {
                foreach (string id in newItemIDs) {
                    DATA_GAMESAVE["promo"]["packIds"].Add(id);
                }
            }

            // A nonzero value marks that a refresh happened. markNew is checked against it at the
            // end.
            newRefreshedTime = now.Ticks;
        }

        // post refresh
        if ( newItemIDs.Count == 0 && DATA_GAMESAVE["promo"]["packIds"].Count > 0) {
            // If no refresh ran, the ids saved by an earlier refresh are used so the shop shows
            // the same packs until nextRefresh.
            for ( int i = 0; i < DATA_GAMESAVE["promo"]["packIds"].Count; i ++ ) {
                newItemIDs.Add(DATA_GAMESAVE["promo"]["packIds"][i].ToString());
            }
        }

        refreshedPromo = true;
        // The category is rebuilt from empty on every call, so packs from a previous rotation do
        // not linger.
        categorizedInventoryConfig["promo"] = JsonMapper.ToObject("{}");
        foreach (string packID in newItemIDs) {
            categorizedInventoryConfig["promo"][packID] = CONFIG_Equips["promo_pack"][packID];
        }

        // In starter mode the other starter packs still appear, at full price with their discount
        // stripped.
        if ( isStarter ) {
            for (int i = 0; i < starterPackIDs.Count; i++) {
                string packID = starterPackIDs[i].ToString();
                if (!newItemIDs.Contains(packID)) {

                    categorizedInventoryConfig["promo"][packID] = CONFIG_Equips["promo_pack"][packID].CloneDataFull();
                    categorizedInventoryConfig["promo"][packID].Remove("discount");

                }
            }
        } else {
            // add other pack
            for ( int i = 0; i < CONFIG_Equips["promo_pack"].Count; i++) {
                // In daily mode, every promo pack whose id does not contain "starter" and was not
                // chosen is listed without its discount.
                string packId = CONFIG_Equips["promo_pack"].GetKeyByIndex(i);
                if ( !newItemIDs.Contains(packId)
                    && (!packId.Contains("starter") )) {
                    categorizedInventoryConfig["promo"][packId] = CONFIG_Equips["promo_pack"][packId].CloneDataFull();
                    categorizedInventoryConfig["promo"][packId].Remove("discount");
                }
            }
        }


        if (markNew && newRefreshedTime > 0) {
            DATA_GAMESAVE["promoSeen"] = new JsonData(false);
        }
    }

    /// <summary>
    /// Pairs an item id with a vip number.
    /// </summary>
    private class LimitedShopItemData {
        public string itemId;
        public int vip;

        public LimitedShopItemData( string itemId, int vip ) {
            this.itemId = itemId;
            this.vip = vip;
        }
    }

    /// <summary>
    /// Replaces the pop-up sale sequence with the remote-config value, restarts the current queue
    /// from its beginning, and saves it under "popUpSaleQueue".
    /// </summary>
    public static void RenewPopUpSaleQueue() {
        popUpSaleQueue = SBRemoteConfig.GetValue(RemoteConfigKey.ads_seq);
        curPopUpSaleQueue = popUpSaleQueue;
        DATA_GAMESAVE["popUpSaleQueue"] = new JsonData(curPopUpSaleQueue);
    }

    /// <summary>
    /// Runs the once-per-day reset when the stored reset day is earlier than FirebaseMP.Today, or
    /// when forced. The new day is stamped first, so a second call on the same day does nothing
    /// unless forced.
    /// </summary>
    public static void DailyRefresh(bool forced=false) {
        Debug.Log("DAILY REFRESH "+forced);
        DateTime today = FirebaseMP.Today;
        if (  forced || new DateTime(DATA_GAMESAVE["dailyRefresh"].ToLong()) < today ) {
            DATA_GAMESAVE["dailyRefresh"] = new JsonData(today.Ticks);
            // Every entry of the "refreshed" array is set back to zero, whatever its length.
            for ( int i = 0; i < DATA_GAMESAVE["refreshed"].Count; i ++) {
                DATA_GAMESAVE["refreshed"][i] = new JsonData(0);
            }

            DATA_GAMESAVE["TX_scansToday"] = new JsonData(0);
            DATA_GAMESAVE["TX_epicsToday"] = new JsonData(0);

            RenewPopUpSaleQueue();

            // The save is written only when a reset actually happened.
            SaveGame();
        }
    }

    public void FixEvent_ftx2() {
        string gameEvent = GameEvent.ftx2.ToString();
        // An ftx2 event that has run before (its end is above zero) but has no "next" entry is
        // restarted. StartGameEvent then writes "next" when the event's config has "repeatAfter".
        if (DATA_GAMESAVE["events"].ContainsKey(gameEvent) && DATA_GAMESAVE["events"][gameEvent]["end"].ToLong() > 0 
            && !DATA_GAMESAVE["events"][gameEvent].ContainsKey("next")) {
            StartGameEvent(GameEvent.ftx2);
        }
    }

    /// <summary>
    /// Starts every event whose stored "next" time is above zero and at or before the server time.
    /// Returns whether any event started and saves once if so.
    /// </summary>
    public static bool CheckEventSchedules() {
        bool started = false;
        DateTime servTime = FirebaseMP.GetServerTime();
        for (int i = 0; i < DATA_GAMESAVE["events"].Count; i++) {
            if (ExtensionMethods.ContainsKey(DATA_GAMESAVE["events"][i], "next")) {
                long tick = ExtensionMethods.ToLong(DATA_GAMESAVE["events"][i]["next"]);
                if (tick > 0 ) {
                    DateTime due = new DateTime(tick);
                    if (due <= servTime ) {
                        // The save key is parsed back into the GameEvent enum, so each key under
                        // "events" must match an enum name or Enum.Parse throws.
                        GameEvent gameEvent = (GameEvent)Enum.Parse(typeof(GameEvent),
                            ExtensionMethods.GetKeyByIndex(DATA_GAMESAVE["events"], i));
                        StartGameEvent(gameEvent);
                        started = true;
                    }

                }
            }
        }
        if ( started) {
            SaveGame();
        }
        return started;
    }

    /// <summary>
    /// Returns default(DateTime) when the event has never been stored.
    /// </summary>
    public static DateTime GetEventEndDate(GameEvent eId) {
        string eventId = eId.ToString();
        if (ExtensionMethods.ContainsKey(DATA_GAMESAVE["events"], eventId)) {
            return new DateTime(ExtensionMethods.ToLong(DATA_GAMESAVE["events"][eventId]["end"]));
        }
        return new DateTime();
    }


    /// <summary>
    /// Sets the event's end to server time plus its duration in days, taken from eventDur when it
    /// is positive and otherwise from the config. Example: duration 7 and repeatAfter 3 give an end
    /// 7 days out and a "next" start 10 days out.
    /// </summary>
    public static void StartGameEvent( GameEvent eId, bool saveGame=true, float eventDur = 0f ) {
        DateTime serverTime = FirebaseMP.GetServerTime();
        string curEvent = eId.ToString();

        TimeSpan evDur = TimeSpan.FromDays(eventDur > 0 ? eventDur : ExtensionMethods.ToFloat(CONFIG_Game["events"][curEvent]["duration"]));

        if (!ExtensionMethods.ContainsKey(DATA_GAMESAVE["events"], curEvent)) {
            // The event's object is created on first start so the "end" and "next" writes have a
            // parent.
            DATA_GAMESAVE["events"][curEvent] = JsonMapper.ToObject("{}");
        }
        DATA_GAMESAVE["events"][curEvent]["end"] = new JsonData((serverTime + evDur).Ticks);
        if (CONFIG_Game["events"][curEvent].ContainsKey("repeatAfter")) {
            DATA_GAMESAVE["events"][curEvent]["next"] = new JsonData((serverTime + evDur +
                TimeSpan.FromDays(ExtensionMethods.ToFloat(CONFIG_Game["events"][curEvent]["repeatAfter"]))).Ticks);
        }
        
        if (saveGame) {
            SaveGame();
        }
    }

    public static bool IsGameEventGoing(GameEvent eventId) {
        string key = eventId.ToString();
        bool ok = false;

        // An event is running while its end is still in the future, provided it has no "start"
        // entry or that start has been reached.
        if (DATA_GAMESAVE["events"].ContainsKey(key)
            && new DateTime(DATA_GAMESAVE["events"][key]["end"].ToLong()) > FirebaseMP.GetServerTime()) {
            if (!DATA_GAMESAVE["events"][key].ContainsKey("start") ||
                new DateTime(DATA_GAMESAVE["events"][key]["start"].ToLong()) <= FirebaseMP.GetServerTime()) {
                ok = true;
            }
        }

        return ok;
    }

    /// <summary>
    /// True once the event has ever been started, because StartGameEvent always writes a positive
    /// end time.
    /// </summary>
    public static bool IsGameEventEverStarted(GameEvent eventId) {
        string key = eventId.ToString();
        return ( DATA_GAMESAVE["events"].ContainsKey(key) &&
                DATA_GAMESAVE["events"][key]["end"].ToLong() >0);
    }

    /// <summary>
    /// The first ftx2 event starts only after the tutorial GUI is done, and it is not saved here.
    /// The schedule check that follows saves only if it starts something.
    /// </summary>
    public static void CheckGameEvents() {
        if (!IsGameEventEverStarted(GameEvent.ftx2) && DATA_GAMESAVE["doneTutorialGUI"].ToBool()) {
            StartGameEvent(GameEvent.ftx2, false);
        }
        CheckEventSchedules();
    }

    public static string GetRandomEmblemId() {
        return CONFIG_Equips["emblem"].GetKeyByIndex(CONFIG_Equips["emblem"].GetRandomIndex());
    }

    /// <summary>
    /// Adds the power ratings of the unlocked heroes listed in baseHeroIds. Each id must exist
    /// under DATA_GAMESAVE["bosses"].
    /// </summary>
    public static int GetAccountPower() {
        int AP = 0;
        foreach (string id in baseHeroIds) {
            if (DATA_GAMESAVE["bosses"][id]["unlocked"].ToBool()) {
                HeroStats hs = HeroStats.GetPlayerHeroStats(id, GameType.Training);
                AP += hs.powerRating;
            }
        }
        return AP;
    }

    /// <summary>
    /// The previous experience is read before adding so the notification can show the gain from the
    /// old value. The leaderboard receives the level truncated to an int.
    /// </summary>
    public static void AddAccountExp(AccountExpType acType, int index = 0, bool save = false) {
        int expAdd = GetAccExpAdd(acType, index);
        int beforeVal = UserStats.GetFromMyStats(UserStatType.userExp);
        UserStats.AddToMyStats(UserStatType.userExp, expAdd, saveToServer: true);
        MPLeaderboard.SetScore(LeaderboardType.acclevel, (int)GetMyAccountLevel(), saveToServer: true);
        if ( AccExpNotification.instance != null) {
            AccExpNotification.instance.Show(null, true, acType, index, expAdd, beforeVal, 5f);
        }
        if (save) {
            SaveGame();
        }
        AnalyticManager.SetUserProperty("AccountLevel", GetMyAccountLevel().ToString());
    }

    /// <summary>
    /// Returns the configured experience for this type at position index in its array.
    /// </summary>
    public static int GetAccExpAdd(AccountExpType acType, int index = 0) {
        return CONFIG_Game["accountExp"][acType.ToString()][index].ToInt();
    }


    

    static int[] accountLevelExpReqTotal = new int[51];
    static int[] accountLevelExpReqMono = new int[51];

    /// <summary>
    /// Returns the level as a fraction: the whole part is the highest level whose cumulative
    /// requirement is met, and the remainder is progress toward the next. Example: 150 exp meets
    /// total[2]=100 but not total[3]=298, so the result is 2 + 50/198 ≈ 2.25.
    /// </summary>
    public static float GetAccountLevel(int accExp) {
        float res = 0;
        for ( int i = accountLevelExpReqTotal.Length - 1; i>=0; i-- )
        {
            // Entries 0 and 1 stay zero, so any non-negative exp reaches at least level 1. Before
            // CalcAccountLevelReqs runs, every entry is zero and the result is 50.
            if (accExp >= accountLevelExpReqTotal[i])
            {
                res = i;
                break;
            }
        }
        // At level 50, the last index, no fraction is added.
        if ((int)res < accountLevelExpReqTotal.Length-1)
        {
            int offset = accountLevelExpReqTotal[(int)res];
            int restExp = accExp - offset;
            res += (float)restExp / accountLevelExpReqMono[(int)res + 1];
        }
        return res;
    }

    public static float GetMyAccountLevel() {
        return GetAccountLevel(UserStats.GetFromMyStats(UserStatType.userExp));
    }

    /// <summary>
    /// Fills the tables for levels 2 to 50: Mono holds the exp needed to reach each level from the
    /// one before, and Total holds the running sum.
    /// </summary>
    static void CalcAccountLevelReqs() {
        accountLevelExpReqMono = new int[51];
        accountLevelExpReqTotal = new int[51];
        int exp = 0;
        for (int i = 2; i < accountLevelExpReqTotal.Length; i++)
        {
            accountLevelExpReqMono[i] = CalcAccountLevelExpReqAt(i);
            exp += accountLevelExpReqMono[i];
            accountLevelExpReqTotal[i] = exp;
        }
    }

    static int CalcAccountLevelExpReqAt(int level)
    {
        // A cubic in the level. Level 2 gives 30 − 30 + 127.5 − 27.5 = 100, and level 3 gives
        // 197.5, which rounds to 198.
        return Mathf.RoundToInt(3.75f * Mathf.Pow(level, 3) - 7.5f * Mathf.Pow(level, 2) + 63.75f * level - 27.5f);
    }

    /// <summary>
    /// Counts the "defeatedEnemies" entries across all planets of all systems. Planets without that
    /// key add nothing.
    /// </summary>
    public static int GetTotalGalaxyWonNodes() {
        int wonNodes = 0;
        for (int s = 0; s < DATA_GAMESAVE["galaxy"].Count; s++) {
            for (int p = 0; p < DATA_GAMESAVE["galaxy"][s]["planets"].Count; p++) {
                if (ExtensionMethods.ContainsKey(DATA_GAMESAVE["galaxy"][s]["planets"][p], "defeatedEnemies")) {
                    wonNodes += DATA_GAMESAVE["galaxy"][s]["planets"][p]["defeatedEnemies"].Count;
                }
            }
        }
        return wonNodes;
    }

    /// <summary>
    /// Maps a power-rating gap to a value strictly between −1 and 1 using x/(1+|x|) with x =
    /// difRate × gap. Example: difRate 0.01, enemy 300, mine 200 gives 1/(1+1) = 0.5. For
    /// experience against a weaker enemy, the rate is also multiplied by DEFAULT_MAP_HEIGHT.
    /// </summary>
    public static float CalcPRD(float difRate, float enemyPR, float myPR, bool forExp) {
        if (forExp && enemyPR < myPR) {
            return difRate * DEFAULT_MAP_HEIGHT * (enemyPR - myPR) / (1 + difRate * DEFAULT_MAP_HEIGHT * Mathf.Abs(enemyPR - myPR));
        }
        return difRate * (enemyPR - myPR) / (1 + difRate * Mathf.Abs(enemyPR - myPR));
    }

    /// <summary>
    /// Scales baseVal by 1 + prd. Example: 100 with prd 0.5 gives 150.
    /// </summary>
    public static float CalcPRDVal(float baseVal, float prd) {
        return baseVal + (baseVal * prd);
    }

    /// <summary>
    /// Filled from CONFIG_VIP on first use by RefreshVIP and reused afterwards.
    /// </summary>
    public static int[] vipCost = null;

    public static void RefreshVIP() {

        int vipLevel = 0;
        if ( vipCost == null) {
		    vipCost = new int[CONFIG_VIP.Count];
		    for (int i = 0; i < CONFIG_VIP.Count; i++)
		    {
			    vipCost[i] = CONFIG_VIP[i]["cost"].ToInt();
		    }
        }

        int myCurrentBoughtDiamond = DATA_GAMESAVE["boughtDiamonds"].ToInt();
        // The VIP level is one above the highest index whose cost the bought-diamond total
        // reaches. Example: costs [100, 500, 2000] and 600 bought give level 2.
        for (int i = vipCost.Length - 1; i >= 0; i--)
        {
            if (myCurrentBoughtDiamond >= vipCost[i])
            {
                vipLevel = i + 1;
                break;
            }
        }

        // Raises the level by only one step per call. When the congratulation pop-up exists, its
        // close callback calls RefreshVIP again, so several earned levels are granted one after
        // another.
        if (myVIPLevel < vipLevel)
        {
            SetVIP(myVIPLevel + 1);
        }
    }

    public static int myVIPLevel {
        get {
            return DATA_GAMESAVE["userStats"]["vipLevel"].ToInt();
        }
    }

    /// <summary>
    /// level must be 1 or more because it indexes CONFIG_VIP at level − 1. The level's "reward"
    /// object, keyed by item id with amounts as values, is granted and then shown in the pop-up.
    /// </summary>
    public static void SetVIP(int level, int oldLevel = -1)
    {
        if (oldLevel < 0)
            oldLevel = myVIPLevel;
        AnalyticManager.ReportEventParam("VIP_Get", new string[] { "VIPLevel", level.ToString() });
        UserStats.SaveToMyStats(UserStatType.vipLevel, level, saveToServer: true);
        myVIPBenefit = new VIPBenefit(level);

        JsonData json = CONFIG_VIP[level - 1]["reward"];

        AddItemsToInventory(json, ItemSource.VIPLevelUp);
        if ( PopUpCongratulationArenaEnd.instance != null ) {
            JsonData items = JsonMapper.ToObject("[]");
            for (int i = 0; i < json.Count; i++) {
                JsonData newObj = new JsonData();
                newObj["icon"] = json.GetKeyByIndex(i);
                newObj["value"] = "x" + json[i].ToInt();
                items.Add(newObj);
            }
            // Coming from level 0 there is no previous tier to show, so the pop-up gets empty
            // old-tier labels and layout 2 instead of 1.
            if (oldLevel == 0) {
                PopUpCongratulationArenaEnd.instance.Show(items, string.Empty, string.Empty, "Vip " + level, CONFIG_VIP.GetKeyByIndex(level-1), 0, 2, () => {
                    RefreshVIP();
                });
            } else {
                PopUpCongratulationArenaEnd.instance.Show(items, "Vip " + oldLevel, CONFIG_VIP.GetKeyByIndex(oldLevel-1), "Vip " + level, CONFIG_VIP.GetKeyByIndex(level-1), 0, 1, () => {
                    RefreshVIP();
                });
            }
        }
    }

    /// <summary>
    /// Builds a list of unlocked hero ids, each followed by ";". Example: "Goku;Hulk;".
    /// </summary>
    public static string GetHeroesString() {
        string heroes = string.Empty;
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++) {
            string heroId = DATA_GAMESAVE["bosses"].GetKeyByIndex(i);
            if (DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool()) {
                heroes = heroes + heroId + ";";
            }
        }
        return heroes;
    }
	
	/// <summary>
	/// True only in the Windows or macOS editor.
	/// </summary>
	public static bool isOnEditor {
		get {
			return (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor);
		}
	}

    static string betaPrefix = "beta20171225";
    public static string analyticVersion = "2.1.35";

    public static int maxAILevel = 5;

    public void StartServerSale() {
    }

    /// <summary>
    /// Overwritten by RenewPopUpSaleQueue with the remote-config value.
    /// </summary>
    public static string popUpSaleQueue = "iioiioipo";
    public static string curPopUpSaleQueue = string.Empty;
    public static int epicHeroVersusIndex = 3;

    public static float scanEpicChance = 0.05f;
    public static int scansPerDay = 5;
    public static int scanCostBase = 15;
    public static int scanCostIncr = 5;

    public static float switchDelay = 3f;

    public static float videoExpBonus = 0.3f;
    public static float videoGoldBonus = 0.3f;
    public static float videoFragBonus = 0.3f;
    /// <summary>
    /// Three entries.
    /// </summary>
    public static float[] hitReduceShieldCD = new float[3] { 0.75f, 1.5f, 3f };

    public static Vector3 btnScaleHit_AP = Vector3.one * 1.08f;

    public static int firstTimeWinSystemBossBonus = 300;


    public static float toxicSpellBonus = 1;

    public static float darkBacktrackRate = 0.05f;

    public static bool isUnlockNewStar = false;

    public static bool systemBossOnlyPRdif = true;
    public static bool enemyOnlyPRdif = true;


    public static float minLoadTime = 3f;

    public static float planetBonus_Ice_Cold = 0.15f;
    public static float planetBonus_Blood_Vampire = 0.15f;
    public static float planetBonus_Toxic_DoT = 0.15f;
    public static float planetBonus_Dark_Backtrack = 0.25f;
    public static float planetBonus_Fire_Burned = 1f;

    // ASSETS and PREFABS PATHS
    /// <summary>
    /// staminaPerSec is 1/18000, so 1 unit of stamina refills in 18000 seconds, which is 5 hours.
    /// </summary>
    public static float staminaPerSec = 0.0000555555555555556f;
    public static float staminaCostInit = 0.1f;
    public static float staminaCostPerSlot = 0.05f;
    public static string iconPath_item = "Prefabs/GUI2/ItemIcons/";
    public static string iconPath_hero = "Prefabs/GUI/Avatar/Square/";
    
    public static bool LOADED_ALL = false;



    // ENUM TYPES IN STRINGS

    public static List<string> currencyTypes = new List<string>(Enum.GetNames(typeof(CurrencyType)));
    /// <summary>
    /// Six display names.
    /// </summary>
    public static string[] currencyTypeNames = { "gold", "diamond", "reputation point", "money", "destiny fragment", "glory point" };


    public static int limitedShopMaxSpecials = 2;

    public static GameType gameTypeJustPlay = GameType.Training;

    public static float transformDur = 4f;

    public static int upgradeSkipSecsPerDiamond = 10;
    public static float percentGoldSkip = 0.17f;

    public static List<string> statIds = new List<string>() { "Health", "Mana", "Armor", "Resist", "Melee", "Spell" };

    public static float upgradingTimeIncr = 2.824f;
	public static float videoReduceUpgradingTime = 5f;
    
    
    public static float teamStaminaMax = 1f;
    public static float expForTeamMembers = 0.5f;
    public static float globalDamageMult = 1f;
    
    public static float maxEPRdif_mul = 1.6f;
    public static float maxEPRdif_add = 220f;
    
    public static int maxArmorPRdif = 100;
    
    public static float armorInitFactor = 0.01f;
    public static float armorTensIncr = 0.005f;
    public static float focusUltiChargePerSec = 0.05f;
    public static float jumpOnKnockedDownBonus = 5f;

    public static float upgradeRepPerGold = 0.05f;
    public static float rewardRepPerGold = 0.05f;
    public static float prDiffResistFactor = 0.01f;

    public static int heroLevelPRMult = 120;


    public static float spellUpgradeManaRate = 1.0f;
    public static float burnUpgradeRate = 1f;
    public static float bloodVampireRate = 0.25f;
    public static float bloodVampireChance = 0.10f;

    public static float minDoThealth = 2f;

    public static float ultiChargeTakeHitRate = 2f;
    public static float ultiChargeHitRate = 1f;
    

    public static float focusManaRegenMult = 50;
    public static float focusHealthRegenMult = 1f;

    public static List<string> minCubeHeroList = new List<string>() {
        "Goku", "Ironman", "Hulk",
    };

    public static float equippedEmblemBonus = 1f;




    public static int rewardGalaxyMaxGold = 500;
    public static int rewardGalaxyMinGold = 50;


    public static float classOppositionBonus = 0.2f;
    /// <summary>
    /// Holds each value from 0 to 5 exactly once.
    /// </summary>
    public static List<int> classOrder = new List<int>() { 0,5,1,4,2,3 };
    /// <summary>
    /// Same order as heroClasses, with six entries each.
    /// </summary>
    public static List<HeroClass> heroClassEnums = new List<HeroClass>() { HeroClass.FIRE, HeroClass.DARK, HeroClass.TOXIC, HeroClass.ICE, HeroClass.BLOOD, HeroClass.ELECTRIC };
    public static string[] heroClasses = new string[] { "FIRE", "DARK", "TOXIC", "ICE", "BLOOD", "ELECTRIC" };

    /// <summary>
    /// Six entries, the same count as heroClasses.
    /// </summary>
    public static string[] debuffTypes = { "BURNED", "CORRUPTED", "POISONED", "COLD", "VAMPIRIC", "MANA LEAK" };
    public static Dictionary<string, float> oriDebufParticleRate = new Dictionary<string, float>();
    public static float[] debuffChance = { 0.1f, 0.2f, 0.3f, };

    // GAME GENERAL VARIABLES
    public static float groundY = -2.37f;
    public static bool isAdsEnabled = true;


    
    
    public static float versusStatIncr = 0.02f;

    /// <summary>
    /// Five entries.
    /// </summary>
    public static float[] upgradeSuccessChance = new float[] { 1f, 0.9f, 0.7f, 0.5f, 0.3f };
    public static float upgradeAddedChance = 0.05f;
    public static float upgradePriceBase = 100f;
    public static float upgradePriceRate = 1.14f;
    public static float versusBonusIncr = 0.1f;
    public static float maxVersusBonus = 2f;


    public static int maxScreenHeight = 720;
    public static int maxStageLevel = STANDARD_SKILL2_DAMAGE;

    public static float refScreenHeight = 720;


    public static float versusRepCost = 30;
    public static float fixedRepReward = 50;

    public static float baseExpReward = 100;

    public static float expDifRate = 0.001f;
    public static float fixedRepRewardMin = DEFAULT_MAP_HEIGHT;
    public static float redoRepIncr = 1f;


    
    public static float screenWidthFingerPercent = 0.065f;

	public static int maxEmblemLevel = 1;
	public static float emblemQuantityAddPercent = 1f;

	public static bool SETTING_Grass = false;
	public static bool SETTING_Leaf = true;
	public static bool SETTING_Distortion = false;
	public static bool SETTING_Lightshaft = false;

	public static bool SETTING_Lockfps = false;




    // GAME PLAY MECHANICS VARIABLES
	public static float MediumChargeManaRate = 0.75f;
	public static float minDashRange = 1;
	public static float maxDashRange = 4;
	public static float minCharGap = 0.3f;
	public static float dashCooldown = 0;
	public static float stunTime = 0.1f;
	public static float minHeavyAttackRange = 0.5f;

	public static string[] baseHeroIds = new string[] { "Goku", "Hulk", "Ironman", "Frieza", "GreenArrow", "Thor", "Vivi", "Krobelus", "Dark1", "Blood1", "Ice1", "Zeus", "GokuMaster", "GokuMasterDark" };
	/// <summary>
	/// Declared after baseHeroIds, so its static initializer sees the filled array. Static field
	/// initializers in a single file run in textual order.
	/// </summary>
	public static List<string> baseHeroIdsList = new List<string>(baseHeroIds);

	public static string[] baseMapIds = new string[] {
        "Map0_2", "Map0_1",
        "Map1_3", "Map1_2","Map1_1",
        "Map2_4","Map2_3", "Map2_2","Map2_1",
        "Map3_5","Map3_4","Map3_3","Map3_2","Map3_1"
    };
    /// <summary>
    /// baseMapIds plus one "_0" map for each group from 0 to 3.
    /// </summary>
    public static string[] fullMapIds = new string[] {
        "Map0_2", "Map0_1", "Map0_0",
        "Map1_3", "Map1_2","Map1_1", "Map1_0",
        "Map2_4","Map2_3", "Map2_2","Map2_1", "Map2_0",
        "Map3_5","Map3_4","Map3_3","Map3_2","Map3_1","Map3_0"
    };
    /// <summary>
    /// The "_0" maps of groups 0 to 2. Map3_0 appears only in fullMapIds.
    /// </summary>
    public static string[] bossMapIds = new string[] {
        "Map0_0",
        "Map1_0",
        "Map2_0"
    };


    public static Dictionary<string, PlanetMap> mapPool = new Dictionary<string, PlanetMap>();


    public static float diamondGainMult_Achievement = 1f;
    public static float diamondGainMult_DailyQuest = 1f;
    public static float diamondGainMult_VideoGift = 1f;
    public static float diamondGainMult_ArenaSeason = 1f;
    public static float diamondGainMult_APBonusVideo = 1f;
    public static float diamondGainMult_Cube = 1f;

    public static float diamondGainMult_StorePromo = 1f;
    public static float diamondGainMult_DailyReward = 1f;
    public static float diamondGainMult_VIPLevelUp = 1f;

    public static float diamondCostMult_VersusRefresh = 1f;
    public static float diamondCostMult_DailyQuestRefresh = 1f;

    public static float goldCostMult_UseExpFrag = 1f;

    public static float goldCostMult_GalaxyReviveAP = 1f;



    public static List<string> skillTypes = new List<string>() { "throw", "kame", "bomb", "shield", "ulti" };

    public static int STANDARD_DPS = STANDARD_SKILL2_DAMAGE;

    public static float powerRatingStatRate = 0.4f;
	public static float powerRatingDamageRate = DEFAULT_MAP_HEIGHT;

    public static string[] debugIds = new string[]{ "Creator", "Tester", "Player3" };
    public static string[] debugPwds = new string[]{"<DEBUG_PASSWORD_1>","<DEBUG_PASSWORD_2>", "<DEBUG_PASSWORD_3>"};
    public static int debugLoginId = -1;






    public static float expFragDropRate = 0.50f;

    public static float expFragDifRate = 0.01f ;

    public static float expFragBaseStep = 100000;
    public static float expFragBaseWeight = 500;
    public static int expFragNeutralCount = 6;
    public static int expFragClassCount = 3;
    public static int expFragBaseWeightDif = 300;
    /// <summary>
    /// Rolls one experience fragment id from nine weighted slots. Example with enemyPR 1000:
    /// baseStep is 100, so fragExp_6 to fragExp_1 weigh 500, 600 … 1000. A lower enemyPR widens the
    /// gaps in favour of the low-numbered fragments.
    /// </summary>
    public static string GetExpFragDropId(HeroClass enemyClass, float enemyPR, float myPR, int systemIndex) {
        // The class name is lowercased and passed through ToUpperFirstLetter to build the class
        // fragment ids.
        string sClass = enemyClass.ToString().ToLower().ToUpperFirstLetter();

        float baseStep = expFragBaseStep / enemyPR;
        float[] weights = new float[expFragNeutralCount+expFragClassCount];
        string[] ids = new string[weights.Length];

        weights[expFragNeutralCount-1] = expFragBaseWeight;
        ids[expFragNeutralCount-1]= "fragExp_" + expFragNeutralCount;
        for ( int i = expFragNeutralCount-2; i>=0; i-- ) {
            weights[i] = weights[i + 1] + baseStep;
            ids[i] = "fragExp_" + (i+1);
        }

        int classIndex = expFragClassCount;
        // With the default counts, the class slots at indices 8, 7 and 6 copy the weights at
        // indices 4, 3 and 2, and get the ids class 3, 2 and 1.
        for ( int i = weights.Length-1; i>=weights.Length-expFragClassCount; i-- ) {
            weights[i] = weights[i - expFragClassCount-1];
            ids[i] = "fragExp_" + sClass + classIndex;
            classIndex--;
        }

        // offset PRD difference

        float offset = Mathf.Round(expFragBaseWeightDif + expFragBaseWeightDif * CalcPRD(expFragDifRate, enemyPR, myPR, false));
        for ( int i = 0; i < weights.Length; i ++) {
            weights[i] += offset;
        }



        for (int i = 0; i < ids.Length; i++) {
            // A fragment whose "dropStartSystem" is higher than the current system gets weight
            // zero.
            if (CONFIG_Equips["fragExp"][ids[i]].ContainsKey("dropStartSystem") && CONFIG_Equips["fragExp"][ids[i]]["dropStartSystem"].ToInt() > systemIndex) {
                weights[i] = 0;
            }
        }


        return ids[EvneLin.Utils.RollChance(weights)];
    }
    /// <summary>
    /// Spends useCost × amount gold and amount fragments, then adds experience to the hero. It
    /// returns false and changes nothing when gold is short.
    /// </summary>
    public static bool UseHeroExpFrag(string heroId, string fragId, int amount = 1, bool save=true) {
        bool ok = false;

        JsonData fragData = mergedInventoryConfig[fragId];

        int goldNeeded = fragData["useCost"].ToInt() * amount;
        if ( DATA_GAMESAVE["gold"].ToFloat() >= goldNeeded) {

            AddCurrency(CurrencyType.gold, -goldNeeded, false, ItemSource.UseExpFrag);
            AddItemToInventory(fragId, -amount, null, false, ItemSource.UseExpFrag);

            float exp = 0f;
            // A fragment with a "class" matching the hero's class grants "addExpClass" per unit,
            // and any other fragment grants "addExp".
            if (fragData.ContainsKey("class") 
                && fragData["class"].ToString().ToUpper()== GetHeroClass(heroId).ToString()) {
                exp = fragData["addExpClass"].ToFloat();
            } else {
                exp = fragData["addExp"].ToFloat();
            }
            AddExp(heroId, exp * amount);

            // The top bar is refreshed only while GUIManager2 exists.
            if ( GUIManager2.instance != null) {
                TopBar.instance.RefreshResource();
            }

            AnalyticManager.ReportEventParam("UseHeroExpFrag", new string[] { "FragID", fragId, "HeroID", heroId, "Amount", amount.ToString() });
            ok = true;

            if ( save )
                SaveGame();
        }

        return ok;
    }





    public static bool IsHeroUnlocked(string heroId) {
        return DATA_GAMESAVE["bosses"][heroId]["unlocked"].ToBool();
    }
    public static int GetHeroFightsAgainst(string heroId) {
        return DATA_GAMESAVE["bosses"][heroId]["fightsAgainst"].ToInt();
    }
    /// <summary>
    /// Returns the last index in the unbroken run of unlocked systems from the start, and 0 when
    /// none is unlocked.
    /// </summary>
    public static int GetFurthestSystem() {
        int system = 0;
        for (int i = 0; i < DATA_GAMESAVE["galaxy"].Count; i++) {
            if (!DATA_GAMESAVE["galaxy"][i]["isUnlocked"].ToBool()) {
                break;
            }
            system = i;
        }
        return system;
    }
    /// <summary>
    /// Returns the index of the first unlocked planet in the system, and 0 when none is unlocked.
    /// </summary>
    public static int GetFurthestPlanet(int systemIndex) {
        int planetIndex = 0;
        for (int i = 0; i < DATA_GAMESAVE["galaxy"][systemIndex]["planets"].Count; i++) {
            if (DATA_GAMESAVE["galaxy"][systemIndex]["planets"][i]["isUnlocked"].ToBool()) {
                planetIndex = i;
                break;
            }
        }
        return planetIndex;
    }

    public static TimeSpan GetTXScanCooldown() {
        DateTime now = FirebaseMP.GetServerTime();
        DateTime end = new DateTime(DATA_GAMESAVE["TX_nextScan"].ToLong());
        // Returns a zero span once the stored next-scan time has passed.
        return end > now ? end - now : new TimeSpan();
    }

    /// <summary>
    /// Returns the unlocked hero with the highest power rating. Ties keep the first one found, and
    /// the result is null when no unlocked hero has a rating above zero.
    /// </summary>
    public static HeroStats GetStrongestHero() {
        HeroStats strongest = null;
        int bestPower = 0;
        for (int i = 0; i < DATA_GAMESAVE["bosses"].Count; i++) {
            if (DATA_GAMESAVE["bosses"][i]["unlocked"].ToBool()) {
                string heroId = DATA_GAMESAVE["bosses"].GetKeyByIndex(i);
                HeroStats hs = HeroStats.GetPlayerHeroStats(heroId, GameType.Training);
                if (hs.powerRating > bestPower) {
                    bestPower = hs.powerRating;
                    strongest = hs;
                }
            }
        }
        return strongest;
    }
}
