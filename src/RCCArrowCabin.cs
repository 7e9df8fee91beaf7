using UnityEngine;
using UniRx;
using DG.Tweening;

/// <summary>
/// A cabin gauge needle: value 0..1 turns it from zeroAngle to fullAngle around its z axis over
/// timeAnima seconds.
/// </summary>
public class RCCArrowCabin : MonoBehaviour
{
	public FloatReactiveProperty value;
	public float timeAnima = 0.2f;
	public float zeroAngle = 120f;
	public float fullAngle = -120f;

	void Awake()
	{
		value.Subscribe(x =>
		{
			transform.DOLocalRotate(new Vector3(0, 0, Mathf.Lerp(zeroAngle, fullAngle, x)), timeAnima);
		}).AddTo(this);
	}
}
