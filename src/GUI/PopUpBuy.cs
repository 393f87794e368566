using LitJson;
using UnityEngine.UI;

/// <summary>
/// Shows one store offer before it is bought: name, description, price and currency.
/// </summary>
public class PopUpBuy : PopUpBase2 {
    private static PopUpBuy _instance;
    public static PopUpBuy instance {
        get {
            return Find(ref _instance);
        }
    }

    public Text textTitle;
    public Text textDesc;
    public Text textPrice;

    public void Show(JsonData itemData, bool isMoney) {
        textTitle.text = itemData["label"].ToString();
        textDesc.text = itemData["desc"].ToString();
        textPrice.text = isMoney ? "$" + itemData["value"] : itemData["value"] + " " + itemData["currencyType"];
        Open();
    }
}
