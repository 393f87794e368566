using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps copies of a template child: CreateObj(n) shows the first n, making more only when needed.
/// </summary>
public class FactoryObject : MonoBehaviour {
    public GameObject template;
    public List<GameObject> listComponents = new List<GameObject>();

    public void CreateObj(int amount) {
        while (listComponents.Count < amount) {
            GameObject obj = Instantiate(template, transform);
            obj.name = template.name + listComponents.Count;
            listComponents.Add(obj);
        }
        for (int i = 0; i < listComponents.Count; i++)
            listComponents[i].SetActive(i < amount);
    }
}
