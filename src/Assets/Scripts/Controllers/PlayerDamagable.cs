/*
 * Player health component that reports red as its damage color and overrides death with no action.
 */
using UnityEngine;

public class PlayerDamagable : Damagable
{
    protected override Color damageColor { get { return Color.red; } }

    protected override void OnDeath() { }
}
