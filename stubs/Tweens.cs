// Stand-in for the UI tween components (TweenAlpha, TweenPosition, TweenColor): they keep their
// delay and whether they were played; there is no renderer to animate.
using UnityEngine;

public class UITweener : MonoBehaviour {
    public float delay;
    public bool played;

    public void PlayFromStart() { played = true; }
}

public class TweenAlpha : UITweener { }

public class TweenPosition : UITweener { }

public class TweenColor : UITweener { }
