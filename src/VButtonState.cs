/*
 * Shows the sprite at index state in sprites and updates it whenever state changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UniRx;

public class VButtonState : MonoBehaviour
{
	public IntReactiveProperty state;
    public List<Sprite> sprites;

	Image image;

	void OnEnable()
	{
        image = GetComponent<Image>();

		// Subscribing emits the current value at once; TakeUntilDisable ends the subscription on
		// disable so re-enabling does not stack handlers.
		state.TakeUntilDisable(this)
		     .Subscribe(x =>
			{
				image.sprite = sprites[x];
			});
	}
}
