using System;
using UnityEngine.UI;

/// <summary>
/// A question answered by its yes and no buttons; closing it otherwise gives no answer.
/// </summary>
public class PopUpYesNo : PopUpBase2 {
    private static PopUpYesNo _instance;
    public static PopUpYesNo instance {
        get {
            return Find(ref _instance);
        }
    }

    public Text textTitle;
    public Text textContent;
    private Action<bool> onAnswer;

    public void Show(string title, string text, float seconds, Action<bool> onAnswer) {
        textTitle.text = title;
        textContent.text = text;
        this.onAnswer = onAnswer;
        Open();
        CloseAfter(seconds);
    }

    public void Answer(bool yes) {
        Action<bool> action = onAnswer;
        onAnswer = null;
        Close();
        if (action != null)
            action(yes);
    }
}
