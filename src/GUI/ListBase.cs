using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// A list drawn from JSON: one ListItem per entry, copied from the item prefab of the layout.
/// </summary>
public class ListBase : MonoBehaviour {
    public Transform content;
    public List<ListItem> itemPrefabs = new List<ListItem>();
    public List<ListItem> items = new List<ListItem>();
    public JsonData listData;

    public void RenderList(JsonData data, bool selectFirst = false, int layout = 0) {
        listData = data;
        foreach (ListItem old in items) {
            if (old != null)
                Destroy(old.gameObject);
        }
        items.Clear();
        for (int i = 0; i < data.Count; i++) {
            GameObject obj = Instantiate(itemPrefabs[layout].gameObject, content);
            // Named after the entry's id, so each row has its own path.
            obj.name = data[i].ContainsKey("id") ? data[i]["id"].ToString() : "Item" + i;
            ListItem item = obj.GetComponent<ListItem>();
            item.itemData = data[i];
            obj.SetActive(true);
            item.isSelected = selectFirst && i == 0;
            item.Show();
            items.Add(item);
        }
    }
}
