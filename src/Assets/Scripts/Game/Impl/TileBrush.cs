/*
 * Editor preview for one map cell: a quad that shows the chosen tile, a plant or decal sprite, or
 * a translucent square when erasing. Changing mode or spriteIndex, or giving SetTexture a
 * different cell, rebuilds the mesh and texture in UpdateVisual. tileParameters packages the brush
 * position with either the sprite name or the tile rect and layer as a TileParameters. The
 * renderer shows only while both SetActive channels are on.
 */
using UnityEngine;

public class TileBrush : MonoBehaviour
{

    [SerializeField]
    private int x;

    [SerializeField]
    private int y;

    [SerializeField]
    private Rect coordsTile;

    [SerializeField]
    private Rect coordsPlant;

    [SerializeField]
    private Rect formPlant;

    [SerializeField]
    private Texture2D texture;

    [SerializeField]
    private string spriteName;

    /// <summary>
    /// UpdatePlant calls this without a null check, so it must be assigned before Plant or Decal
    /// mode is used.
    /// </summary>
    public delegate Sprite AssetLoader(Texture2D texture, int index);
    public static AssetLoader GetSprite;

    private Texture2D _eraseTexture;

    /// <summary>
    /// Two visibility flags set separately through SetActive, whose channel must be 0 or 1; the
    /// brush counts as active only when both are true.
    /// </summary>
    [SerializeField]
    bool[] _active = new bool[2] { false, false };

    /// <summary>
    /// Built lazily as one translucent blue pixel, which the erase quad stretches over the whole
    /// cell.
    /// </summary>
    Texture2D eraseTexture
    {
        get {
            if (_eraseTexture == null)
            {
                _eraseTexture = new Texture2D(1, 1);

                _eraseTexture.SetPixel(0, 0, new Color(0, 0.5f, 1.0f, 0.4f));
                _eraseTexture.Apply();
            }
            return _eraseTexture;
        }
    }

    [SerializeField]
    private Mode _mode;
    /// <summary>
    /// Setting the current value is ignored, so UpdateVisual runs only on a real change.
    /// </summary>
    public Mode mode {
        get { return _mode; }
        set {
            if (value == _mode)
                return;
            _mode = value;
            UpdateVisual();
        }
    }

    [SerializeField]
    private int _spriteIndex = 0;

    [SerializeField]
    public Layer layer;

    public int spriteIndex
    {
        get { return _spriteIndex; }
        set {
            if (value == _spriteIndex)
                return;
            _spriteIndex = value; UpdateVisual();
        }
    }

    [SerializeField]
    private Mesh _simpleMesh;
    /// <summary>
    /// Unit quad on the XZ plane from (0,0,0) to (1,0,1), with triangles 0-1-2 and 0-2-3; erase,
    /// draw and fill all reuse it and change only its UVs and texture.
    /// </summary>
    private Mesh simpleMesh
    {
        get {
            if (_simpleMesh == null)
            {
                _simpleMesh = new Mesh();
                _simpleMesh.vertices = new[] { new Vector3(0,0,0), new Vector3(0,0,1), new Vector3(1,0,1), new Vector3(1, 0,0) };
                _simpleMesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            }
            return _simpleMesh;
        }
    }

    /// <summary>
    /// Built fresh on each read; plant and decal modes send spriteName, which UpdatePlant last
    /// stored.
    /// </summary>
    public TileParameters tileParameters
    {
        get
        {
            TileParameters r = new TileParameters();
            if (mode == Mode.Plant || mode == Mode.Decal )
            {
                r.SetPlant(transform.localPosition, spriteName);
            }
            else
            {
                r.SetTile(transform.localPosition, coordsTile, layer);
            }

            return r;
        }
    }

    public void SetTexture(int x, int y, Texture2D texture, Rect coords)
    {
        // When x and y match the stored values the method returns before storing anything, so a
        // new texture or rect is taken only together with new cell indices.
        if (this.x == x && this.y == y)
            return;
        this.x = x;
        this.y = y;
        this.coordsTile = coords;
        this.texture = texture;
        UpdateVisual();
    }

    public bool active { get { return _active[0] && _active[1]; } }

    public void SetActive(bool active, int channel)
    {
        _active[channel] = active;
        GetComponent<MeshRenderer>().enabled = this.active;
    }

    public void SetPosition(int x, int z)
    {
        transform.localPosition = new Vector3(x, 0, z);
    }

