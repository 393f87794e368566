/*
 * Shows the upgrade dialog for one IndexUpdate stat. It copies the stat's name, level, rank
 * styling, icon and value text, and enables the upgrade button only when the player's gold and rep
 * cover both costs. When the stat has caught up with the active hero's level, the upgrade is
 * blocked behind a hero level requirement instead. OpenPopUp keeps the stat so that ClosePopUp can
 * tell it to update, and both report tutorial steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpUpgradeIndex : PopUpBase2 {


    public Text nameIndex;
    public Text textLevel;
    public Text textRank;
    public Text textValue;
    public Text textGoldCost;
    public Text textRepCost;
    public Text textNotEnough;
    public Text textUpgrade;
    public Image iconStar;
    public Image iconUpdate;
    public Button buttonUpgrade;
    public GameObject buttonUpgradeNeedStar;
    public TweenColor tweenColorNeedStar;

    private IndexUpdate indexUpdate;

    public void OpenPopUp(IndexUpdate index) {
        indexUpdate = index;       
        nameIndex.text = index.nameKey;
        textLevel.text = "" + index.levelUpdate;
        textRank.text = index.textRankUpdate.text;
        textRank.color = index.textRankUpdate.color;
        textRank.GetComponent<Outline>().effectColor = index.textRankUpdate.GetComponent<Outline>().effectColor;
        iconUpdate.sprite = indexUpdate.iconUpdate.sprite;
        // Armor and Resist, matched on the object name rather than nameKey, get percent signs: a
        // value of 10 with 2 added reads "10% + 2%".
        if (index.name == "Armor" || index.name == "Resist") {            
            textValue.text = indexUpdate.valueUpdate + "% + <color=#FFD571FF>" + indexUpdate.valueAddedNextUpdate + "%</color>";
        } else {
            textValue.text = indexUpdate.valueUpdate + " + <color=#FFD571FF>" + indexUpdate.valueAddedNextUpdate + "</color>";
        }
        textGoldCost.text = indexUpdate.CostGoldUpdate() + "";
        textRepCost.text = indexUpdate.CostRepUpdate() + "";
        // The button is enabled only when TopBar gold and rep each cover their own cost.
        if (TopBar.instance.getGold() >= indexUpdate.CostGoldUpdate() && TopBar.instance.getRep() >= indexUpdate.CostRepUpdate()) {
            textNotEnough.text = "";
            buttonUpgrade.interactable = true;
        }
        else {
            textNotEnough.text = "Not enough Gold or Rep!";
            buttonUpgrade.interactable = false;
        }
        // Applies when the count bar is at least 90% full, the rank has reached the active hero's
        // level and that level is not 5; the upgrade is then blocked until the hero reaches rank +
        // 1.
        if (indexUpdate.countUpdate.fillAmount >= 0.9f && indexUpdate.rankUpdate >= ConfigManager.GetHeroLevel(FormUpdate.idHeroActive) && ConfigManager.GetHeroLevel(FormUpdate.idHeroActive) != 5) {
            textUpgrade.text = "Need " + (indexUpdate.rankUpdate + 1);
            // missingExp is the exp needed for level rank + 1 minus the saved exp, truncated. The
            // requirement text shows only when missingExp is positive and no gold/rep message is
            // set; otherwise the text is cleared, including any gold/rep message.
            int missingExp = (int)(ConfigManager.CONFIG_Game["expLevels"][indexUpdate.rankUpdate + 1].ToInt() - ConfigManager.DATA_GAMESAVE["bosses"][FormUpdate.idHeroActive]["exp"].ToFloat());
            if (string.IsNullOrEmpty(textNotEnough.text) && missingExp > 0) {
                textNotEnough.text = "Require '" + ConfigManager.CONFIG_CHARACTERS[FormUpdate.idHeroActive]["name"].ToString() + "' level " + (indexUpdate.rankUpdate + 1) + ".\n(Missing " + missingExp + " exp)";
            } else {
                textNotEnough.text = "";
            }
            iconStar.gameObject.SetActive(true);
            buttonUpgrade.interactable = false;
            buttonUpgradeNeedStar.SetActive(true);
        }
        else {
            textUpgrade.text = "Upgrade";
            iconStar.gameObject.SetActive(false);
            buttonUpgradeNeedStar.SetActive(false);
        }
        Open();
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.SelectUpgradeSpell);
    }
    /// <summary>
    /// Uses the stat stored by OpenPopUp, so OpenPopUp must have run first; the stat is told to
    /// update after the popup closes.
    /// </summary>
    public void ClosePopUp() {
        Close();
        indexUpdate.UpdateIndex();
        TutorialManagerGUI.OnFinishAction(TutorialActionGUI.StartUpgrading);
    }

    public override void Close() {
        base.Close();
        TopBar.instance.lockObj.SetActive(false);
    }

    public void ClickUpgradeNeedStar() {
        // The width grows by 40 per required star: rank 2 gives 120 by 48.
        tweenColorNeedStar.GetComponent<RectTransform>().sizeDelta = new Vector2((indexUpdate.rankUpdate + 1) * 40, 48f);
        tweenColorNeedStar.PlayFromStart();
    }
}
