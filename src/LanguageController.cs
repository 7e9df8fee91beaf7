/*
 * Looks up UI strings by key in a fixed table, choosing the Russian entry when the system language
 * is Russian and the English entry otherwise. Each entry holds two strings, in that order.
 */
using UnityEngine;

public class LanguageController {

	public static Trans[] translations = new Trans[] {
		new Trans("unity_failed", new string[] {"Не удалось загрузить видео. Проверьте соединение с интернетом", 
			"Failed to load the video. Check internet connection"}),
		
		new Trans("record_failed", new string[] {"Не удалось определить голос", 
			"Unable to determine the voice"}),
		
		new Trans("video", new string[] {"Открыть новый элемент за просмотр рекламы?", 
			"Open new element for viewing ads?"}),

		new Trans("yes", new string[] {"Да", 
			"Yes"}),

		new Trans("saved", new string[] {"Сохранено", 
			"Saved"}),

		new Trans("iplay", new string[] {"Я узнал свой психологический возраст!", 
			"I found my psychological age!"}),

		new Trans("inapp", new string[] {"в приложении", 
			"in the app"}),


		new Trans("app_name", new string[] {"Сканер Возраста Фото Симулятор", 
			"Age Scanner Photo Simulator"}),


		new Trans("ios_alert_title", new string[] {"Ошибка", 
			"Error"})
	};

	/// <summary>
	/// Pairs a lookup key with its translations, indexed by language slot.
	/// </summary>
	public class Trans {

		public string code;
		public string[] val;

		public Trans(string code, string[] val) {
			this.code = code;
			this.val = val;
		}
	}

	public static string GetString(string s)
	{
		int l;

		l = 0;
		// Slot 0 is Russian and slot 1 covers every other language, so each val array needs at
		// least two items.
		if (Application.systemLanguage == SystemLanguage.Russian) l = 0; else l = 1;

		// A linear scan that returns the first matching key, so a duplicate key behind it is never
		// reached.
		for (int i = 0; i < translations.Length; i++)
		{
			if (translations[i].code == s)
			{
				return translations[i].val[l];
			}
		}

		// An unknown key comes back unchanged, for example "missing" returns "missing".
		return s;
	}
}
