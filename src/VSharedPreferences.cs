/*
 * Reads string preferences on Android through JNI. init fetches the current activity and a Java
 * helper class, which both getPreferences overloads need, so init must be called first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class VSharedPreferences : MonoBehaviour
{
    AndroidJavaObject activity, clazz;
    public void init()
    {
        var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        clazz = new AndroidJavaClass("com.nv.mylibrary.Clazz");
    }
    public string getPreferences(string key)
    {
        return clazz.CallStatic<string>("getVar", activity, key);
    }
    public string getPreferences(string key, string prefsName)
    {
        return clazz.CallStatic<string>("getPrefs", activity, key, prefsName);
    }
}
