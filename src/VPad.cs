using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class VPad : MonoBehaviour
{
    [Header("UI и объекты")] 
    public RectTransform padRect; // объект панели

    [Header("Настройки")] 
    public int showType; //вариант открытия
    public int hideType; // вариант закрытия
    public bool isShowOnEnable = false; //показать при включении объекта на сцене
    public Vector3 showV3; //положение объекта во время открытия
    public Vector3 hideV3; //положение объекта во время закрытия


    [Header("Параметры")]
    public BoolReactiveProperty isOpen;// открыта ли панель
    public BoolReactiveProperty isShow; // показывается ли объект на сцене
    public float timeAnima=0.3f; // время анимации

    /// <summary>
    /// Old tweens are killed before new ones start, so two moves never fight over the position.
    /// </summary>
    private Tweener showTween, hideTween;// Для управления показом и закрытием
    private CompositeDisposable dis = new CompositeDisposable();

    //при включении объекта на сцене
    public void OnEnableInScene()
    {
        // TakeUntilDisable ends this subscription when the object is disabled, so it has to be
        // made again after every enable.
        isShow.TakeUntilDisable(this).Subscribe(padRect.gameObject.SetActive);
        //если показывать объект по умолчанию выключен, то скрываем объект
        if (!isShowOnEnable) Hide(0); else Show(0);

    }

    //Открыть панель
    public void BtnShow(int type)
    {
        dis.Clear();
        isShow.TakeUntilDisable(this).Subscribe(padRect.gameObject.SetActive).AddTo(dis);
        VSound.Play("popupOpen");
        // A type of -1 uses the default from the inspector.
        Show(type == -1 ? showType : type);
    }
    // Закрыть панель
    public void BtnHide(int type)
    {
        VSound.Play("popupClose");
        Hide(type == -1 ? hideType : type);
    }

    //Открыть объект
    private void Show(int type)
    {
        switch (type)
        {
            case 0://Мгновенно
                isOpen.Value = true;
                isShow.Value = true;
                padRect.anchoredPosition = showV3;
                break;
            case 1: //через перемещение за время
                // Opening an open panel closes it, so one button can work as a toggle.
                if (!isOpen.Value)
                {
                    isShow.Value = true;
                    if (showTween != null) showTween.Kill();
                    // isOpen turns true only when the move ends, so a second press during the move
                    // starts another opening.
                    showTween = padRect.DOAnchorPos(showV3, timeAnima).OnComplete(() => isOpen.Value = true);
                }
                else
                {
                    Hide(1);
                }
                break;

        }
    }
    //Закрыть объект
    private void Hide(int type)
    {
        switch (type)
        {
            case 0: //Мгновенно
                padRect.anchoredPosition = hideV3;
                isOpen.Value = false;
                isShow.Value = false;
                break;
            case 1://через перемещение за время
                if(showTween!=null)showTween.Kill();
                if(hideTween!=null)hideTween.Kill();
                // The panel stays active until the move ends, so the slide out can be seen.
                hideTween=padRect.DOAnchorPos(hideV3, timeAnima).OnComplete(() =>
                {
                    isOpen.Value = false;
                    isShow.Value = false;
                });
                break;
        }
    }

    
}
