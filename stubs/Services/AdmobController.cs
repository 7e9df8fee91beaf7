// Stand-in for the AdMob controller (an ad service that cannot be reached here): one instance kept
// across scenes; SceneLoading prints that an interstitial ad was shown.
using System;
using UnityEngine;

public class AdmobController : MonoBehaviour
{
    public static AdmobController Instance;

    void Awake()
    {
        if (Instance && Instance != this) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void SceneLoading() => Console.WriteLine("AdMob: interstitial ad shown");
}
