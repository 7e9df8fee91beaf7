/*
 * Runs the driving scene. On enable it loads saved progress, spawns the city for Garage.curLevel
 * and the car for Garage.curCar, and starts its subscriptions. On disable it writes the coins and
 * the car's fuel back and saves. CityData coin and fuel pump events change curCoin and ds.coin.
 * Refuelling goes through rxPopup with Time.timeScale at 0. Scene subscriptions live in dis, which
 * is cleared on disable, and popup handlers live in adsDisposible.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UniRx.Triggers;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class GameMode : MonoBehaviour {

	public static GameMode gameMode;

	[Header("Реклама")]
	public RxPopup rxPopup;
	public CompositeDisposable adsDisposible;

	[Header("Данные и контроллеры")]
	public DataSave ds;
	public CarController carController;
	public RCCBotController botController;

	[Header("Города")]
	public List<CityData> cityList;
	public CityData city = null;

	[Header("Машины")]
	public List<RCCCarControllerV2> carList;

	[Header("Объекты")]
	public Transform arrowTrans;
	public Transform mapCamTrans;

	[Header("Параметры")]
	public IntReactiveProperty curCoin;
	CompositeDisposable dis;

	[Header("Настройки")]
	public int costFuel = 50;
	public float needFuel = 0.3f;

	void Awake()
	{
		// Both disposables exist before OnEnable subscribes into them, because Unity runs Awake
		// before OnEnable.
		gameMode = this;
		adsDisposible = new CompositeDisposable();
		dis = new CompositeDisposable();
	}
		
	void OnEnable()
	{
		ds = (DataSave)PlayerPrefsSerializer.Load("data");
		// A zero value counts as unset: coinForAds falls back to costFuel, and a fully transparent
		// colour falls back to white.
		if (Garage.coinForAds == 0) Garage.coinForAds = costFuel;
		if (Garage.curColorRGB.a == 0) Garage.curColorRGB = Color.white;
		StartSet();
		rx();
	}

	void rx()
	{
        curCoin.Subscribe(x =>
		{
			VTextValue.FindText("coinGame").value.Value = x;    
        }).AddTo(dis);

		CityData.eventGetCoin.Subscribe(_ =>
		{
			VSound.Play("coin_pickup");
			// Integer Random.Range excludes its upper bound, so each pickup adds 10 to 32 coins.
			curCoin.Value += UnityEngine.Random.Range(10, 33);
			ds.coin = curCoin.Value;
        }).AddTo(dis);

		CityData.eventFuelPump.Subscribe(x =>
		{
			// The price scales with the missing fuel, is clamped to between 1 and costFuel, then
			// is multiplied by x. For example, costFuel 50, fuel 0.4 and x 1.5 give 50 × 0.6 = 30,
			// and 30 × 1.5 = 45.
			int needMoney = (int)(Mathf.Clamp(costFuel * (1f - carController.rcc.fuel.Value), 1, costFuel) * x);
			adsDisposible.Clear();
			Time.timeScale = 0;
			if (curCoin.Value >= needMoney)
			{
				// The popup mode depends on whether fuel remains: 4 or 5 when the player can pay,
				// and 1 or 6 when an ad is needed.
				rxPopup.init(carController.rcc.fuel.Value > 0? 4 : 5, Garage.coinForAds, curCoin.Value, needMoney);
				rxPopup.isPressedOkBtn.Where(b => b).Take(1).Subscribe(_ =>
				{
					curCoin.Value -= needMoney;
					carController.rcc.fuel.Value = 1f;
					ds.coin = curCoin.Value;
					RxPopupClose();
					VSound.Play("item_unlock");
					carController.rcc.engineRunning.Value = true;
				}).AddTo(adsDisposible);
			}
			else
			{
				rxPopup.init(carController.rcc.fuel.Value > 0? 1 : 6, Garage.coinForAds, curCoin.Value, needMoney);
				// A finished ad adds the reward and then charges the price. For example, 20 coins,
				// a reward of 50 and a price of 45 leave 25.
				rxPopup.getResult.Take(1).Where(r => r == ShowResult.Finished).Subscribe(__ =>
				{
					curCoin.Value += Garage.coinForAds;
					curCoin.Value -= needMoney;
					carController.rcc.fuel.Value = 1f;
					ds.coin = curCoin.Value;
					RxPopupClose();
					carController.rcc.engineRunning.Value = true;
				}).AddTo(adsDisposible);	
			}
        }).AddTo(dis);
		
		// ObserveEveryValueChanged polls each frame, so the car's audio sources are muted exactly
		// while the popup is active.
		rxPopup.ObserveEveryValueChanged(x => x.isActiveAndEnabled).Subscribe(b =>
		{
			foreach (var snd in carController.rcc.GetComponentsInChildren<AudioSource>())
			{
				snd.mute = b;
			}
		}).AddTo(dis);


        Observable.Interval(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
		{
			// Every half second the arrow turns toward the nearest coin, or toward the nearest
			// fuel pump once fuel is below needFuel.
			var trans = city.NearTrans(carController.rcc.transform, carController.rcc.fuel.Value >= needFuel? "coin" : "fuel_pump");

			if (trans) arrowTrans.DOLookAt(trans.position, 0.5f);
		}).AddTo(dis);

		// The map camera keeps its initial X and Z rotation and follows only yaw, reapplied after
		// each frame's updates.
		Vector3 rot = mapCamTrans.localRotation.eulerAngles;
		Observable.EveryLateUpdate().Subscribe(_ =>
		{
			mapCamTrans.localEulerAngles = new Vector3(rot.x,mapCamTrans.localEulerAngles.y,rot.z);
		}).AddTo(dis);
	}

	void StartSet()
	{
		Time.timeScale = 1;
		curCoin.Value = ds.coin;
		GameObject objCity = IxbeVel.spawnObj(cityList[Garage.curLevel].gameObject, null, cityList[Garage.curLevel].transform.position, cityList[Garage.curLevel].transform.localScale);
		// If spawning returns nothing, a CityData already in the scene is used instead.
		city = objCity ? objCity.GetComponent<CityData>() : FindObjectOfType<CityData>();

		GameObject objCar = IxbeVel.spawnObj(carList[Garage.curCar].gameObject, null, Vector3.zero, carList[Garage.curCar].transform.localScale);
		if (objCar)
		{
			carController.rcc = objCar.GetComponent<RCCCarControllerV2>();
			objCar.transform.position = city.startTrans.position;
			carController.rcc.fuel.Value = ds.cars[Garage.curCar].fuel;
		}
		carController.Init();
		city.Init();
		botController.Init();
		carController.rcc.GetComponent<CarColor>().SetColor(Garage.curColorRGB);
		carController.rcc.GetComponent<CarColor>().SetColorDop(Garage.curColorRGB2);
	}

	void OnDisable()
	{
		ds.coin = curCoin.Value;
		// The current car's fuel is stored so StartSet can restore it the next time this car is
		// spawned.
		ds.cars[Garage.curCar].fuel = carController.rcc.fuel.Value;
		PlayerPrefsSerializer.Save("data", ds);
		dis.Clear();
        VSound.DestroyAllSounds();
	}

	public void btnEngine()
	{
		// Opens the refuel popup, with the 1.5 price multiplier, only when the tank is empty.
		if (carController.rcc.fuel.Value == 0) CityData.eventFuelPump.OnNext(1.5f);
	}

	public void btnFuel()
	{
        CityData.eventFuelPump.OnNext(1.5f);
    }

	public void btnBack()
	{
        VSound.Click();
        if (AdmobController.Instance) AdmobController.Instance.SceneLoading();
        SceneManager.LoadScene("Menu");
	}

	public void btnShowAds()
	{
		VSound.Click();
		adsDisposible.Clear();
		rxPopup.init(0, Garage.coinForAds, 0, 0);
		rxPopup.getResult.Take(1).Where(r => r == ShowResult.Finished).Subscribe(_ =>
		{
			curCoin.Value += Garage.coinForAds;
			ds.coin = curCoin.Value;
			RxPopupClose();
		}).AddTo(adsDisposible);
	}

	public void RxPopupClose()
	{
		PlayerPrefsSerializer.Save("data", ds);
		rxPopup.gameObject.SetActive(false);
	}

    public void sndButton(string name)
    {
        VSound.Play(name);
    }

    void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape)) btnBack();
    }
}
