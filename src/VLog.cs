/*
 * On-screen log console: while enabled it receives every Unity log message and appends it to a
 * Text, coloured by type. Buttons toggle visibility and clear the text, and a slider scales the
 * font.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class VLog : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public Text text;
    public Slider slider;
    public Button logBtn, cleanBtn;

    public BoolReactiveProperty isShow;
    public bool isDestroy;
    
    private string myLog = string.Empty;
    private string output;
    private string stack;
    private CompositeDisposable dis;
    
    
    private void OnEnable()
    {
        dis = new CompositeDisposable();
        if (isDestroy)
        {
            // With isDestroy set, the object is destroyed before any handler is registered.
            Destroy(gameObject);
            return;
        }
        // Removed again in OnDisable, so a disabled console stops receiving messages.
        Application.logMessageReceived += Log;
        isShow.Subscribe(b =>
        {
            if (!b)
            {
                canvasGroup.alpha = 0;
                canvasGroup.interactable = false;
            }
            else
            {
                canvasGroup.alpha = 1;
                canvasGroup.interactable = true;
            }
        }).AddTo(dis);
        // A slider value of 0.5 gives a font size of 30.
        slider.OnValueChangedAsObservable().Subscribe(x => { text.fontSize = (int)(15 +  30*x); }).AddTo(dis);
        logBtn.OnClickAsObservable().Subscribe(_ => { isShow.Value = !isShow.Value; }).AddTo(dis);
        cleanBtn.OnClickAsObservable().Subscribe(_ =>
        {
            text.text = output = stack = myLog = string.Empty;
        }).AddTo(dis);
    }

    private void OnDisable()
    {
        
        Application.logMessageReceived -= Log;
        dis.Clear();
    }


    // ! Записываем логи в объект
    public void Log(string logString, string stackTrace, LogType type)
    {
        
        
        output = logString;
        if (type == LogType.Error) output = "<color=#FF3333>" + output + "</color>";
        if (type == LogType.Exception) output = "<color=#FF8888>" + output + "</color>";
        if (type == LogType.Warning) output = "<color=#FFFF88>" + output + "</color>";
        stack = stackTrace;
        myLog = myLog + "\n" + output;
        // Once the text grows past 5000 characters, only the last 4000 are kept; at 5030
        // characters the oldest 1030 are dropped.
        if (myLog.Length > 5000) myLog = myLog.Substring(myLog.Length - 4000);
       
        
        text.text = myLog;
    }
}
