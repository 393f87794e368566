/*
 * Popup with no behaviour beyond PopUpBase2; instance caches element [0] of
 * Utils.FindSceneObjectsOfTypeAll<PopUpTraining>().
 */
using EvneLin;
using UnityEngine;
using UnityEngine.UI;

public class PopUpTraining : PopUpBase2 {

    #region singleton
    private static PopUpTraining _instance;
    public static PopUpTraining instance {
        get {
            if (_instance == null) {
                _instance = Utils.FindSceneObjectsOfTypeAll<PopUpTraining>()[0];
            }
            return _instance;
        }
    }
    #endregion
}
