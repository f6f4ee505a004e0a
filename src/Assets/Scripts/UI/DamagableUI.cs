/*
 * A Damagable that shows its CombatUI only while the player is within a squared ground distance of
 * 4, with z gaps weighted by 1.2. It scales incoming damage by the square of the indicator ratio,
 * then resets the indicator.
 */
using UnityEngine;

public class DamagableUI : Damagable
{
    public CombatUI combatUI;

    Transform player;
    public float playerDistSqr { get; private set; }
    const float combatUiDistSqr = 4;

    protected virtual void Start()
    {
        player = Singleton<Player>.instance.transform;
        UpdatePlayerDisp();
    }

    protected virtual void Update()
    {
        UpdatePlayerDisp();
        if (playerDistSqr <= combatUiDistSqr)
        {
            if (!combatUI.gameObject.activeInHierarchy)
                combatUI.gameObject.SetActive(true);
        } else
        {
            if (combatUI.gameObject.activeInHierarchy)
                combatUI.gameObject.SetActive(false);
        }
    }

    public override void TakeDamage(int damage, IDamager damager)
    {
        // For example, 10 damage at ratio 0.5 gives 2.5, truncated to 2. Low ratios truncate to 0,
        // which the base ignores.
        damage = (int)(damage * combatUI.ratio * combatUI.ratio); 
        base.TakeDamage(damage, damager);
        combatUI.ResetRatio();
    }

    void UpdatePlayerDisp()
    {
        Vector3 disp = player.position - transform.position;
        disp.z *= 1.2f;
        playerDistSqr = disp.x * disp.x + disp.z * disp.z;
    }
}
