/*
 * Implementers supply a target Transform and NavMeshAgent, plus a parameterless OnPlace callback.
 */
using UnityEngine;
using UnityEngine.AI;

public interface PersueStateParent{
	Transform Target();
	NavMeshAgent Agent();
	void OnPlace();
}
