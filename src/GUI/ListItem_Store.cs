/*
 * Fills an offer row from its JSON entry, where a missing key leaves that text empty.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A store offer: name, description or promo content, price and its currency, and its badges.
/// </summary>
public class ListItem_Store : ListItem {
    public Button btnBuy;
    public Text textDesc;
    public Text textValue;
    public Text textCurrency;
    public Text textDiscount;
    public Text textVIP;
    public Text textQuantity;
    public Text textBonus;
    public GameObject objSuperSale;
    public GameObject objFtx2;

    public override void Show() {
        base.Show();
        string desc = Get("desc", "{0}");
        // A promo's content replaces the description with one "id xAmount" line per entry.
        if (itemData.ContainsKey("content")) {
            desc = string.Empty;
            foreach (string id in itemData["content"].Keys)
                desc += id + " x" + itemData["content"][id] + "\n";
        }
        // Drops the newline left after the last content line.
        textDesc.text = desc.TrimEnd();
        textValue.text = Get("value", "{0}");
        textCurrency.text = Get("currencyType", "{0}");
        // For example, a discount of 20 reads "-20%".
        textDiscount.text = Get("discount", "-{0}%");
        textVIP.text = Get("VIP", "VIP {0}");
        textQuantity.text = Get("quantity", "x{0}");
        textBonus.text = Get("bonus", "+{0}");
        // Badges depend only on whether the key exists, not on its value.
        objSuperSale.SetActive(itemData.ContainsKey("superSale"));
        objFtx2.SetActive(itemData.ContainsKey("ftx2"));
    }
}
