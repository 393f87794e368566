using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the GUI tutorial's steps as the player does them.
/// </summary>
public class TutorialManagerGUI : MonoBehaviour {
    public static List<TutorialActionGUI> finishedActions = new List<TutorialActionGUI>();

    public static void OnFinishAction(TutorialActionGUI action) {
        finishedActions.Add(action);
        Debug.Log("Tutorial action done: " + action);
    }
}
