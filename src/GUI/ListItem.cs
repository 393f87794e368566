using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a ListBase: holds its data, shows its label and a highlight while selected.
/// </summary>
public class ListItem : MonoBehaviour {
    public JsonData itemData;
    public Text label;
    public GameObject highlight;

    private bool _isSelected;
    public bool isSelected {
        get {
            return _isSelected;
        }
        set {
            _isSelected = value;
            if (highlight != null)
                highlight.SetActive(value);
        }
    }

    public virtual void Show() {
        if (label != null)
            label.text = Get("label", "{0}");
    }

    /// <summary>
    /// The value of key written into format, or an empty string when the data lacks the key.
    /// </summary>
    protected string Get(string key, string format) {
        return itemData.ContainsKey(key) ? string.Format(format, itemData[key]) : string.Empty;
    }
}
