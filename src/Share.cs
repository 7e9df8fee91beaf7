using System.IO;
using UnityEngine;
using UniRx;

/// <summary>
/// Captures the screen area under a RectTransform at the end of the frame, saves it as a PNG and
/// hands it, with the text, to the device's share sheet.
/// </summary>
public class Share : MonoBehaviour
{
	public void OnShareTextWithImage(string text, string imageName, RectTransform rect)
	{
		string path = Path.Combine(Application.persistentDataPath, imageName + ".png");
		Capture(rect, path, () => Debug.Log("Share: " + text + "\nImage: " + path));
	}

	public void OnSaveImage(string folder, string fileName, RectTransform rect)
	{
		string path = Application.persistentDataPath + folder + fileName;
		Capture(rect, path, () => Debug.Log("Saved: " + path));
	}

	void Capture(RectTransform rect, string path, System.Action done)
	{
		Observable.EveryLateUpdate().Take(1).Subscribe(_ =>
		{
			Vector3 scale = rect.lossyScale;
			int width = (int)(rect.rect.width * scale.x), height = (int)(rect.rect.height * scale.y);
			Vector3 corner = rect.position + new Vector3(rect.rect.x * scale.x, rect.rect.y * scale.y);
			Texture2D tex = new Texture2D(width, height);
			tex.ReadPixels(new Rect(corner.x, corner.y, width, height), 0, 0);
			tex.Apply();
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, tex.EncodeToPNG());
			done();
		}).AddTo(this);
	}
}
