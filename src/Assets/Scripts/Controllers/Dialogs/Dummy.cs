/*
 * Training target: each hit taken while the Dummy quest is open shows a label and completes the
 * quest. The empty OnDeath keeps the base death handling from running.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dummy : DamagableUI
{
    public override void TakeDamage(int damage, IDamager damager)
    {
        base.TakeDamage(damage, damager);
        if (Singleton<QuestController>.instance.QuestOpened("Dummy"))
        {
            Singleton<EffectsSpawner>.instance.SpawnText(transform.position, "Тренировка завершена", Color.white, true);
            Singleton<QuestController>.instance.CompleteQuest("Dummy");
        }
    }

    protected override void OnDeath() { }
}
