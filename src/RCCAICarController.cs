using UnityEngine;
using UniRx;
using System;
using UnityEngine.AI;
using System.Linq;

public class RCCAICarController : MonoBehaviour {

    public RCCCarControllerV2 carController;        //  Main RCC Player.
    private Rigidbody rigid;                    //  Rigidbody.
    /// <summary>
    /// -1 selects every layer.
    /// </summary>
    public LayerMask obstacleLayers = -1;       //  Layers to check for any raycasting.
    public int wideRayLength = 20;              //  Forward wide raycaster length.
    public int tightRayLength = 20;             //  Forward Small raycaster lenth.
    public int sideRayLength = 3;               //  Side raycaster length.

    public float maximumSpeed = 100f;           //  Maximum speed clamp.
    public bool smoothedSteer = true;           //  Smooth steering input.

    /// <summary>
    /// Selects the waypoints container whose id matches; changing the value switches the route at
    /// runtime.
    /// </summary>
    public IntReactiveProperty idWaypointerContainer;
    public RCCAIWaypointsContainer waypointsContainer;      //  Way Points container.
    public int currentWaypoint = 0;             //  Current waypoint index.

    /// <summary>
    /// Measured in the car's horizontal plane, because the waypoint's height is replaced by the
    /// car's own.
    /// </summary>
    public int nextWaypointPassRadius = 40;     //  Radius to pass targeted waypoint.

    private float newInputSteer = 0f;           //  New inputting values after raycasts.
    private bool raycasting = false;            //  Is there anything in front if AI?
    private float resetTime = 0f;               //  Reset timer.

    private float steerInput;                   //  Steering input of AI.
    public float motorInput;                    //  Gas input of AI.
    private float brakeInput;                   //  Brake input of AI.
    // AI limiter for maximum speed.
    public bool limitSpeed = false;             //  Enables speed limit.
    /// <summary>
    /// Zero outside brake zones; only read while inBrakeZone is true.
    /// </summary>
    private float maximumSpeedInBrakeZone = 0f; //  Maximum speed in brake zone.
    private bool inBrakeZone = false;           //  Is there any brake zone, such as a speed breaker or roundabout?

    // AI Lap tracker
    public int lap = 0;                         //  Completed lap.
    /// <summary>
    /// Counts every pass across laps and is never reset by this class.
    /// </summary>
    public int totalWaypointPassed = 0;         //  Total waypoint this AI passed.
    /// <summary>
    /// Set each physics step by FixedRaycasts.
    /// </summary>
    public bool ignoreWaypointNow = false;      //  Ignore next waypoint.
    private NavMeshAgent navigator;             //  Navigator mesh, creates path automatically.
    private GameObject navigatorObject;

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake() {

        //  Enabling AIController, disabling engine stall and enabling auto reverse on RCCCarController.
        if (GetComponent<RCCCarControllerV2>().AIController == false)
            GetComponent<RCCCarControllerV2>().AIController = true;
        if (GetComponent<RCCCarControllerV2>().canEngineStall == true)
            GetComponent<RCCCarControllerV2>().canEngineStall = false;
        if (GetComponent<RCCCarControllerV2>().autoReverse == false)
            GetComponent<RCCCarControllerV2>().autoReverse = true;

    }

    //  OnEnable.
    private void OnEnable() {

    }

