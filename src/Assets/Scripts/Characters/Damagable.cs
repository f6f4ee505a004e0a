/*
 * Tracks hit points and reacts only to positive damage: it lowers health, spawns the damage number
 * and a hit effect, and once health is at or below zero it calls OnDeath, which by default asks
 * the PoolManager to destroy the object. Subclasses can change the text color and the death
 * handling.
 */
using UnityEngine;

public class Damagable : MonoBehaviour
{
    [SerializeField]
    float health = 20;

    Vector3 floatTextDisp = new Vector3(0, 0,  1.5f);
    Vector3 hitVFXDisp = new Vector3(0, 0, 1.5f);

    public bool isDead { get { return health <= 0; } }

    public virtual void TakeDamage(int damage, IDamager damager)
    {
        if (damage > 0)
        {
            health -= damage;
            Singleton<EffectsSpawner>.instance.SpawnText(transform.position + floatTextDisp, damage.ToString(), damageColor, true);

            // An attacker to the right (positive x difference) makes the hit effect face Right;
            // equal x picks Left.
            float diff = damager.GetPosition().x - transform.position.x;
            Direction direcrion = diff > 0 ? Direction.Right : Direction.Left;
            Singleton<EffectsSpawner>.instance.SpawnHit(transform.position + hitVFXDisp, direcrion, true);

            if (health <= 0)
            {
                OnDeath();
            }
        }
    }

    protected virtual void OnDeath()
    {
        Singleton<PoolManager>.instance.DestroyObject(gameObject);
    }

    protected virtual Color damageColor { get { return Color.green; } }
}
