/*
 * Mirrors the parent NavMeshAgent's motion into an Animator. Each Update treats a speed of 0.6 or
 * more as moving and turns the parent's yaw, or a forced angle, into a Direction. When idle and
 * not forced, it snaps the parent to 180 degrees yaw and faces Down. Animator parameters are sent
 * only when they change.
 */
using UnityEngine;

public class UnitAnimator : MonoBehaviour
{
    private UnityEngine.AI.NavMeshAgent agent;

    private bool moving;

    private Direction dir;

    private Animator animator;

    bool forceAngle = false;
    float forcedAngle = 0;

    void Awake()
    {
        agent = GetComponentInParent<UnityEngine.AI.NavMeshAgent>();

        animator = GetComponent<Animator>();

        // moving and dir already default to false and Down, so this call sends nothing to the
        // animator.
        SetMoving(false, Direction.Down);
    }

    void Update()
    {
        var move = agent.velocity.magnitude >= 0.6f;

        Direction direction;

        if (move || forceAngle)
        {
            direction = Utils.AngleToDirection(forceAngle ? forcedAngle : transform.parent.transform.eulerAngles.y);
        }else
        {
            transform.parent.rotation = Quaternion.Euler(0, 180, 0);
            direction = Direction.Down;
        }

        SetMoving(move, direction);
    }

    public void ForceAngle(float angle)
    {
        forceAngle = true;
        forcedAngle = angle;
    }

    public void StopForceAngle()
    {
        forceAngle = false;
    }

    void SetMoving(bool moving, Direction dir)
    {
        if (this.moving != moving)
        {
            this.moving = moving;
            animator.SetBool(Utils.movingAlias, moving);
        }

        if (this.dir != dir)
        {
            this.dir = dir;
            animator.SetInteger(Utils.directionAlias, (int)dir);
        }
    }
}
