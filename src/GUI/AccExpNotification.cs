using UnityEngine.UI;

/// <summary>
/// Tells of account exp just gained and the account level reached; hides itself after some seconds.
/// </summary>
public class AccExpNotification : PopUpBase2 {
    private static AccExpNotification _instance;
    public static AccExpNotification instance {
        get {
            return Find(ref _instance);
        }
    }

    public Text textTitle;
    public Text textExp;
    public Text textLevel;

    public void Show(string title, bool animate, AccountExpType acType, int index, int expAdd, int beforeExp, float seconds) {
        textTitle.text = title ?? acType.ToString();
        textExp.text = "+" + expAdd + " EXP";
        textLevel.text = "Level " + (int)ConfigManager.GetAccountLevel(beforeExp + expAdd);
        Open();
        CloseAfter(seconds);
    }
}
