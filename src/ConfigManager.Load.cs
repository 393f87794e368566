using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// ConfigManager's start and data: the shipped configs, the player's save, the store's item tables
/// built from them, and the helpers that read and change the save.
/// </summary>
public partial class ConfigManager : MonoBehaviour {

    public const int DEFAULT_MAP_HEIGHT = 10;
    public const int STANDARD_SKILL2_DAMAGE = 100;

    public static JsonData DATA_GAMESAVE;
    public static JsonData CONFIG_Game;
    public static JsonData CONFIG_Equips;
    public static JsonData CONFIG_CHARACTERS;
    public static JsonData CONFIG_VIP;
    public static JsonData promoGroupConfig;
    /// <summary>Every item of every CONFIG_Equips group, by item id.</summary>
    public static JsonData mergedInventoryConfig;
    /// <summary>Store category id to {itemId: item}; "promo" and "limited" are rebuilt by
    /// RefreshPromo and LoadLimitedShop.</summary>
    public static JsonData categorizedInventoryConfig;
    public static bool refreshedPromo = false;
    public static string[] storeCategoryIds = Enum.GetNames(typeof(StoreCategory));
    public static VIPBenefit myVIPBenefit;
    /// <summary>The game version the save was started with.</summary>
    public static string startVersion;

    public static bool isLoggedInDebug {
        get { return debugLoginId >= 0; }
    }

    static string savePath {
        get { return Application.persistentDataPath + "/save.json"; }
    }

    static JsonData LoadResource(string path) {
        return JsonMapper.ToObject(Resources.Load<TextAsset>(path).text);
    }

    /// <summary>
    /// The start: loads the configs and the player's save once (a new game starts from the shipped
    /// save and records its first launch and version), then builds the store's tables and runs the
    /// checks that depend on the save.
    /// </summary>
    void Awake() {
        if (LOADED_ALL)
            return;
        CONFIG_Game = LoadResource("Config/Game");
        CONFIG_Equips = LoadResource("Config/Equips");
        CONFIG_CHARACTERS = LoadResource("Config/Characters");
        CONFIG_VIP = LoadResource("Config/VIP");
        promoGroupConfig = LoadResource("Config/PromoGroups");

        if (File.Exists(savePath)) {
            DATA_GAMESAVE = JsonMapper.ToObject(File.ReadAllText(savePath));
        } else {
            DATA_GAMESAVE = LoadResource("Data/NewGame");
            DATA_GAMESAVE["firstLaunch"] = FirebaseMP.GetServerTime().Ticks;
            DATA_GAMESAVE["startVersion"] = Application.version;
            SaveGame();
        }
        startVersion = DATA_GAMESAVE["startVersion"].ToString();

        mergedInventoryConfig = JsonMapper.ToObject("{}");
        categorizedInventoryConfig = JsonMapper.ToObject("{}");
        for (int g = 0; g < CONFIG_Equips.Count; g++) {
            JsonData group = CONFIG_Equips[g];
            for (int i = 0; i < group.Count; i++) {
                string itemId = group.GetKeyByIndex(i);
                string category = group[i]["category"].ToString();
                mergedInventoryConfig[itemId] = group[i];
                if (!categorizedInventoryConfig.ContainsKey(category)) {
                    categorizedInventoryConfig[category] = JsonMapper.ToObject("{}");
                }
                categorizedInventoryConfig[category][itemId] = group[i];
            }
        }
        // The store's menu shows only categories that hold items, so the limited stock is rolled
        // (when due) or loaded here.
        if (!CheckRefreshLimitedShop()) {
            LoadLimitedShop();
        }

        myVIPBenefit = new VIPBenefit(myVIPLevel);
        CalcAccountLevelReqs();
        FixEvent_ftx2();
        CheckGameEvents();
        // Built once the save's startVersion is known, so analytics know whether to report.
        AnalyticManager.Instance = new AnalyticManager();
        LOADED_ALL = true;
    }

    public static void SaveGame() {
        File.WriteAllText(savePath, DATA_GAMESAVE.ToJsonFresh());
    }

    /// <summary>Whole server days since the first launch: 0 on its day.</summary>
    public static int GetDaysFromFirstLaunch() {
        return (FirebaseMP.Today - new DateTime(DATA_GAMESAVE["firstLaunch"].ToLong()).Date).Days;
    }

    /// <summary>The store category of an item, null for an unknown id.</summary>
    public static string GetCategoryId(string itemId) {
        return mergedInventoryConfig.ContainsKey(itemId) ? mergedInventoryConfig[itemId]["category"].ToString() : null;
    }

    public static void AddCurrency(CurrencyType type, int amount, bool save, ItemSource source) {
        DATA_GAMESAVE.AddOrSetInt(type.ToString(), amount);
        if (save)
            SaveGame();
    }

