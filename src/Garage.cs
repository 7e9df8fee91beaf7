/*
 * Runs the garage screen, where the player picks a car and a paint color, unlocks them for coins
 * or an ad, and starts the game scene. OnEnable subscribes to the page selector, coin total,
 * buttons and color items, keeping every subscription in dis, and OnDisable disposes them and
 * saves progress. Show redraws the panels from the shared static curCar and the saved data, and it
 * runs after every change. Locked items go through one of three popup modes: mode 3 when the cost
 * is -1, mode 2 to spend coins, and mode 1 to earn coins from an ad when the player is short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;

public class Garage : MonoBehaviour
{
	public Game game;

	[Header("Машины")]
	public Transform carsTrans;
	/// <summary>
	/// Offset for one page of the car row, so page 2 moves the row to twice this vector.
	/// </summary>
	public Vector3 carsIndentationV3;
	public List<CarColor> carColorList;

	[Header("Цвета и Покупки")]
	public GameObject colorsObj;
	public List<VItem> itemColors;
	public List<Sprite> colorSprites;
	public VItem itemBuyCar;

	[Header("Остальное")]
	public Button nextBtn;
	public Button backChoose;

	[Header("Выбор уровня")]
	public List<GameObject> hideLevelObjList;
	public List<GameObject> showLevelObjList;
	public Button startBtn;

	[Header("Загрузка")]
	public GameObject loadObj;
	public Image loadProgressImage;
	AsyncOperation asyncLoadScene; 

	[Header("Параметры")]
	public IntReactiveProperty curColor = new IntReactiveProperty();
	/// <summary>
	/// One index into dataSave.cars, db.carsCostList and carColorList, so those three lists must
	/// line up by car.
	/// </summary>
	public static int curCar = 0;
	public static int curLevel = 0;
	public static Color curColorRGB;
	public static Color curColorRGB2;
	public static int coinForAds = 0;

	/// <summary>
	/// Owns every OnEnable subscription, and OnDisable clears it.
	/// </summary>
	CompositeDisposable dis;

	void OnEnable()
	{
		// A fresh container on every enable, because OnDisable clears it.
		dis = new CompositeDisposable();
		coinForAds = game.db.coinForAds;

		ShowLevel(false);

		VChoosePageAndDot.currentPage.AsObservable()
			  .Subscribe(x =>
			  {
			  	// curCar is set before the color is pushed, because the curColor subscriber reads
			  	// it. ForceNotify refreshes curColorRGB even when the new car's saved color index
			  	// matches the old one.
			  	curCar = x;
			  	carsTrans.DOLocalMove(carsIndentationV3 * x, 0.5f);
			  	curColor.SetValueAndForceNotify(game.dataSave.cars[curCar].color);
			  	Show();
			  })
			  .AddTo(dis);

		game.COIN.AsObservable()
			  .Subscribe(x =>
			  {
			  	VTextValue.FindText("coinGarage").value.Value = x;
			  }).AddTo(dis);

		nextBtn
		.OnClickAsObservable()
		.Subscribe(_ =>
		{
			VSound.Click();
			ShowLevel(true);
		}).AddTo(dis);

		startBtn
		.OnClickAsObservable()
		.Subscribe(_ =>
		{
			loadObj.SetActive(true);
			LoadScene("Game", loadProgressImage);
		}).AddTo(dis);

		backChoose
		.OnClickAsObservable()
		.Subscribe(_ =>
		{
			VSound.Click();
			ShowLevel(false);
		}).AddTo(dis);

		itemBuyCar.GetImage("self").OnPointerDownAsObservable()
		.Subscribe(__ =>
		{
			VSound.Click();
			// Drops any subscription left from an earlier, unanswered popup so it cannot act on
			// this purchase.
			game.adsDisposible.Clear();
			if(game.db.carsCostList[curCar].cost == -1)
			{
				game.rxPopup.init(3);
				// Take(1) comes before Where, so only the first result counts. A result other than
				// Finished ends the subscription and unlocks nothing.
				game.rxPopup.getResult
					.Take(1)
					.Where(r => r == ShowResult.Finished)
					.Subscribe(_ =>
						{
							game.dataSave.cars[curCar].isLock = false;
							game.RxPopupClose();
							Show();
							VSound.Play("item_unlock");
						}).AddTo(game.adsDisposible);
			}
			else if(game.COIN.Value >= game.db.carsCostList[curCar].cost)
			{
				game.rxPopup.init(2, game.db.coinForAds, game.COIN.Value, game.db.carsCostList[curCar].cost);
				// Here Where comes first, so false presses are ignored until the first true one.
				game.rxPopup.isPressedOkBtn
					.Where(b => b)
					.Take(1)
					.Subscribe(_ =>
						{
							game.dataSave.cars[curCar].isLock = false;
							// Coins were checked when the popup opened and are not checked again
							// here.
							game.COIN.Value -= game.db.carsCostList[curCar].cost;
							game.dataSave.coin = game.COIN.Value;

							game.RxPopupClose();
							Show();
							VSound.Play("item_unlock");
						}).AddTo(game.adsDisposible);
			}
			else
			{
				game.rxPopup.init(1, game.db.coinForAds, game.COIN.Value, game.db.carsCostList[curCar].cost);
				game.rxPopup.getResult
					.Take(1)
					.Where(r => r == ShowResult.Finished)
					.Subscribe(_ =>
						{
							// The car stays locked, and the player must tap again to buy with the
							// new total.
							game.COIN.Value += game.db.coinForAds;
							game.dataSave.coin = game.COIN.Value;
							game.RxPopupClose();
						}).AddTo(game.adsDisposible);
			}
		}).AddTo(dis);

		for(int i = 0; i < itemColors.Count; i++)
		{			
			// A copy of the loop index, so each closure keeps its own color index instead of the
			// final value of i.
			int ii = i;
			itemColors[i].GetImage("self").OnPointerDownAsObservable()
			.Subscribe(__ =>
			{
				VSound.Click();
				// An unlocked color is applied and saved at once, with no popup.
				if(!game.dataSave.cars[curCar].colorLock[ii])
				{
					curColor.Value = ii;
					game.dataSave.cars[curCar].color = ii;

					carColorList[curCar].SetColor(game.db.carsCostList[curCar].colorCost[ii].color);
					carColorList[curCar].SetColorDop(game.db.carsCostList[curCar].colorCost[ii].colorDop);

					Show();
				}
				else
				{
					game.adsDisposible.Clear();
					if(game.db.carsCostList[curCar].colorCost[ii].cost == -1)
					{
						game.rxPopup.init(3);
						game.rxPopup.getResult
							.Take(1)
							.Where(r => r == ShowResult.Finished)
							.Subscribe(_ =>
								{
									game.dataSave.cars[curCar].colorLock[ii] = false;
									game.RxPopupClose();
									Show();
									VSound.Play("item_unlock");
								}).AddTo(game.adsDisposible);
					}
					else if(game.COIN.Value >= game.db.carsCostList[curCar].colorCost[ii].cost)
					{
						game.rxPopup.init(2, game.db.coinForAds, game.COIN.Value, game.db.carsCostList[curCar].colorCost[ii].cost);
						game.rxPopup.isPressedOkBtn
							.Where(b => b)
							.Take(1)
							.Subscribe(_ =>
								{
									game.dataSave.cars[curCar].colorLock[ii] = false;
									game.COIN.Value -= game.db.carsCostList[curCar].colorCost[ii].cost;
									game.dataSave.coin = game.COIN.Value;
									game.RxPopupClose();
									Show();
									VSound.Play("item_unlock");
								}).AddTo(game.adsDisposible);
					}
					else
					{
						game.rxPopup.init(1, game.db.coinForAds, game.COIN.Value, game.db.carsCostList[curCar].colorCost[ii].cost);
						game.rxPopup.getResult
							.Take(1)
							.Where(r => r == ShowResult.Finished)
							.Subscribe(_ =>
								{
									game.COIN.Value += game.db.coinForAds;
									game.dataSave.coin = game.COIN.Value;
									game.RxPopupClose();
								}).AddTo(game.adsDisposible);
					}
				}				
			}).AddTo(dis);
		}

		curColor.AsObservable()
			  .Subscribe(x =>
			  {
			  	// Reads colorCost[x] of the current car, so x must be within that car's color
			  	// list.
			  	curColorRGB = game.db.carsCostList[curCar].colorCost[x].color;
			  	curColorRGB2 = game.db.carsCostList[curCar].colorCost[x].colorDop;
			  })
			  .AddTo(dis);
	}

	public void Show()
	{
		DataBase db = game.db;
		DataSave data = game.dataSave;

		colorsObj.SetActive(!data.cars[curCar].isLock);

		nextBtn.gameObject.SetActive(!data.cars[curCar].isLock);
		itemBuyCar.gameObject.SetActive(data.cars[curCar].isLock);

		itemBuyCar.GetText("cost").text = db.carsCostList[curCar].cost.ToString();

		// A locked car returns early and skips the color outlines, level choice and repaint.
		if(data.cars[curCar].isLock) return;

		// Outlines use colorSprites[2] for the selected unlocked color, [0] for a locked ad-only
		// color (cost < 0) and [1] for a locked paid color. colorLock and colorCost need at least
		// itemColors.Count entries.
		for(int i = 0; i < itemColors.Count; i++)
		{
			if(!data.cars[curCar].colorLock[i])
			{
				if(curColor.Value == i)
				{
					itemColors[i].GetImage("contur").sprite = colorSprites[2];
					itemColors[i].GetRect("contur").gameObject.SetActive(true);
				}
				else
				{
					itemColors[i].GetRect("contur").gameObject.SetActive(false);
				}
			}
			else
			{
				itemColors[i].GetRect("contur").gameObject.SetActive(true);
				itemColors[i].GetImage("contur").sprite = db.carsCostList[curCar].colorCost[i].cost < 0 ? colorSprites[0] : colorSprites[1];
			}
		}

		game.choose = curLevel;
		game.showChoose();

		// Repaints the car with its saved color, not curColor, which may not have been synced yet.
		carColorList[curCar].SetColor(game.db.carsCostList[curCar].colorCost[data.cars[curCar].color].color);
		carColorList[curCar].SetColorDop(game.db.carsCostList[curCar].colorCost[data.cars[curCar].color].colorDop);
	}

	public void ShowLevel(bool isShow)
	{
		foreach(GameObject g in showLevelObjList)
		{
			g.SetActive(isShow);
		}
		foreach(GameObject g in hideLevelObjList)
		{
			g.SetActive(!isShow);
		}
	}

	public void LoadScene(string nameScene, Image loadImage)
	{
		Game.isLoadScene = true;
		// ObserveEveryValueChanged polls the operation each frame. The progress binding is tied to
		// this component, and the isDone watcher ends after its single Take(1).
		asyncLoadScene = SceneManager.LoadSceneAsync(nameScene);
		asyncLoadScene.ObserveEveryValueChanged(x => x.progress).Subscribe(x => {loadImage.fillAmount = x;}).AddTo(this);
		asyncLoadScene.ObserveEveryValueChanged(x => x.isDone).Where(b => b).Take(1).Subscribe(_ => 
		{
			AdmobController.Instance.SceneLoading();
			asyncLoadScene.allowSceneActivation = true;
			Game.isLoadScene = false;
		});
	}

	void OnDisable()
	{ 
		// Subscriptions are disposed before saving, so no handler changes dataSave during or after
		// the save.
		dis.Clear();
		game.SaveProgress(game.dataSave);
		VSound.DestroyAllSounds();
	}
}
