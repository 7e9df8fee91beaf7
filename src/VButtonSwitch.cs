/*
 * Binds a Button to one of the Preferences toggles chosen by type: each click flips the setting
 * and each value change redraws the button. Subscriptions live in dis, built on enable and cleared
 * on disable.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class VButtonSwitch : MonoBehaviour
{
	public enum ButtonType
	{
		sound,
		camera,
		vibro,
		light
	}
	public ButtonType type = ButtonType.sound;
    public List<Sprite> spriteList;
    Button btn;

	CompositeDisposable dis;

	void OnEnable()
	{
        dis = new CompositeDisposable();
		btn = GetComponent<Button>();
        if (type == ButtonType.sound)
        {
            rxBtn(Preferences.soundEnabled);
        }
        else if (type == ButtonType.camera)
        {
            rxBtn(Preferences.cameraEnabled);
        }
        else if (type == ButtonType.vibro)
        {
            rxBtn(Preferences.vibrationEnabled);
        }
        else if (type == ButtonType.light)
        {
            rxBtn(Preferences.lightEnabled);
        }
    }

    /// <summary>
    /// typeEnable emits its current value on subscription, so the look is correct as soon as the
    /// button is enabled; a camera or light button also redraws when the other setting is switched
    /// on.
    /// </summary>
    void rxBtn(BoolReactiveProperty typeEnable)
    {
        btn.OnClickAsObservable()
             .Subscribe(_ =>
            {
                VSound.Click();
                typeEnable.Value = !typeEnable.Value;
            }).AddTo(dis);

		typeEnable.Subscribe(b =>
		{
            // With two or more sprites, index 1 means on and 0 off; otherwise off is shown by
            // tinting the image to half brightness.
            if (spriteList.Count > 1)
            {
                btn.image.sprite = spriteList[b ? 1 : 0];
            }
            else
            {
                btn.image.color = new Color(b ? 1.0f : 0.5f, b ? 1.0f : 0.5f, b ? 1.0f : 0.5f);
            }
		}).AddTo(dis);
    }

    void OnDisable()
	{
		dis.Clear();
	}
}
