/*
 * Static helpers used by other components: finding a descendant by name, splitting a delimited
 * string, destroying children, shuffling a list, formatting seconds as clock text, instantiating
 * prefabs, and picking a random element. None of them keeps state between calls. The class derives
 * from MonoBehaviour so the helpers can call Instantiate and Destroy directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class IxbeVel : MonoBehaviour {



	//Поиск дочернего объекта по имени
	public static GameObject findChildObj(Transform trans, string name)
	{
		// The search includes inactive objects and the starting transform itself. It returns the
		// first match in hierarchy order, so with duplicate names only the first one is found.
		Transform res = trans.GetComponentsInChildren<Transform>(true).FirstOrDefault(x => x.name == name);
		return res ? res.gameObject : null;

	}
	//Разделители в строке сделать список 
	public static List<string> parseString(string sourceText, string separator = "|")
	{
		List<string> resRows = new List<string>();
		string str = string.Empty;
		// Empty input logs an error and returns an empty list.
		if(sourceText == string.Empty) {Debug.LogError("Источник, пустая строка"); return resRows;}
		// Spaces at the start of each piece are dropped, and the separator is compared one
		// character at a time. A trailing separator adds no empty last entry, so "a| b|" gives "a"
		// and "b", while "a||b" gives "a", an empty string and "b".
		for (int i = 0; i < sourceText.Length; i++)
		{
			
			var c =sourceText[i].ToString();
			if (c == separator)
			{
				resRows.Add(str);
				str = string.Empty;
			}
			else
			{
				if (str == string.Empty && c == " ")
				{
					continue;
				}
				str += c;
				if (i == sourceText.Length-1)
				{
					resRows.Add(str);
				}
			}
		}
		return resRows;
	}

	//Уничтожить все дочерние объекты
	public static void destroyAllChild(Transform trans, GameObject exceptObj=null)
	{
		List<GameObject> list=  new List<GameObject>();
		// Children are gathered first and destroyed in a second pass. Only direct children are
		// affected, and exceptObj is left in place.
		for (int j = 0; j < trans.childCount; j++)
		{
			if (exceptObj == null)
				list.Add(trans.GetChild(j).gameObject);
			else if( exceptObj != trans.GetChild(j).gameObject)
				list.Add(trans.GetChild(j).gameObject);
		}
		for (int j = 0; j <list.Count; j++)
		{
			Destroy(list[j]);
		}
	}

	//Перемешиваем список
	public static void mixList(IList list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			// Random.Range with int arguments excludes the upper bound, so position i swaps with a
			// random index from i to Count-1, which is a Fisher–Yates shuffle.
			var rand = Random.Range(i, list.Count);
			var v = list[i];
			list[i] = list[rand];
			list[rand] = v;
		}
	}

	//перевод секунд в минуты
	public static string timeString(float time, int kol = 1)
	{
		// kol 1 gives minutes and seconds, and kol 2 appends hundredths: 65.5 gives "01:05" and
		// "01:05:50". Any value other than 0, 1 or 2 falls back to the plain float text.
		switch (kol)
		{
			case 0:
				return time.ToString("0");
			case 1:
				return Mathf.Floor(time/60f).ToString("00") +":"+((int)time % 60).ToString("00");
			case 2:
				return Mathf.Floor(time / 60f).ToString("00") +":"+ ((int)time % 60).ToString("00")+":"+((int)(time * 100) % 100).ToString("00");
			default:
				return time.ToString() ;
			
		}
    }
    //Спавним объект с заданными позицией и масштабом
    public static GameObject spawnObj(GameObject obj, Transform parent, Vector3 pos, Vector3 scale, bool isLocal = false)
    {
        var newObj = Instantiate(obj, parent);
        // Scale is applied after parenting, so it is relative to the parent. isLocal decides
        // whether pos is read relative to the parent or in world space.
        newObj.transform.localScale = scale;
        if (isLocal)
        {
            newObj.transform.localPosition = pos;
        }
        else
        {
            newObj.transform.position = pos;
        }
        return newObj;

    }

    //Спавним объект
    public static GameObject spawnObj(GameObject obj, Transform parent = null)
    {
        // The copy is placed at the parent's origin with unit scale.
        var newObj = Instantiate(obj, parent);
        newObj.transform.localScale = Vector3.one;
        newObj.transform.localPosition = Vector3.zero;
        return newObj;
    }

    /// <summary>
    /// An empty collection gives default(T). Otherwise the index runs from 0 to Count-1, because
    /// the int overload of Random.Range excludes its maximum.
    /// </summary>
    public static T randomElement<T>(ICollection<T> list)
    {
        return list.Count < 1 ? default(T) : list.ElementAt(Random.Range(0, list.Count));
    }

   
}
