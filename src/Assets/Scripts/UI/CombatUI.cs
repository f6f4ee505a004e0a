/*
 * Animates a timing indicator whose cycle repeats every second: ratio climbs from 0 to 1 and
 * wraps. The mesh is two quads, a left half and a right half, and UpdateShader rotates each half's
 * UV rectangle about the texture centre so the visible part of the texture sweeps around.
 * DamagableUI reads ratio to scale damage and resets it on a hit.
 */
using UnityEngine;

public class CombatUI : MonoBehaviour
{
    Mesh mesh;
    /// <summary>
    /// These are static, so all CombatUI instances share them. Each Awake replaces them, and each
    /// UpdateShader rewrites dynamicArray before assigning it to its own mesh.
    /// </summary>
    static Vector2[] baseArray;
    static Vector2[] dynamicArray;
    static Vector2 disp = new Vector2(0.5f, 0.5f);
    static Matrix4x4 matrix = new Matrix4x4();

    const float speed = 1;

    [HideInInspector]
    public float ratio;

    void Awake()
    {
        mesh = new Mesh();
        float size = 0.79f;
        mesh.vertices = new Vector3[] {
            new Vector3(-size, -size, 0),
            new Vector3(-size, size, 0),
            new Vector3(0, size, 0),
            new Vector3(0, -size, 0),
            new Vector3(0, -size, 0),
            new Vector3(0, size, 0),
            new Vector3(size, size, 0),
            new Vector3(size, -size, 0)
        };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7 };

        dynamicArray = new Vector2[8];
        float inner = 0.05f;
        baseArray = new Vector2[] {
            new Vector2(0.5f, -0.5f),
            new Vector2(0.5f, 0.5f),
            new Vector2(inner, 0.5f),
            new Vector2(inner, -0.5f),
            new Vector2(inner, -0.5f),
            new Vector2(inner, 0.5f),
            new Vector2(0.5f, 0.5f),
            new Vector2(0.5f, -0.5f)
        };

        Transform child = transform.GetChild(0);
        child.GetComponent<MeshFilter>().mesh = mesh;
        MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();
        meshRenderer.sortingLayerName = "FloatingText";
        meshRenderer.sortingOrder = -1;
    }

    void OnDisable()
    {
        ResetRatio();
        UpdateShader();
    }

    void Update()
    {
        ratio += Time.deltaTime * speed;
        // Subtracting keeps the overshoot, so 1.02 becomes 0.02 instead of 0.
        if (ratio >= 1) ratio--;
        UpdateShader();
    }

    void UpdateShader()
    {
        // Below 0.5 the first half stays at 0 degrees while the second turns by ratio*360, so 0.25
        // gives 90. From 0.5 on, the second half holds at 180 and the first turns by 180 -
        // ratio*360, so 0.75 gives -90.
        float firstAngle = ratio < 0.5f ? 0 : 180 - ratio * 360;
        Quaternion rotation = Quaternion.Euler(0, 0, firstAngle);
        matrix.SetTRS(disp, rotation, Vector2.one);
        for (int i = 0; i < 4; i++)
        {
            dynamicArray[i] = matrix.MultiplyPoint(baseArray[i]);
        }

        float secondAngle = Mathf.Min(180, ratio * 360);
        rotation = Quaternion.Euler(0, 0, secondAngle);
        matrix.SetTRS(disp, rotation, Vector2.one);
        for (int i = 4; i < 8; i++)
        {
            dynamicArray[i] = matrix.MultiplyPoint(baseArray[i]);
        }

        mesh.uv = dynamicArray;
    }

    public void ResetRatio()
    {
        ratio = 0;
    }
}
