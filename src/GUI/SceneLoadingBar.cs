using UnityEngine;

/// <summary>
/// The loading bar; its testBuild mark, when active, makes analytics treat the run as a test build.
/// </summary>
public class SceneLoadingBar : MonoBehaviour {
    public static SceneLoadingBar instance;
    public GameObject testBuild;

    void Awake() {
        instance = this;
    }
}
