/*
 * Builder-style value holding either a tile (position, UV rect, layer) or a plant (position,
 * sprite name). Each setter fills its fields and returns the struct by value, so in a chain each
 * call acts on a copy. Fields a call does not set keep their earlier values, as layer and uv do
 * after SetPlant.
 */
using UnityEngine;

public struct TileParameters
{
    public Vector3 position { get; private set; }
    public Rect uv { get; private set; }
    public Layer layer { get; private set; }
    public string spriteName { get; private set; }

    public TileParameters SetTile(Vector3 position, Rect uv, Layer layer)
    {
        this.position = position;
        this.uv = uv;
        this.layer = layer;
        return this;
    }

    public TileParameters SetPlant(Vector3 position, string spriteName)
    {
        this.position = position;
        this.spriteName = spriteName;
        return this;
    }
}
