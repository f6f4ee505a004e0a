/*
 * Editor gizmo that draws the object and its children as red dots and links the children into a
 * closed outline: each child joins the previous one, and the first joins the last.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, 0.1f);
		int childCount = transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child1 = transform.GetChild(i);
			Gizmos.DrawSphere(child1.position, 0.1f);
			Transform child2 = transform.GetChild(i > 0 ? i - 1 : childCount - 1);
			Gizmos.DrawLine(child1.position, child2.position);
		}
	}
}
