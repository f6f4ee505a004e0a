/*
 * Spawns floating text and hit effects through the PoolManager. Each can first be projected onto
 * the plane, and each is jittered by up to 0.1 on x and y so that effects spawned at the same
 * point don't overlap exactly.
 */
using UnityEngine;

public class EffectsSpawner : Singleton<EffectsSpawner>
{
    public GameObject floatinTextPrefab;
    public GameObject hitVFX_Prefab;

    public void SpawnText(Vector3 position, string text, Color color, bool flatPosition = false)
    {
        if (flatPosition) position = PositionAligner.GetPlanePosition(position);
        GameObject obj = Singleton<PoolManager>.instance.InstantiateObject(floatinTextPrefab, position + RandomDispersion());
        obj.GetComponent<FloatingText>().SetText(text, color);
    }

    public void SpawnHit(Vector3 position, Direction direction, bool flatPosition = false)
    {
        if (flatPosition) position = PositionAligner.GetPlanePosition(position);
        GameObject obj = Singleton<PoolManager>.instance.InstantiateObject(hitVFX_Prefab, position + RandomDispersion());
        // Left flips the effect horizontally with an x scale of -1, and Right keeps it at 1.
        Vector3 scale = new Vector3(direction == Direction.Right ? 1 : -1, 1, 1);
        obj.transform.localScale = scale;
    }

    Vector3 RandomDispersion()
    {
        return new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0);
    }
}
