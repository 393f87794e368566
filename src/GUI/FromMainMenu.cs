using UnityEngine;

/// <summary>
/// The main menu's buttons; the attention icon on the store button marks an unseen promo.
/// </summary>
public class FromMainMenu : MonoBehaviour {
    public static FromMainMenu instance;
    public GameObject icon_AttentionStore;

    void Awake() {
        instance = this;
        icon_AttentionStore.SetActive(!ConfigManager.DATA_GAMESAVE["promoSeen"].ToBool());
    }

    public void OnClickStore() {
        PopUpStore.instance.Open();
    }

    public void OnClickUpdateLog() {
        PopUpUpdateLog.instance.OpenPopUp();
    }

    public void OnClickTraining() {
        PopUpTraining.instance.Open();
    }
}
