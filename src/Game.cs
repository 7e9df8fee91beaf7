/*
 * Runs the menu scene. At startup it loads saved progress, or builds it on first run, copies the
 * coin count into a reactive property and wires the item buttons, screen changes, sharing and
 * reward popups. Choosing a locked item opens rxPopup. The popup's ad result or OK press updates
 * dataSave and COIN, and RxPopupClose then writes progress to PlayerPrefs. In screenCanvasGroup,
 * index 0 is the main screen, and indexes 1 and 2 are entered from it and return to it.
 * changeScreen turns off input during a transition, and Update reads that interactable flag to
 * decide what Escape does.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Advertisements;
using UniRx.Triggers;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened Game.
    /// </summary>
    public static Game instance;

    [Header("Контроллеры")]
    public RxPopup rxPopup;
    public Garage garage;
    public DataBase db;
    public DataSave dataSave;

    [Header("Параметры и Настройки")]
    public IntReactiveProperty COIN;


    [Header("Экраны")]
    public List<CanvasGroup> screenCanvasGroup;
    public RectTransform mainCanvasRect;

    [Header("Share")]
    public CanvasGroup shareCanvasGroup;
    public RectTransform shareRect;

    [Header("Выбор итема")]
    public List<Button> btnChooseList;
    /// <summary>
    /// Index of the selected item. showChoose marks the button at this index as selected.
    /// </summary>
    public int choose;
    /// <summary>
    /// Holds the handlers of the open popup. Each new popup request clears it first, so handlers
    /// from an earlier popup cannot react to a later popup's result.
    /// </summary>
    public CompositeDisposable adsDisposible;

    private void Awake()
    {
        instance = this;
        // Progress must be loaded before showChoose, which indexes dataSave.itemLockList for every
        // button.
        dataSave = LoadProgress();
        COIN.Value = dataSave.coin;
        showChoose();
        rxSubscribe();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        isLoadScene = false;
    }

    void loadOpenItem()
    {
    }

    void rxSubscribe()
    {
        // Created here, before any button can reach btnChoose or btnShowAds, which clear it.
        adsDisposible = new CompositeDisposable();

        //Cheat///////////
        CompositeDisposable cd = new CompositeDisposable();

        // Only if a cheatBtn object exists. Pressing it starts a 5 second timer that unlocks every
        // entry in dataSave.itemLockList. Releasing it clears cd, which disposes the timer, so the
        // press must be held for the full 5 seconds.
        if (GameObject.Find("cheatBtn")) {
        Image imageForCtrl = GameObject.Find("cheatBtn").GetComponent<Image>();

        imageForCtrl.OnPointerDownAsObservable()
            .Subscribe(_ =>
            {
                Observable.Timer(TimeSpan.FromSeconds(5)).Subscribe(__ =>
                {
                    for (int i = 0; i < dataSave.itemLockList.Count; i++)
                    {
                        dataSave.itemLockList[i] = false;
                    }
                }).AddTo(cd);
            })
            .AddTo(this);

        imageForCtrl.OnPointerUpAsObservable()
        .Subscribe(_ =>
        {
            cd.Clear();
        })
        .AddTo(this);

        }
        //cheat//////
        
        for (int i = 0; i < btnChooseList.Count; i++)
        {
        // Copy of the loop index, so each click handler captures its own button number rather than
        // the shared loop variable.
        int ii = i;
            btnChooseList[i].OnClickAsObservable().Subscribe( _ =>
            {
                btnChoose(ii);
            }).AddTo(this);
        }

        // Each time the main screen becomes active again, any open popup is hidden and the current
        // coin count is saved with the rest of the progress.
        screenCanvasGroup[0].gameObject.OnEnableAsObservable().Subscribe(_ =>
        {
            rxPopup.gameObject.SetActive(false);
            dataSave.coin = COIN.Value;
            SaveProgress(dataSave);
        }).AddTo(this);
    }

    /// <summary>
    /// Unlocked items become the selection and Garage.curLevel. Locked items open one of three
    /// popups. A cost of -1 unlocks only after a finished ad (mode 3). An affordable cost opens a
    /// purchase confirmation (mode 2) that subtracts the cost on OK. Otherwise mode 1 offers an ad
    /// that adds db.coinForAds without unlocking. For example, with 100 coins, a cost of 150 and
    /// coinForAds 50, a finished ad brings COIN to 150, which is enough to buy on the next tap.
    /// </summary>
    public void btnChoose(int num)
    {
        VSound.Click();
        if (dataSave.itemLockList[num] == false)
        {
            choose = num;
            Garage.curLevel = num;
            showChoose();
        }
        else {
            adsDisposible.Clear();
            if (db.itemCostList[num] == -1)
            {
                rxPopup.init(3, 0, 0, 0);
                // Take(1) limits the handler to the first result, and the unlock happens only if
                // that result is Finished.
                rxPopup.getResult.Take(1).Where(r => r == ShowResult.Finished).Subscribe(_ =>
                {
                    dataSave.itemLockList[num] = false;
                    RxPopupClose();  
                    showChoose();
                    VSound.Play("item_unlock");
                }).AddTo(adsDisposible);
            }
            else
            {
                if (COIN.Value >= db.itemCostList[num])
                {
                    rxPopup.init(2, db.coinForAds , COIN.Value, db.itemCostList[num]);
                    rxPopup.isPressedOkBtn.Where(b => b).Subscribe(_ =>
                    {
                        dataSave.itemLockList[num] = false;
                        COIN.Value -= db.itemCostList[num];
                        dataSave.coin = COIN.Value;
                        RxPopupClose();
                        showChoose();
                        VSound.Play("item_unlock");
                    }).AddTo(adsDisposible);
                }
                else {
                    rxPopup.init(1, db.coinForAds, COIN.Value, db.itemCostList[num]);
                    rxPopup.getResult.Take(1).Where(r => r == ShowResult.Finished).Subscribe(_ =>
                    {
                        COIN.Value += db.coinForAds;
                        dataSave.coin = COIN.Value;
                        RxPopupClose();
                    }).AddTo(adsDisposible);
                }
            }
        }
    }
    public void btnBack()
    {
        VSound.Click();
        changeScreen(screenCanvasGroup[0], screenCanvasGroup[2], 2);
    }
    public void btnBack2()
    {
        VSound.Click();
        changeScreen(screenCanvasGroup[0], screenCanvasGroup[1], 2);
    }

    /// <summary>
    /// Both groups lose input while the change runs and get it back when it ends. Mode 0 swaps at
    /// once, mode 1 cross-fades over 0.3 seconds and mode 2 slides. Any other mode leaves both
    /// groups non-interactable and does not activate show.
    /// </summary>
    public void changeScreen(CanvasGroup show, CanvasGroup hide, int mode = 0)
    {
        AdmobController.Instance.SceneLoading();
        hide.interactable = false; show.interactable = false;
        // Restores full opacity, so a screen faded out earlier by mode 1 is visible when a later
        // change shows it.
        show.alpha = 1;

        switch (mode) {
            case 0: hide.gameObject.SetActive(false); show.gameObject.SetActive(true); hide.interactable = true; show.interactable = true; break;
            case 1:
                show.alpha = 0;
                show.gameObject.SetActive(true);
                show.DOFade(1, 0.3f);  hide.DOFade(0, 0.3f);
                // The timer matches the tween length, so the old screen is deactivated only after
                // it has faded out.
                Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
                {
                    hide.gameObject.SetActive(false);
                    hide.interactable = true; show.interactable = true;
                });
                break;
            case 2:
                // List order sets the direction. For example, btnPlay shows index 1 over index 0,
                // so goingRight is true. The new screen starts one canvas width to the right, and
                // the old one moves one width to the left.
                var goingRight = screenCanvasGroup.FindIndex(x => x == show) > screenCanvasGroup.FindIndex(x => x == hide);
                show.transform.localPosition = new Vector3(mainCanvasRect.rect.width * (goingRight ? 1 : -1),0);
                show.gameObject.SetActive(true);
                show.transform.DOLocalMoveX(0, 0.3f);
                hide.transform.DOLocalMoveX(-mainCanvasRect.rect.width * (goingRight ? 1 : -1), 0.3f);
                Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
                {
                    hide.gameObject.SetActive(false);
                    // Re-centres the hidden screen, so it is in place if a later mode 0 or 1
                    // change shows it.
                    hide.transform.localPosition = Vector3.zero;
                    hide.interactable = true; show.interactable = true;
                });
                break;
        }
    }

    /// <summary>
    /// The lock child shows only on locked items whose cost is not positive, such as the -1 ad-only
    /// cost. The select child shows only at index choose. Buttons without these children are
    /// skipped. dataSave.itemLockList and db.itemCostList need at least as many entries as
    /// btnChooseList.
    /// </summary>
    public void showChoose()
    {
        for (int i = 0; i < btnChooseList.Count; i++)
        {
            var isLock = dataSave.itemLockList[i];
            var hasPrice = (db.itemCostList[i] > 0);
            if (IxbeVel.findChildObj(btnChooseList[i].transform, "lock")) IxbeVel.findChildObj(btnChooseList[i].transform, "lock").SetActive(isLock && !hasPrice);
            if (IxbeVel.findChildObj(btnChooseList[i].transform, "select")) IxbeVel.findChildObj(btnChooseList[i].transform, "select").SetActive(choose == i);
        }
    }

    public void btnPlay()
    {
        VSound.Click();
        changeScreen(screenCanvasGroup[1], screenCanvasGroup[0], 2);
    }
    public void btnMoreGames()
    {
        // Opens a store search for value[1] of the account whose code matches db.accountID.
        Application.OpenURL("market://search?q=pub:" + db.accounts.FirstOrDefault(x => x.code == db.accountID).value[1]);
    }
    public void btnPolicy()
    {
        Application.OpenURL(db.accounts.FirstOrDefault(x => x.code == db.accountID).value[4]);
    }


    public void btnShare()
    {
        VSound.Click();

        string sq = db.accounts.FirstOrDefault(x => x.code == db.accountID).value[2] + " ссылка на апу";

        string _text = LanguageController.GetString("iplay") + " " + LanguageController.GetString("inapp") + " " + LanguageController.GetString("app_name") + " " + sq;
        // shareCanvasGroup is transparent while OnShareTextWithImage runs and becomes visible
        // again two frames later.
        shareCanvasGroup.alpha = 0;
        // The name comes from the play time in milliseconds with the decimal point removed. For
        // example, Time.time 12.3456 gives 12345.6, which becomes img_123456.
        string IMG_ss = "img_" + (Time.time * 1000).ToString().Replace(".",string.Empty);
        GetComponent<Share>().OnShareTextWithImage(_text, IMG_ss, shareRect);

        Debug.Log("btn_share_click\nText: " + _text);

        Observable.TimerFrame(2).Subscribe(_ =>
        {
            shareCanvasGroup.alpha = 1;
        });
    }

    public void sndButton(string name)
    {
        VSound.Play(name);
    }

    void SaveImage()
    {
        shareCanvasGroup.alpha = 0;
        string folder = string.Concat( "/" + LanguageController.GetString("app_name") + "/");
        // The local time in universal sortable format, with the Z dropped and colons replaced by
        // underscores, so the file name holds no colons.
        string fileName = "img_" + System.DateTime.Now.ToString("u").Replace("Z", string.Empty).Replace(":", "_") + ".png";
        GetComponent<Share>().OnSaveImage(folder, fileName, shareRect);

        Debug.Log("btn_save_click");

        Observable.TimerFrame(2).Subscribe(_ =>
        {
            shareCanvasGroup.alpha = 1;
        });
    }

    /// <summary>
    /// A finished ad adds db.coinForAds and saves through RxPopupClose. Any other ad result leaves
    /// the coins unchanged.
    /// </summary>
    public void btnShowAds()
    {
        VSound.Click();
        adsDisposible.Clear();
        rxPopup.init(0, db.coinForAds, 0, 0);
        rxPopup.getResult.Take(1).Where(r => r == ShowResult.Finished).Subscribe(_ =>
        {
            COIN.Value += db.coinForAds;
            dataSave.coin = COIN.Value;
            RxPopupClose();
        }).AddTo(adsDisposible);
    }

    public void RxPopupClose()
    {
        SaveProgress(dataSave);
        rxPopup.gameObject.SetActive(false);
    }

    /// <summary>
    /// On first run the record is built. Coins come from the cash key. An item starts unlocked when
    /// its cost is 0 or its choose key (numbered from 1) is 1, and cars follow the same rule with
    /// car keys. Each colour lock is set when that colour's cost is non-zero. For example,
    /// itemCostList {0, 100} with choose2 unset gives itemLockList {false, true}. The record is
    /// saved at once, so later calls load it instead.
    /// </summary>
    public DataSave LoadProgress()
    {
        if (!PlayerPrefs.HasKey("data"))
        {
            DataSave ds = new DataSave();
            ds.coin = PlayerPrefs.GetInt("cash", 0);
            ds.itemLockList = new List<bool>();
            for (int i = 0; i < db.itemCostList.Count; i++) ds.itemLockList.Add(!((db.itemCostList[i] == 0) || (PlayerPrefs.GetInt("choose" + (i + 1), 0) == 1)));
            ds.cars = new List<DataSave.CarSet>();
            for (int i = 0; i < db.carsCostList.Count; i++)
            {
                ds.cars.Add(new DataSave.CarSet(!((db.carsCostList[i].cost == 0) || (PlayerPrefs.GetInt("car" + (i + 1), 0) == 1)), 8, 1, new List<bool>()));
                for (int j = 0; j < db.carsCostList[i].colorCost.Count; j++) ds.cars[i].colorLock.Add(db.carsCostList[i].colorCost[j].cost != 0);
            }
            PlayerPrefsSerializer.Save("data", ds);
            return ds;
        }
        else
        {
            return (DataSave)PlayerPrefsSerializer.Load("data");
        }
    }

    public void SaveProgress(DataSave ds)
    {
        PlayerPrefsSerializer.Save("data", ds);
    }

    [ContextMenu("Delete Prefs")]
    void deletePrefs()
    {
        // Removes every PlayerPrefs key, including data, so the next LoadProgress rebuilds
        // progress from db.
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// While set, Update ignores Escape. Awake resets it to false.
    /// </summary>
    public static bool isLoadScene = false;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !isLoadScene)
        {
            // On the main screen Escape quits. On the other screens it goes back. Either way only
            // once any transition has finished.
            if (screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[0].interactable)
            {
                Application.Quit();
            }
            if (!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[1].gameObject.activeSelf && screenCanvasGroup[1].interactable)
            {
                btnBack2();
            }
            if (!screenCanvasGroup[0].gameObject.activeSelf && screenCanvasGroup[2].gameObject.activeSelf && screenCanvasGroup[2].interactable)
            {
                btnBack();
            }
        }
    }
}