    /// <summary>
    /// Finds the waypoints container, gets vehicle rigidbody and creates the navigator.
    /// </summary>
    void Start() {

        // Emits the current value on subscribe, so a container is picked right away and picked
        // again on every id change. AddTo disposes the subscription together with this object.
        idWaypointerContainer.Subscribe(i => {

            var containerFind = FindObjectsOfType<RCCAIWaypointsContainer>();
            waypointsContainer = containerFind.FirstOrDefault(x => x.id == i);

            if (!waypointsContainer) {
                // With no id match, falls back to the first container that has waypoints. If there
                // is none, this stays null and Navigation logs an error every physics step.
                waypointsContainer = containerFind.FirstOrDefault(x => x.waypoints.Count > 0);
            }

        }).AddTo(this);

        carController = GetComponent<RCCCarControllerV2>();
        carController.canControl = false;
        rigid = GetComponent<Rigidbody>();      //  Get main Rigidbody.

        // The agent lives on a child object so it moves with the car. It only supplies
        // desiredVelocity for steering, and Update pins it back to the front axle position each
        // frame.
        navigatorObject = new GameObject("Navigator");
        navigatorObject.transform.parent = transform;
        navigatorObject.transform.localPosition = Vector3.zero;
        navigatorObject.AddComponent<NavMeshAgent>();
        navigatorObject.GetComponent<NavMeshAgent>().radius = 1f;
        navigatorObject.GetComponent<NavMeshAgent>().speed = 1f;
        navigatorObject.GetComponent<NavMeshAgent>().height = 1f;
        // Unity treats lower values as more important, so 99 makes this agent give way to other
        // agents in avoidance.
        navigatorObject.GetComponent<NavMeshAgent>().avoidancePriority = 99;
        //  Getting Navigation Component.
        navigator = navigatorObject.GetComponent<NavMeshAgent>();
        carController.canControl = true;

    }

    //  Update.
    private void Update() {

        //  Moving navigation object to the WheelCollider positions.
        navigator.transform.localPosition = new Vector3(0, carController.FrontLeftWheelCollider.transform.localPosition.y, carController.FrontLeftWheelCollider.transform.localPosition.z);

    }

    /// <summary>
    /// Physics.
    /// </summary>
    void FixedUpdate() {

        // Navigation runs before FixedRaycasts, so it uses the avoidance values from the previous
        // physics step.
        if (!carController.canControl) {
            return;
        }

        //  Go navigate.
        Navigation();

        //  Raycasts to the front of vehicle.
        FixedRaycasts();

        //  Apply all torques.
        ApplyTorques();

        //  Reset if got stucked.
        Resetting();

    }