    void UpdateVisual()
    {
        switch (mode)
        {
            case Mode.Erase:
                GetComponent<MeshFilter>().mesh = simpleMesh;
                // Writing to sharedMaterial edits the material itself, so every renderer sharing
                // it shows this texture.
                GetComponent<MeshRenderer>().sharedMaterial.mainTexture = eraseTexture;
                break;
            case Mode.Draw: case Mode.Fill:
                // coordsTile.y is the top edge and height reaches down: rect (0.25, 0.75, 0.25,
                // 0.25) gives corners (0.25,0.5), (0.25,0.75), (0.5,0.75), (0.5,0.5), so the
                // tile's bottom-left maps to vertex (0,0,0).
                Vector2[] uvs = new Vector2[4];
                uvs[0] = new Vector2(coordsTile.x, coordsTile.y - coordsTile.height);
                uvs[1] = new Vector2(coordsTile.x, coordsTile.y);
                uvs[2] = new Vector2(coordsTile.x + coordsTile.width, coordsTile.y);
                uvs[3] = new Vector2(coordsTile.x + coordsTile.width, coordsTile.y - coordsTile.height);
                simpleMesh.uv = uvs;
                GetComponent<MeshFilter>().mesh = simpleMesh;
                GetComponent<MeshRenderer>().sharedMaterial.mainTexture = texture;
                break;
            case Mode.Plant:
                UpdatePlant(false);
                break;
            case Mode.Decal:
                UpdatePlant(true);
                break;
        }
    }

    void UpdatePlant(bool decal)
    {
        var inst = new Mesh();
        var sprite = GetSprite(texture, spriteIndex);
        spriteName = sprite.name;

        var rect = sprite.textureRect;

        // Normalises the pixel rect: a 32x64 rect at (64,0) on a 256x256 texture gives x
        // 0.25..0.375 and y 0..0.25.
        float minX = rect.xMin / texture.width;
        float maxX = rect.xMax / texture.width;

        float minY = rect.yMin / texture.height;
        float maxY = rect.yMax / texture.height;
        coordsPlant = Rect.MinMaxRect(minX, maxY, maxX, minY);

        Vector2[] uvs = new Vector2[] {
            new Vector2( coordsPlant.xMin, coordsPlant.yMax),
            new Vector2( coordsPlant.xMin , coordsPlant.yMin),
            new Vector2( coordsPlant.xMax, coordsPlant.yMin),
            new Vector2( coordsPlant.xMax, coordsPlant.yMax)
        };

        float width = rect.width / sprite.pixelsPerUnit;
        float height = rect.height / sprite.pixelsPerUnit;

        // Shifts the quad so the pivot sits at x 0.5, the cell's centre, and at y 0: a 32x32
        // sprite at 32 pixels per unit with pivot (16,0) spans (0,0) to (1,1).
        float xOffset = -sprite.pivot.x / sprite.pixelsPerUnit + 0.5f;
        float yOffset = -sprite.pivot.y / sprite.pixelsPerUnit;

        formPlant = Rect.MinMaxRect(xOffset, yOffset, width + xOffset, height + yOffset);

        float depth = 0.5f;

        // Decals lie flat 0.1 above the ground with the sprite height laid along z; plants stand
        // upright in the XY plane at z 0.5.
        if (decal)
        {
            
            float decal_shift = 0.1f;
            inst.vertices = new[] {
                new Vector3( formPlant.xMin, decal_shift, formPlant.yMin + depth),
                new Vector3( formPlant.xMin, decal_shift, formPlant.yMax + depth),
                new Vector3( formPlant.xMax, decal_shift, formPlant.yMax + depth),
                new Vector3( formPlant.xMax , decal_shift, formPlant.yMin + depth)
            };
        }else
        {
            inst.vertices = new[] {
            new Vector3( formPlant.xMin, formPlant.yMin, depth),
            new Vector3( formPlant.xMin, formPlant.yMax, depth),
            new Vector3( formPlant.xMax, formPlant.yMax, depth),
            new Vector3( formPlant.xMax , formPlant.yMin, depth)
        };
        }


        inst.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        inst.uv = uvs;




        GetComponent<MeshFilter>().mesh = inst;
        GetComponent<MeshRenderer>().sharedMaterial.mainTexture = texture;
    }

    void OnDrawGizmosSelected()
    {
        if (!active)
            return;

        Gizmos.color = Color.red;
        Vector3 p = transform.position + new Vector3(0.5f, 0, 0.5f);
        Gizmos.DrawWireCube(p, new Vector3(1.0f, 0.1f, 1.0f));
    }
}
