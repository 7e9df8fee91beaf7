/*
 * Plays a sprite sequence on an Image, holding each frame for a random time between its timeMin
 * and timeMax. Each PlayAnima call shows the current frame and schedules the next call, so the
 * chain continues until dis is cleared. loopCount 0 loops forever; otherwise, after that many
 * passes, the image fades out and the GameObject deactivates.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

using UniRx;

public class VAnimator : MonoBehaviour 
{
	[System.Serializable]
	public class Frame
	{
		public Sprite sprite;
		public float timeMin;
		public float timeMax;
	}
	public int loopCount;
	[HideInInspector]
	public Image image;
	public List<Frame> frameList;
	[HideInInspector]
	public int currentFrame;
	[HideInInspector]
	public int currentLoopCount;
	CompositeDisposable dis;

	/// <summary>
	/// Reset on each enable: color goes back to opaque white after an earlier fade, and the
	/// sequence restarts from frame 0; frameList needs at least one frame.
	/// </summary>
	void OnEnable()
	{
		dis = new CompositeDisposable();
		if (image == null)
		{
			image = GetComponent<Image>();
		}
		currentFrame = 0;
		currentLoopCount = 0;
		image.color = Color.white;
		PlayAnima();
	}

	void OnDisable()
	{
		StopAnima();
	}

	public void StopAnima()
	{
		dis.Clear();
		image.DOKill();
	}

	public void PlayAnima()
	{
		image.sprite = frameList[currentFrame].sprite;

		Observable.Timer(System.TimeSpan.FromSeconds(Random.Range(frameList[currentFrame].timeMin, frameList[currentFrame].timeMax)))
		          .Subscribe(_ => 
			{
				currentFrame++;
				if (currentFrame >= frameList.Count)
				{
					currentFrame = 0;
					currentLoopCount++;
					// With 3 frames and loopCount 2, six frames play before the fade.
					if (loopCount != 0 && currentLoopCount >= loopCount)
					{
						image.DOFade(0.0f, 0.2f);
						// Deactivation waits for the 0.2 s fade to finish; it then triggers
						// OnDisable, which clears dis.
						Observable.Timer(System.TimeSpan.FromSeconds(0.2f))
						          .Subscribe(__ =>
							{
								gameObject.SetActive(false);
							}).AddTo(dis);
						return;
					}
				}
				PlayAnima();
			}).AddTo(dis);
	}
}
