/*
 * Global on/off settings for sound, vibration, camera and light, kept in step with PlayerPrefs.
 * The static constructor runs on first use of the class and wires each property so its saved value
 * is loaded at subscription and every later change is written back as 1 or 0. Camera and light
 * also exclude each other.
 */
using UnityEngine;


using UniRx;

public class Preferences
{
    public static BoolReactiveProperty soundEnabled = new BoolReactiveProperty(true);
    public static BoolReactiveProperty vibrationEnabled = new BoolReactiveProperty(true);
    public static BoolReactiveProperty cameraEnabled = new BoolReactiveProperty(false);
    public static BoolReactiveProperty lightEnabled = new BoolReactiveProperty(true);

    static Preferences()
    {
        // DoOnSubscribe runs before the subscription attaches, so Value is first replaced by the
        // saved setting (default given by GetInt's second argument); the property then emits it
        // and it is saved again.
        soundEnabled
            .DoOnSubscribe(() => 
            soundEnabled.Value = (PlayerPrefs.GetInt("SoundEnabled", 1) > 0))
            .Select(b => b ? 1 : 0)
            .Subscribe(i => PlayerPrefs.SetInt("SoundEnabled", i));
        
        vibrationEnabled
            .DoOnSubscribe(() =>
            vibrationEnabled.Value = (PlayerPrefs.GetInt("VibrationEnabled", 1) > 0))
            .Select(b => b ? 1 : 0)
            .Subscribe(i => PlayerPrefs.SetInt("VibrationEnabled", i));

        cameraEnabled
            .DoOnSubscribe(() =>
            cameraEnabled.Value = (PlayerPrefs.GetInt("CameraEnabled", 0) > 0))
            .Select(b => b ? 1 : 0)
            .Subscribe(i =>
            {
                PlayerPrefs.SetInt("CameraEnabled", i);
                // Turning camera on forces light off; turning camera off leaves light as it is. A
                // ReactiveProperty only notifies on change, so the light handler's reply does not
                // bounce back.
                lightEnabled.Value &= !cameraEnabled.Value;
            });

        lightEnabled
            .DoOnSubscribe(() =>
            lightEnabled.Value = (PlayerPrefs.GetInt("LightEnabled", 1) > 0))
            .Select(b => b ? 1 : 0)
            .Subscribe(i => 
            {
                PlayerPrefs.SetInt("LightEnabled", i);
                cameraEnabled.Value &= !lightEnabled.Value;
            });
    }
}
