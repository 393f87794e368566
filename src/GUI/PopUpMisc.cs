using System;
using UnityEngine.UI;

/// <summary>
/// The in-game message pop-up; its close runs the given action.
/// </summary>
public class PopUpMisc : PopUpBase2 {
    public Text textTitle;
    public Text textContent;

    public void ShowPopUp(string title, string text, Action onClose) {
        textTitle.text = title;
        textContent.text = text;
        OpenThen(onClose);
    }
}
