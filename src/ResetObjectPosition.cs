/*
 * Remembers a transform's pose and puts it back when ResetObj is called.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class ResetObjectPosition : MonoBehaviour
{
    private Vector3 startPos;
    private Quaternion startRot;

    void Start()
    {
        startPos = transform.position;
        startRot = transform.rotation;
        // Seven seconds after Start, the remembered pose is replaced by the pose at that moment;
        // AddTo(this) cancels the timer if the object is destroyed first.
        Observable.Timer(TimeSpan.FromSeconds(7.0f))
            .Subscribe(_ =>
            {
                startPos = transform.position;
                startRot = transform.rotation;
            }).AddTo(this);
    }

    public void ResetObj()
    {
        transform.position = startPos;
        transform.rotation = startRot;
    }
}
