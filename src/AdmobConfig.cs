using System;

/// <summary>
/// Ad settings set in the inspector: showType 1 shows an interstitial at start and reloads it after each show.
/// </summary>
[Serializable]
public class AdmobConfig {
    public int showType;
    public bool bannerShow;
    public bool interShow;
}