    /// <summary>
    /// Navigation.
    /// </summary>
    void Navigation() {

        // Only Navigation is skipped here. FixedUpdate still raycasts, applies the last inputs and
        // runs the reset timer.
        if (!waypointsContainer) {
            Debug.LogError("Waypoints Container Couldn't Found!");
            return;
        }

        if (waypointsContainer && waypointsContainer.waypoints.Count < 1) {
            Debug.LogError("Waypoints Container Doesn't Have Any Waypoints!");
            return;
        }

        //  If current waypoint is equals or bigger than total waypoints, equal current waypoint to 0.
        if (currentWaypoint >= waypointsContainer.waypoints.Count) {
            // Wrap before indexing, since switching to a container with fewer waypoints can leave
            // the index past the end of the list.
            currentWaypoint = 0;
        }

        //  Getting relative position of current waypoint.
        Vector3 relative = transform.InverseTransformPoint(new Vector3(waypointsContainer.waypoints[currentWaypoint].position.x, transform.position.y, waypointsContainer.waypoints[currentWaypoint].position.z));
        //  Calculating angle.
        float newSteer = Mathf.Clamp(transform.InverseTransformDirection(navigator.desiredVelocity).x * 1.5f, -1, 1);

        //  Set destination of navigator.
        navigator.SetDestination(waypointsContainer.waypoints[currentWaypoint].position);

        //  Is the player going back?
        if (!carController.reverseGear.Value) {

            // Strong avoidance drops path steering entirely, so the obstacle term decides alone.
            // In reverse gear both terms are negated.
            if (!ignoreWaypointNow) {

                //  Clamping steering input.
                steerInput = Mathf.Clamp(newSteer + newInputSteer, -1, 1);

            } else {

                //  Clamping steering input.
                steerInput = Mathf.Clamp(newInputSteer, -1, 1);
            }


        } else {

            //  Clamping steering input.
            steerInput = Mathf.Clamp(-newSteer - newInputSteer, -1, 1);

        }

        //  Lerping Braking input with a value.
        if (!inBrakeZone) {

            if (carController.speed.Value >= 25) {

                // Above speed 25, braking grows with steering. Full lock gives 0.25, and a steer
                // of 0.4 gives 0.1.
                brakeInput = Mathf.Lerp(0f, .25f, Mathf.Abs(steerInput));

            } else {

                brakeInput = 0f;

            }

        } else {

            // Lerp clamps its factor, so there is no brake below the target speed. With a target
            // of 30, speed 45 brakes at 0.5 and speed 60 or more brakes fully.
            brakeInput = Mathf.Lerp(0f, 1f, (carController.speed.Value - maximumSpeedInBrakeZone) / maximumSpeedInBrakeZone);

        }

        //  Speed dependent acceleration.
        if (!inBrakeZone) {

            //  Lowering acceleration when steering.
            if (carController.speed.Value >= 10) {

                if (!carController.changingGear) {

                    // Path steering cuts gas by at most half, and avoidance steering cuts it
                    // further. With newSteer 0.3 and newInputSteer 0.4 this gives 0.7 - 0.2 = 0.5.
                    motorInput = Mathf.Clamp(1 - Mathf.Abs(newSteer), .5f, 1) - Mathf.Abs(newInputSteer) / 2f;

                } else {

                    motorInput = 0f;

                }

            } else {

                if (!carController.changingGear) {

                    motorInput = 1f;

                } else {

                    motorInput = 0f;

                }

            }

        } else {

            // Gas fades as speed nears the zone target. Speed 15 against a target of 30 gives 0.5,
            // and there is no gas at or above the target.
            if (!carController.changingGear) {

                //  Lowering acceleration, while approaching to the brake zone.
                motorInput = Mathf.Lerp(1f, 0f, carController.speed.Value / maximumSpeedInBrakeZone);

            } else {

                motorInput = 0f;

            }

        }

        //  Magnitude.
        if (relative.magnitude < nextWaypointPassRadius) {

            //  Increase current waypoint.
            currentWaypoint++;
            //  Total waypoint passed.
            totalWaypointPassed++;

            //  If current waypoint is equals or bigger than total waypoints, equal current waypoint to 0.
            if (currentWaypoint >= waypointsContainer.waypoints.Count) {
                // A lap counts each wrap from the last waypoint back to the first.
                currentWaypoint = 0;
                //  Increase lap number.
                lap++;
            }

        }

    }

    /// <summary>
    /// Resetting the car if it's stucked and couldn't climb up for 4 seconds.
    /// </summary>
    void Resetting() {

        // The timer only grows while the car is slow and not moving forward. It is not cleared
        // when the car recovers below speed 25.
        if (carController.speed.Value <= 15) {

            if (transform.InverseTransformDirection(rigid.velocity).z < 1) {

                resetTime += Time.deltaTime;

            }

        }

        // Time.deltaTime inside FixedUpdate returns the fixed step, so this means 4 s of
        // accumulated stuck time.
        if (resetTime >= 4) {

            carController.reverseGear.Value = true;

        }

        // Reversing lasts from 4 s to 6 s, or ends early once speed reaches 25.
        if (resetTime >= 6 || carController.speed.Value >= 25) {

            carController.reverseGear.Value = false;
            resetTime = 0;

        }

    }

