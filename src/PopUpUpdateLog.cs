/*
 * Lists the update log chapters from CONFIG_Game "updateLog" as clickable labels and shows the
 * selected chapter's title and text. Every enable rebuilds the labels, fills the header from
 * "updateLogTitle" and opens chapter 0.
 */
using EvneLin;
using UnityEngine;
using UnityEngine.UI;

public class PopUpUpdateLog : PopUpBase2 {

    #region singleton
    private static PopUpUpdateLog _instance;
    public static PopUpUpdateLog instance {
        get {
            if (_instance == null) {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpUpdateLog>()[0];
            }
            return _instance;
        }
    }
    #endregion

    public Text textUpdateLog;
    public Text textTitle;
    public FactoryObject listChapter;
    public Text textLog;

    public void OpenPopUp() {
        instance.Open();
    }

    /// <summary>
    /// Runs on each enable. RemoveAllListeners keeps re-enabled buttons from collecting duplicate
    /// handlers, and temp gives each lambda its own index.
    /// </summary>
    void OnEnable() {
        int amountUpdateLog = ConfigManager.CONFIG_Game["updateLog"].Count;
        listChapter.CreateObj(amountUpdateLog);
        for (int i = 0; i < amountUpdateLog; i++) {
            int temp = i;
            listChapter.listComponents[i].GetComponent<Text>().text = ConfigManager.CONFIG_Game["updateLog"][i]["category"].ToString();
            listChapter.listComponents[i].GetComponent<Button>().onClick.RemoveAllListeners();
            listChapter.listComponents[i].GetComponent<Button>().onClick.AddListener(() => ClickToChapter(temp));           
        }

        textUpdateLog.text = ConfigManager.CONFIG_Game["updateLogTitle"].ToString();
        ClickToChapter(0);
    }

    /// <summary>
    /// Resets every label to black with no outline, then highlights only the chosen one in white
    /// with its outline before filling in the title and text.
    /// </summary>
    public void ClickToChapter(int index) {
        for (int i = 0; i < listChapter.listComponents.Count; i++) {
            listChapter.listComponents[i].GetComponent<Outline>().enabled = false;
            listChapter.listComponents[i].GetComponent<Text>().color = Color.black;
        }
        listChapter.listComponents[index].GetComponent<Outline>().enabled = true;
        listChapter.listComponents[index].GetComponent<Text>().color = Color.white;
        textTitle.text = ConfigManager.CONFIG_Game["updateLog"][index]["title"].ToString();
        textLog.text = ConfigManager.CONFIG_Game["updateLog"][index]["text"].ToString();
    }
}
