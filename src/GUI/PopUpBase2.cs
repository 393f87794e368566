using System;
using System.Collections;
using System.Linq;
using EvneLin;
using UnityEngine;

/// <summary>
/// Base of the pop-ups: Open shows the object, Close hides it and runs the callback given to Open.
/// </summary>
public class PopUpBase2 : MonoBehaviour {
    public bool isOpened;
    FormBase2.Callback_onClose onClose;
    object[] onClose_params;

    protected virtual void Awake() {
    }

    public virtual void Open(FormBase2.Callback_onClose onClose = null, params object[] onClose_params) {
        this.onClose = onClose;
        this.onClose_params = onClose_params;
        isOpened = true;
        gameObject.SetActive(true);
    }

    public virtual void Close() {
        isOpened = false;
        gameObject.SetActive(false);
        FormBase2.Callback_onClose callback = onClose;
        onClose = null;
        if (callback != null)
            callback(onClose_params);
    }

    /// <summary>
    /// Opens, and runs onClose (when given) once the pop-up closes.
    /// </summary>
    protected void OpenThen(Action onClose) {
        if (onClose == null)
            Open();
        else
            Open(p => onClose());
    }

    /// <summary>
    /// Closes after the given seconds when they are above 0; a Close before then stops the wait.
    /// </summary>
    protected void CloseAfter(float seconds) {
        StopAllCoroutines();
        if (seconds > 0f)
            StartCoroutine(CloseLater(seconds));
    }

    IEnumerator CloseLater(float seconds) {
        yield return new WaitForSeconds(seconds);
        Close();
    }

    /// <summary>
    /// The pop-up of type T in the scene, inactive ones included, or null when the scene has none.
    /// </summary>
    protected static T Find<T>(ref T cache) where T : PopUpBase2 {
        if (cache == null)
            cache = Utils.FindSceneObjectsOfTypeAll<T>().FirstOrDefault();
        return cache;
    }
}