    /// <summary>
    /// Simple raycast in front of the vehicle to avoid incoming obstacles.
    /// </summary>
    void FixedRaycasts() {

        //  Raycast dir.
        Vector3 sensorDirection = transform.TransformDirection(new Vector3(0, 0f, 1));
        // Rays start at the height of the front-left wheel collider.
        Vector3 sensorOrigin = new Vector3((transform.position.x), carController.FrontLeftWheelCollider.transform.position.y, transform.position.z);

        //  Controlling flags for avoiding obstacles while AI is driving.
        bool wideRightHit = false, wideLeftHit = false, tightRightHit = false, tightLeftHit = false, sideRightHit = false, sideLeftHit = false;
        //  Controlling steering factors for avoiding obstacles while AI is driving.
        float tightRightSteer = 0, wideRightSteer = 0, tightLeftSteer = 0, wideLeftSteer = 0, sideRightSteer = 0, sideLeftSteer = 0;

        RaycastHit hit;

        //  Debug raycasts.
        Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(25, transform.up) * sensorDirection * wideRayLength, Color.white);
        Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(-25, transform.up) * sensorDirection * wideRayLength, Color.white);
        Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(7, transform.up) * sensorDirection * tightRayLength, Color.white);
        Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(-7, transform.up) * sensorDirection * tightRayLength, Color.white);
        Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(90, transform.up) * sensorDirection * sideRayLength, Color.white);
        Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(-90, transform.up) * sensorDirection * sideRayLength, Color.white);

        //  Raycast on right side.
        if (Physics.Raycast(sensorOrigin, Quaternion.AngleAxis(25, transform.up) * sensorDirection, out hit, wideRayLength, obstacleLayers)) {
            // Trigger hits count as no obstacle.
            if (!hit.collider.isTrigger) {
                // Hits on this car's own hierarchy are ignored, which leaves the factor at zero.
                if (hit.transform.root != transform) {

                    Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(25, transform.up) * sensorDirection * wideRayLength, Color.red);
                    // Closer hits steer harder. With a length of 20, a hit at 5 gives -0.375. The
                    // positive 25° ray points right, so its factor is negative, steering left.
                    wideRightSteer = Mathf.Lerp(-.5f, 0f, hit.distance / wideRayLength);
                    wideRightHit = true;

                }
            } else {

                wideRightSteer = 0;
                wideRightHit = false;

            }
        } else {

            wideRightSteer = 0;
            wideRightHit = false;

        }
        //  Raycast on left side.
        if (Physics.Raycast(sensorOrigin, Quaternion.AngleAxis(-25, transform.up) * sensorDirection, out hit, wideRayLength, obstacleLayers)) {
            if (!hit.collider.isTrigger) {
                if (hit.transform.root != transform) {

                    Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(-25, transform.up) * sensorDirection * wideRayLength, Color.red);
                    wideLeftSteer = Mathf.Lerp(.5f, 0f, hit.distance / wideRayLength);
                    wideLeftHit = true;

                }
            } else {

                wideLeftSteer = 0;
                wideLeftHit = false;

            }
        } else {

            wideLeftSteer = 0f;
            wideLeftHit = false;

        }
        //  Front Short Raycast on right side.
        if (Physics.Raycast(sensorOrigin, Quaternion.AngleAxis(7, transform.up) * sensorDirection, out hit, tightRayLength, obstacleLayers)) {
            if (!hit.collider.isTrigger) {
                if (hit.transform.root != transform) {

                    Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(7, transform.up) * sensorDirection * tightRayLength, Color.red);
                    // Tight rays weigh up to twice as much as wide ones.
                    tightRightSteer = Mathf.Lerp(-1f, 0f, hit.distance / tightRayLength);
                    tightRightHit = true;

                }
            } else {

                tightRightSteer = 0;
                tightRightHit = false;

            }
        } else {

            tightRightSteer = 0;
            tightRightHit = false;

        }
        //  Front Short Raycast on left side.
        if (Physics.Raycast(sensorOrigin, Quaternion.AngleAxis(-7, transform.up) * sensorDirection, out hit, tightRayLength, obstacleLayers)) {
            if (!hit.collider.isTrigger) {
                if (hit.transform.root != transform) {

                    Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(-7, transform.up) * sensorDirection * tightRayLength, Color.red);
                    tightLeftSteer = Mathf.Lerp(1f, 0f, hit.distance / tightRayLength);
                    tightLeftHit = true;

                }
            } else {

                tightLeftSteer = 0;
                tightLeftHit = false;

            }
        } else {

            tightLeftSteer = 0;
            tightLeftHit = false;

        }
        //  Side Raycast on right side.
        if (Physics.Raycast(sensorOrigin, Quaternion.AngleAxis(90, transform.up) * sensorDirection, out hit, sideRayLength, obstacleLayers)) {
            if (!hit.collider.isTrigger) {
                if (hit.transform.root != transform) {

                    Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(90, transform.up) * sensorDirection * sideRayLength, Color.red);
                    // Side rays use the short sideRayLength, so they only react to close
                    // neighbours. A hit at 1 of 3 gives about -0.67.
                    sideRightSteer = Mathf.Lerp(-1f, 0f, hit.distance / sideRayLength);
                    sideRightHit = true;

                }
            } else {

                sideRightSteer = 0;
                sideRightHit = false;

            }
        } else {

            sideRightSteer = 0;
            sideRightHit = false;

        }
        //  Side Raycast on left side.
        if (Physics.Raycast(sensorOrigin, Quaternion.AngleAxis(-90, transform.up) * sensorDirection, out hit, sideRayLength, obstacleLayers)) {
            if (!hit.collider.isTrigger) {
                if (hit.transform.root != transform) {

                    Debug.DrawRay(sensorOrigin, Quaternion.AngleAxis(-90, transform.up) * sensorDirection * sideRayLength, Color.red);
                    sideLeftSteer = Mathf.Lerp(1f, 0f, hit.distance / sideRayLength);
                    sideLeftHit = true;

                }
            } else {

                sideLeftSteer = 0;
                sideLeftHit = false;

            }
        } else {

            sideLeftSteer = 0;
            sideLeftHit = false;

        }

        //  Detecting any obstacles.
        if (wideRightHit || wideLeftHit || tightRightHit || tightLeftHit || sideRightHit || sideLeftHit) {
            raycasting = true;
        } else {
            raycasting = false;
        }

        //  Adding avoiding values if it has front or back obstacles.
        if (raycasting) {
            // Right-side rays give negative values and left-side rays positive ones, so obstacles
            // on both sides cancel. The sum spans -2.5 to 2.5 before Navigation clamps it.
            newInputSteer = wideRightSteer + tightRightSteer + tightLeftSteer + wideLeftSteer + sideRightSteer + sideLeftSteer;
        } else {

            newInputSteer = 0;

        }

        //  Is there any obstacle?
        if (raycasting && Mathf.Abs(newInputSteer) > .5f) {
            // Above 0.5, the avoidance sum overrides waypoint steering while in forward gear.
            ignoreWaypointNow = true;
        } else {
            ignoreWaypointNow = false;
        }

    }

    /// <summary>
    /// Applies torque to wheels.
    /// </summary>
    private void ApplyTorques() {

        //  Apply the gas amount.
        if (!carController.reverseGear.Value) {

            if (!limitSpeed) {

                carController.gasInput = motorInput;

            } else {

                // The factor stays at 1 until speed reaches 90% of maximumSpeed, then falls to 0.
                // With maximumSpeed 100, speed 95 gives 0.5.
                carController.gasInput = motorInput * Mathf.Clamp01(Mathf.Lerp(10f, 0f, carController.speed.Value / maximumSpeed));

            }

        } else {

            carController.brakeInput = 0;

        }

        //  Apply the steer amount.
        if (smoothedSteer) {

            // Moves a share of the gap each step: at a 0.02 s step that is 30%, so the wheels
            // reach the target gradually.
            carController.steerInput = Mathf.Lerp(carController.steerInput, steerInput, Time.deltaTime * 15f);

        } else {

            carController.steerInput = steerInput;

        }

        //  Breaks.
        if (!carController.reverseGear.Value) {

            carController.brakeInput = brakeInput;

        } else {

            carController.brakeInput = brakeInput;

        }



    }

    void OnTriggerEnter(Collider other) {

        //  If vehicle goes to any brake zone.
        if (other.gameObject.GetComponent<RCCAIBrakeZone>()) {

            inBrakeZone = true;
            maximumSpeedInBrakeZone = other.gameObject.GetComponent<RCCAIBrakeZone>().targetSpeed;

        }

    }

    void OnTriggerExit(Collider other) {

        //  If vehicle exits from any brake zone.
        if (other.gameObject.GetComponent<RCCAIBrakeZone>()) {

            // Leaving any brake zone clears the state, even if the car is still inside another
            // one.
            inBrakeZone = false;
            maximumSpeedInBrakeZone = 0f;

        }

    }

}
