using UnityEngine;

/// <summary>
/// Plays the game's sounds; the scene gives it its AudioSource and clips.
/// </summary>
public class AudioManager : MonoBehaviour {
    public static AudioManager instance;
    public AudioSource audioSource;
    public AudioClip clipButtonClick;

    void Awake() {
        instance = this;
    }

    public void OnButtonClick() {
        audioSource.PlayOneShot(clipButtonClick);
    }
}
