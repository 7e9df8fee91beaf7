/*
 * Horizontal pager: on enable it lays the pages side by side one page-width apart, and the left
 * and right buttons or taps on the dot images change the page index. Every change of that index
 * runs showPage, which hides the button at either end, highlights the current dot and slides the
 * container to the page. Subscriptions are kept in dis and dropped on disable.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class VChoosePageAndDot : MonoBehaviour {
    [Header("UI и Объекты")]
    //объект со страницами
    public RectTransform pagesRect;
    //Кнопки!
    public Button leftBtn;
    public Button rightBtn;
    //точки изображения
    public List<Image> dotImageList;
    [Header("Ресурсы")]
    //точки спрайты
    public List<Sprite> dotSpriteList;
    [Header("Настройки")]
    public int countPage;       // количество страниц
    public bool isDotControl;   // выбор точек доступен?
    [Header("Параметры")]     
    public float sizeWidth;//ширина страницы
    public float timeSlider=0.5f; //время перелистывания
    /// <summary>
    /// Static, so every pager instance shares one page index, and it keeps its value across disable
    /// and enable.
    /// </summary>
    public static IntReactiveProperty currentPage = new IntReactiveProperty();//номер текущей страницы
    private CompositeDisposable dis;


    private void OnEnable()
    {
        dis = new CompositeDisposable();
        // Width is read on each enable; with a width of 800, child 2 is placed at x 1600.
        sizeWidth = GetComponent<RectTransform>().rect.width;
        if (pagesRect)
        {
            for (var i = 0; i < pagesRect.childCount; i++)
            {
                var v = pagesRect.GetChild(i).localPosition;
                pagesRect.GetChild(i).localPosition = new Vector3(i * sizeWidth, v.y, v.z);

            }

            
        }
        leftBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Click();
            // The clamp keeps the index within 0 to countPage-1, so presses at either end change
            // nothing.
            currentPage.Value = Mathf.Clamp(currentPage.Value-1,0,countPage-1);

        }).AddTo(dis);
        rightBtn.OnClickAsObservable().Subscribe(_ =>
        {
            VSound.Click();
            currentPage.Value = Mathf.Clamp(currentPage.Value+1,0,countPage-1);

        }).AddTo(dis);
        if (isDotControl)
        {
            for (int i = 0; i < dotImageList.Count; i++)
            {
                // Copied so each handler keeps its own index instead of the loop variable.
                var ii = i;
                dotImageList[ii].OnPointerDownAsObservable().Subscribe(_ =>
                {
                    VSound.Click();
                    currentPage.Value = ii;
                }).AddTo(dis);
            }
            
        }
        // A ReactiveProperty emits its current value on subscribe, so showPage also runs once
        // right away.
        currentPage.Subscribe(_ => { showPage(); }).AddTo(dis);
       
    }

    private void showPage()
    {
        ButtonSwitch(leftBtn, !(currentPage.Value==0));
        ButtonSwitch(rightBtn, !(currentPage.Value==countPage-1));
        if (dotImageList.Count != 0)
        {
            foreach (var image in dotImageList)
            {
               // Sprite 0 marks the other pages and sprite 1 the current one, so two sprites and a
               // dot for every reachable page are needed.
               image.sprite = dotSpriteList[0]; 
            }
            dotImageList[currentPage.Value].sprite = dotSpriteList[1]; 
        }

        if (pagesRect)
        {
           // Moving the container to minus width times page brings that page to x 0; for page 2 at
           // width 800 the target is -1600.
           pagesRect.DOLocalMoveX(-sizeWidth*currentPage.Value, timeSlider); 
        }
    }

    private void ButtonSwitch(Button btn, bool isActive)
    {
        btn.interactable = isActive;
        btn.gameObject.SetActive(isActive);
    }

    

    private void OnDisable()
    {
        dis.Clear();
    }
}
