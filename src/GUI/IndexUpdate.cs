/*
 * Shows one stat of the hero named by FormUpdate.idHeroActive, read from the save under the stat
 * key equal to this GameObject's name. UpdateIndex reads the level, derives the rank and in-rank
 * progress, asks HeroStats for the value at this level and the next, and fills the texts. The cost
 * methods use the levelUpdate it stored, so they reflect the current level only after UpdateIndex
 * has run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgradable stat of the active hero, named after its stat id: its level, rank (10 levels each),
/// progress within the rank, value and upgrade costs.
/// </summary>
public class IndexUpdate : MonoBehaviour {
    /// <summary>
    /// Indexed by rank; ranks past the last entry are clamped to red.
    /// </summary>
    static Color[] rankColors = { Color.white, new Color(0.4f, 1f, 0.4f), new Color(0.4f, 0.7f, 1f), new Color(0.8f, 0.4f, 1f), new Color(1f, 0.6f, 0.2f), Color.red };

    public string nameKey;
    public int levelUpdate;
    public int rankUpdate;
    public float valueUpdate;
    public float valueAddedNextUpdate;
    public Text textLevel;
    public Text textValue;
    public Text textRankUpdate;
    public Image iconUpdate;
    public Image countUpdate;

    public int CostGoldUpdate() {
        // Grows geometrically with level: upgradePriceBase times upgradePriceRate to the power of
        // the level, rounded.
        return Mathf.RoundToInt(ConfigManager.upgradePriceBase * Mathf.Pow(ConfigManager.upgradePriceRate, levelUpdate));
    }

    public int CostRepUpdate() {
        return Mathf.RoundToInt(CostGoldUpdate() * ConfigManager.upgradeRepPerGold);
    }

    public void UpdateIndex() {
        string heroId = FormUpdate.idHeroActive;
        levelUpdate = ConfigManager.DATA_GAMESAVE["bosses"][heroId]["stats"][name].ToInt();
        // Example: level 23 gives rank 2 and a bar filled to 0.3.
        rankUpdate = levelUpdate / 10;
        countUpdate.fillAmount = (levelUpdate % 10) / 10f;
        float value = HeroStats.GetStatValue(heroId, name, levelUpdate);
        valueUpdate = Round2(value);
        // The gain of one more level, rounded to two decimals like the shown value.
        valueAddedNextUpdate = Round2(HeroStats.GetStatValue(heroId, name, levelUpdate + 1) - value);
        textLevel.text = "Lv " + levelUpdate;
        textValue.text = valueUpdate.ToString();
        textRankUpdate.text = "Rank " + rankUpdate;
        textRankUpdate.color = rankColors[Mathf.Clamp(rankUpdate, 0, rankColors.Length - 1)];
    }

    static float Round2(float value) {
        return Mathf.Round(value * 100f) / 100f;
    }
}
