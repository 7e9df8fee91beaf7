// Stand-in for the vehicle-physics asset (RCCCarControllerV2, RCCCarCamera, RCCAIBrakeZone), with
// plain kinematics instead of wheel physics: each physics step moves the car from its gas, brake,
// handbrake, steer and gear inputs, with the speed in km/h capped at maxspeed; the fuel falls with
// the distance covered while the engine runs (AI cars run without fuel) and at 0 the engine stops.
using UniRx;
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
    const float Acceleration = 25f, Braking = 60f, Drag = 3f, SteerRate = 60f, FuelPerMetre = 0.0002f;

    public FloatReactiveProperty fuel = new FloatReactiveProperty(1f);
    public FloatReactiveProperty speed, engineRPM;
    public BoolReactiveProperty engineRunning = new BoolReactiveProperty(true);
    public BoolReactiveProperty reverseGear, headLightsOn;
    public BoolReactiveProperty arrowControl = new BoolReactiveProperty(true);
    public BoolReactiveProperty steeringWheelControl, useAccelerometerForSteer;
    public float maxspeed = 120f, maxEngineRPM = 7000f, minEngineRPM = 1000f;
    public float gasInput, brakeInput, handbrakeInput, steerInput;
    public bool AIController, canEngineStall = true, autoReverse, canControl = true, changingGear;
    public WheelCollider FrontLeftWheelCollider;
    Vector3 lastPosition;

    void Awake()
    {
        // One control mode at a time: switching one on switches the other two off.
        arrowControl.Where(b => b).Subscribe(_ => { steeringWheelControl.Value = false; useAccelerometerForSteer.Value = false; }).AddTo(this);
        steeringWheelControl.Where(b => b).Subscribe(_ => { arrowControl.Value = false; useAccelerometerForSteer.Value = false; }).AddTo(this);
        useAccelerometerForSteer.Where(b => b).Subscribe(_ => { arrowControl.Value = false; steeringWheelControl.Value = false; }).AddTo(this);
        fuel.Where(f => f <= 0).Subscribe(_ => engineRunning.Value = false).AddTo(this);
    }

    void Start() => lastPosition = transform.position;

    void FixedUpdate()
    {
        float dt = Time.deltaTime;
        // Any way the car got here counts as driven.
        if (engineRunning.Value && !AIController)
            fuel.Value = Mathf.Max(0f, fuel.Value - Vector3.Distance(transform.position, lastPosition) * FuelPerMetre);
        float gas = canControl && engineRunning.Value ? gasInput : 0f;
        float v = Mathf.Clamp(speed.Value + (gas * Acceleration - (brakeInput + handbrakeInput) * Braking - Drag) * dt, 0f, maxspeed);
        float direction = reverseGear.Value ? -1f : 1f;
        transform.Rotate(new Vector3(0, steerInput * SteerRate * Mathf.Clamp01(v / 10f) * direction * dt, 0), Space.World);
        var velocity = transform.forward * (direction * v / 3.6f);
        transform.position = transform.position + velocity * dt;
        var body = GetComponent<Rigidbody>();
        if (body) body.velocity = velocity;
        speed.Value = v;
        engineRPM.Value = engineRunning.Value ? Mathf.Lerp(minEngineRPM, maxEngineRPM, v / maxspeed) : 0f;
        lastPosition = transform.position;
    }
}

// Follows playerCar from behind while enabled.
public class RCCCarCamera : MonoBehaviour
{
    public Transform playerCar;
    public Camera cam;

    void LateUpdate()
    {
        if (!playerCar) return;
        transform.position = playerCar.position - playerCar.forward * 6f + Vector3.up * 2.5f;
        transform.rotation = Quaternion.LookRotation(playerCar.position - transform.position);
    }
}

// Marks a trigger zone in which AI cars keep to targetSpeed.
public class RCCAIBrakeZone : MonoBehaviour
{
    public float targetSpeed = 30f;
}
