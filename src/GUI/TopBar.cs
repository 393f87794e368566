/*
 * Shows the player's gold, diamond, reputation, destiny and glory from the save, refreshing the
 * texts each time the bar is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's currencies, read from the save; lockObj covers the bar while a dialog is open.
/// </summary>
public class TopBar : MonoBehaviour {
    public static TopBar instance;
    public Text textGold;
    public Text textDiamond;
    public Text textRep;
    public Text textDestiny;
    public Text textGlory;
    public GameObject lockObj;

    void Awake() {
        instance = this;
    }

    void OnEnable() {
        RefreshResource();
    }

    public void RefreshResource() {
        textGold.text = getGold().ToString();
        textDiamond.text = GetCurrency(CurrencyType.diamond).ToString();
        textRep.text = getRep().ToString();
        // The destiny and glory texts are optional and are skipped while null.
        if (textDestiny != null)
            textDestiny.text = GetCurrency(CurrencyType.destiny).ToString();
        if (textGlory != null)
            textGlory.text = GetCurrency(CurrencyType.glory).ToString();
    }

    public int getGold() {
        return GetCurrency(CurrencyType.gold);
    }

    public int getRep() {
        return GetCurrency(CurrencyType.reputation);
    }

    /// <summary>
    /// Reads the save entry named by the enum value and casts the float to int, which drops the
    /// fraction, so 12.7 becomes 12.
    /// </summary>
    static int GetCurrency(CurrencyType type) {
        return (int)ConfigManager.DATA_GAMESAVE[type.ToString()].ToFloat();
    }
}
