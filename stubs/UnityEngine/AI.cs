// Stand-in for Unity's engine (not Unity itself): a navmesh agent without a navmesh,
// moving straight toward its destination.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 destination;

        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        /// <summary>
        /// Always false here, unlike Unity while a path is computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }

        /// <summary>
        /// Always succeeds with no navmesh path, unlike Unity's agent.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 position)
        {
            transform.position = position;
            ResetPath();
            return true;
        }

        internal void Step(float deltaTime)
        {
            if (!hasPath) return;
            Vector3 way = destination - transform.position;
            way.y = 0;
            float distance = way.magnitude;
            if (isStopped || distance <= stoppingDistance)
            {
                velocity = Vector3.zero;
                if (!isStopped) hasPath = false;
                return;
            }
            Vector3 direction = way / distance;
            transform.position += direction * Mathf.Min(speed * deltaTime, distance);
            transform.eulerAngles = new Vector3(0, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, 0);
            velocity = direction * speed;
            if (distance - speed * deltaTime <= stoppingDistance) ResetPath();
        }
    }
}
