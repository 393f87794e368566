/*
 * Drives the store, update log, upgrade index and training pop-ups the way a player would, through
 * SceneTest's Click and TextAt on scene paths built from constant prefixes. Tests set values
 * straight in ConfigManager.DATA_GAMESAVE, tap buttons, and compare texts, colours and which
 * objects exist. Unity's GameObject.Find returns only active objects, so a null result marks an
 * element as hidden. Start() reloads the save from disk, so checks after it show what was
 * persisted.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Firebase.Analytics;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopUpStoreTests : SceneTest {
    const string Store = "Canvas/PopUpStore/";
    const string Menu = Store + "Menu/Content/";
    const string Offers = Store + "Offers/Content/";

    static bool Shown(string path) { return GameObject.Find(path) != null; }

    /// <summary>
    /// Strips rich-text tags so the check compares only visible text, which keeps the two spaces
    /// after "Reset in".
    /// </summary>
    static string ResetIn() { return Regex.Replace(TextAt(Store + "TimeLeft/Text"), "<[^>]+>", ""); }

    /// <summary>
    /// Starts the sale without a repeat, then names the sale item in the saved event entry that the
    /// store reads.
    /// </summary>
    static void StartSuperSale(string itemId) {
        ConfigManager.StartGameEvent(GameEvent.server_sale_super, false);
        ConfigManager.DATA_GAMESAVE["events"]["server_sale_super"]["itemId"] = itemId;
    }

    [Fact]
    public void StoreOpensOnPromoShowsOffersAndClosesBack() {
        // A new save holds an unseen promo, so the store button carries a badge. Opening the store
        // lands on the promo tab and clears the badge, and the cleared badge survives a restart.
        Assert.True(Shown("Canvas/MainMenu/BtnStore/Attention"));
        Click("Canvas/MainMenu/BtnStore");
        Assert.True(Shown("Canvas/BtnBackHome"));
        Assert.False(Shown("Canvas/BtnUserInfo"));
        Assert.True(Shown(Menu + "diamond"));
        Assert.False(Shown(Menu + "misc"));
        Assert.False(Shown(Menu + "heroes"));
        Assert.True(Shown(Menu + "promo/Selected"));
        Assert.Equal("diamond x100\ngold x5000", TextAt(Offers + "starter_1/Desc"));
        Assert.Equal("0.99", TextAt(Offers + "starter_1/Value"));
        Assert.Equal("-50%", TextAt(Offers + "starter_1/Discount"));
        Assert.Equal("5.99", TextAt(Offers + "starter_2/Value"));
        // The promo refresh button stays hidden during the starter days.
        Assert.False(Shown(Store + "BtnRefresh"));
        Assert.False(Shown("Canvas/MainMenu/BtnStore/Attention"));
        Assert.Contains("event StarterSale PackSku=starter_1", FirebaseAnalytics.log);

        Click(Menu + "gold");
        Assert.Equal("x22000", TextAt(Offers + "gold_2/Quantity"));
        Assert.Equal("+10", TextAt(Offers + "gold_2/Bonus"));
        // The gold chest is paid in diamonds, so its buy pop-up shows a diamond price.
        Click(Offers + "gold_2/BtnBuy");
        Assert.Equal("Chest of Gold", TextAt("Canvas/PopUpBuy/Title"));
        Assert.Equal("200 diamond", TextAt("Canvas/PopUpBuy/Price"));
        Click("Canvas/PopUpBuy/BtnClose");

        Click(Menu + "exchange");
        Assert.Equal("glory", TextAt(Offers + "exchange_cube/Currency"));
        Click(Store + "Resources/BtnDestiny");
        Assert.Equal("DESTINY FRAGMENT", TextAt("Canvas/PopUpWarning/Title"));
        Click("Canvas/PopUpWarning/BtnOk");

        // Closing the store swaps the back button for the user-info button again.
        Click(Store + "BtnClose");
        Assert.False(Shown("Canvas/PopUpStore"));
        Assert.False(Shown("Canvas/BtnBackHome"));
        Assert.True(Shown("Canvas/BtnUserInfo"));
        Start();
        Assert.False(Shown("Canvas/MainMenu/BtnStore/Attention"));
    }

    [Fact]
    public void VipOfferOpensTheBuyPopUpOnlyFromItsVipLevel() {
        Click("Canvas/MainMenu/BtnStore");
        Click(Menu + "boosts");
        Assert.Equal("VIP 2", TextAt(Offers + "boost_vip/VIP"));
        ConfigManager.DATA_GAMESAVE["userStats"]["vipLevel"] = 1;
        Click(Offers + "boost_vip/BtnBuy");
        Assert.Equal("NEED VIP 2", TextAt("Canvas/PopUpWarning/Title"));
        Assert.False(Shown("Canvas/PopUpBuy"));
        Click("Canvas/PopUpWarning/BtnOk");
        ConfigManager.DATA_GAMESAVE["userStats"]["vipLevel"] = 2;
        Click(Offers + "boost_vip/BtnBuy");
        Assert.False(Shown("Canvas/PopUpWarning"));
        Assert.Equal("Mega Boost", TextAt("Canvas/PopUpBuy/Title"));
    }

    [Fact]
    public void PromoRefreshAfterStarterDaysCosts50Then75Then100() {
        JsonData save = ConfigManager.DATA_GAMESAVE;
        save["firstLaunch"] = FirebaseMP.Today.AddDays(-3).Ticks;
        save["diamond"] = 300;
        Click("Canvas/MainMenu/BtnStore");
        Assert.False(Shown(Store + "BtnRefresh"));
        // Day 3 showed no refresh button; first launch moved to day 4, reopening the promo tab
        // reveals it.
        save["firstLaunch"] = FirebaseMP.Today.AddDays(-4).Ticks;
        Click(Menu + "promo");
        Text cost = GameObject.Find(Store + "BtnRefresh/Cost").GetComponent<Text>();
        Assert.Equal("50", cost.text);
        // Refreshes cost 50, 75, then 100: 300 diamonds fall to 250, 175 and 75. At 75 the next
        // 100 can't be paid, so the cost turns red, and the restart still shows 75, so the
        // spending was saved.
        Click(Store + "BtnRefresh");
        Assert.Equal("75", cost.text);
        Assert.Equal("250", TextAt("Canvas/TopBar/Diamond"));
        Click(Store + "BtnRefresh");
        Assert.Equal("100", cost.text);
        Assert.Equal(Color.black, cost.color);
        Click(Store + "BtnRefresh");
        Assert.Equal("100", cost.text);
        Assert.Equal(Color.red, cost.color);
        Start();
        Assert.Equal("75", TextAt("Canvas/TopBar/Diamond"));
    }

    [Fact]
    public void ShortOfDiamondsDetoursToDiamondsAndCloseReturnsFirst() {
        // With 10 diamonds, the 20-diamond limited refresh asks to buy diamonds. No stays on
        // limited, while Yes jumps to the diamond tab without spending. The first close then
        // returns to limited instead of closing the store.
        ConfigManager.DATA_GAMESAVE["diamond"] = 10;
        Click("Canvas/MainMenu/BtnStore");
        Click(Menu + "limited");
        Click(Store + "BtnRefresh");
        Assert.Equal("NOT ENOUGH DIAMOND", TextAt("Canvas/PopUpYesNo/Title"));
        Click("Canvas/PopUpYesNo/BtnNo");
        Assert.False(Shown(Offers + "diamond_1"));
        Click(Store + "BtnRefresh");
        Click("Canvas/PopUpYesNo/BtnYes");
        Assert.False(Shown("Canvas/PopUpYesNo"));
        Assert.True(Shown(Offers + "diamond_1"));
        Assert.True(Shown(Menu + "diamond/Selected"));
        Assert.Equal("10", TextAt("Canvas/TopBar/Diamond"));

        Click(Store + "BtnClose");
        Assert.True(Shown("Canvas/PopUpStore"));
        Assert.False(Shown(Offers + "diamond_1"));
        Assert.Equal("20", TextAt(Store + "BtnRefresh/Cost"));
        Assert.True(Shown(Menu + "limited/Selected")); // the selection returns with the content
        Click(Store + "BtnClose");
        Assert.False(Shown("Canvas/PopUpStore"));
        Assert.False(Shown("Canvas/BtnBackHome"));
        Assert.True(Shown("Canvas/BtnUserInfo"));
    }

    [Fact]
    public void SuperSaleHidesPromoAndLimitedUnlessTheyHoldTheSaleItem() {
        // A super sale on diamond_2 hides the promo and limited tabs, so the store opens on
        // potions and marks the diamond tab, and only diamond_2 gets the sale mark.
        StartSuperSale("diamond_2");
        Click("Canvas/MainMenu/BtnStore");
        Assert.False(Shown(Menu + "promo"));
        Assert.False(Shown(Menu + "limited"));
        Assert.True(Shown(Offers + "potion_hp"));
        Assert.True(Shown(Menu + "diamond/BG/Icon_Exclamation"));
        Assert.False(Shown(Menu + "potions/BG/Icon_Exclamation"));
        Click(Menu + "diamond");
        Assert.True(Shown(Offers + "diamond_2/SuperSale"));
        Assert.False(Shown(Offers + "diamond_1/SuperSale"));

        // With the sale on starter_1, the promo tab returns and is marked, while limited stays
        // hidden.
        StartSuperSale("starter_1");
        ConfigManager.SaveGame();
        Start();
        Click("Canvas/MainMenu/BtnStore");
        Assert.True(Shown(Menu + "promo/BG/Icon_Exclamation"));
        Assert.False(Shown(Menu + "limited"));
    }

    [Fact]
    public void LimitedTabKeepsResetInCurrentAndRefreshesForDiamonds() {
        Click("Canvas/MainMenu/BtnStore");
        Click(Menu + "limited");
        // The limited tab resets every 8 hours and shows whole minutes rounded down, so one second
        // later it reads 07h 59m.
        Assert.Equal("Reset in  08h 00m", ResetIn());
        Engine.Advance(1f);
        Assert.Equal("Reset in  07h 59m", ResetIn());
        // A refresh restarts the 8-hour window and costs 20 diamonds, taking a new game's 100 to
        // 80.
        Click(Store + "BtnRefresh");
        Assert.Equal("Reset in  08h 00m", ResetIn());
        Assert.Equal("80", TextAt("Canvas/TopBar/Diamond"));
        // Eight hours and a minute later the countdown has rolled into the next window, and after
        // the restart diamonds are still 80, so the timed reset charged nothing.
        Engine.Advance(8 * 3600 + 60);
        Assert.Equal("Reset in  07h 59m", ResetIn());
        Start();
        Assert.Equal("80", TextAt("Canvas/TopBar/Diamond"));
    }
}

public class PopUpUpdateLogTests : SceneTest {
    const string Log = "Canvas/PopUpUpdateLog/";

    static Text Chapter(int i) { return GameObject.Find(Log + "Chapters/Chapter" + i).GetComponent<Text>(); }

    [Fact]
    public void UpdateLogShowsTheChosenChapter() {
        // The log opens on the last chapter, 2.1.20 at index 2. Picking chapter 1 turns it white
        // with an outline and the others black without one, and reopening goes back to the last
        // chapter.
        Click("Canvas/MainMenu/BtnUpdateLog");
        Assert.Equal("WHAT'S NEW", TextAt(Log + "Header"));
        Assert.Equal("2.1.20", Chapter(2).text);
        Assert.Null(GameObject.Find(Log + "Chapters/Chapter3"));
        Assert.Equal("Store", TextAt(Log + "Title"));
        Click(Log + "Chapters/Chapter1");
        Assert.Equal("Heroes", TextAt(Log + "Title"));
        Assert.Equal("Dark Goku Master joins the roster.", TextAt(Log + "Log"));
        Assert.Equal(Color.white, Chapter(1).color);
        Assert.True(Chapter(1).GetComponent<Outline>().enabled);
        Assert.Equal(Color.black, Chapter(0).color);
        Assert.False(Chapter(0).GetComponent<Outline>().enabled);
        Click(Log + "BtnClose");
        Click("Canvas/MainMenu/BtnUpdateLog");
        Assert.Equal("Store", TextAt(Log + "Title"));
    }
}

public class PopUpUpgradeIndexTests : SceneTest {
    const string Up = "Canvas/PopUpUpgradeIndex/";

    static bool Shown(string path) { return GameObject.Find(path) != null; }

    static bool CanUpgrade() { return GameObject.Find(Up + "BtnUpgrade").GetComponent<Button>().interactable; }

    [Fact]
    public void StatRowOpensItsUpgradeAndCloseRefreshesTheRow() {
        // The top-bar lock shows while the pop-up is open. The save edit made before closing
        // appears in the row, so closing re-reads the save, and the tutorial records its last two
        // actions in that order.
        Click("Canvas/FormUpdate/Armor");
        Assert.True(Shown("Canvas/TopBar/Lock"));
        Assert.Equal("Armor", TextAt(Up + "Name"));
        Assert.Equal("0", TextAt(Up + "Level"));
        Assert.Equal("Rank 0", TextAt(Up + "Rank"));
        Assert.Equal("5% + <color=#FFD571FF>0.5%</color>", TextAt(Up + "Value"));
        Assert.Equal("100", TextAt(Up + "GoldCost"));
        Assert.Equal("5", TextAt(Up + "RepCost"));
        ConfigManager.DATA_GAMESAVE["bosses"]["Goku"]["stats"]["Armor"] = 1;
        Click(Up + "BtnClose");
        Assert.False(Shown("Canvas/PopUpUpgradeIndex"));
        Assert.False(Shown("Canvas/TopBar/Lock"));
        Assert.Equal("Lv 1", TextAt("Canvas/FormUpdate/Armor/Level"));
        Assert.Equal(new[] { TutorialActionGUI.SelectUpgradeSpell, TutorialActionGUI.StartUpgrading },
            TutorialManagerGUI.finishedActions.TakeLast(2));
    }

    [Fact]
    public void UpgradeNeedsTheHeroLevelAndEnoughGoldAndRep() {
        JsonData save = ConfigManager.DATA_GAMESAVE;
        save["gold"] = 100000;
        save["reputation"] = 100000;
        save["bosses"]["Goku"]["stats"]["Melee"] = 19;
        save["bosses"]["Goku"]["exp"] = 60;
        ConfigManager.SaveGame();
        Start();
        save = ConfigManager.DATA_GAMESAVE;

        Click("Canvas/FormUpdate/Melee");
        Assert.Equal("Need 2", TextAt(Up + "BtnUpgrade/Label"));
        // Level 2 needs 100 exp, so 60 exp is 40 short.
        Assert.Equal("Require 'Goku' level 2.\n(Missing 40 exp)", TextAt(Up + "NotEnough"));
        Assert.True(Shown(Up + "Star"));
        Assert.False(CanUpgrade());
        Click(Up + "BtnNeedStar");
        Assert.Equal(80f, GameObject.Find(Up + "BtnNeedStar/Glow").transform.sizeDelta.x);
        Click(Up + "BtnClose");

        // At 100 exp level 2 is met, so the label reads Upgrade and both star hints disappear.
        save["bosses"]["Goku"]["exp"] = 100;
        Click("Canvas/FormUpdate/Melee");
        Assert.Equal("Upgrade", TextAt(Up + "BtnUpgrade/Label"));
        Assert.Equal("", TextAt(Up + "NotEnough"));
        Assert.False(Shown(Up + "Star"));
        Assert.False(Shown(Up + "BtnNeedStar"));
        Assert.True(CanUpgrade());
        Click(Up + "BtnClose");

        // Zero rep blocks the upgrade even though the level is met.
        save["reputation"] = 0;
        Click("Canvas/FormUpdate/Melee");
        Assert.Equal("Not enough Gold or Rep!", TextAt(Up + "NotEnough"));
        Assert.False(CanUpgrade());
    }
}

public class PopUpTrainingTests : SceneTest {
    [Fact]
    public void TrainingOpensAndClosesAfterARestartToo() {
        Click("Canvas/MainMenu/BtnTraining");
        Assert.Equal("TRAINING", TextAt("Canvas/PopUpTraining/Title"));
        Click("Canvas/PopUpTraining/BtnClose");
        Assert.Null(GameObject.Find("Canvas/PopUpTraining"));
        Start();
        Click("Canvas/MainMenu/BtnTraining");
        Assert.NotNull(GameObject.Find("Canvas/PopUpTraining"));
    }
}
