using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// A number shown in the Text of its object; scripts find it by the object's name.
/// </summary>
public class VTextValue : MonoBehaviour
{
	public IntReactiveProperty value;

	void Awake()
	{
		value.Subscribe(x => GetComponent<Text>().text = x.ToString()).AddTo(this);
	}

	public static VTextValue FindText(string name)
	{
		return FindObjectsOfType<VTextValue>().FirstOrDefault(x => x.name == name);
	}
}
