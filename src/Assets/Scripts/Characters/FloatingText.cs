/*
 * Text mesh on a TimedObject that shows a colored label on the FloatingText sorting layer and
 * drifts up one unit per second.
 */
using UnityEngine;

public class FloatingText : TimedObject
{

    public const float velocity = 1;

    TextMesh textMesh;

    void Awake()
    {
        textMesh = GetComponent<TextMesh>();
        GetComponent<MeshRenderer>().sortingLayerName = "FloatingText";
    }

	public void SetText(string text, Color color)
    {
        textMesh.color = color;
        textMesh.text = text;
    }

    void Update()
    {
        transform.Translate(0, velocity * Time.deltaTime, 0);
    }

}
