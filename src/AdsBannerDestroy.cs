/*
 * Destroys the GameObject it is attached to as soon as the component awakes.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdsBannerDestroy : MonoBehaviour
{
    public bool isDestroy = false;
	// Use this for initialization
	void Awake ()
    {
        Destroy(gameObject);
	}
}
