// The level editor's part for TileMap and TileBrush, on the engine stand-in: it hands in the sprite
// loaders, builds a map as the editor does when the component is added, and takes typed commands.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Owns one editable scene: the atlas and its three sprites, a TileMap with Ground and Plants
/// children, and an obstacle. Command applies one typed line to the brush or map and answers with
/// Show's text dump, so the console loop and the tests drive the same code.
/// </summary>
public class WorldBuilder
{
    /// <summary>
    /// Pixel size of one atlas cell. It is also passed to Sprite.Create as pixels per unit, so a
    /// cell is one world unit wide and the two-cell bush stands two units tall.
    /// </summary>
    public const int cell = 32;

    /// <summary>
    /// Four by four cells, 128 pixels square; CellRect divides by 4 for the same grid.
    /// </summary>
    public readonly Texture2D atlas = new Texture2D(4 * cell, 4 * cell);
    /// <summary>
    /// The order of AddSprite calls fixes the indices the brush uses: 0 is the bush, 1 the flower,
    /// 2 the stone.
    /// </summary>
    public readonly List<Sprite> sprites = new List<Sprite>();
    public readonly TileMap map;
    public readonly GameObject obstacle;

    /// <summary>
    /// Prints the starting dump, then runs each input line until ReadLine returns null at the end
    /// of input.
    /// </summary>
    public static void Main()
    {
        WorldBuilder builder = new WorldBuilder();
        Console.WriteLine(builder.Show());
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.WriteLine(builder.Command(line));
    }

    public WorldBuilder()
    {
        Engine.Reset();
        // Sprite rects are in atlas pixels from the bottom left; the bush is one cell wide and two
        // high, with its pivot at the bottom centre.
        AddSprite("bush", new Rect(0, 0, cell, 2 * cell), new Vector2(0.5f, 0));
        AddSprite("flower", new Rect(cell, 0, cell, cell), new Vector2(0.5f, 0.5f));
        AddSprite("stone", new Rect(2 * cell, 0, cell, cell), new Vector2(0.25f, 0.25f));
        // These hooks are static, so each new builder rebinds them to its own list. Find yields
        // null for an unknown name, and the index lookup throws for anything outside 0 to 2.
        TileMap.GetSprite = (texture, name) => sprites.Find(sprite => sprite.name == name);
        TileBrush.GetSprite = (texture, index) => sprites[index];

        GameObject go = new GameObject("Map");
        // Both layer children, with their mesh components and a material, exist before TileMap is
        // added; Show and the tests find them by these names.
        foreach (string layer in new[] { "Ground", "Plants" })
        {
            GameObject child = new GameObject(layer);
            child.transform.SetParent(go.transform);
            child.AddComponent<MeshFilter>();
            child.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        }
        map = go.AddComponent<TileMap>();
        // Reset runs once the children exist; the texture is assigned only after it.
        go.SendMessage("Reset");
        map.texture = atlas;

        obstacle = new GameObject("Obstacle");
        obstacle.AddComponent<Obstacle>();
        // Three corner children placed by local position, so they follow the obstacle's transform.
        foreach (Vector3 corner in new[] { new Vector3(1, 0, 1), new Vector3(3, 0, 1), new Vector3(2, 0, 3) })
        {
            Transform child = new GameObject("Corner").transform;
            child.SetParent(obstacle.transform);
            child.localPosition = corner;
        }
    }

    /// <summary>
    /// Cuts one sprite from the atlas with cell as pixels per unit and appends it, so its index is
    /// the count of earlier calls.
    /// </summary>
    void AddSprite(string name, Rect rect, Vector2 pivot)
    {
        Sprite sprite = Sprite.Create(atlas, rect, pivot, cell);
        sprite.name = name;
        sprites.Add(sprite);
    }

    // the UV rect of an atlas cell, counted from the top left; y is its top edge and the height runs down,
    // as TileBrush's preview and TileMap's ground mesh read it (y - height is the bottom)
    public static Rect CellRect(int x, int y)
    {
        // For example, CellRect(1, 0) is (0.25, 1, 0.25, 0.25), and the mesh UV of its bottom left
        // corner is (0.25, 0.75).
        return new Rect(x / 4f, 1 - y / 4f, 1 / 4f, 1 / 4f);
    }

    /// <summary>
    /// Splits on spaces, ignoring repeats. A missing argument, a bad number or an unknown enum name
    /// throws and comes back as a "wrong command" line instead of stopping the loop. A successful
    /// command returns the fresh dump, except gizmos.
    /// </summary>
    public string Command(string line)
    {
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        TileBrush brush = map.tileBrush;
        try
        {
            // A blank line has no first word and falls to the default case.
            switch (w.Length == 0 ? "" : w[0])
            {
                // Enum names match without regard to case, so "mode fill" works.
                case "mode": brush.mode = (Mode)Enum.Parse(typeof(Mode), w[1], true); break;
                case "layer": brush.layer = (Layer)Enum.Parse(typeof(Layer), w[1], true); break;
                // The brush gets both the cell coordinates and their UV rect from CellRect.
                case "tile": brush.SetTexture(int.Parse(w[1]), int.Parse(w[2]), atlas, CellRect(int.Parse(w[1]), int.Parse(w[2]))); break;
                case "sprite": brush.spriteIndex = int.Parse(w[1]); break;
                case "at": At(int.Parse(w[1]), int.Parse(w[2])); break;
                case "move": map.MoveMap(int.Parse(w[1]), int.Parse(w[2])); break;
                case "resize": map.ChangeSize(int.Parse(w[1]), int.Parse(w[2])); break;
                case "clear": map.Clear(); break;
                case "gizmos": return Gizmos();
                default: throw new FormatException();
            }
        }
        catch (Exception e)
        {
            return "wrong command: " + line + " (" + e.Message + ")";
        }
        return Show();
    }

