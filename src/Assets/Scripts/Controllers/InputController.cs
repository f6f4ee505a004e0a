/*
 * Turns at most one left click per frame into a player action, unless some lock channel is held.
 * The click is checked against every 2D collider at the ray origin: a combat ring takes it at
 * once, otherwise the last collider listed becomes the clicked object, and with none the click
 * goes onto the ground plane as a move. Locks form a set, so locking one channel twice is undone
 * by a single unlock.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputController : Singleton<InputController>
{
    public ClickCursor clickCursor;
    public ObjectCursor objectCursor;

    private HashSet<LockChannel> locks;

    protected override void Awake()
    {
        base.Awake();
        locks = new HashSet<LockChannel>();
    }

    public void LockInput(LockChannel channel)
    {
        locks.Add(channel);
    }

    public void UnlockInput(LockChannel channel)
    {
        locks.Remove(channel);
    }

    private void Update()
    {
        if (locks.Count > 0 || !Input.GetMouseButtonDown(0))
            return;

        Player player = Singleton<Player>.instance;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Collider2D clicked = null;
        foreach (Collider2D collider in Physics2D.OverlapPointAll(ray.origin))
        {
            // a combat ring wins over what lies under it
            if (collider.transform.parent != null && collider.transform.parent.GetComponent<CombatUI>() != null)
            {
                player.CombatClicked(collider);
                return;
            }
            clicked = collider;
        }

        if (clicked != null)
        {
            objectCursor.Play(clicked);
            player.ColliderClicked(clicked);
            return;
        }

        float distance;
        Singleton<GameManager>.instance.groundPlane.Raycast(ray, out distance);
        Vector3 point = ray.GetPoint(distance);
        clickCursor.transform.position = point;
        clickCursor.Play();
        // The cursor shows at the point on the tilted plane, while the player is given that point
        // flattened back.
        player.TerrainClicked(PositionAligner.GetFlatPosition(point));
    }
}
