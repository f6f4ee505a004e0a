/*
 * Player-controlled unit. Click handlers set a move destination, a target to pursue, or a strike,
 * and a state machine built in Awake reads these fields to choose among idle, moving, pursuing and
 * striking. The states call back through the MoveStateParent, PersueStateParent and
 * StrikeStateParent interfaces to get the agent, destination and target and to report arrival,
 * reaching the target and the hit. Those callbacks clear the field that ended the state. As a
 * Singleton, only one player may exist at a time.
 */
using UnityEngine;
using UnityEngine.AI;

public class Player : Singleton<Player>, MoveStateParent, PersueStateParent, StrikeStateParent, IDamager
{
    #region Public properties

    public Damagable damagable { get; private set; }

    #endregion

    #region Private variables

    private NavMeshAgent agent;
    private StateMachine stateMachine;
    private Vector3 moveDestination;
    /// <summary>
    /// Set by terrain clicks and cleared on arrival or by a collider click; it drives the move
    /// transition.
    /// </summary>
    private bool hasMoveDestination;
    /// <summary>
    /// True from a combat click until StrikeStateParent.Hit; while set, every transition condition
    /// except the one into the strike state is false.
    /// </summary>
    private bool striking;
    
    private PositionAligner positionAligner;
    private UnitAnimator unitAnimator;

    private StrikeState strikeState;
    private Transform target;
    private IInteractable targetInteractable;
    /// <summary>
    /// After a collider click exactly one of these is set: the damageable if the clicked object has
    /// one, otherwise the interactable.
    /// </summary>
    private DamagableUI targetDamagable;

    #endregion

    #region Overrides

    protected override void Awake()
    {
        base.Awake();

        damagable = GetComponent<Damagable>();
        positionAligner = GetComponentInChildren<PositionAligner>();
        unitAnimator = GetComponentInChildren<UnitAnimator>();
        agent = GetComponent<NavMeshAgent>();

        IdleState idleState = new IdleState();
        idleState.stateEnterEvent += IdleStateEntered;
        MovingState movingState = new MovingState(this);
        PersueState persueState = new PersueState(this, 0.5f); // attack range normalized
        strikeState = new StrikeState(this, 0.5f, 0f);
        Transition toMoveTransition = new Transition();
        toMoveTransition.condition = () => hasMoveDestination && !striking;
        toMoveTransition.toStateTransition = movingState;
        Transition toIdleTransition = new Transition();
        // Idle needs no destination, no target and no strike in progress, so it is reached only
        // after arrival, a finished pursuit, or a hit with nothing left to do.
        toIdleTransition.condition = () => !hasMoveDestination && target == null && !striking;
        toIdleTransition.toStateTransition = idleState;
        Transition toPersueTransition = new Transition();
        toPersueTransition.condition = () => target != null && !striking;
        toPersueTransition.toStateTransition = persueState;
        Transition toStrikeTransition = new Transition();
        toStrikeTransition.condition = () => striking;
        toStrikeTransition.toStateTransition = strikeState;
        // The click handlers never leave target and hasMoveDestination set together, so outside a
        // strike at most one of the pursue and move conditions holds.
        idleState.transitions = new Transition[] { toStrikeTransition, toPersueTransition, toMoveTransition };
        movingState.transitions = new Transition[] { toStrikeTransition, toPersueTransition, toIdleTransition };
        persueState.transitions = new Transition[] { toStrikeTransition, toMoveTransition, toIdleTransition };
        strikeState.transitions = new Transition[] { toPersueTransition, toMoveTransition, toIdleTransition };

        stateMachine = new StateMachine(idleState);

        // do not override if something went wrong, or in case of new game
        if (GlobalSaver.instance.playerStartOverrided)
            agent.Warp(GlobalSaver.instance.playerStartPoint);
    }

    private void Update()
    {
        stateMachine.Update();
    }

    #endregion

    private void IdleStateEntered()
    {
        // Clears the agent's path on entering idle, so the player stops once a destination or
        // target is dropped.
        agent.ResetPath();
    }

    public void ColliderClicked(Collider2D collider)
    {
        hasMoveDestination = false;
        // The clicked collider is a child of the target object, so its parent is what gets
        // pursued.
        target = collider.transform.parent;
        
        targetDamagable = target.GetComponent<DamagableUI>();
        targetInteractable = null;
        if (targetDamagable == null)
        {
            targetInteractable = target.GetComponent<IInteractable>();
            // A parent that is neither damageable nor interactable throws.
            if (targetInteractable == null)
                throw new System.Exception("undefined target type");
        }

        // see PersueStateParent.OnPlace
    }

    public void CombatClicked(Collider2D collider)
    {
        // Ignored while a strike is pending or the machine is still in the strike state.
        if (striking || stateMachine.curState == strikeState)
            return;
        positionAligner.Jump();
        // Combat colliders sit two levels below the damageable root.
        Transform root = collider.transform.parent.parent;
        // A flat 10 damage is applied at the click, before the strike state runs; the animator
        // then faces the victim until Hit releases it.
        root.gameObject.GetComponent<DamagableUI>().TakeDamage(10, this);
        striking = true;
        Vector3 dif = root.position - transform.position;
        unitAnimator.ForceAngle(Utils.VectorToAngle(dif, true));
    }

    #region MoveStateParent implementation

    void MoveStateParent.Arrived()
    {
        hasMoveDestination = false;
    }

    #endregion

    #region PersueStateParent implementation

    void PersueStateParent.OnPlace()
    {
        // Reached when the pursuit arrives at the target. A dead damageable ends the pursuit; a
        // living one keeps target, so the pursue condition stays true. An interactable is used
        // once and then released.
        if (targetDamagable != null)
        {
            // attack can start
            if (targetDamagable.isDead)
                target = null;
            // else, stop chilling - kill
        }
        else if (targetInteractable != null)
        {
            // interact can start
            targetInteractable.Interact();
            target = null;
        }
        else
        {
            target = null;
        }
    }

    #endregion

    #region StrikeStateParent implementation

    void StrikeStateParent.Hit()
    {
        // Ends the strike, which lets the other transitions fire again and releases the forced
        // facing.
        striking = false;
        unitAnimator.StopForceAngle();
    }

    #endregion

    public void TerrainClicked(Vector3 position)
    {
        // Dropping the target lets a terrain click override a pursuit.
        target = null;
        hasMoveDestination = true;
        moveDestination = position;
    }

    #region StrikeStateParent implementation

    void StrikeStateParent.Cooldown()
    { }// player has no cooldown, attacks instantly

    #endregion

    #region IDamager implementation

    Vector3 IDamager.GetPosition()
    {
        return transform.position;
    }

    #endregion

    #region PersueStateParent implementation

    Transform PersueStateParent.Target()
    {
        return target;
    }

    #endregion

    #region MoveStateParent implementation

    Vector3 MoveStateParent.Destination()
    {
        return moveDestination;
    }

    #endregion

    #region MoveStateParent implementation

    NavMeshAgent MoveStateParent.Agent()
    {
        return agent;
    }

    #endregion

    #region PersueStateParent implementation

    NavMeshAgent PersueStateParent.Agent()
    {
        return agent;
    }

    #endregion

    #region StrikeStateParent implementation

    NavMeshAgent StrikeStateParent.Agent()
    {
        return agent;
    }

    #endregion
}
