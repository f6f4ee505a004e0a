/*
 * Drives an enemy that wanders between the waypoints of its RatController. Initialize has to run
 * before Start, because Start asks the controller for the first destination. Each frame, once the
 * NavMeshAgent has no pending or current path, the rat asks for another waypoint. The animator's
 * direction parameter is set only when the facing changes. On death the rat reports to the
 * controller so its living count drops.
 */
using UnityEngine;
using UnityEngine.AI;

public class Rat : DamagableUI
{
    private RatController controller;
    private int waypointIndex;// waypoint, for controller to assign new destination on reaching
    private NavMeshAgent agent;
    private Animator animator;

    private Direction prevDirection;

    #region Overrides

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        animator.SetBool(Utils.movingAlias, true);
        agent = GetComponent<NavMeshAgent>();
    }

    protected override void Start()
    {
        base.Start();
        UpdateDestination();
    }

    protected override void Update()
    {
        base.Update();

        // assign new destination on reaching
        if (!agent.pathPending && !agent.hasPath)
            UpdateDestination();

        // A Direction.None result is skipped, so the last valid facing is kept.
        Direction direction = Utils.AngleToDirection(transform.eulerAngles.y);
        if (direction != Direction.None && prevDirection != direction)
        {
            prevDirection = direction;
            animator.SetInteger(Utils.directionAlias, (int)direction);
        }
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        controller.RatDestroyed();
    }

    #endregion

    public void Initialize(RatController controller, int waypointIndex)
    {
        this.controller = controller;
        this.waypointIndex = waypointIndex;
    }

    private void UpdateDestination()
    {
        Vector3 destination;
        // The returned index is stored so the next request excludes the waypoint just reached.
        waypointIndex = controller.GetNextWaypoint(waypointIndex, out destination);
        agent.SetDestination(destination);
    }
}
