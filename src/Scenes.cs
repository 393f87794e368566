/*
 * Builds the menu and in-game object trees in code, wiring each component's fields and button
 * listeners to the objects made beside it. Menu makes the config manager first, then the ad and
 * audio managers, then one canvas holding the top bar, main menu, stat rows and all the pop-ups.
 * Ingame builds a smaller canvas with a message pop-up and an input blocker. The top bar and the
 * store share their destiny and glory texts. Small helpers make a named child object and add a
 * component, text, image or button to it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scenes, built in code in place of scene files: every GameObject with its components
/// and what the inspector sets. Each root is built inactive and activated once set, so Awake sees
/// the fields as after a scene load; pop-ups start inactive. Load one with Engine.LoadScene(Scenes.Menu).
/// </summary>
public static class Scenes {

    public static void Menu() {
        // Created first and active, so its Awake runs here, before any other object of the scene
        // exists.
        new GameObject("ConfigManager").AddComponent<ConfigManager>();

        // Like the audio manager below, this is built inactive and switched on only after its
        // fields are filled, so its Awake sees an empty device list and a config with banner and
        // interstitial on.
        AdmobManager admob = Add<AdmobManager>("AdmobManager", null, false);
        admob.testDeviceIds = new string[0];
        admob.admobConfig = new AdmobConfig { showType = 1, bannerShow = true, interShow = true };
        admob.gameObject.SetActive(true);

        AudioManager audio = Add<AudioManager>("AudioManager", null, false);
        audio.audioSource = audio.gameObject.AddComponent<AudioSource>();
        audio.clipButtonClick = new AudioClip();
        audio.gameObject.SetActive(true);

        // The canvas stays inactive until the end of Menu, so no child under it runs Awake or
        // OnEnable before every field below is set; children can therefore be added active.
        GUIManager2 gui = Add<GUIManager2>("Canvas", null, false);
        Transform c = gui.transform;
        gui.buttonBackHome = Btn(c, "BtnBackHome", "HOME", gui.OnClickBackHome).gameObject;
        gui.buttonBackHome.SetActive(false);
        gui.buttonUserInfo = Btn(c, "BtnUserInfo", "USER", null).gameObject;

        TopBar topBar = Add<TopBar>("TopBar", c);
        topBar.textGold = Txt(topBar.transform, "Gold");
        topBar.textDiamond = Txt(topBar.transform, "Diamond");
        topBar.textRep = Txt(topBar.transform, "Rep");
        // Starts hidden; a stat row's click turns it on before opening the upgrade pop-up.
        topBar.lockObj = Obj("Lock", topBar.transform, false);

        FromMainMenu mainMenu = Add<FromMainMenu>("MainMenu", c);
        Button btnStore = Btn(mainMenu.transform, "BtnStore", "STORE", mainMenu.OnClickStore);
        // The store's attention mark is a text child of the store button, so it shows and hides
        // with that button.
        mainMenu.icon_AttentionStore = Txt(btnStore.transform, "Attention", "!").gameObject;
        Btn(mainMenu.transform, "BtnUpdateLog", "UPDATE LOG", mainMenu.OnClickUpdateLog);
        Btn(mainMenu.transform, "BtnTraining", "TRAINING", mainMenu.OnClickTraining);

        SceneLoadingBar loadingBar = Add<SceneLoadingBar>("SceneLoadingBar", c);
        loadingBar.testBuild = Obj("TestBuild", loadingBar.transform, false);

        PopUpUpgradeIndex upgrade = Add<PopUpUpgradeIndex>("PopUpUpgradeIndex", c, false);
        Transform t = upgrade.transform;
        upgrade.nameIndex = Txt(t, "Name");
        upgrade.textLevel = Txt(t, "Level");
        upgrade.textRank = Txt(t, "Rank");
        upgrade.textRank.gameObject.AddComponent<Outline>();
        upgrade.textValue = Txt(t, "Value");
        upgrade.textGoldCost = Txt(t, "GoldCost");
        upgrade.textRepCost = Txt(t, "RepCost");
        upgrade.textNotEnough = Txt(t, "NotEnough");
        upgrade.iconStar = Img(t, "Star");
        upgrade.iconUpdate = Img(t, "Icon");
        upgrade.buttonUpgrade = Btn(t, "BtnUpgrade", null, null);
        upgrade.textUpgrade = Txt(upgrade.buttonUpgrade.transform, "Label");
        upgrade.buttonUpgradeNeedStar = Btn(t, "BtnNeedStar", "NEED STAR", upgrade.ClickUpgradeNeedStar).gameObject;
        upgrade.tweenColorNeedStar = Add<TweenColor>("Glow", upgrade.buttonUpgradeNeedStar.transform);
        Btn(t, "BtnClose", "CLOSE", upgrade.ClosePopUp);

        FormUpdate form = Add<FormUpdate>("FormUpdate", c);
        // One row per stat id, with its object and its Name text both named by the id.
        foreach (string statId in ConfigManager.statIds) {
            IndexUpdate row = Add<IndexUpdate>(statId, form.transform);
            Transform r = row.transform;
            row.nameKey = statId;
            Txt(r, "Name", statId);
            row.textLevel = Txt(r, "Level");
            row.textValue = Txt(r, "Value");
            row.textRankUpdate = Txt(r, "Rank");
            row.textRankUpdate.gameObject.AddComponent<Outline>().effectColor = Color.black;
            row.iconUpdate = Img(r, "Icon");
            row.countUpdate = Img(r, "Count");
            // The lambda captures this iteration's row, so each row's click locks the top bar and
            // opens the upgrade pop-up for that row.
            r.gameObject.AddComponent<Button>().onClick.AddListener(() => {
                TopBar.instance.lockObj.SetActive(true);
                upgrade.OpenPopUp(row);
            });
            form.indexes.Add(row);
        }

        PopUpStore store = Add<PopUpStore>("PopUpStore", c, false);
        t = store.transform;
        store.spriteBundleCommon = new Sprite();
        store.spriteBundleRare = new Sprite();
        store.objResources = Obj("Resources", t);
        // These texts are also the top bar's, so TopBar.RefreshResource writes destiny and glory
        // into the store panel; they are set before the canvas activates, so the first OnEnable
        // already fills them.
        store.txtDestiny = topBar.textDestiny = Txt(store.objResources.transform, "Destiny");
        store.txtGlory = topBar.textGlory = Txt(store.objResources.transform, "Glory");
        Btn(store.objResources.transform, "BtnDestiny", "?", store.OnClickDestiny);
        Btn(store.objResources.transform, "BtnGlory", "?", store.OnClickGlory);
        store.timeLeftContainer = Obj("TimeLeft", t);
        store.txtTimeLeft = Txt(store.timeLeftContainer.transform, "Text");

        store.listMenu = List(t, "Menu");
        // The menu entry template is made inactive under the list itself, not under its Content,
        // and is given to the list as a prefab.
        GameObject menuItem = Obj("Item", store.listMenu.transform, false);
        menuItem.AddComponent<Button>();
        ListItemIcon icon = menuItem.AddComponent<ListItemIcon>();
        icon.tweenAlpha = menuItem.AddComponent<TweenAlpha>();
        icon.tweenPosition = menuItem.AddComponent<TweenPosition>();
        icon.label = Txt(menuItem.transform, "Label");
        icon.highlight = Obj("Selected", menuItem.transform, false);
        Obj("Icon_Exclamation", Obj("BG", menuItem.transform).transform, false);
        store.listMenu.itemPrefabs.Add(icon);

        store.listContent = List(t, "Offers");
        store.srContent = store.listContent.gameObject.AddComponent<ScrollRect>();
        // Offers and promos share one layout from StoreItem and become the list's first and second
        // prefabs.
        store.listContent.itemPrefabs.Add(StoreItem(store.listContent.transform, "Item"));
        store.listContent.itemPrefabs.Add(StoreItem(store.listContent.transform, "Promo"));

        store.btnRefresh = Btn(t, "BtnRefresh", null, store.OnClickRefresh);
        store.txtRefreshCost = Txt(store.btnRefresh.transform, "Cost");
        Btn(t, "BtnClose", "CLOSE", store.Close);

        PopUpUpdateLog updateLog = Add<PopUpUpdateLog>("PopUpUpdateLog", c, false);
        t = updateLog.transform;
        updateLog.textUpdateLog = Txt(t, "Header");
        updateLog.textTitle = Txt(t, "Title");
        updateLog.textLog = Txt(t, "Log");
        updateLog.listChapter = Add<FactoryObject>("Chapters", t);
        // The chapter template stays inactive; the factory holds it as its template.
        GameObject chapter = Obj("Chapter", updateLog.listChapter.transform, false);
        chapter.AddComponent<Text>();
        chapter.AddComponent<Button>();
        chapter.AddComponent<Outline>();
        updateLog.listChapter.template = chapter;
        Btn(t, "BtnClose", "CLOSE", updateLog.Close);

        PopUpTraining training = Add<PopUpTraining>("PopUpTraining", c, false);
        Txt(training.transform, "Title", "TRAINING");
        Btn(training.transform, "BtnClose", "CLOSE", training.Close);

        PopUpWarning warning = Add<PopUpWarning>("PopUpWarning", c, false);
        warning.textTitle = Txt(warning.transform, "Title");
        warning.textContent = Txt(warning.transform, "Text");
        // OK goes through Close, so it runs the onClose given to Show, which may also hide this
        // button.
        warning.buttonOk = Btn(warning.transform, "BtnOk", "OK", warning.Close).gameObject;

        PopUpYesNo yesNo = Add<PopUpYesNo>("PopUpYesNo", c, false);
        yesNo.textTitle = Txt(yesNo.transform, "Title");
        yesNo.textContent = Txt(yesNo.transform, "Text");
        // Both buttons go through Answer, which clears the callback before closing, so a question
        // is answered at most once; a timed close gives no answer.
        Btn(yesNo.transform, "BtnYes", "YES", () => yesNo.Answer(true));
        Btn(yesNo.transform, "BtnNo", "NO", () => yesNo.Answer(false));

        PopUpBuy buy = Add<PopUpBuy>("PopUpBuy", c, false);
        buy.textTitle = Txt(buy.transform, "Title");
        buy.textDesc = Txt(buy.transform, "Desc");
        buy.textPrice = Txt(buy.transform, "Price");
        Btn(buy.transform, "BtnClose", "CLOSE", buy.Close);

        PopUpCongratulationArenaEnd congratulation = Add<PopUpCongratulationArenaEnd>("PopUpCongratulationArenaEnd", c, false);
        t = congratulation.transform;
        // Old holds the old title, and Show hides it when that title is empty.
        congratulation.objOld = Obj("Old", t);
        congratulation.textOldTitle = Txt(congratulation.objOld.transform, "Title");
        congratulation.textNewTitle = Txt(t, "New");
        congratulation.textItems = Txt(t, "Items");
        Btn(t, "BtnOk", "OK", congratulation.Close);

        AccExpNotification accExp = Add<AccExpNotification>("AccExpNotification", c, false);
        accExp.textTitle = Txt(accExp.transform, "Title");
        accExp.textExp = Txt(accExp.transform, "Exp");
        accExp.textLevel = Txt(accExp.transform, "Level");

        // Turning the canvas on last runs the Awake and OnEnable of every active child, with all
        // fields and listeners already in place.
        gui.gameObject.SetActive(true);
    }

    /// <summary>
    /// The message pop-up has no static instance; it is reached through the in-game manager's
    /// popUpMisc field.
    /// </summary>
    public static void Ingame() {
        IngameGUIManager gui = Add<IngameGUIManager>("Canvas", null, false);
        PopUpMisc popUp = gui.popUpMisc = Add<PopUpMisc>("PopUpMisc", gui.transform, false);
        popUp.textTitle = Txt(popUp.transform, "Title");
        popUp.textContent = Txt(popUp.transform, "Text");
        Btn(popUp.transform, "BtnOk", "OK", popUp.Close);
        gui.inputBlocker = Obj("InputBlocker", gui.transform, false);
        Txt(gui.inputBlocker.transform, "Text", "INPUT BLOCKED");
        gui.gameObject.SetActive(true);
    }

    /// <summary>
    /// A store offer prefab: its texts, its badges and its buy button.
    /// </summary>
    static ListItem_Store StoreItem(Transform list, string name) {
        // Built inactive and returned for use as a list prefab; the buy button gets no listener
        // here, and the super sale and x2 badges are texts with fixed labels.
        ListItem_Store item = Add<ListItem_Store>(name, list, false);
        Transform t = item.transform;
        item.label = Txt(t, "Label");
        item.textDesc = Txt(t, "Desc");
        item.textValue = Txt(t, "Value");
        item.textCurrency = Txt(t, "Currency");
        item.textDiscount = Txt(t, "Discount");
        item.textVIP = Txt(t, "VIP");
        item.textQuantity = Txt(t, "Quantity");
        item.textBonus = Txt(t, "Bonus");
        item.objSuperSale = Txt(t, "SuperSale", "SUPER SALE").gameObject;
        item.objFtx2 = Txt(t, "Ftx2", "x2").gameObject;
        item.btnBuy = Btn(t, "BtnBuy", "BUY", null);
        return item;
    }

    /// <summary>
    /// The list object is active, with an empty Content child whose transform is stored as the
    /// list's content.
    /// </summary>
    static ListBase List(Transform parent, string name) {
        ListBase list = Add<ListBase>(name, parent);
        list.content = Obj("Content", list.transform).transform;
        return list;
    }

    /// <summary>
    /// The active flag is set before parenting. A null parent leaves the object at the scene root,
    /// and an active child under an inactive parent stays inactive in the hierarchy until that
    /// parent turns on.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true) {
        GameObject obj = new GameObject(name);
        obj.SetActive(active);
        obj.transform.SetParent(parent);
        return obj;
    }

    /// <summary>
    /// AddComponent on an object active in the hierarchy runs the component's Awake at once, which
    /// is why roots and pop-ups pass false.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool active = true) where T : Component {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static Text Txt(Transform parent, string name, string text = "") {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Image Img(Transform parent, string name) {
        Image image = Add<Image>(name, parent);
        image.sprite = new Sprite();
        return image;
    }

    /// <summary>
    /// A null label adds no Label child, for callers that add their own, such as the upgrade and
    /// refresh buttons; a null onClick adds no listener.
    /// </summary>
    static Button Btn(Transform parent, string name, string label, UnityAction onClick) {
        Button button = Add<Button>(name, parent);
        if (label != null)
            Txt(button.transform, "Label", label);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }
}
