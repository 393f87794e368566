/*
 * Sends events to Firebase Analytics through a lazily created instance and static helpers. A
 * version comparison in the constructor sets a static flag that gates both event methods. Under
 * debug conditions, names get a t_ prefix and are sent only with BufferManager.debugTracking on,
 * and Firebase exceptions are logged rather than thrown.
 */
using System;
using UnityEngine;

public class AnalyticManager {

	/// <summary>
	/// Compares the two versions part by part over analyticVersion's parts. analyticVersion 1.2
	/// against startVersion 1.3 breaks at 2 &lt; 3 and gives true, while 1.4 against 1.3 gives
	/// false. Non-numeric parts, or fewer parts in startVersion, throw.
	/// </summary>
	public AnalyticManager() {
		string[] gameVersion = ConfigManager.analyticVersion.Split ('.');
		string[] logVersion = ConfigManager.startVersion.Split ('.');
		isOnAnalyticVersion = true;
		for (int i = 0; i < gameVersion.Length; i++) {
			int gameNumber = int.Parse (gameVersion [i]);
			int logNumber = int.Parse (logVersion [i]);
			if (gameNumber < logNumber)
				break;
			if (gameNumber > logNumber) {
				isOnAnalyticVersion = false;
				break;
			}
		}
	}

	#region ANALYTIC
	private static AnalyticManager _Instance;

	public static AnalyticManager Instance {
		get {
			if (_Instance == null) {
				_Instance = new AnalyticManager ();
			}
			return _Instance;
		}
		set { 
			_Instance = value;
		}
	}

	/// <summary>
	/// Only the constructor sets this, so ReportEventParam sends nothing until an instance exists,
	/// for example after Instance has been read.
	/// </summary>
	static bool isOnAnalyticVersion = false;
	public void ReportEvent(string message, string param = ""){
		if (!isOnAnalyticVersion)
			return;
		bool isDebug = ConfigManager.isLoggedInDebug || ConfigManager.isOnEditor || (SceneLoadingBar.instance != null && SceneLoadingBar.instance.testBuild.activeSelf);
		if (isDebug) {
			if (!BufferManager.debugTracking)
				return;
			message = "t_" + message;
		}
		message = message.ReplaceSpecialChars("0-9a-zA-Z_", "_");
		// A 45-character name is cut to its first 39 characters.
		if (message.Length > 40) {
			Debug.LogWarning("WARNING: ReportEvent message length is too long: " + message.Length);
			message = message.Substring(0, 39);
		}
		try {
			if (string.IsNullOrEmpty(param)) {
				Firebase.Analytics.FirebaseAnalytics.LogEvent(message);
			} else {
				param = param.ReplaceSpecialChars("0-9a-zA-Z_", "_");
				Firebase.Analytics.FirebaseAnalytics.LogEvent(message, new Firebase.Analytics.Parameter("val", param));
			}
		} catch (Exception ex) {
			Debug.Log("REPORTEVENT EXCEPTION: " + ex.ToString());
		}
	}

	public static void SetScreen(ScreenName name) {
		Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen (name.ToString (), null);
	}

	public static void SetUserProperty(string name, string property) {
		Firebase.Analytics.FirebaseAnalytics.SetUserProperty (name, property);
	}

	/// <summary>
	/// param holds name, value pairs. ("level", "3", "mode") gives level=3 and drops the unpaired
	/// last item, and an empty param passes null parameters. Values are not cleaned.
	/// </summary>
	public static void ReportEventParam(string eventId, params string[] param) {
		if (!isOnAnalyticVersion)
			return;
		bool isDebug = ConfigManager.isLoggedInDebug || ConfigManager.isOnEditor || (SceneLoadingBar.instance != null && SceneLoadingBar.instance.testBuild.activeSelf);
		if (isDebug) {
			if (!BufferManager.debugTracking)
				return;
			eventId = "t_" + eventId;
		}
		eventId = eventId.ReplaceSpecialChars("0-9a-zA-Z_", "_");

		if (eventId.Length > 40) {
			Debug.LogError("ERROR: ReportEvent eventId length is too long: " + eventId.Length);
			eventId = eventId.Substring(0, 39);
		}
		try {
			Firebase.Analytics.Parameter[] parameters = null;

			if (param != null && param.Length > 0) {
				parameters = new Firebase.Analytics.Parameter[param.Length / 2];
				for (int i = 0; i < parameters.Length; i++) {
					parameters [i] = new Firebase.Analytics.Parameter (param [i * 2], param [i * 2 + 1]);
				}
			}
			Firebase.Analytics.FirebaseAnalytics.LogEvent(eventId, parameters);
		} catch (Exception ex) {
			Debug.Log("REPORTEVENT EXCEPTION: " + ex.ToString());
		}
	}
	#endregion
}
