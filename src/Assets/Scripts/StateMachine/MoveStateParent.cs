/*
 * Implementers supply a NavMeshAgent and destination point, and take an arrival callback.
 */
using UnityEngine;
using UnityEngine.AI;

public interface MoveStateParent{
	NavMeshAgent Agent();
	Vector3 Destination();
	void Arrived();
}
