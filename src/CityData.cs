/*
 * Sets up a city level: registers coin spawn points and fuel pumps from children of path objects,
 * places pooled coins away from the player, and reports pickups and refuelling through two static
 * subjects. Init runs StartSet to build cityObjList and hook the pumps, then rx to handle pickups
 * and a 30-second reset of displaced objects, then places a first coin. Each CityObj pairs a spawn
 * point or pump with its targetObj: the coin placed there, or the pump's "zone" trigger. Because
 * the subjects are static, other classes such as CarController publish on them without a reference
 * to this instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using DG.Tweening;
using System;

public class CityData : MonoBehaviour
{
    [Header("Пути")]
    public Transform coinPath;
    public Transform fuelPumpPath;
    public Transform waypointsPath;
    public Transform startTrans;
    [Header("Префабы")]
    public GameObject coinPrefab;
    public Color fogColor;
    [Header("_________________________________________________________")]
    public List<CityObj> cityObjList;
    public List<GameObject> coins;
    List<ResetObjectPosition> resetObjList;
    Transform playerTrans;
    [Header("Настройки")]
    public int maxCoinInCity = 10;
    CompositeDisposable dis;

    /// <summary>
    /// Carries the spawn point whose coin was touched; eventFuelPump carries a float, 1 from pumps
    /// here and 1.5 from CarController on an empty tank.
    /// </summary>
    public static Subject<CityObj> eventGetCoin = new Subject<CityObj>();
    public static Subject<float> eventFuelPump = new Subject<float>();

    public void Init()
    {
        if (dis != null) { dis.Clear(); } else { dis = new CompositeDisposable(); }
        StartSet();
        rx();
        AddCoin();
    }

    void rx()
    {
        // Монетки
        eventGetCoin.Subscribe(x => {
            // The coin hides and its spawn point is freed, then one coin is placed and, half the
            // time, a second, so the count climbs toward maxCoinInCity.
            x.targetObj.SetActive(false);
            x.targetObj = null;
            AddCoin();
            if (UnityEngine.Random.value > 0.5f) {AddCoin();}
        }).AddTo(dis);
        // Объекты возвращаются на изначальное расположение (на случай пролома)
        Observable.Interval(TimeSpan.FromSeconds(30)).Subscribe(_ => {
            // Every 30 seconds each ResetObjectPosition collected in StartSet is told to reset.
            foreach (var item in resetObjList) { item.ResetObj(); }
        }).AddTo(dis);
    }

    void StartSet()
    {
        cityObjList = new List<CityObj>();
        coins = new List<GameObject>();
        // Монетки
        foreach (Transform item in coinPath.GetComponentsInChildren<Transform>()) {
            if (item != coinPath) { cityObjList.Add(new CityObj("coin", item.gameObject, null)); }
        }
        // Топливо
        for (int i = 0; i < fuelPumpPath.childCount; i++) {
            // Only direct children count as pumps; the "zone" child becomes targetObj.
            cityObjList.Add(new CityObj("fuel_pump", fuelPumpPath.GetChild(i).gameObject, IxbeVel.findChildObj(fuelPumpPath.GetChild(i).transform, "zone")));
        }
        // FuelLogic reads the pump entries just added, so it must come after the loop.
        FuelLogic();
        // Сброс объекта после пролома мира
        resetObjList = new List<ResetObjectPosition>();
        resetObjList = GetComponentsInChildren<ResetObjectPosition>().ToList();
        // Туман
        RenderSettings.fogColor = fogColor;
        // Позиция игрока
        playerTrans = FindObjectOfType<GameMode>().carController.rcc.transform;
    }

    public void AddCoin() {
        // Candidates are free coin points more than 200 units from the player; with maxCoinInCity
        // 10 and ten coins active, nothing is placed.
        List<CityObj> targetObjList = cityObjList.FindAll (x => x.objName == "coin" && x.targetObj == null && Vector3.Distance (playerTrans.position, x.obj.transform.position) > 200);
        if (targetObjList.Count < 1) { // Если нет объектов по условия
            return;
        }
        if (maxCoinInCity <= coins.Count (x => x.activeSelf)) { // Если объектов больше допустимого размера
            return;
        }
        // An inactive pooled coin is reused first; a new one is spawned only when none is free.
        GameObject coin = coins.FirstOrDefault (x => !x.activeSelf);
        if (coin == null) { coin = IxbeVel.spawnObj (coinPrefab); }
        coin.name = "coin";
        if (coins.Contains (coin) == false) {
            coins.Add (coin);
        }
        CityObj ctObj = IxbeVel.randomElement (targetObjList);
        coin.transform.position = ctObj.obj.transform.position;
        ctObj.targetObj = coin;
        coin.transform.localRotation = Quaternion.identity;
        coin.SetActive (true);
        // Each second starts a relative, linear 360-degree turn lasting one second, giving a
        // steady spin that ends when the coin is disabled.
        Observable.Interval (TimeSpan.FromSeconds (1)).TakeUntilDisable (coin).Subscribe (_ => {
            coin.transform.DOLocalRotate (Vector3.up * 360, 1, RotateMode.FastBeyond360).SetEase (Ease.Linear).SetRelative ();
        }).AddTo (dis);
        // Take(1) reports a coin once per placement; TakeUntilDisable ends this when the pickup
        // hides it, and reuse adds a fresh subscription.
        coin.OnTriggerEnterAsObservable().TakeUntilDisable (coin).Where (x => x.tag == "Player").Take (1).Subscribe (_ => {
            eventGetCoin.OnNext (ctObj);
        }).AddTo (dis);
    }

    [System.Serializable]
    public class CityObj
    {
        public string objName; public GameObject obj; public GameObject targetObj;
        public CityObj(string objName, GameObject obj, GameObject targetObj)
        {
            this.objName = objName;
            this.obj = obj;
            this.targetObj = targetObj;
        }
    }

    public void FuelLogic() {
        // For pumps targetObj is the zone: entering hides its mesh and publishes 1, leaving shows
        // it again.
        List<CityObj> fuelList = cityObjList.FindAll (x => x.objName == "fuel_pump");
        if (fuelList.Count == 0) {
            return;
        }
        foreach (var item in fuelList) {
            item.targetObj.OnTriggerEnterAsObservable().Where (x => x.tag == "Player").Subscribe (_ => {
                item.targetObj.GetComponent<MeshRenderer> ().enabled = false;
                eventFuelPump.OnNext (1);
            }).AddTo (item.targetObj);
            item.targetObj.OnTriggerExitAsObservable().Where (x => x.tag == "Player").Subscribe (_ => {
                item.targetObj.GetComponent<MeshRenderer> ().enabled = true;
            }).AddTo (item.targetObj);
            // After two frames, each pump's map icon copies the car icon's rotation every 0.2
            // seconds.
            Observable.TimerFrame (2).Subscribe (_ => {
                GameObject iconMap = IxbeVel.findChildObj (item.obj.transform, "iconMap");
                GameObject iconMapCar = IxbeVel.findChildObj (FindObjectOfType<CarController> ().rcc.transform, "iconMap");
                if (iconMap && iconMapCar) {
                    Observable.Interval (TimeSpan.FromSeconds (0.2f)).Subscribe (__ => {
                        iconMap.transform.rotation = iconMapCar.transform.rotation;
                    }).AddTo (iconMap);
                }
            }).AddTo (this);
        }
    }

    /// <summary>
    /// Returns the placed target of that name nearest to trans, considering only targets under 1000
    /// units away; otherwise null.
    /// </summary>
    public Transform NearTrans(Transform trans, string nameObj) {
        float minDist = 1000; Transform tr = null;
        List<CityObj> curList = cityObjList.FindAll (x => x.objName == nameObj && x.targetObj != null);
        for (int i = 0; i < curList.Count; i++) {
            float dist = Vector3.Distance(trans.position, curList[i].targetObj.transform.position);
            if (dist < minDist) {
                minDist = dist;
                tr = curList[i].targetObj.transform;
            }
        }
        return tr;
    }

    void OnDisable()
    {
        // Stops the pickup handler, the reset timer and the coin spin and trigger subscriptions.
        dis.Clear();
    }
}
