using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sounds of a scene: each scene holds one, with its clips named as the scripts call them. A clip
/// plays on its own AudioSource, made on first use; a looped one keeps playing until Stop. Nothing
/// plays while sound is switched off in Preferences.
/// </summary>
public class VSound : MonoBehaviour
{
	public static VSound instance;

	[Header("Звуки")]
	public List<AudioClip> clips;

	void Awake()
	{
		instance = this;
	}

	public static void Click()
	{
		Play("click");
	}

	public static void Play(string name, bool loop = false)
	{
		if (!instance || !Preferences.soundEnabled.Value) return;
		AudioClip clip = instance.clips.FirstOrDefault(x => x.name == name);
		if (clip == null) return;
		GameObject obj = IxbeVel.findChildObj(instance.transform, name);
		if (obj == null)
		{
			obj = new GameObject(name);
			obj.transform.SetParent(instance.transform);
			obj.AddComponent<AudioSource>().clip = clip;
		}
		AudioSource source = obj.GetComponent<AudioSource>();
		source.loop = loop;
		source.Play();
	}

	public static void Stop(string name, bool destroy)
	{
		if (!instance) return;
		GameObject obj = IxbeVel.findChildObj(instance.transform, name);
		if (obj == null) return;
		obj.GetComponent<AudioSource>().Stop();
		if (destroy) Destroy(obj);
	}

	public static void DestroyAllSounds()
	{
		if (!instance) return;
		IxbeVel.destroyAllChild(instance.transform);
	}
}
