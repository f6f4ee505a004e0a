/*
 * Stores a grid map and builds its meshes. Three tile layers, plants and decals are kept in flat
 * arrays of sizeX*sizeZ cells, indexed x + sizeX*z. Editing calls change those arrays and then
 * rebuild the ground mesh (flat tile and decal quads), the plants mesh (upright sprite quads), or
 * both. Both meshes sample the one texture set on the ground and plants materials. Plant and decal
 * sizes come from the static GetSprite delegate, which must be set before any rebuild reaches a
 * plant or decal.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class TileMap : MonoBehaviour {

    [SerializeField]
    public TileBrush tileBrush;

    [SerializeField]
    private MeshFilter groundMeshFilter;

    [SerializeField]
    private MeshRenderer groundMeshRenderer;

    [SerializeField]
    private MeshFilter plantsMeshFilter;

    [SerializeField]
    private MeshRenderer plantsMeshRenderer;

    /// <summary>
    /// PlantDesc calls this with no null check, so it must be assigned before any plant or decal
    /// mesh is rebuilt.
    /// </summary>
    public delegate Sprite AssetLoader(Texture2D texture, string spriteName);

    public static AssetLoader GetSprite;

    /// <summary>
    /// The five cell arrays hold sizeX*sizeZ entries indexed x + sizeX*z, so changing these sizes
    /// directly, outside ChangeSize or RecalculateData, leaves the arrays indexed with the wrong
    /// width.
    /// </summary>
    [SerializeField]
    public int sizeX = 8;
    [SerializeField]
    public int sizeZ = 8;

    [SerializeField]
    public bool showGrid = true;

    /// <summary>
    /// When true, the grid gizmo draws at all times; otherwise it draws only while the object is
    /// selected. When showGrid is false, the grid is hidden in both cases.
    /// </summary>
    [SerializeField]
    public bool showGridAlways = true;

    [Serializable]
    public class TileDesc
    {
        /// <summary>
        /// Atlas rect read with y as the top edge and height extending down, since
        /// RegenerateGroundMesh passes uv.y - uv.height as the lower V; a null entry and one with
        /// exist false both count as empty.
        /// </summary>
        [SerializeField]
        public Rect uv;

        [SerializeField]
        public bool exist = false;
    }

    [Serializable]
    public class PlantDesc
    {
        [SerializeField]
        public bool exist = false;

        [SerializeField]
        public string spriteName;

        /// <summary>
        /// Uses the same formula as TileBrush.UpdatePlant: the sprite size in world units, offset
        /// so the pivot sits at x 0.5 and y 0 of the cell.
        /// </summary>
        public Rect GetForm(Texture2D texture)
        {
            var sprite = GetSprite(texture, spriteName);

            var rect = sprite.textureRect;

            float width = rect.width / sprite.pixelsPerUnit;
            float height = rect.height / sprite.pixelsPerUnit;

            float xOffset = -sprite.pivot.x / sprite.pixelsPerUnit + 0.5f;
            float yOffset = -sprite.pivot.y / sprite.pixelsPerUnit;

            return Rect.MinMaxRect(xOffset, yOffset, width + xOffset, height + yOffset);
        }

        public Rect GetCoords(Texture2D texture)
        {
            var sprite = GetSprite(texture, spriteName);

            var rect = sprite.textureRect;

            // Normalises the sprite's pixel rect to 0..1; MinMaxRect receives maxY as its min-y
            // argument and minY as its max-y argument.
            float minX = rect.xMin / texture.width;
            float maxX = rect.xMax / texture.width;

            float minY = rect.yMin / texture.height;
            float maxY = rect.yMax / texture.height;
            return Rect.MinMaxRect(minX, maxY, maxX, minY);
        }
    }

    [SerializeField]
    public PlantDesc[] plants;

    [SerializeField]
    public PlantDesc[] decals;

    /// <summary>
    /// tiles0 to tiles2 are the Bottom, Middle and Top layers in LayerToTiles; Fill works on tiles0
    /// only.
    /// </summary>
    [SerializeField]
    public TileDesc[] tiles0;

    [SerializeField]
    public TileDesc[] tiles1;

    [SerializeField]
    public TileDesc[] tiles2;


    /// <summary>
    /// Reads from the ground material. Writing sets both the ground and plants materials so that
    /// tiles and sprites sample one atlas, and is skipped if either material is missing.
    /// </summary>
    public Texture2D texture
    {
        get {
            if (groundMeshRenderer.sharedMaterial == null)
                return null;
            if (groundMeshRenderer.sharedMaterial.mainTexture == null)
                return null;
            return groundMeshRenderer.sharedMaterial.mainTexture as Texture2D;
        }
        set
        {
            if (groundMeshRenderer.sharedMaterial == null || plantsMeshRenderer.sharedMaterial == null)
                return;
            groundMeshRenderer.sharedMaterial.mainTexture = value;
            plantsMeshRenderer.sharedMaterial.mainTexture = value;
        }
    }

    void OnDrawGizmosSelected()
    {
        if (!showGrid)
            return;
        if (showGridAlways)
            return;
        DrawGizmos();
    }

    /// <summary>
    /// Exactly one of the two gizmo callbacks draws, chosen by showGridAlways.
    /// </summary>
    void OnDrawGizmos()
    {
        if (!showGrid)
            return;
        if (!showGridAlways)
            return;
        DrawGizmos();
    }

    /// <summary>
    /// Draws sizeX+1 lines along z and sizeZ+1 lines along x, then a sphere at the centre x and
    /// staggered Depth of each cell holding a plant or decal; plants and decals must be allocated.
    /// </summary>
    void DrawGizmos()
    {
        Gizmos.color = Color.white;
        for (float i = 0; i <= sizeX; i++)
        {
            var p = transform.position + new Vector3(i, 0, 0);
            var p2 = transform.position + new Vector3(i, 0, sizeZ);
            Gizmos.DrawLine(p, p2);
        }

        for (float i = 0; i <= sizeZ; i++)
        {
            var p = transform.position + new Vector3(0, 0, i);
            var p2 = transform.position + new Vector3(sizeX, 0, i);
            Gizmos.DrawLine(p, p2);
        }

        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeZ; y++)
            {
                int index = x + sizeX * y;
                var plant = plants[index];
                var decal = decals[index];
                if (!(plant != null && plant.exist) && !(decal != null && decal.exist))
                    continue;

                var p = new Vector3(x + 0.5f, 0, y + Depth(x, y)) + transform.position;

                Gizmos.DrawSphere(p, 0.2f);
            }
        }
    }

    /// <summary>
    /// Plants-layer requests are ignored here because plants and decals go through PlantTile and
    /// PlantDecal; the cell gets a new TileDesc rather than an edited one.
    /// </summary>
    public void AddTile(TileParameters parameters)
    {
        if (parameters.layer == Layer.Plants)
            return;
        var tiles = LayerToTiles(parameters.layer);

        int index = ParametersToIndex(parameters);
        tiles[index]= new TileDesc();
        tiles[index].uv = parameters.uv;
        tiles[index].exist = true;
        RegenerateGroundMesh();
    }

    public void ClearTile(TileParameters parameters)
    {
        int index = ParametersToIndex(parameters);
        // On the Plants layer both the plant and the decal of the cell are removed, and both
        // meshes are rebuilt because decals live in the ground mesh.
        if (parameters.layer == Layer.Plants)
        {
            plants[index] = null;
            decals[index] = null;
            RegenerateGroundMesh();
            RegeneratePlantsMesh();
        }
        else {
            var tiles = LayerToTiles(parameters.layer);
            tiles[index] = null;
            RegenerateGroundMesh();
        }
    }

    /// <summary>
    /// Decals are flat and built into the ground mesh, so only that mesh is rebuilt.
    /// </summary>
    public void PlantDecal(TileParameters parameters)
    {
        int index = ParametersToIndex(parameters);
        decals[index]= new PlantDesc();
        decals[index].spriteName = parameters.spriteName;
        decals[index].exist = true;
        RegenerateGroundMesh();
    }

    public void PlantTile(TileParameters parameters)
    {
        int index = ParametersToIndex(parameters);
        plants[index]= new PlantDesc();
        plants[index].spriteName = parameters.spriteName;
        plants[index].exist = true;
        RegeneratePlantsMesh();
    }

    /// <summary>
    /// Flood fills tiles0 from the rounded position, whatever layer is given, replacing the
    /// 4-connected region that shares the start cell's old rect, or the empty region if the start
    /// cell has no tile. For a row [A, A, B] filled from cell 0 with C: cell 0 becomes C, cell 1
    /// matches A and is pushed, then becomes C, and the result is [C, C, B].
    /// </summary>
    public void Fill(TileParameters parameters)
    {
        int x = Mathf.RoundToInt(parameters.position.x);
        int z = Mathf.RoundToInt(parameters.position.z);
        int index = x + sizeX * z;
        Rect emptyRect = new Rect();
        Rect oldRect = (tiles0[index] == null || !tiles0[index].exist) ? emptyRect : tiles0[index].uv;

        // Without this return, filled cells would still match oldRect and be pushed again without
        // end.
        if (oldRect.Equals(parameters.uv))
            return;

        // Caps the loop at about 10000 popped cells; when the cap runs out the method logs and
        // returns without rebuilding the mesh, leaving tiles0 partly filled.
        int emergency = 10000;

        List<Vector2> vectors = new List<Vector2>();
        vectors.Add(new Vector2(parameters.position.x, parameters.position.z));

        Vector2[] neibs = new Vector2[] { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) };

        while (vectors.Count > 0)
        {
            // Popping from the end makes the list a stack, so the fill proceeds depth first; a
            // cell may be pushed more than once before it is popped, which only rewrites the same
            // data.
            var vec = vectors[vectors.Count - 1];
            vectors.RemoveAt(vectors.Count - 1);
            x = Mathf.RoundToInt(vec.x);
            z = Mathf.RoundToInt(vec.y);
            index = x + sizeX * z;
            tiles0[index] = new TileDesc();
            tiles0[index].uv = parameters.uv;
            tiles0[index].exist = true;
            foreach (var neib in neibs)
            {
                int neibX = x + Mathf.RoundToInt(neib.x);
                int neibZ = z + Mathf.RoundToInt(neib.y);
                if (neibX < 0 || neibZ < 0 || neibX >= sizeX || neibZ >= sizeZ)
                    continue;
                index = neibX + sizeX * neibZ;
                // Empty neighbours join only when the start cell was empty, and filled neighbours
                // only when their rect equals the old one.
                if (tiles0[index] == null || !tiles0[index].exist)
                {
                    if (!oldRect.Equals(emptyRect))
                        continue;
                }
                else if (!tiles0[index].uv.Equals(oldRect))
                    continue;
                vectors.Add(new Vector2(neibX, neibZ));
            }

            if (emergency-- <= 0)
            {
                Debug.LogError("emergency fill counter");
                return;
            }
                
        }

        RegenerateGroundMesh();
    }

    /// <summary>
    /// Rounds the position to a cell: (2.4, 0, 3.6) with sizeX 8 gives x 2, z 4 and index 34. The
    /// position must lie inside the grid, since an x of sizeX or more lands in the next row.
    /// </summary>
    int ParametersToIndex(TileParameters parameters)
    {
        int x = Mathf.RoundToInt(parameters.position.x);
        int z = Mathf.RoundToInt(parameters.position.z);
        return x + sizeX * z;
    }

    /// <summary>
    /// Rebuilds the ground mesh from scratch: a one-unit flat quad for each existing tile in
    /// tiles0, tiles1 and tiles2 in that order, then a flat quad for each decal. All quads are
    /// appended to the same three lists, which become one mesh.
    /// </summary>
    void RegenerateGroundMesh()
    {
        var arr = new List<Vector3>();
        var ind = new List<int>();
        var uvs = new List<Vector2>();

        var allTiles = new TileDesc[][] { tiles0, tiles1, tiles2};

        var generator = new MeshUtils.SquareGenerator();

        foreach (var tiles in allTiles)
        {
            // Tile layers may be null and are skipped; decals, read below, must be allocated.
            if (tiles == null)
                continue;

            for (int x = 0; x < sizeX; x++)
            {
                for (int z = 0; z < sizeZ; z++)
                {
                    int index = x + sizeX * z;
                    var tile = tiles[index];
                    if (tile == null || !tile.exist)
                        continue;

                    var v0 = new Vector3(x, 0, z);
                    generator.Clear();
                    generator.SetVec(v0);
                    generator.SetVec(new Vector3(v0.x, v0.y, v0.z + 1));
                    generator.SetVec(new Vector3(v0.x + 1, v0.y, v0.z + 1));
                    generator.SetVec(new Vector3(v0.x + 1, v0.y, v0.z));
                    // For uv (0.25, 0.75, 0.25, 0.25) this passes U 0.25 and 0.5 and V 0.75 and
                    // 0.5, the top edge then the bottom edge.
                    generator.SetUVs(tile.uv.xMin, tile.uv.xMax, tile.uv.yMin, tile.uv.y - tile.uv.height);

                    generator.SetLists(arr, ind, uvs).Generate();
                }
            }
        }


        for (int x = 0; x < sizeX; x++)
        {
            for (int z = 0; z < sizeZ; z++)
            {
                int index = x + sizeX * z;
                var plant = decals[index];
                if (plant == null || !plant.exist)
                    continue;

                // Decals lie at y 0 and lay the form's vertical span along z, starting from the
                // cell's staggered depth.
                var v0 = new Vector3(x, 0, z + Depth(x, z));

                var form = plant.GetForm(texture);

                float minX = v0.x + form.xMin;
                float maxX = v0.x + form.xMax;

                float minY = v0.z + form.yMin;
                float maxY = v0.z + form.yMax;

                var coords = plant.GetCoords(texture);

                generator.Clear();
                generator.SetVec(new Vector3(minX, 0, minY));
                generator.SetVec(new Vector3(minX, 0, maxY));
                generator.SetVec(new Vector3(maxX, 0, maxY));
                generator.SetVec(new Vector3(maxX, 0, minY));
                generator.SetUVs(coords.xMin, coords.xMax, coords.yMin, coords.y + coords.height);

                generator.SetLists(arr, ind, uvs).Generate();
            }
        }

        groundMeshFilter.sharedMesh = new Mesh();
        groundMeshFilter.sharedMesh.vertices = arr.ToArray();
        groundMeshFilter.sharedMesh.uv = uvs.ToArray();
        groundMeshFilter.sharedMesh.triangles = ind.ToArray();
    }

    void RegeneratePlantsMesh()
    {

        var arr = new List<Vector3>();
        var ind = new List<int>();
        var uvs = new List<Vector2>();

        var generator = new MeshUtils.SquareGenerator();

        // Rows run from the highest z down to 0, so quads of rows with larger z are appended
        // before those with smaller z.
        for (int z = sizeZ - 1; z >= 0; z--)
        {
            for (int x = 0; x < sizeX; x++)
            {
                int index = x + sizeX * z;
                var plant = plants[index];
                if (plant == null || !plant.exist)
                    continue;

                // Plants stand upright: x and y come from the sprite form, and the quad sits at z
                // plus the cell's Depth.
                var v0 = new Vector3(x, 0, z + Depth(x, z));

                var coords = plant.GetCoords(texture);
                var form = plant.GetForm(texture);

                float minX = v0.x + form.xMin;
                float maxX = v0.x + form.xMax;

                float minY = v0.y + form.yMin;
                float maxY = v0.y + form.yMax;

                generator.Clear();
                generator.SetVec(new Vector3(minX, minY, v0.z));
                generator.SetVec(new Vector3(minX, maxY, v0.z));
                generator.SetVec(new Vector3(maxX, maxY, v0.z));
                generator.SetVec(new Vector3(maxX, minY, v0.z));
                generator.SetUVs(coords.xMin, coords.xMax, coords.yMin, coords.y + coords.height);

                generator.SetLists(arr, ind, uvs).Generate();
            }
        }

        plantsMeshFilter.sharedMesh = new Mesh();
        plantsMeshFilter.sharedMesh.vertices = arr.ToArray();
        plantsMeshFilter.sharedMesh.uv = uvs.ToArray();
        plantsMeshFilter.sharedMesh.triangles = ind.ToArray();

    }

    /// <summary>
    /// Staggers sprite depth by cell: (x + z) % 3 gives 0, 1 or 2, so the offset is 0.4, 0.5 or
    /// 0.6; cell (2, 3) gets 0.6, and neighbours along a row or column never share a value.
    /// </summary>
    float Depth(int x, int z)
    {
        return (x + z) % 3 * 0.1f + 0.4f;
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It needs child objects
    /// named Ground and Plants, each with a MeshFilter and a MeshRenderer. It wipes all map data
    /// through Clear and adds a new TileBrush child with its own Sprites/Default material each
    /// time.
    /// </summary>
    void Reset()
    {
        groundMeshFilter = transform.FindChild("Ground").GetComponent<MeshFilter>();
        groundMeshRenderer = transform.FindChild("Ground").GetComponent<MeshRenderer>();
        plantsMeshFilter = transform.FindChild("Plants").GetComponent<MeshFilter>();
        plantsMeshRenderer = transform.FindChild("Plants").GetComponent<MeshRenderer>();
        Clear();
        var go = new GameObject("TileBrush");
        tileBrush = go.AddComponent<TileBrush>();
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));

        go.transform.SetParent(transform);
    }

    /// <summary>
    /// Allocates empty arrays at the current size, discarding every cell, then rebuilds both meshes
    /// from them.
    /// </summary>
    public void RecalculateData()
    {
        tiles0 = new TileDesc[sizeX* sizeZ];
        tiles1 = new TileDesc[sizeX * sizeZ];
        tiles2 = new TileDesc[sizeX * sizeZ];
        plants = new PlantDesc[sizeX * sizeZ];
        decals = new PlantDesc[sizeX * sizeZ];
        RegenerateGroundMesh();
        RegeneratePlantsMesh();
    }

    public void Regenerate()
    {
        RegenerateGroundMesh();
        RegeneratePlantsMesh();
    }

    public void Clear()
    {
        groundMeshFilter.sharedMesh = new Mesh();
        plantsMeshFilter.sharedMesh = new Mesh();
        tiles0 = null;
        tiles1 = null;
        tiles2 = null;
        plants = null;
        decals = null;
        RecalculateData();
    }

    /// <summary>
    /// Copies references, so both indices point at the same descriptor objects until the source is
    /// overwritten.
    /// </summary>
    void MoveIndex(int fromIndex, int toIndex)
    {
        tiles0[toIndex] = tiles0[fromIndex];
        tiles1[toIndex] = tiles1[fromIndex];
        tiles2[toIndex] = tiles2[fromIndex];
        decals[toIndex] = decals[fromIndex];
        plants[toIndex] = plants[fromIndex];
    }

    void NullIndex(int index)
    {
        tiles0[index] = null;
        tiles1[index] = null;
        tiles2[index] = null;
        decals[index] = null;
        plants[index] = null;
    }

    /// <summary>
    /// Shifts all five layers by one cell along x, z or both; only 1 and -1 act on an axis, and any
    /// other value leaves that axis alone. Each loop walks against the shift so a cell is read
    /// before it is overwritten: with sizeX 3, row [A, B, C] and moveX 1 becomes [empty, A, B], and
    /// C is dropped.
    /// </summary>
    public void MoveMap(int moveX, int moveZ)
    {
        if (moveX == 1)
        {
            for (int x = sizeX - 1; x >= 0; x--)
            {
                for (int z = 0; z < sizeZ; z++)
                {
                    int index = x + sizeX * z;
                    int newIndex = (x - 1) + sizeX * z;
                    if (x > 0)
                    {
                        MoveIndex(newIndex, index);
                    }
                    else
                    {
                        NullIndex(index);
                    }
                }
            }
        }

        if (moveX == -1)
        {
            for (int x = 0; x < sizeX; x++)
            {
                for (int z = 0; z < sizeZ; z++)
                {
                    int index = x + sizeX * z;
                    int newIndex = (x+1) + sizeX * z;
                    if (x < sizeX - 1)
                    {
                        MoveIndex(newIndex, index);
                    }
                    else
                    {
                        NullIndex(index);
                    }
                }
            }
        }


        if (moveZ == 1)
        {
            for (int x = 0; x < sizeX; x++)
            {
                for (int z = sizeZ - 1; z >= 0; z--)
                {
                    int index = x + sizeX * z;
                    int newIndex = x + sizeX * (z - 1);
                    if (z > 0)
                    {
                        MoveIndex(newIndex, index);
                    }
                    else
                    {
                        NullIndex(index);
                    }
                }
            }
        }

        if (moveZ == -1)
        {
            for (int x = 0; x < sizeX; x++)
            {
                for (int z = 0; z < sizeZ; z++)
                {
                    int index = x + sizeX * z;
                    int newIndex = x + sizeX * (z + 1);
                    if (z < sizeZ - 1)
                    {
                        MoveIndex(newIndex, index);
                    }
                    else
                    {
                        NullIndex(index);
                    }
                }
            }
        }

        RegenerateGroundMesh();
        RegeneratePlantsMesh();
    }

    /// <summary>
    /// Resizes by the given amounts, keeping the overlap of the old and new grids at the same x and
    /// z. Cells are re-indexed with the new width: growing sizeX from 4 to 6 moves cell (1, 2) from
    /// index 9 to 13. Shrinking drops cells outside the new bounds.
    /// </summary>
    public void ChangeSize(int increaseX, int increaseY)
    {
        int newSizeX = sizeX + increaseX;
        int newSizeZ = sizeZ + increaseY;

        var newTiles0 = new TileDesc[newSizeX * newSizeZ];
        var newTiles1 = new TileDesc[newSizeX * newSizeZ];
        var newTiles2 = new TileDesc[newSizeX * newSizeZ];
        var newDecals = new PlantDesc[newSizeX * newSizeZ];
        var newPlants = new PlantDesc[newSizeX * newSizeZ];

        for (int x = 0; x < Mathf.Min(sizeX, newSizeX); x++)
        {
            for (int z = 0; z < Mathf.Min(sizeZ, newSizeZ); z++)
            {
                int index = x + sizeX * z;
                int newIndex = x + newSizeX * z;

                newTiles0[newIndex] = tiles0[index];
                newTiles1[newIndex] = tiles1[index];
                newTiles2[newIndex] = tiles2[index];
                newDecals[newIndex] = decals[index];
                newPlants[newIndex] = plants[index];
            }
        }

        // The arrays are swapped only after copying, since the copy loop indexes the old arrays
        // with the old sizeX.
        sizeX = newSizeX;
        sizeZ = newSizeZ;
        groundMeshFilter.sharedMesh = new Mesh();
        plantsMeshFilter.sharedMesh = new Mesh();
        tiles0 = newTiles0;
        tiles1 = newTiles1;
        tiles2 = newTiles2;
        decals = newDecals;
        plants = newPlants;

        RegenerateGroundMesh();
        RegeneratePlantsMesh();
    }

    /// <summary>
    /// Plants, or any other layer without a tile array, throws.
    /// </summary>
    TileDesc[] LayerToTiles(Layer layer)
    {
        switch (layer)
        {
            case Layer.Bottom:
                return tiles0;
            case Layer.Middle:
                return tiles1;
            case Layer.Top:
                return tiles2;
        }

        throw new Exception("unknown layer");
    }

}