    /// <summary>Adds amount of the item (negative to take); a currency name goes to AddCurrency.
    /// tag is not used; callers pass null.</summary>
    public static void AddItemToInventory(string id, int amount, string tag, bool save, ItemSource source) {
        if (currencyTypes.Contains(id)) {
            AddCurrency((CurrencyType)Enum.Parse(typeof(CurrencyType), id), amount, false, source);
        } else {
            DATA_GAMESAVE["inventory"].AddOrSetInt(id, amount);
        }
        if (save)
            SaveGame();
    }

    /// <summary>Adds every {id: amount} of the json, then saves.</summary>
    public static void AddItemsToInventory(JsonData items, ItemSource source) {
        for (int i = 0; i < items.Count; i++) {
            AddItemToInventory(items.GetKeyByIndex(i), items[i].ToInt(), null, false, source);
        }
        SaveGame();
    }

    public static void AddExp(string heroId, float exp) {
        JsonData hero = DATA_GAMESAVE["bosses"][heroId];
        hero["exp"] = (double)(hero["exp"].ToFloat() + exp);
    }

    /// <summary>1 to the top level (the last index of CONFIG_Game.expLevels, whose entry L is the
    /// exp that level L needs).</summary>
    public static int GetHeroLevel(string heroId) {
        float exp = DATA_GAMESAVE["bosses"][heroId]["exp"].ToFloat();
        JsonData expLevels = CONFIG_Game["expLevels"];
        int level = 1;
        while (level + 1 < expLevels.Count && exp >= expLevels[level + 1].ToInt()) {
            level++;
        }
        return level;
    }

    public static HeroClass GetHeroClass(string heroId) {
        return (HeroClass)Enum.Parse(typeof(HeroClass), CONFIG_CHARACTERS[heroId]["class"].ToString());
    }

    /// <summary>
    /// Rolls a new limited stock: CONFIG_Game.limitedShop.count items drawn by weight, without
    /// repeats, from limitedShop.items, at most limitedShopMaxSpecials of them with a VIP
    /// requirement. Saves it with the next refresh tick (limitedShop.refreshHours from now).
    /// </summary>
    public static void RefreshLimitedShop() {
        JsonData config = CONFIG_Game["limitedShop"];
        List<LimitedShopItemData> candidates = new List<LimitedShopItemData>();
        List<float> weights = new List<float>();
        for (int i = 0; i < config["items"].Count; i++) {
            JsonData entry = config["items"][i];
            if (entry["weight"].ToFloat() > 0) {
                candidates.Add(new LimitedShopItemData(config["items"].GetKeyByIndex(i), ExtensionMethods.ContainsKey(entry, "VIP") ? entry["VIP"].ToInt() : 0));
                weights.Add(entry["weight"].ToFloat());
            }
        }

        List<LimitedShopItemData> stock = new List<LimitedShopItemData>();
        int specials = 0;
        while (stock.Count < config["count"].ToInt() && candidates.Count > 0) {
            int pick = EvneLin.Utils.RollChance(weights.ToArray());
            LimitedShopItemData item = candidates[pick];
            candidates.RemoveAt(pick);
            weights.RemoveAt(pick);
            if (item.vip > 0) {
                if (specials >= limitedShopMaxSpecials)
                    continue;
                specials++;
            }
            stock.Add(item);
        }

        DATA_GAMESAVE["limitedShop"] = JsonMapper.ToObject(JsonMapper.ToJson(stock));
        DATA_GAMESAVE["limitedShopRefresh"] = FirebaseMP.GetServerTime().AddHours(config["refreshHours"].ToFloat()).Ticks;
        SaveGame();
        LoadLimitedShop();
    }

    /// <summary>Rebuilds the "limited" category from the saved stock: copies of the items, marked
    /// isLimited, with the stock's VIP requirement.</summary>
    public static void LoadLimitedShop() {
        JsonData stock = DATA_GAMESAVE["limitedShop"];
        categorizedInventoryConfig["limited"] = JsonMapper.ToObject("{}");
        for (int i = 0; i < stock.Count; i++) {
            string itemId = stock[i]["itemId"].ToString();
            JsonData item = mergedInventoryConfig[itemId].CloneDataFull();
            item["isLimited"] = true;
            if (stock[i]["vip"].ToInt() > 0) {
                item["VIP"] = stock[i]["vip"].ToInt();
            }
            categorizedInventoryConfig["limited"][itemId] = item;
        }
    }

    /// <summary>Refreshes the limited stock when its refresh tick has come; says whether it did.</summary>
    public static bool CheckRefreshLimitedShop() {
        if (new DateTime(DATA_GAMESAVE["limitedShopRefresh"].ToLong()) > FirebaseMP.GetServerTime())
            return false;
        RefreshLimitedShop();
        return true;
    }
}
