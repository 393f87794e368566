using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Congratulates on a new tier: the old and new titles and the rewards (no art: the icons are not
/// drawn); its close runs the given action.
/// </summary>
public class PopUpCongratulationArenaEnd : PopUpBase2 {
    private static PopUpCongratulationArenaEnd _instance;
    public static PopUpCongratulationArenaEnd instance {
        get {
            return Find(ref _instance);
        }
    }

    public Text textOldTitle;
    public Text textNewTitle;
    public Text textItems;
    public GameObject objOld;

    public void Show(JsonData items, string oldTitle, string oldIcon, string newTitle, string newIcon, int stars, int showType, Action onClose) {
        textOldTitle.text = oldTitle;
        textNewTitle.text = newTitle;
        objOld.SetActive(!string.IsNullOrEmpty(oldTitle));
        string text = string.Empty;
        for (int i = 0; i < items.Count; i++)
            text += items[i]["icon"] + " " + items[i]["value"] + "\n";
        textItems.text = text.TrimEnd();
        OpenThen(onClose);
    }
}
