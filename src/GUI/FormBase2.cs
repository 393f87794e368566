using UnityEngine;

/// <summary>
/// Base of the full-screen forms; holds the callback type that pop-ups run when they close.
/// </summary>
public class FormBase2 : MonoBehaviour {
    public delegate void Callback_onClose(params object[] onClose_params);
}
