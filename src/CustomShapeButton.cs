/*
 * Makes a UI Image accept pointer hits only where its sprite is not fully transparent. Unity's UI
 * raycaster calls IsRaycastLocationValid for each candidate hit. The method maps the pointer to a
 * pixel of the sprite's texture and reads that pixel's alpha, keeping border pixels unscaled for
 * sliced images. The texture must be readable for this to work.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class CustomShapeButton : MonoBehaviour, ICanvasRaycastFilter
{
    Image _image;
    Sprite _sprite;
    
	void Start()
	{
		_image = GetComponent<Image>();
	}
    
	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		_sprite = _image.sprite;
		// convert from screen point to widget local space
		var rt = (RectTransform)transform;
        Vector2 lp;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, sp, eventCamera, out lp);
		// The local point is relative to the pivot, so shift it to measure p from the rect's
		// bottom-left corner; with a 200-wide rect and pivot 0.5, local x -100 becomes p.x 0.
		Vector2 p = new Vector2(lp.x + rt.pivot.x * rt.rect.width, lp.y + rt.pivot.y * rt.rect.height);
        Rect spriteRect = _sprite.textureRect;
		Rect rect = rt.rect;
		int x = 0, y = 0;
		
        switch (_image.type)
        {
            case Image.Type.Sliced:
                var border = _sprite.border;

				// Sliced mapping: the left and right borders map one display pixel to one texture
				// pixel and only the middle stretches; e.g. rect width 200, sprite width 100 at x
				// 0, borders 10 and 10, p.x 105 gives 10 + 95/180*80, floored to 52.
				if (p.x < border.x)
					x = Mathf.FloorToInt(spriteRect.x + p.x);
				else if (p.x > rect.width - border.z)
					x = Mathf.FloorToInt(spriteRect.x+spriteRect.width - (rect.width - p.x));
                else
					x = Mathf.FloorToInt(spriteRect.x + border.x + (p.x - border.x) / (rect.width - border.x - border.z) * (spriteRect.width - border.x - border.z));

				if (p.y < border.y)
					y = Mathf.FloorToInt(spriteRect.y + p.y);
				else if (p.y > rect.height - border.w)
					y = Mathf.FloorToInt(spriteRect.y+spriteRect.height - (rect.height - p.y));
                else
					y = Mathf.FloorToInt(spriteRect.y + border.y + (p.y - border.y) / (rect.height - border.y - border.w) * (spriteRect.height - border.y - border.w));
                break;
            case Image.Type.Simple:
            default:
				// Simple and every other type scale the whole rect onto textureRect; rect width
				// 200, sprite width 100 at x 0 and p.x 50 give x 25.
				x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * p.x / rect.width);
				y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * p.y / rect.height);
                break;
        }
		
		try
		{
			// Any pixel with alpha above zero counts as a hit, so semi-transparent edges still
			// respond.
			var color = _sprite.texture.GetPixel(x, y);
			return color.a > 0;
		}
		catch (UnityException e)
		{
			Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'\n" + e);
			// GetPixel throws on a texture without read access; the component then removes itself,
			// after which raycasts on this Image are no longer filtered by it.
			Destroy(this);
			return false;
		}
    }
}
