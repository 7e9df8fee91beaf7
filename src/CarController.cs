/*
 * Binds the on-screen driving buttons to a car controller's inputs and reactive flags, and drives
 * camera switching, skybox choice and cabin gauge needles. Init must be called first: it resets or
 * creates the shared disposable, finds the car tagged "Player" and the car camera if they are
 * unassigned, then SetStart links them and finds the needles, and rx wires every subscription.
 * Pointer and click events write into the car controller, and subscriptions to its reactive
 * properties push state back onto VButtonState visuals. OnEnable does nothing, so after OnDisable
 * clears the subscriptions they stay off until Init runs again.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System;
using UnityEngine.EventSystems;

public class CarController : MonoBehaviour
{
    public RCCCarControllerV2 rcc;
    public RCCCarCamera rccCamera;
    [Header("UI")]
    public Button gasBtn, leftBtn, rightBtn, directionBtn, brakeBtn, handbrakeBtn;
    public Button steeringBtn, arrowsBtn, accelerometerBtn, cameraBtn;
    public Button engineBtn, headlightBtn;
    public Image fuelImage;
    [Header("Объекты")]
    public RCCArrowCabin speedArrow;
    public RCCArrowCabin rpmArrow;
    [Header("Настройки")]
    public List<string> cameraNameObjList;
    public List<Material> skyboxMatList;
    [Header("Параметры")]
    public IntReactiveProperty cameraState;
    CompositeDisposable dis;
    void OnEnable()
    {
    }

    public void Init()
    {
        // Clearing the existing container instead of adding to it means a repeated Init disposes
        // the earlier subscriptions, so handlers are not doubled.
        if (dis != null) { dis.Clear(); } else { dis = new CompositeDisposable(); }
        if (rcc == null)
        {
            // FirstOrDefault yields null when no car carries the "Player" tag, and SetStart
            // dereferences rcc right after.
            rcc = FindObjectsOfType<RCCCarControllerV2>().FirstOrDefault(x => x.tag == "Player");
        }
        if (rccCamera == null)
        {
            rccCamera = FindObjectOfType<RCCCarCamera>();
        }
        // SetStart has to run before rx, because rx only wires the needles that SetStart has
        // found.
        SetStart();
        rx();
    }
 
    void rx()
    {
        // Направление движения
        directionBtn.OnPointerDownAsObservable().Subscribe(_ =>
        {
            // Only the flag is flipped here; the reverseGear subscription below updates the button
            // state and the reverse sound.
            rcc.reverseGear.Value = !rcc.reverseGear.Value;
            VSound.Play("car_transmission_" + (rcc.reverseGear.Value ? "r" : "d"));
        }).AddTo(dis);
        // A UniRx ReactiveProperty emits its current value on subscribe, so the button state is
        // correct straight after Init.
        rcc.reverseGear.Subscribe(b => {
            directionBtn.GetComponent<VButtonState>().state.Value = b ? 1 : 0;
            if (b) { VSound.Play("reverse", true); } else { VSound.Stop("reverse", true); }
        }).AddTo(dis);
        // Pedals and steering
        gasBtn.OnPointerDownAsObservable().Subscribe(_ => rcc.gasInput = 1).AddTo(dis);
        // Pointer-down sets full input and pointer-up sets zero, so the buttons act as held
        // pedals; releasing either steering button zeroes steering.
        gasBtn.OnPointerUpAsObservable().Subscribe(_ => rcc.gasInput = 0).AddTo(dis);
        brakeBtn.OnPointerDownAsObservable().Subscribe(_ => rcc.brakeInput = 1).AddTo(dis);
        brakeBtn.OnPointerUpAsObservable().Subscribe(_ => rcc.brakeInput = 0).AddTo(dis);
        handbrakeBtn.OnPointerDownAsObservable().Subscribe(_ => rcc.handbrakeInput = 1).AddTo(dis);
        handbrakeBtn.OnPointerUpAsObservable().Subscribe(_ => rcc.handbrakeInput = 0).AddTo(dis);
        leftBtn.OnPointerDownAsObservable().Subscribe(_ => rcc.steerInput = -1).AddTo(dis);
        leftBtn.OnPointerUpAsObservable().Subscribe(_ => rcc.steerInput = 0).AddTo(dis);
        rightBtn.OnPointerDownAsObservable().Subscribe(_ => rcc.steerInput = 1).AddTo(dis);
        rightBtn.OnPointerUpAsObservable().Subscribe(_ => rcc.steerInput = 0).AddTo(dis);
        // Arrows control
        arrowsBtn.OnClickAsObservable().Subscribe(_ => {
            // This button only ever sets the flag true; it never sets it false.
            rcc.arrowControl.Value = true;
            VSound.Click();
        }).AddTo(dis);
        rcc.arrowControl.Subscribe(b => {
            arrowsBtn.GetComponent<VButtonState>().state.Value = b ? 1 : 0;
        }).AddTo(dis);
        // Steering Wheel Control
        steeringBtn.OnClickAsObservable().Subscribe(_ => {
            rcc.steeringWheelControl.Value = true;
            VSound.Click();
        }).AddTo(dis);
        rcc.steeringWheelControl.Subscribe(b => {
            steeringBtn.GetComponent<VButtonState>().state.Value = b ? 1 : 0;
        }).AddTo(dis);
        // Accelometer control
        accelerometerBtn.OnClickAsObservable().Subscribe(_ => {
            rcc.useAccelerometerForSteer.Value = true;
            VSound.Click();
        }).AddTo(dis);
        rcc.useAccelerometerForSteer.Subscribe(b => {
            accelerometerBtn.GetComponent<VButtonState>().state.Value = b ? 1 : 0;
        }).AddTo(dis);
        // Engine
        rcc.engineRunning.Subscribe(b => {
            engineBtn.GetComponent<VButtonState>().state.Value = b ? 1 : 0;
        }).AddTo(dis);
        // Headlights
        headlightBtn.OnClickAsObservable().Subscribe(_ => {
            rcc.headLightsOn.Value = !rcc.headLightsOn.Value;
            VSound.Click();
        }).AddTo(dis);
        rcc.headLightsOn.Subscribe(b => {
            headlightBtn.GetComponent<VButtonState>().state.Value = b ? 1 : 0;
        }).AddTo(dis);
        rcc.fuel.Subscribe(x => {
            fuelImage.fillAmount = x;
            // The event fires only when fuel is exactly 0, publishing 1.5 on the shared fuel
            // subject.
            if (x == 0) { CityData.eventFuelPump.OnNext(1.5f); }
        }).AddTo(dis);
        // Camera
        cameraBtn.OnClickAsObservable().Subscribe(_ => {
            // The counter grows without a bound here; the cameraState subscription wraps it.
            cameraState.Value++;
            VSound.Click();
        }).AddTo(dis);
        cameraState.Subscribe(x=> {
            // Valid states run from 0 to the name count: 0 is the free camera, x mounts on the car
            // child named cameraNameObjList[x - 1]. With three names, clicks give 1, 2, 3, then 4
            // resets to 0, which re-enters this handler with 0.
            if (x > cameraNameObjList.Count) { cameraState.Value = 0; return; }
            cameraBtn.GetComponent<VButtonState>().state.Value = x;
            // The camera's own follow logic runs only in state 0; mounted views rely on the parent
            // transform instead.
            rccCamera.enabled = (x == 0);
            if (x > 0) {
                // Zeroing local position and rotation puts the camera exactly on the mount point.
                rccCamera.transform.SetParent(IxbeVel.findChildObj(rcc.transform, cameraNameObjList[x - 1]).transform);
                rccCamera.transform.localPosition = Vector3.zero;
                rccCamera.transform.localRotation = Quaternion.identity;
                rccCamera.cam.fieldOfView = 60;
            } else {
                rccCamera.transform.SetParent(null);
            }
            Skybox skb = rccCamera.GetComponent<Skybox>();
            // Skybox index follows the camera state when that entry exists; on Garage.curLevel 2
            // element 2 replaces it.
            if (skb && skyboxMatList.Count > x && skyboxMatList[x] != null) {
                skb.material = skyboxMatList [x];
                if (Garage.curLevel == 2) {
                    skb.material = skyboxMatList [2];
                }
            }
        }).AddTo(dis);
        // Arrow
        if (speedArrow) {
            // Needles update only in camera state 1, sampled at the needle's own animation
            // interval, with speed divided by the car's maximum.
            rcc.speed.Where (_ => cameraState.Value == 1).Sample (TimeSpan.FromSeconds (speedArrow.timeAnima)).Subscribe (x => speedArrow.value.Value = x / rcc.maxspeed).AddTo (dis);
        }
        if (rpmArrow) {
            rcc.engineRPM.Where (_ => cameraState.Value == 1).Sample (TimeSpan.FromSeconds (rpmArrow.timeAnima)).Subscribe (x => {
                // Above the idle threshold the RPM ratio is raised to 0.2, which lifts low
                // readings: a ratio of 0.5 becomes about 0.87; the result is clamped to 0..1.
                float pow = x / rcc.maxEngineRPM;
                if (pow > rcc.minEngineRPM / rcc.maxEngineRPM + 0.02f) {
                    pow = Mathf.Pow (pow, 0.2f);
                }
                rpmArrow.value.Value = Mathf.Clamp (pow, 0f, 1f);
            }).AddTo (dis);
        }
    }

    void SetStart() {
        rccCamera.playerCar = rcc.transform;
        // Получаем компонент arrowCabin
        GameObject arrowObj = IxbeVel.findChildObj(rcc.transform, "speedArrow");
        // A needle stays null when the car has no child of that name, and rx then skips it.
        speedArrow = arrowObj != null ? arrowObj.GetComponent<RCCArrowCabin>() : null;
        arrowObj = IxbeVel.findChildObj(rcc.transform, "rpmArrow");
        rpmArrow = arrowObj != null ? arrowObj.GetComponent<RCCArrowCabin>() : null;
    }

    void OnDisable()
    {
        // Clearing disposes every subscription made in rx, including the fuel and camera handlers.
        dis.Clear();
    }
}
