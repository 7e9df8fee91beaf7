/*
 * Confirmation popup for coin and ad offers. init pauses the game, picks a message by popup type
 * in Russian or English, and shows the panel. The OK button then does one of two things: for coin
 * purchases it raises isPressedOkBtn, and for ad offers it plays a rewarded ad and pushes its
 * ShowResult through getResult. Callers react through those two outlets, and hiding the panel
 * restores time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UniRx;
using UniRx.Triggers;
using System;

public class RxPopup : MonoBehaviour
{
	public Text messageText;
	public BoolReactiveProperty isPressedOkBtn;
	[HideInInspector]
	public int typePopup = 0;
	public ISubject<ShowResult> getResult = new Subject<ShowResult>();

	public CompositeDisposable disPopup;
	public void init (int num = 3, int rewardCount = 0, int coinCount = 0, int cost = 0)
	{
        // Scaled time stops while the popup is open; OnDisable sets it back to 1 when the panel is
        // hidden.
        Time.timeScale = 0;

        // Subscriptions that callers placed in disPopup for an earlier showing are disposed here,
        // so handlers from a previous offer do not fire for this one.
        if (disPopup == null)
		{
			disPopup = new CompositeDisposable();
		}
		else
		{
			disPopup.Clear();
		}

        gameObject.SetActive (true);
		// Reset to false so that the later true is a change and notifies subscribers; a
		// ReactiveProperty stays silent when set to its current value.
		isPressedOkBtn.Value = false;

		// Types: 0 ad for coins, 1 short of coins plus ad offer, 2 buy for coins, 3 unlock by ad,
		// 4 refuel, 5 empty tank refuel, 6 empty tank and short of coins. Any other number leaves
		// the previous text in place.
		typePopup = num;
        // Only a Russian system language gets Russian text; every other language gets English.
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            if (num == 0)
            {
                messageText.text = "Посмотреть рекламу и получить <b>" + rewardCount + "</b> монет?";
            }
            if (num == 1)
            {
                // The shortfall is cost minus coinCount, e.g. cost 300 with 120 coins shows 180.
                messageText.text = "Не хватает <b>" + (cost - coinCount) + "</b> монет.\nПосмотреть рекламу и получить <b>" + rewardCount + "</b> монет?";
            }
            if (num == 2)
            {
                messageText.text = "Купить выбранный элемент за <b>" + cost + "</b> монет?";
            }
            if (num == 3)
            {
                messageText.text = "Открыть новый элемент за просмотр рекламы?"; 
            }
            if (num == 4)
            {
                messageText.text = "Заправиться за <b>" + cost + "</b> монет?";
            }
            if (num == 5)
            {
                messageText.text = "Закончилось топливо. Заправиться за <b>" + cost + "</b> монет?";
            }
            if (num == 6)
            {
                messageText.text = "Закончилось топливо. Не хватает <b>" + (cost - coinCount) + "</b> монет.\nПосмотреть рекламу и получить <b>" + rewardCount + "</b> монет?";
            }
        }
        else
        { 
            if (num == 0)
            {
                messageText.text = "View ads and get <b>" + rewardCount + "</b> coins?";
            }
            if (num == 1)
            {
                messageText.text = "Not enough <b>" + (cost - coinCount) + "</b> coins.\nView ads and get <b>" + rewardCount + "</b> coins?";
            }
            if (num == 2)
            {
                messageText.text = "Buy the selected item for <b>" + cost + "</b> coins?";
            }
            if (num == 3)
            {
                messageText.text = "Open new element for viewing ads?";
            }
            if (num == 4)
            {
                messageText.text = "Refuel for <b>" + cost + "</b> coins?";
            }
            if (num == 5)
            {
                messageText.text = "The tank is empty. Refuel for <b>" + cost + "</b> coins?";
            }
            if (num == 6)
            {
                messageText.text = "The tank is empty. Not enough <b>" + (cost - coinCount) + "</b> coins.\nView ads and get <b>" + rewardCount + "</b> coins?";
            }
        }
    }

    void OnDisable()
    {
        Time.timeScale = 1;
    }

	public void OnClosePopupButton()
	{
		VSound.Click();
        // Deactivating triggers OnDisable, which unpauses the game; the popup reports nothing to
        // callers in this case.
        gameObject.SetActive(false);
    }

	public void OnOkPopupButton()
	{
		VSound.Click();
		// Coin offers are confirmed at once; ad offers play a rewarded ad and pass on its result.
		if (typePopup == 2 || typePopup == 4 || typePopup == 5)
		{
			// The popup stays open; callers watching isPressedOkBtn decide what happens next.
			isPressedOkBtn.Value = true;
		}
		else
		{
			// The callback fires whatever the ad outcome (finished, skipped or failed), so
			// subscribers must inspect the ShowResult.
			Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = r => getResult.OnNext(r) });
		}
	}
    
    void show_add_test()
    {
        GameObject cnvs = new GameObject();
        cnvs.AddComponent<Canvas>();
        cnvs.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

        GameObject ovrly = new GameObject();
        ovrly.transform.SetParent(cnvs.transform);
        ovrly.AddComponent<Image>();
        ovrly.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        ovrly.GetComponent<RectTransform>().anchorMax = Vector2.one;
        ovrly.transform.localPosition = Vector3.zero;
        ovrly.GetComponent<Image>().color = new Color(0, 0, 0, 0.9f);

        GameObject adsShow = new GameObject();
        adsShow.transform.SetParent(cnvs.transform);
        adsShow.AddComponent<Text>();
        adsShow.transform.localScale = Vector3.one;
        adsShow.transform.localPosition = Vector3.zero;
        adsShow.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        adsShow.GetComponent<RectTransform>().anchorMax = Vector2.one;
        adsShow.GetComponent<Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        adsShow.GetComponent<Text>().text = "ADS SHOW";
        adsShow.GetComponent<Text>().fontSize = 50;
        adsShow.GetComponent<Text>().color = Color.green;
        adsShow.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;

        Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe(_ =>
        {
            Destroy(cnvs);
        });
    }
}
