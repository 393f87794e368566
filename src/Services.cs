using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The server's clock: the time of the last sync plus the engine time since then. Until a sync,
/// the device's clock at first use stands as the server time.
/// </summary>
public static class FirebaseMP {
    static DateTime syncedTime;
    static float syncedAt;
    static bool synced;

    public static void Sync(DateTime serverTime) {
        syncedTime = serverTime;
        syncedAt = Time.time;
        synced = true;
    }

    public static DateTime GetServerTime() {
        if (!synced) Sync(DateTime.Now);
        return syncedTime.AddSeconds(Time.time - syncedAt);
    }

    public static DateTime Today {
        get { return GetServerTime().Date; }
    }
}

/// <summary>Remote settings: a fetched value, else the game's default for the key.</summary>
public static class SBRemoteConfig {
    public static Dictionary<RemoteConfigKey, string> fetched = new Dictionary<RemoteConfigKey, string>();

    public static string GetValue(RemoteConfigKey key) {
        string value;
        if (fetched.TryGetValue(key, out value)) return value;
        return key == RemoteConfigKey.ads_seq ? ConfigManager.popUpSaleQueue : string.Empty;
    }
}

public static class DebugManager {
    public static void Log(string message) {
        Debug.Log(message);
    }
}

public static class BufferManager {
    /// <summary>Whether debug and test builds still send analytics (with a "t_" prefix).</summary>
    public static bool debugTracking = false;
}

/// <summary>The player's stats, kept in the save's userStats by UserStatType name. There is no
/// server, so saveToServer changes nothing.</summary>
public static class UserStats {
    public static int GetFromMyStats(UserStatType type) {
        JsonData stats = ConfigManager.DATA_GAMESAVE["userStats"];
        return stats.ContainsKey(type.ToString()) ? stats[type.ToString()].ToInt() : 0;
    }

    public static void AddToMyStats(UserStatType type, int amount, bool saveToServer = false) {
        ConfigManager.DATA_GAMESAVE["userStats"].AddOrSetInt(type.ToString(), amount);
    }

    public static void SaveToMyStats(UserStatType type, int value, bool saveToServer = false) {
        ConfigManager.DATA_GAMESAVE["userStats"][type.ToString()] = value;
    }
}

/// <summary>The player's leaderboard scores. There is no server: they are kept here and logged.</summary>
public static class MPLeaderboard {
    public static Dictionary<LeaderboardType, int> scores = new Dictionary<LeaderboardType, int>();

    public static void SetScore(LeaderboardType type, int score, bool saveToServer = false) {
        scores[type] = score;
        Debug.Log("Leaderboard " + type + " = " + score);
    }
}

public class HeroStats {
    public string heroId;
    public int powerRating;

    /// <summary>The power rating is the hero's level times heroLevelPRMult plus every stat's value
    /// at its upgrade level, Melee and Spell weighted by powerRatingDamageRate and the others by
    /// powerRatingStatRate.</summary>
    public static HeroStats GetPlayerHeroStats(string heroId, GameType gameType) {
        JsonData levels = ConfigManager.DATA_GAMESAVE["bosses"][heroId]["stats"];
        float power = ConfigManager.GetHeroLevel(heroId) * ConfigManager.heroLevelPRMult;
        foreach (string statId in ConfigManager.statIds) {
            float rate = statId.In("Melee", "Spell") ? ConfigManager.powerRatingDamageRate : ConfigManager.powerRatingStatRate;
            power += GetStatValue(heroId, statId, levels[statId].ToInt()) * rate;
        }
        HeroStats stats = new HeroStats();
        stats.heroId = heroId;
        stats.powerRating = Mathf.RoundToInt(power);
        return stats;
    }

    /// <summary>The stat's value at an upgrade level: base + add * level.</summary>
    public static float GetStatValue(string heroId, string statId, int level) {
        JsonData stat = ConfigManager.CONFIG_CHARACTERS[heroId]["stats"][statId];
        return stat["base"].ToFloat() + stat["add"].ToFloat() * level;
    }
}

public class VIPBenefit {
    public int level;

    public VIPBenefit(int level) {
        this.level = level;
    }
}

/// <summary>A planet's map; ConfigManager.mapPool holds them by map id.</summary>
public class PlanetMap {
}
