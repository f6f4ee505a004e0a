/*
 * Implementers supply a NavMeshAgent and expose parameterless Cooldown and Hit callbacks.
 */
using UnityEngine;
using UnityEngine.AI;

public interface StrikeStateParent{
	NavMeshAgent Agent();
	void Cooldown();
	void Hit();
}
