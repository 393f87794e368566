// Stand-in for Unity's UI and event modules (not Unity's code): texts, images and buttons hold
// their state, and a button's onClick runs its listeners; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {

    public class Graphic : MonoBehaviour {
        public Color color = Color.white;
    }

    public class Text : Graphic {
        public string text = string.Empty;
    }

    public class Image : Graphic {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Outline : MonoBehaviour {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Selectable : MonoBehaviour {
        public bool interactable = true;
    }

    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Listeners added at run time are not copied by Instantiate.
        internal override void OnCloned() { onClick = new ButtonClickedEvent(); }
    }

    public class ScrollRect : MonoBehaviour { }
}

namespace UnityEngine.Events {

    public delegate void UnityAction();

    public class UnityEvent {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

// Unity IAP: the game names the namespace and calls nothing in it.
namespace UnityEngine.Purchasing {
    static class Unused { }
}
