using UnityEngine;

/// <summary>
/// The menu GUI: the top bar's back-home and user-info buttons.
/// </summary>
public class GUIManager2 : MonoBehaviour {
    public static GUIManager2 instance;
    public GameObject buttonBackHome;
    public GameObject buttonUserInfo;

    void Awake() {
        instance = this;
    }

    public void OnClickBackHome() {
        foreach (PopUpBase2 popUp in FindObjectsOfType<PopUpBase2>()) {
            if (popUp.isOpened)
                popUp.Close();
        }
    }
}