    /// <summary>
    /// Moves the brush, sets both of its active flags, then reads tileParameters and hands them to
    /// the TileMap action matching the mode; a mode outside the five cases does nothing.
    /// </summary>
    void At(int x, int z)
    {
        TileBrush brush = map.tileBrush;
        brush.SetPosition(x, z);
        // The brush renderer shows only when both flags are on, as BrushPreview checks.
        brush.SetActive(true, 0);
        brush.SetActive(true, 1);
        TileParameters parameters = brush.tileParameters;
        switch (brush.mode)
        {
            case Mode.Draw: map.AddTile(parameters); break;
            case Mode.Erase: map.ClearTile(parameters); break;
            case Mode.Fill: map.Fill(parameters); break;
            case Mode.Plant: map.PlantTile(parameters); break;
            case Mode.Decal: map.PlantDecal(parameters); break;
        }
    }

    string Gizmos()
    {
        // Cleared first so the result holds only this call's drawings.
        UnityEngine.Gizmos.drawn.Clear();
        // Map, brush, then obstacle, each getting the always and the selected message, so the
        // output order follows this list.
        foreach (GameObject go in new[] { map.gameObject, map.tileBrush.gameObject, obstacle })
        {
            go.SendMessage("OnDrawGizmos");
            go.SendMessage("OnDrawGizmosSelected");
        }
        return string.Join("\n", UnityEngine.Gizmos.drawn);
    }

    /// <summary>
    /// Writes each of the three tile layers as a grid, then plants and decals by cell, then mesh
    /// vertex counts and the brush state.
    /// </summary>
    public string Show()
    {
        StringBuilder s = new StringBuilder();
        TileMap.TileDesc[][] layers = { map.tiles0, map.tiles1, map.tiles2 };
        for (int l = 0; l < layers.Length; l++)
        {
            s.AppendLine((Layer)l + ":");
            // Rows run from the highest z down, so z grows upward in the picture; each array is
            // indexed x + sizeX * z.
            for (int z = map.sizeZ - 1; z >= 0; z--)
            {
                s.Append("  ");
                for (int x = 0; x < map.sizeX; x++)
                {
                    TileMap.TileDesc tile = layers[l][x + map.sizeX * z];
                    // An empty cell prints " ." and a tile prints its atlas column and row,
                    // undoing CellRect. For example, uv (0.5, 0.75) gives 2 and 1, so " 21";
                    // rounding absorbs float error.
                    s.Append(tile == null || !tile.exist ? " ." : " " + Mathf.RoundToInt(tile.uv.x * 4) + Mathf.RoundToInt((1 - tile.uv.y) * 4));
                }
                s.AppendLine();
            }
        }
        for (int i = 0; i < map.plants.Length; i++)
        {
            // Cell index i splits back into x = i % sizeX and z = i / sizeX; on an 8-wide map, i =
            // 42 is x 2, z 5.
            if (map.plants[i] != null && map.plants[i].exist) s.AppendLine(string.Format("plant {0} at {1} {2}", map.plants[i].spriteName, i % map.sizeX, i / map.sizeX));
            if (map.decals[i] != null && map.decals[i].exist) s.AppendLine(string.Format("decal {0} at {1} {2}", map.decals[i].spriteName, i % map.sizeX, i / map.sizeX));
        }
        TileBrush brush = map.tileBrush;
        Mesh brushMesh = brush.GetComponent<MeshFilter>().mesh;
        MeshRenderer brushRenderer = brush.GetComponent<MeshRenderer>();
        // Null, the atlas, or another texture reported by its first pixel, which is what the erase
        // preview uses.
        Texture2D shown = brushRenderer.sharedMaterial.mainTexture as Texture2D;
        s.AppendLine(string.Format("vertices: ground {0}, plants {1}, brush {2}",
            Vertices(map.transform.FindChild("Ground")), Vertices(map.transform.FindChild("Plants")), brushMesh == null ? 0 : brushMesh.vertices.Length));
        // A brush without a mesh counts as 0 vertices and prints no uv.
        s.Append(string.Format("brush {0} {1} at {2}, {3}, shows {4}{5}", brush.mode, brush.layer, brush.transform.localPosition,
            brushRenderer.enabled ? "shown" : "hidden", shown == null ? "nothing" : shown == atlas ? "the atlas" : "colour " + shown.GetPixel(0, 0),
            brushMesh == null ? "" : " uv " + string.Join(" ", brushMesh.uv)));
        return s.ToString();
    }

    /// <summary>
    /// Counts the vertices of the named layer child's shared mesh.
    /// </summary>
    static int Vertices(Transform layer)
    {
        return layer.GetComponent<MeshFilter>().sharedMesh.vertices.Length;
    }
}
