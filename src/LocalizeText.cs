/*
 * Replaces the Text component's content with text_ru on Russian systems, with [enter] becoming a
 * newline.
 */
using UnityEngine;

public class LocalizeText : MonoBehaviour {

	public string text_ru;

	void Awake()
	{
		if (Application.systemLanguage == SystemLanguage.Russian)
		{
			GetComponent<UnityEngine.UI.Text>().text = text_ru.Replace("[enter]", "\n");
		}
	}
}
