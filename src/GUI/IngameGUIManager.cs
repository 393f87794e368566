using System.Collections;
using UnityEngine;

/// <summary>
/// The in-game GUI: its message pop-up and a blocker that stops input for a while.
/// </summary>
public class IngameGUIManager : MonoBehaviour {
    public static IngameGUIManager instance;
    public PopUpMisc popUpMisc;
    public GameObject inputBlocker;

    void Awake() {
        instance = this;
    }

    public void BlockInputFor(float seconds) {
        StopAllCoroutines();
        StartCoroutine(BlockInput(seconds));
    }

    IEnumerator BlockInput(float seconds) {
        inputBlocker.SetActive(true);
        yield return new WaitForSeconds(seconds);
        inputBlocker.SetActive(false);
    }
}
