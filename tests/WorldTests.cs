/*
 * Checks the level builder through WorldBuilder's commands. xUnit makes a new WorldTests for each
 * Fact, so every test starts from its own 8 by 8 map and rebinds the static sprite hooks. Do fails
 * a test on any command that answers with an error, and the asserts read the tile arrays, the
 * Ground and Plants meshes and the brush's renderer. Has checks one cell against an exact atlas
 * cell.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// What the level builder does, through TileMap and TileBrush as example/WorldBuilder calls them.
public class WorldTests
{
    readonly WorldBuilder builder = new WorldBuilder();

    TileMap map { get { return builder.map; } }

    Mesh Mesh(string layer)
    {
        // Shared mesh of the named layer child of the map.
        return map.transform.FindChild(layer).GetComponent<MeshFilter>().sharedMesh;
    }

    void Do(params string[] commands)
    {
        foreach (string command in commands)
            Assert.DoesNotContain("wrong command", builder.Command(command));
    }

    bool Has(TileMap.TileDesc[] tiles, int x, int z, int tileX, int tileY)
    {
        // Cells are indexed x + sizeX * z; an empty or non-existent tile gives false, and the UV
        // must equal CellRect exactly.
        TileMap.TileDesc tile = tiles[x + map.sizeX * z];
        return tile != null && tile.exist && tile.uv.Equals(WorldBuilder.CellRect(tileX, tileY));
    }

    [Fact]
    public void AddingAMapSetsItUp()
    {
        // A new map is 8 by 8 cells, the brush hangs under the map, and the ground mesh is empty
        // until something is drawn.
        Assert.Equal(64, map.tiles0.Length);
        Assert.Equal(64, map.plants.Length);
        Assert.Same(map.transform, map.tileBrush.transform.parent);
        Assert.Empty(Mesh("Ground").vertices);
        Assert.Same(builder.atlas, map.texture);
    }

    [Fact]
    public void DrawOnEachLayer()
    {
        // The brush keeps its tile across layer changes, so the top layer gets cell 2 1 as well.
        Do("tile 1 0", "at 2 3", "layer middle", "tile 2 1", "at 2 3", "layer top", "at 0 0");
        Assert.True(Has(map.tiles0, 2, 3, 1, 0));
        Assert.True(Has(map.tiles1, 2, 3, 2, 1));
        Assert.True(Has(map.tiles2, 0, 0, 2, 1));
        Vector3[] vertices = Mesh("Ground").vertices;
        Vector2[] uv = Mesh("Ground").uv;
        // All three layers' tiles land in the Ground mesh, six vertices each, 18 in all. The first
        // tile runs from (2, 0, 3) to (3, 0, 4), and its UV from (0.25, 0.75) to (0.5, 1), the
        // rect of cell 1 0.
        Assert.Equal(18, vertices.Length);
        Assert.Equal(new Vector3(2, 0, 3), vertices[0]);
        Assert.Equal(new Vector3(3, 0, 4), vertices[2]);
        Assert.Equal(new Vector2(0.25f, 0.75f), uv[0]);
        Assert.Equal(new Vector2(0.5f, 1), uv[2]);
    }

    [Fact]
    public void Erase()
    {
        Do("tile 1 0", "at 1 1", "at 2 2", "mode plant", "at 1 1", "mode decal", "at 1 1");
        // Erasing on the ground layer leaves the plant in the same cell; on the plants layer, one
        // erase removes both the plant and the decal of that cell.
        Do("mode erase", "at 2 2");
        Assert.Null(map.tiles0[2 + 8 * 2]);
        Assert.NotNull(map.plants[1 + 8]);
        Do("layer plants", "at 1 1");
        Assert.Null(map.plants[1 + 8]);
        Assert.Null(map.decals[1 + 8]);
        Assert.True(Has(map.tiles0, 1, 1, 1, 0));
        // One ground tile remains, six vertices, and no plant vertices.
        Assert.Equal(6, Mesh("Ground").vertices.Length);
        Assert.Empty(Mesh("Plants").vertices);
    }

    [Fact]
    public void FillTheConnectedCells()
    {
        Do("tile 1 0");
        // A wall of cell 1 0 down column 3 bounds the fill from (0, 0), which paints only columns
        // 0 to 2 and leaves column 4 empty.
        for (int z = 0; z < 8; z++) Do("at 3 " + z);
        Do("mode fill", "tile 2 1", "at 0 0");
        for (int z = 0; z < 8; z++)
        {
            Assert.True(Has(map.tiles0, 0, z, 2, 1) && Has(map.tiles0, 2, z, 2, 1));
            Assert.True(Has(map.tiles0, 3, z, 1, 0));
            Assert.Null(map.tiles0[4 + 8 * z]);
        }
        // Filling on the wall replaces the whole connected column at once.
        Do("tile 3 3", "at 3 5");
        Assert.True(Enumerable.Range(0, 8).All(z => Has(map.tiles0, 3, z, 3, 3)));
        Mesh before = Mesh("Ground");
        Do("at 3 0");
        // Filling with the tile already there leaves the Ground mesh the same object.
        Assert.Same(before, Mesh("Ground"));
    }

    [Fact]
    public void PlantsStandAndDecalsLie()
    {
        // The bush is sprite 0 and the stone sprite 2.
        Do("tile 1 0", "mode plant", "sprite 0", "at 2 2", "at 2 5", "mode decal", "sprite 2", "at 4 4");
        Vector3[] plants = Mesh("Plants").vertices;
        Assert.Equal(12, plants.Length);
        // Two standing bushes make 12 vertices, the one at z 5 first. Each stands in the middle of
        // its cell, one unit wide and two high, with UV up to 0.5 since the bush is two atlas
        // cells out of four tall.
        Assert.Equal(new Vector3(2, 0, 5.5f).ToString(), plants[0].ToString()); // back to front
        Assert.Equal(new Vector3(2, 0, 2.5f).ToString(), plants[6].ToString());
        Assert.Equal(new Vector3(3, 2, 2.5f).ToString(), plants[8].ToString());
        Assert.Equal(new Vector2(0, 0.5f), Mesh("Plants").uv[1]);
        Vector3[] ground = Mesh("Ground").vertices;
        // The decal lies flat in the Ground mesh, one unit square, its UV starting at the stone's
        // atlas column, 0.5.
        Assert.Equal(new Vector3(4.25f, 0, 4.35f).ToString(), ground[0].ToString());
        Assert.Equal(new Vector3(5.25f, 0, 5.35f).ToString(), ground[2].ToString());
        Assert.Equal(new Vector2(0.5f, 0), Mesh("Ground").uv[0]);
    }

    [Fact]
    public void MoveAndResize()
    {
        Do("tile 1 0", "at 0 0", "mode plant", "at 7 7");
        // The plant at (7, 7) is pushed off the edge and lost, while the tile moves from (0, 0) to
        // (1, 1).
        Do("move 1 0", "move 0 1");
        Assert.True(Has(map.tiles0, 1, 1, 1, 0));
        Assert.Null(map.plants[63]);
        Do("resize 2 1");
        // Growing by 2 and 1 gives 10 by 9 cells, and the tile keeps its coordinates.
        Assert.Equal(10 * 9, map.tiles0.Length);
        Assert.True(Has(map.tiles0, 1, 1, 1, 0));
        Assert.Equal(6, Mesh("Ground").vertices.Length);
    }

    [Fact]
    public void BrushPreview()
    {
        TileBrush brush = map.tileBrush;
        MeshRenderer shown = brush.GetComponent<MeshRenderer>();
        Do("tile 1 0");
        // In tile mode the preview shows the atlas with the chosen cell's UV.
        Assert.Same(builder.atlas, shown.sharedMaterial.mainTexture);
        Assert.Equal(new Vector2(0.25f, 0.75f), brush.GetComponent<MeshFilter>().mesh.uv[0]);
        Do("mode erase");
        // Erase mode shows a flat translucent colour instead.
        Assert.Equal(new Color(0, 0.5f, 1, 0.4f), ((Texture2D)shown.sharedMaterial.mainTexture).GetPixel(0, 0));
        Do("mode plant", "sprite 1");
        Mesh plant = brush.GetComponent<MeshFilter>().mesh;
        Assert.Equal(new Vector2(0.25f, 0), plant.uv[0]);
        // Plant mode shows the flower sprite standing, again from the atlas.
        Assert.Equal(new Vector3(0, 0.5f, 0.5f).ToString(), plant.vertices[1].ToString());
        Assert.Same(builder.atlas, shown.sharedMaterial.mainTexture);

        brush.SetActive(false, 0);
        // The renderer shows only while both flags are on: turning flag 0 back on is not enough
        // until flag 1 is on too.
        Assert.False(shown.enabled);
        brush.SetActive(true, 0);
        Assert.False(shown.enabled);
        brush.SetActive(true, 1);
        Assert.True(shown.enabled);
    }

    [Fact]
    public void GizmosShowTheGridPlantsAndBrush()
    {
        Do("tile 1 0", "mode plant", "at 2 2");
        string[] always = builder.Command("gizmos").Split('\n');
        // There are 18 grid lines for the 8 by 8 cells, plus 3 more. A sphere marks the plant,
        // four small red spheres are drawn, and a wire cube marks the brush.
        Assert.Equal(18 + 3, always.Count(l => l.StartsWith("line")));
        Assert.Single(always, l => l.StartsWith("sphere (2.50, 0.00, 2.50)"));
        Assert.Equal(4, always.Count(l => l.EndsWith("r0.1 RGBA(1.00, 0.00, 0.00, 1.00)")));
        Assert.Single(always, l => l.StartsWith("wire cube (2.50, 0.00, 2.50)"));

        map.showGridAlways = false;
        // With showGridAlways off, the same 18 + 3 lines still appear, since Gizmos sends
        // OnDrawGizmosSelected as well; hiding the brush removes its cube.
        map.tileBrush.SetActive(false, 1);
        string[] selected = builder.Command("gizmos").Split('\n');
        Assert.Equal(18 + 3, selected.Count(l => l.StartsWith("line")));
        Assert.DoesNotContain(selected, l => l.StartsWith("wire cube"));
        map.showGrid = false;
        // Turning showGrid off removes the 18 grid lines.
        Assert.Equal(3, builder.Command("gizmos").Split('\n').Count(l => l.StartsWith("line")));
    }
}
