using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates a wapoint system for AI vehicles controlled by RCCAICarController.
/// </summary>

public class RCCAIWaypointsContainer : MonoBehaviour {

    /// <summary>
    /// Matched against RCCAICarController.idWaypointerContainer to select this route.
    /// </summary>
    public int id;
    public Color colorGizmos = Color.green;

    //  Waypoints of the path.
    public List<Transform> waypoints = new List<Transform>();

}
