using UnityEngine;

/// <summary>
/// A MonoBehaviour of which the scene holds one; Instance finds it.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    public static T Instance {
        get {
            if (_instance == null) {
                T[] found = FindObjectsOfType<T>();
                _instance = found.Length > 0 ? found[0] : null;
            }
            return _instance;
        }
    }

    public virtual void Awake() {
        if (_instance == null)
            _instance = this as T;
    }
}
