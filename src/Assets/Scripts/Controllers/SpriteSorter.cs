/*
 * Sets the SpriteRenderer's sorting order once in Awake from world z, so farther objects get a
 * lower order. Example: z = 2.345 gives 234.5, floored to 234, and an order of −234.
 */
using UnityEngine;

public class SpriteSorter : MonoBehaviour
{
    public bool sortingOrderOnly;

    protected SpriteRenderer sr;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        // single pose characters have no sprite renderer
        if (sr != null)
            sr.sortingOrder = GetLayerOrder(transform);
    }

    public static int GetLayerOrder(Transform transform)
    {
        return -Mathf.FloorToInt(transform.position.z * 100f);
    }
}
