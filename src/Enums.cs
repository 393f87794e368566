/// <summary>
/// The store's categories in menu order; ConfigManager.storeCategoryIds lists their names in the
/// same order, so a category's value is its menu index.
/// </summary>
public enum StoreCategory { promo, limited, potions, boosts, cubes, gold, heroes, skins, emblems, fragments, stamina, diamond, exchange, misc }

/// <summary>The names are the save's currency keys; ConfigManager.currencyTypeNames follows this order.</summary>
public enum CurrencyType { gold, diamond, reputation, money, destiny, glory }

public enum GameEvent { ftx2, server_sale_super }

public enum HeroClass { FIRE, DARK, TOXIC, ICE, BLOOD, ELECTRIC }

public enum GameType { Training }

/// <summary>The keys of CONFIG_Game.accountExp.</summary>
public enum AccountExpType { Battle, Upgrade, Purchase }

/// <summary>The keys of the save's userStats.</summary>
public enum UserStatType { userExp, vipLevel }

public enum LeaderboardType { acclevel }

public enum ItemSource { StoreLimitedRefresh, StorePromoRefresh, UseExpFrag, VIPLevelUp }

public enum ScreenName { Store, Store_Promo, Store_Limited, Store_Potions, Store_Boosts, Store_Cubes, Store_Gold, Store_Diamond, Store_Exchange }

public enum EventCategory {
    AdmobInterRequestSuccess, AdmobInterRequestFailed, AdmobInterOpen, AdmobInterClosed,
    AdmobVideoLoaded, AdmobVideoOpen, AdmobVideoSuccess, AdmobVideoSkipped
}

public enum RemoteConfigKey { ads_seq }

public enum TutorialActionGUI { SelectUpgradeSpell, StartUpgrading }

public enum AdBannerSize { Banner, MediumRectangle, IABBanner, Leaderboard, SmartBanner }
