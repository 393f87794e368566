using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with an OK button; it may close itself after some seconds, and runs onClose when closed.
/// </summary>
public class PopUpWarning : PopUpBase2 {
    private static PopUpWarning _instance;
    public static PopUpWarning instance {
        get {
            return Find(ref _instance);
        }
    }

    public Text textTitle;
    public Text textContent;
    public GameObject buttonOk;

    public void Show(string title, string text, float seconds = 0f, bool hideButtonOk = false, Action onClose = null) {
        textTitle.text = title;
        textContent.text = text;
        buttonOk.SetActive(!hideButtonOk);
        OpenThen(onClose);
        CloseAfter(seconds);
    }
}
