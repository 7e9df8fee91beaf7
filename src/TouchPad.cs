/*
 * Turns pointer input on a UI Image into drag data and lets a horizontal drag spin the current
 * garage car. Pointer-down records the start point and time. Each drag event updates the total and
 * per-event offsets and rotates the car. Pointer-up publishes the final offset and duration and
 * eases the car back to its rest rotation. The three handlers share tDown, deltaDragOldV3 and
 * selectedTrans, so they rely on the down-drag-up order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


using UniRx;
using UniRx.Triggers;
using DG.Tweening;

public class TouchPad : MonoBehaviour
{
    Image image;
	public Camera camera;
	public Vector3ReactiveProperty downPointV3 = new Vector3ReactiveProperty();
	public Vector3ReactiveProperty upPointV3 = new Vector3ReactiveProperty();
	public Vector3ReactiveProperty dragPointV3 = new Vector3ReactiveProperty();
	public Vector3ReactiveProperty deltaDragV3 = new Vector3ReactiveProperty();
    public Vector3ReactiveProperty deltaDragUpdateV3 = new Vector3ReactiveProperty();
    public Vector3ReactiveProperty deltaV3 = new Vector3ReactiveProperty();
	public FloatReactiveProperty timeDrag = new FloatReactiveProperty();
    public float timeDeltaDrag = 0.0f;

    /// <summary>
    /// When true, positions are the mouse point converted to world space and then into this
    /// transform's axes; when false, raw screen pixels are used.
    /// </summary>
    public bool isScreenCord = false;

    Vector3 deltaDragOldV3;
    Transform selectedTrans;

    void Awake()
    {
        image = GetComponent<Image>();

		if (!camera)
		{
			camera = Camera.main;
		}

		float tDown = 0.0f;
		image.OnPointerDownAsObservable()
		     .Subscribe(_ =>
            {
                tDown = Time.time;
                timeDeltaDrag = 0.0f;
    			if (isScreenCord)
    			{
    				// InverseTransformVector treats the world point as a direction, so the
    				// transform's rotation and scale apply but not its position.
    				downPointV3.Value = transform.InverseTransformVector(camera.ScreenToWorldPoint(Input.mousePosition));
    			}
    			else 
    			{
    				downPointV3.Value = Input.mousePosition;
    			}
            });

		image.OnDragAsObservable()
			 .Subscribe(_ =>
			{
				if (isScreenCord)
				{
					deltaDragV3.Value = transform.InverseTransformVector(camera.ScreenToWorldPoint(Input.mousePosition)) - downPointV3.Value;
					dragPointV3.Value = transform.InverseTransformVector(camera.ScreenToWorldPoint(Input.mousePosition));
				}
				else
				{
					deltaDragV3.Value = Input.mousePosition - downPointV3.Value;
					dragPointV3.Value = Input.mousePosition;
				}

                timeDeltaDrag = Time.time - tDown;

                // A zero previous offset marks the first drag event of a gesture, which only
                // records a baseline; no rotation happens until the second event.
                if (deltaDragOldV3 != Vector3.zero)
                {
                    deltaDragUpdateV3.Value = deltaDragV3.Value - deltaDragOldV3;
                    // Horizontal movement since the last event becomes a world Y rotation, clamped
                    // to ±50 and scaled by 0.4, so at most 20 degrees per event; a 30-unit move
                    // right turns the car −12 degrees.
                    Vector3 deltaRot = new Vector3(0.0f, Mathf.Clamp(-deltaDragUpdateV3.Value.x, -50.0f, 50.0f), 0.0f);

                    float multiply = 0.4f;

                    selectedTrans = Game.instance.garage.carColorList[Garage.curCar].transform;
                    selectedTrans.Rotate(deltaRot * multiply, Space.World);
                }
                deltaDragOldV3 = deltaDragV3.Value;
			});

		image.OnPointerUpAsObservable()
		     .Subscribe(_ =>
			{
				if (isScreenCord)
				{
					deltaV3.Value = transform.InverseTransformVector(camera.ScreenToWorldPoint(Input.mousePosition)) - downPointV3.Value;
					upPointV3.Value = transform.InverseTransformVector(camera.ScreenToWorldPoint(Input.mousePosition));
				}
				else
				{
					deltaV3.Value = Input.mousePosition - downPointV3.Value;
					upPointV3.Value = Input.mousePosition;
				}
				timeDrag.Value = Time.time - tDown;

                timeDeltaDrag = 0.0f;

                // selectedTrans keeps the car from the last drag, so even a tap without dragging
                // eases that car back to zero local rotation over 0.3 s.
                if (selectedTrans)
                {
                    if (selectedTrans.localRotation.eulerAngles != Vector3.zero)
                    {
                        selectedTrans.DOLocalRotate(Vector3.zero, 0.3f);
                    }
                }

                // Clearing the baseline makes the next gesture start fresh.
                deltaDragOldV3 = Vector3.zero;
			});
    }

}
