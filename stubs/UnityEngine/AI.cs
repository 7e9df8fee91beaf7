// Stand-in for the engine's navigation (UnityEngine.AI): there is no nav mesh, so an agent's
// desired velocity points straight at its last destination.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float radius, speed, height;
        public int avoidancePriority;
        Vector3? destination;
        public Vector3 desiredVelocity => destination.HasValue ? (destination.Value - transform.position).normalized * speed : Vector3.zero;
        public bool SetDestination(Vector3 target) { destination = target; return true; }
    }
}
