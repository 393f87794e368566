/*
 * Runs the store popup. On the first open it builds a category menu from the configured store
 * category ids, hides the empty ones, and hides promo and limited while a super sale runs
 * elsewhere. Selecting a category goes through the selectedCategoryIndex setter, which rebuilds
 * the item list from that category's inventory config and adds per-category extras, such as promo
 * reporting, limited shop loading and sale tags on diamond packs. A coroutine started by Open
 * ticks once a second to update the reset countdown for promo and limited. The refresh buttons
 * spend diamonds, and if the player has too few, the store can jump to the diamond category; Close
 * then returns to the previous category instead of closing.
 */
using LitJson;
using EvneLin;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUpStore : PopUpBase2 {
    public Sprite spriteBundleCommon;
    public Sprite spriteBundleRare;
    public GameObject objResources;
    public Text txtDestiny;
    public Text txtGlory;
    public GameObject timeLeftContainer;
    public Text txtTimeLeft;
    public ListBase listMenu;
    public ListBase listContent;
    public ScrollRect srContent;
    public List<TweenAlpha> listTweenAlpha;
    public List<TweenPosition> listTweenPosition;
    public Animator animShow;

    #region singleton
    private static PopUpStore _instance;
    /// <summary>
    /// The getter takes element [0] of Utils.FindSceneObjectsOfTypeAll&lt;PopUpStore&gt;() and
    /// caches it, so the scene lookup runs only while the cache is null.
    /// </summary>
    public static PopUpStore instance {
        get {
            if (_instance == null) {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpStore>()[0];
            }
            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// Guards the one-time menu build in Open, so category buttons get their listeners and
    /// visibility only on the first open.
    /// </summary>
    private bool inited = false;
    public string selectedCategoryId;
    private int _selectedCategoryIndex = -1;
    /// <summary>
    /// Setting this moves the isSelected flag from the old menu item to the new one and re-renders
    /// the content; -1 clears the old selection without rendering anything. Assigning the current
    /// index again still re-renders.
    /// </summary>
    public int selectedCategoryIndex
    {
        get
        {
            return _selectedCategoryIndex ;
        }
        set
        {
            if (_selectedCategoryIndex >= 0)
                listMenu.items[_selectedCategoryIndex].isSelected = false;
            _selectedCategoryIndex = value;
            if (_selectedCategoryIndex >= 0)
            {
                listMenu.items[_selectedCategoryIndex].isSelected = true;
                RenderContent(_selectedCategoryIndex);
            }
        }
    }

    public void Show() {
        if (animShow != null)
            animShow.Play("Show");
    }
    
    /// <summary>
    /// Back-home and user-info button states from before the store opened. Open records them only
    /// when the popup is not already open, so a second Open does not save the forced values, and
    /// Close restores them.
    /// </summary>
    bool[] topBarButtonsOriState = new bool[2];
    /// <summary>
    /// Category to return to after a jump to the diamond category; -1 means none. Close switches to
    /// it instead of closing, and RenderContent resets it to -1 once that category is shown.
    /// </summary>
    int backCatIndex = -1;
    /// <summary>
    /// Starts both tween lists empty so they only ever hold the tweens of menu items that Open
    /// makes visible.
    /// </summary>
    protected override void Awake() {
        listTweenAlpha = new List<TweenAlpha>();
        listTweenPosition = new List<TweenPosition>();
    }
    public override void Open(FormBase2.Callback_onClose onClose = null, params object[] onClose_params) {
        AnalyticManager.SetScreen(ScreenName.Store);
        if (!isOpened) {
            topBarButtonsOriState[0] = GUIManager2.instance.buttonBackHome.activeSelf;
            topBarButtonsOriState[1] = GUIManager2.instance.buttonUserInfo.activeSelf;
        }

        base.Open(onClose, onClose_params);

        GUIManager2.instance.buttonBackHome.SetActive(true);
        GUIManager2.instance.buttonUserInfo.SetActive(false);

        // The menu is built once; later opens keep the same items, listeners and visibility, even
        // if the super sale state has changed in between.
        if (!inited) {
            inited = true;

            bool hasSuperSaleActivated = ConfigManager.IsGameEventGoing(GameEvent.server_sale_super);
            string superSaleId = null;
            string superSaleCategoryId = null;
            // The super sale item id comes from the saved event data, and its category decides
            // which of promo and limited may stay visible.
            if (hasSuperSaleActivated) {
                superSaleId = ConfigManager.DATA_GAMESAVE["events"][GameEvent.server_sale_super.ToString()]["itemId"].ToString();
                superSaleCategoryId = ConfigManager.GetCategoryId(superSaleId);
            }

            JsonData listMenuData = JsonMapper.ToObject("[]");
            for (int i = 0; i < ConfigManager.storeCategoryIds.Length; i++) {
                JsonData itemData = new JsonData();
                itemData["label"] = ConfigManager.storeCategoryIds[i].ToUpper() + (ConfigManager.storeCategoryIds[i] == "misc" ? "." : string.Empty);
                itemData["id"] = ConfigManager.storeCategoryIds[i];
                itemData["icon"] = ConfigManager.storeCategoryIds[i];
                listMenuData.Add(itemData);
            }
            listMenu.RenderList(listMenuData);
            for (int i = 0; i < listMenu.items.Count; i++) {
                listMenu.items[i].GetComponent<Button>().onClick.AddListener(AudioManager.instance.OnButtonClick);
                // Each lambda captures its own copy; capturing i directly would give every button
                // the loop's final value, listMenu.items.Count.
                int tmpI = i;
                listMenu.items[i].GetComponent<Button>().onClick.AddListener(() => { this.OnClickMenuItem(tmpI); });
                // A category is shown only if its inventory config exists, is non-empty and is not
                // "misc". While a super sale runs, promo and limited are also hidden unless they
                // hold the sale item; for example, with the sale item in "limited", promo is
                // hidden and limited is shown with its exclamation icon.
                if (ConfigManager.categorizedInventoryConfig.ContainsKey(ConfigManager.storeCategoryIds[i]) && ConfigManager.categorizedInventoryConfig[ConfigManager.storeCategoryIds[i]].Count > 0 && ConfigManager.storeCategoryIds[i] != "misc") {
                    if (!hasSuperSaleActivated || superSaleCategoryId == ConfigManager.storeCategoryIds[i] || !ConfigManager.storeCategoryIds[i].In(StoreCategory.promo.ToString(), StoreCategory.limited.ToString())) {
                        listMenu.items[i].gameObject.SetActive(true);
                        listTweenAlpha.Add(listMenu.items[i].GetComponent<ListItemIcon>().tweenAlpha);
                        listTweenPosition.Add(listMenu.items[i].GetComponent<ListItemIcon>().tweenPosition);

                        if (hasSuperSaleActivated && superSaleCategoryId == ConfigManager.storeCategoryIds[i])
                            listMenu.items[i].transform.Find("BG/Icon_Exclamation").gameObject.SetActive(true);
                        // continue skips the hide below, so any category that fails the checks
                        // falls through to SetActive(false).
                        continue;
                    }
                }
                listMenu.items[i].gameObject.SetActive(false);
            }
        }

        // Picks the first visible menu item; if none is visible, the index stays 0.
        int selectedCatIndex = 0;
        for (int i = 0; i < listMenu.items.Count; i++) {
            if (listMenu.items[i].gameObject.activeSelf) {
                selectedCatIndex = i;
                break;
            }
        }
        selectedCategoryIndex = selectedCatIndex;

        // Staggers the entrance tweens by 0.03 s per visible item, so the fifth item (i = 4)
        // starts 0.12 s after the first.
        for (int i = 0; i < listTweenAlpha.Count; i++) {
            listTweenAlpha[i].delay = i * 0.03f;
            listTweenAlpha[i].PlayFromStart();
        }
        for (int i = 0; i < listTweenPosition.Count; i++) {
            listTweenPosition[i].delay = i * 0.03f;
            listTweenPosition[i].PlayFromStart();
        }

        TopBar.instance.RefreshResource();

        // Starts the once-a-second ticks; only the promo and limited categories do anything in
        // them.
        StartCoroutine(RefreshPerSecond());
    }

    /// <summary>
    /// Runs once per second and reschedules itself by starting a new coroutine instead of
    /// looping.
    /// </summary>
    IEnumerator RefreshPerSecond() {
        // Other categories do nothing in a tick. The limited branch re-renders the whole list when
        // ConfigManager.CheckRefreshLimitedShop returns true and otherwise just updates the
        // countdown.
        if (selectedCategoryId == StoreCategory.promo.ToString()) {
            DisplayPromoShopTimeLeft();
        } else if (selectedCategoryId == StoreCategory.limited.ToString()) {
            if (ConfigManager.CheckRefreshLimitedShop()) {
                RenderContent(selectedCategoryIndex);
            } else {
                DisplayLimitedShopTimeLeft();
            }
        }

        yield return new WaitForSeconds(1f);
        StartCoroutine(RefreshPerSecond());
    }

    void DisplayLimitedShopTimeLeft() {
        // The saved value is read as DateTime ticks, and the difference uses server time from
        // FirebaseMP rather than the device clock.
        DateTime nextRefreshedOn = new DateTime(ConfigManager.DATA_GAMESAVE["limitedShopRefresh"].ToLong());
        TimeSpan timeLeft = nextRefreshedOn - FirebaseMP.GetServerTime();
        SetTimeLeft(timeLeft);
    }
    void DisplayPromoShopTimeLeft() {
        DateTime nextRefreshedOn = new DateTime(ConfigManager.DATA_GAMESAVE["promo"]["nextRefresh"].ToLong());
        TimeSpan timeLeft = nextRefreshedOn - FirebaseMP.GetServerTime();
        SetTimeLeft(timeLeft);
    }
    /// <summary>
    /// The shop data is refreshed first so the countdown and the redrawn list read the new values.
    /// </summary>
    void RefreshLimitedShop() {
        ConfigManager.RefreshLimitedShop();
        DisplayLimitedShopTimeLeft();
        RenderContent(selectedCategoryIndex);
    }
    public void OnClickRefreshLimitedShop() {
        // The limited refresh price is read from config on every click, unlike the promo price
        // kept in refreshCost.
        int refreshCost = ConfigManager.CONFIG_Game["refreshCost"][StoreCategory.limited.ToString()].ToInt();
        if (ConfigManager.DATA_GAMESAVE[CurrencyType.diamond.ToString()].ToInt() >= refreshCost) {
            // The cost is taken by adding a negative amount, and the top bar is redrawn before the
            // shop itself is refreshed.
            ConfigManager.AddCurrency(CurrencyType.diamond, -refreshCost, false, ItemSource.StoreLimitedRefresh);
            TopBar.instance.RefreshResource();
            RefreshLimitedShop();
        } else {
            // When diamonds are short, the player is offered a jump to the diamond category
            // through AnswerBuyDiamond.
            PopUpYesNo.instance.Show("NOT ENOUGH DIAMOND", "Would you like to buy more diamond?", 0f, AnswerBuyDiamond);
        }
    }

    public override void Close() {
        // While a diamond detour is pending, the back action returns to the saved category and the
        // popup stays open.
        if (backCatIndex >= 0) {
            selectedCategoryIndex = backCatIndex;
            return;
        }
        base.Close();

        GUIManager2.instance.buttonBackHome.SetActive(topBarButtonsOriState[0]);
        GUIManager2.instance.buttonUserInfo.SetActive(topBarButtonsOriState[1]);
    }

    public void OnClickMenuItem(int index) {
        selectedCategoryIndex = index;
    }

    public void SetTimeLeft(TimeSpan amount) {
        // Only Hours and Minutes are printed, so whole days are dropped: a span of 1 day 2 h 5 min
        // reads 02h 05m.
        txtTimeLeft.text = "Reset in  <color=#ffd570><size=50>" + amount.Hours.ToString("D2") + "</size></color>h <color=#ffd570><size=50>" + amount.Minutes.ToString("D2") + "</size></color>m";
    }

    /// <summary>
    /// Promo refresh price. It stays 50 until RefreshCost recomputes it from config when the promo
    /// category is rendered.
    /// </summary>
    private int refreshCost = 50;
    public Button btnRefresh;
    public Text txtRefreshCost;
    public void RenderContent(int categoryIndex) {
        // selectedCategoryId changes before the super sale check, so after the early return below
        // it names the new category while the content list still shows the old one.
        selectedCategoryId = listMenu.listData[categoryIndex]["id"].ToString();
        bool hasSuperSaleActivated = ConfigManager.IsGameEventGoing(GameEvent.server_sale_super);
        string superSaleId = string.Empty;
        if (hasSuperSaleActivated) {
            superSaleId = ConfigManager.DATA_GAMESAVE["events"][GameEvent.server_sale_super.ToString()]["itemId"].ToString();
            string superSaleCategoryId = ConfigManager.GetCategoryId(superSaleId);
            // While a super sale runs, promo and limited render nothing unless they hold the sale
            // item.
            if(superSaleCategoryId != selectedCategoryId && selectedCategoryId.In(StoreCategory.promo.ToString(), StoreCategory.limited.ToString())){
                return;
            }
        }

        // The currency panel is shown only for limited, cubes and exchange.
        objResources.SetActive(selectedCategoryId.In(StoreCategory.limited.ToString(), StoreCategory.cubes.ToString(), StoreCategory.exchange.ToString()));


        // Any id not listed leaves the analytics screen unchanged: either Store from Open or the
        // last category screen set.
        switch (selectedCategoryId) {
            case "promo":
                AnalyticManager.SetScreen(ScreenName.Store_Promo);
                break;
            case "limited":
                AnalyticManager.SetScreen(ScreenName.Store_Limited);
                break;
            case "potions":
                AnalyticManager.SetScreen(ScreenName.Store_Potions);
                break;
            case "boosts":
                AnalyticManager.SetScreen(ScreenName.Store_Boosts);
                break;
            case "cubes":
                AnalyticManager.SetScreen(ScreenName.Store_Cubes);
                break;
            case "gold":
                AnalyticManager.SetScreen(ScreenName.Store_Gold);
                break;
            case "diamond":
                AnalyticManager.SetScreen(ScreenName.Store_Diamond);
                break;
            case "exchange":
                AnalyticManager.SetScreen(ScreenName.Store_Exchange);
                break;
        }

        // Reaching the category saved before a diamond detour ends the detour, so Close closes
        // normally again.
        if (categoryIndex == backCatIndex) {
            backCatIndex = -1;
        }

        timeLeftContainer.SetActive(false);
        if (selectedCategoryId.In(StoreCategory.promo.ToString(), StoreCategory.limited.ToString())) {
            timeLeftContainer.SetActive(true);
            if (selectedCategoryId == "promo") {
                // Promo data is refreshed first so the pack ids, cost and countdown below read
                // current values. The pack ids are joined and reported as a StarterSale event if
                // any of them contains "starter", otherwise as DailySale; nothing is reported when
                // there are none.
                ConfigManager.RefreshPromo();
                ConfigManager.DATA_GAMESAVE["promoSeen"] = true;

                string packIds = string.Empty;
                for (int i = 0; i < ConfigManager.DATA_GAMESAVE["promo"]["packIds"].Count; i++) {
                    packIds += ConfigManager.DATA_GAMESAVE["promo"]["packIds"][i].ToString();
                }
                if (!string.IsNullOrEmpty(packIds)) {
                    AnalyticManager.ReportEventParam((packIds.Contains("starter") ? "Starter" : "Daily") + "Sale", "PackSku", packIds);
                }
                FromMainMenu.instance.icon_AttentionStore.SetActive(false);
                RefreshCost();
                DisplayPromoShopTimeLeft();

                // The promo refresh button appears only once the days since first launch exceed
                // the number of starter pack entries; with 3 entries, the count must reach 4.
                btnRefresh.gameObject.SetActive(ConfigManager.GetDaysFromFirstLaunch()>ConfigManager.CONFIG_Game["starterPacks"].Count);
            } else {
                if (!ConfigManager.CheckRefreshLimitedShop()) {
                    ConfigManager.LoadLimitedShop();
                }
                // The limited price shown is the plain config value with no per-use increase, and
                // its refresh button is always shown.
                txtRefreshCost.text = ConfigManager.CONFIG_Game["refreshCost"][StoreCategory.limited.ToString()].ToInt().ToString();
                DisplayLimitedShopTimeLeft();
                btnRefresh.gameObject.SetActive(true);
            }
        } else {
            btnRefresh.gameObject.SetActive(false);
        }


        JsonData listContentData = JsonMapper.ToObject("[]");
        // Each inventory entry becomes one list row. A priceGlory field wins over price and forces
        // glory as the currency, and the other optional fields are copied only when present.
        for (int i = 0; i < ConfigManager.categorizedInventoryConfig[selectedCategoryId].Count; i++) {
            JsonData data = ConfigManager.categorizedInventoryConfig[selectedCategoryId][i];
            string itemId = ConfigManager.categorizedInventoryConfig[selectedCategoryId].GetKeyByIndex(i);
            JsonData itemData = new JsonData();
            itemData["id"] = itemId;
            itemData["icon"] = itemId;
            itemData["label"] = data["name"].ToString();
            itemData["desc"] = data["desc"].ToString();
            if (data.ContainsKey("VIP")) {
                itemData["VIP"] = data["VIP"];
            }
            if (data.ContainsKey("priceGlory")) {
                itemData["value"] = data["priceGlory"];
                itemData["currencyType"] = CurrencyType.glory.ToString();
            } else {
                itemData["value"] = data["price"].ToString();
                itemData["currencyType"] = data["currencyType"].ToString();
            }
            if (data.ContainsKey("isLimited")) {
                itemData["isLimited"] = true;
            }
            if (data.ContainsKey("discount")) {
                itemData["discount"] = data["discount"].ToInt();
            }
            // Promo rows carry their content data only when desc is empty, and they show fullPrice
            // instead of price when no discount is set.
            if (selectedCategoryId == "promo") {
                if (string.IsNullOrEmpty(itemData["desc"].ToString())) {
                    itemData["content"] = data["content"];
                }
                if (!data.ContainsKey("discount") && data.ContainsKey("fullPrice")) {
                    itemData["value"] = data["fullPrice"].ToString();
                }
            } else if (selectedCategoryId == "diamond") {
                // Diamond rows: during a super sale, only the sale item gets a superSale tag and
                // expiry. Otherwise, while the ftx2 event end is still ahead of server time, each
                // pack not yet bought (no entry, or count 0) gets the ftx2 tag.
                if (hasSuperSaleActivated) {
                    if (superSaleId == itemId) {
                        DateTime eventEndOn = ConfigManager.GetEventEndDate(GameEvent.server_sale_super);
                        itemData["superSale"] = true;
                        itemData["expiresOn"] = eventEndOn.Ticks;
                    }
                } else {
                    DateTime eventEndOn = ConfigManager.GetEventEndDate(GameEvent.ftx2);
                    if (eventEndOn > FirebaseMP.GetServerTime()) {
                        if (!ConfigManager.DATA_GAMESAVE["IAP"]["packs"].ContainsKey(itemId) || ConfigManager.DATA_GAMESAVE["IAP"]["packs"][itemId].ToInt() == 0) {
                            itemData["ftx2"] = true;
                            itemData["expiresOn"] = eventEndOn.Ticks;
                        }
                    }
                }
            }

            if (data.ContainsKey("buyAmount")) {
                itemData["quantity"] = data["buyAmount"].ToInt();
            }
            if (data.ContainsKey("bonus")) {
                itemData["bonus"] = data["bonus"].ToInt();
            }
            listContentData.Add(itemData);
        }
        // Each buy button gets the click sound plus OnClickContentItem with a per-row copy of the
        // index, as in the menu.
        listContent.RenderList(listContentData, false, selectedCategoryId == "promo" ? 1 : 0);
        if (listContent.items != null && listContent.items.Count > 0) {
            for (int i = 0; i < listContent.items.Count; i++) {
                listContent.items[i].GetComponent<ListItem_Store>().btnBuy.onClick.AddListener(AudioManager.instance.OnButtonClick);
                int tmpI = i;
                listContent.items[i].GetComponent<ListItem_Store>().btnBuy.onClick.AddListener(() => { this.OnClickContentItem(tmpI); });
            }
        }
    }

    /// <summary>
    /// Blocks the purchase with a warning when the player's VIP level is below the row's VIP value;
    /// otherwise PopUpBuy opens and is told whether the price is in real money.
    /// </summary>
    public void OnClickContentItem(int index) {
        JsonData itemData = listContent.items[index].itemData;
        if(itemData.ContainsKey("VIP")) {
            int vipRequire = itemData["VIP"].ToInt();
            int vipLevel = UserStats.GetFromMyStats(UserStatType.vipLevel);
            if (vipLevel < vipRequire) {
                PopUpWarning.instance.Show("NEED VIP " + vipRequire, "VIP requirement does not meet.\n<color=#ffd570>[TIP] Buy Diamond Packs to increase VIP level!</color>");
                return;
            }
        }
        PopUpBuy.instance.Show(listContent.items[index].itemData, listContent.items[index].itemData["currencyType"].ToString() == CurrencyType.money.ToString());
    }

    public void OnClickRefresh() {
        if (selectedCategoryId == StoreCategory.limited.ToString()) {
            OnClickRefreshLimitedShop();
        } else if (selectedCategoryId == StoreCategory.promo.ToString()) {
            // Uses refreshCost from the last RefreshCost call. After paying, the promo is
            // refreshed and re-rendered, and the refreshed counter is updated and saved.
            // RefreshCost then runs again because the call inside RenderContent happened before
            // the counter changed.
            if (ConfigManager.DATA_GAMESAVE[CurrencyType.diamond.ToString()].ToFloat() >= refreshCost) {
                ConfigManager.AddCurrency(CurrencyType.diamond, -refreshCost, false, ItemSource.StorePromoRefresh);
                ConfigManager.RefreshPromo(false, null, true);
                RenderContent(selectedCategoryIndex);
                ConfigManager.DATA_GAMESAVE["refreshed"].AddOrSetInt(StoreCategory.promo.ToString(), 1);
                ConfigManager.SaveGame();
                RefreshCost();
                TopBar.instance.RefreshResource();
            } else {
                PopUpYesNo.instance.Show("NOT ENOUGH DIAMOND", "Would you like to buy more diamond?", 0f, AnswerBuyDiamond);
            }
        }
    }

    void AnswerBuyDiamond(bool ans) {
        // (int)StoreCategory.diamond is used as a menu index, so the diamond item's menu position
        // must equal that enum value.
        if (ans) {
            backCatIndex = selectedCategoryIndex;
            // Jumps to the diamond category, and records the current one so Close can return to
            // it.
            selectedCategoryIndex = (int)StoreCategory.diamond;
        }
    }

    void RefreshCost() {
        ConfigManager.DailyRefresh();
        // Price = base + round(add × refreshes used), with uses clamped to 0..2; a base of 50 and
        // an add of 25 give 50, then 75, then 100 for every later refresh.
        float refreshesUsed = Mathf.Clamp(ConfigManager.DATA_GAMESAVE["refreshed"][StoreCategory.promo.ToString()].ToInt(), 0, 2);
        refreshCost = ConfigManager.CONFIG_Game["refreshCost"][StoreCategory.promo.ToString()].ToInt();
        int refreshCostAdd = ConfigManager.CONFIG_Game["refreshCostAdd"][StoreCategory.promo.ToString()].ToInt();
        if (refreshesUsed > 0) {
            refreshCost += Mathf.RoundToInt(refreshCostAdd * refreshesUsed);
        }
        txtRefreshCost.text = refreshCost.ToString();
        // Red marks a price above the current diamond balance.
        txtRefreshCost.color = (refreshCost <= ConfigManager.DATA_GAMESAVE[CurrencyType.diamond.ToString()].ToFloat()) ? Color.black : Color.red;
    }

    /// <summary>
    /// Fixed info popups saying where these two currencies are earned.
    /// </summary>
    public void OnClickDestiny() {
        PopUpWarning.instance.Show("DESTINY FRAGMENT", "Obtainable in: Versus, Arena (1v1).");
    }
    public void OnClickGlory() {
        PopUpWarning.instance.Show("GLORY", "Obtainable in: Arena (3v3).");
    }
}
