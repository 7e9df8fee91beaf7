using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the bot cars on the current city's route: bot i starts at waypoint i facing the next one,
/// and its RCCAICarController drives the city's waypoints from there.
/// </summary>
public class RCCBotController : MonoBehaviour
{
	[Header("Префабы")]
	public List<RCCCarControllerV2> botPrefabs;
	[Header("Боты")]
	public List<RCCAICarController> bots;

	public void Init()
	{
		Transform path = GameMode.gameMode.city.waypointsPath;
		bots.Clear();
		for (int i = 0; i < botPrefabs.Count && path.childCount > 0; i++)
		{
			Transform point = path.GetChild(i % path.childCount);
			Transform next = path.GetChild((i + 1) % path.childCount);
			GameObject bot = IxbeVel.spawnObj(botPrefabs[i].gameObject, null, point.position, botPrefabs[i].transform.localScale);
			bot.transform.rotation = Quaternion.LookRotation(next.position - point.position);
			RCCAICarController ai = bot.GetComponent<RCCAICarController>();
			ai.currentWaypoint = (i + 1) % path.childCount;
			bots.Add(ai);
		}
	}
}
