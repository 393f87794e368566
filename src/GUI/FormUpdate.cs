using System.Collections.Generic;

/// <summary>
/// The hero upgrade form: one IndexUpdate row per stat of the active hero.
/// </summary>
public class FormUpdate : FormBase2 {
    public static string idHeroActive = "Goku";
    public List<IndexUpdate> indexes = new List<IndexUpdate>();

    void OnEnable() {
        foreach (IndexUpdate index in indexes)
            index.UpdateIndex();
    }
}
