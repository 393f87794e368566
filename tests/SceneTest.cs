using System;
using System.IO;
using Firebase.Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps its state in statics, as in the engine: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as the host does: the menu scene on a save folder of the test's own, then
/// one engine step, so that every Start has run.
/// </summary>
public abstract class SceneTest : IDisposable {
    protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest() {
        Start();
    }

    /// <summary>A new start of the program: the save on disk is read again.</summary>
    protected void Start() {
        Engine.Reset();
        FirebaseMP.Sync(DateTime.Now);
        Application.persistentDataPath = saveDir;
        ConfigManager.LOADED_ALL = false;
        ConfigManager.vipCost = null;
        FirebaseAnalytics.log.Clear();
        AdNetwork.log.Clear();
        AdNetwork.fill = true;
        AdNetwork.watchToEnd = true;
        Engine.LoadScene(Scenes.Menu);
        Engine.Step(0f);
    }

    /// <summary>A player's tap on the active button at that path.</summary>
    protected static void Click(string path) {
        Button button = GameObject.Find(path).GetComponent<Button>();
        Assert.True(button.interactable, path + " is not interactable");
        button.onClick.Invoke();
    }

    protected static string TextAt(string path) {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    public void Dispose() {
        Engine.Reset();
        if (Directory.Exists(saveDir))
            Directory.Delete(saveDir, true);
    }
}
