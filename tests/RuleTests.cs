/*
 * Checks single rules rather than play: angle helpers, the dialog condition and command language,
 * quests and inventory, Activator, the object pool, and TileMap edits at the map's edges through
 * WorldBuilder. Tests that need the game build a QuestGame first and then reach its singletons.
 * Condition calls the controller's private EvaluateCondition by reflection, so conditions can be
 * tested without a dialog running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules that the game and the level builder rest on.
public class RuleTests
{
    static void Command(string command)
    {
        // Runs one dialog command directly on the current DialogController.
        Singleton<DialogController>.instance.PerformCommand(command);
    }

    static bool Condition(string condition)
    {
        MethodInfo evaluate = typeof(DialogController).GetMethod("EvaluateCondition", BindingFlags.Instance | BindingFlags.NonPublic);
        // Invoke wraps any thrown exception in TargetInvocationException; rethrowing the inner one
        // lets tests assert on the game's own exception and message.
        try { return (bool)evaluate.Invoke(Singleton<DialogController>.instance, new object[] { condition }); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    [Fact]
    public void Utils_AnglesToDirections()
    {
        // GetHomoAngle brings an angle into the range -180 to 180: 270 becomes -90 and 540 becomes
        // 180.
        Assert.Equal(-90, Utils.GetHomoAngle(270));
        Assert.Equal(180, Utils.GetHomoAngle(540));
        Assert.Equal(Direction.Up, Utils.AngleToDirection(-45));
        Assert.Equal(Direction.Right, Utils.AngleToDirection(45));
        Assert.Equal(Direction.Down, Utils.AngleToDirection(135));
        // The boundary between Down and Left falls between -136 and -135, while 135 is still Down.
        Assert.Equal(Direction.Down, Utils.AngleToDirection(-136));
        Assert.Equal(Direction.Left, Utils.AngleToDirection(-135));
        Assert.Equal(Direction.Left, Utils.AngleToDirection(270));
        Assert.Equal(90, Utils.VectorToAngle(new Vector3(1, 0, 0), true), 3);
        // VectorToAngle of +x is -90, or 90 when the second argument is true.
        Assert.Equal(-90, Utils.VectorToAngle(new Vector3(1, 0, 0)), 3);
        Assert.Equal(Direction.Down, Utils.VectorToDirection(new Vector3(0, 0, -1)));
    }

    [Fact]
    public void Dialog_ConditionsAndComparisons()
    {
        // Constructed only to set up the singletons the test reads.
        new QuestGame();
        Assert.True(Condition("noquest Granny"));
        Assert.True(Condition("questnotopened Granny"));
        Command("takequest Granny");
        Assert.False(Condition("noquest Granny"));
        Assert.True(Condition("questopened Granny"));
        Command("setqueststate Granny 2");
        Command("advancequest Granny");
        // setqueststate 2 followed by advancequest gives 3.
        Assert.True(Condition("queststate Granny == 3"));
        Assert.False(Condition("queststate Granny < 3"));
        Command("completequest Granny");
        Assert.True(Condition("questclosed Granny"));
        // A completed quest counts as closed and also as not opened, and its state no longer
        // compares equal to 3.
        Assert.True(Condition("questnotopened Granny"));
        Assert.False(Condition("queststate Granny == 3"));

        Command("additem Pie");
        Command("additem Pie");
        Assert.True(Condition("itemamount Pie >= 2"));
        Command("removeitem Pie");
        Assert.True(Condition("hasitem Pie"));
        Assert.False(Condition("itemamount Pie > 1"));

        // An unset variable compares as 0, and a variable may stand on either side of the
        // comparison.
        Assert.True(Condition("$count == 0"));
        Command("set $count 3");
        Assert.True(Condition("$count <= 3"));
        Assert.True(Condition("2 < $count"));
        // "!=" is not one of the operators, so the condition throws with this message.
        Assert.Equal("unsupported operand type", Assert.Throws<Exception>(() => Condition("$count != 3")).Message);
    }

    [Fact]
    public void Dialog_UnknownCommandAndNoValidNode()
    {
        new QuestGame();
        Assert.Equal("unknown command: fly", Assert.Throws<Exception>(() => Command("fly")).Message);

        // Dante's lines all need $dante set once the dummy is done
        Command("takequest Dummy");
        Command("completequest Dummy");
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        // StartDialog reports the dead end on stderr rather than throwing; stderr is captured here
        // and restored in finally even if the call throws.
        Console.SetError(log);
        try { Singleton<DialogController>.instance.StartDialog("Dante", null); }
        finally { Console.SetError(stderr); }
        Assert.Contains("no valid nodes from: Dante", log.ToString());
    }

    [Fact]
    public void Quests_AndItems()
    {
        new QuestGame();
        QuestController quests = Singleton<QuestController>.instance;
        Assert.False(quests.QuestClosed("Rabbit_Rats"));
        // Asking about an untaken quest is answered (not closed), but advancing one throws
        // KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => quests.AdvanceQuest("Rabbit_Rats"));

        InventoryController items = Singleton<InventoryController>.instance;
        items.AddItem("Bucket");
        items.AddItem("Bucket");
        // ReplaceItem swaps one Bucket for one Water, so two buckets leave one bucket and one
        // water.
        items.ReplaceItem("Bucket", "Water");
        Assert.Equal(1, items.ItemAmount("Bucket"));
        Assert.Equal(1, items.ItemAmount("Water"));
        // Removing an item never held is ignored and leaves the amount at 0.
        items.RemoveItem("Milk");
        Assert.Equal(0, items.ItemAmount("Milk"));
        items.RemoveItem("Bucket");
        Assert.False(items.HasItem("Bucket"));
    }

    [Fact]
    public void Activator_ActivatesActiveChildrenOnly()
    {
        new QuestGame();
        GameObject mushrooms = GameObject.Find("Mushrooms");
        // Activate skips inactive children: with Mushrooms inactive, the basket's collider is
        // enabled but the mushrooms' stay off.
        mushrooms.SetActive(false);
        GameObject.Find("GrannyQuest").GetComponent<Activator>().Activate();
        Assert.True(GameObject.Find("Basket").GetComponentInChildren<BoxCollider2D>().enabled);
        Assert.False(mushrooms.transform.GetChild(0).GetChild(0).GetComponent<BoxCollider2D>().enabled);
        // An Activator added to a bare new object throws NotImplementedException on Activate.
        Assert.Throws<NotImplementedException>(() => new GameObject("Plain").AddComponent<Activator>().Activate());
    }

    [Fact]
    public void Pool_DestroysThePlainAndRefusesADoubleEntry()
    {
        new QuestGame();
        PoolManager pool = Singleton<PoolManager>.instance;
        GameObject hit = pool.InstantiateObject(Singleton<EffectsSpawner>.instance.hitVFX_Prefab, Vector3.one);
        pool.DestroyObject(hit);
        // Returning a pooled object deactivates it. Entering the pool a second time throws, and
        // the next InstantiateObject hands back the same object at the new position.
        Assert.False(hit.activeInHierarchy);
        Assert.Throws<Exception>(() => hit.GetComponent<Poolable>().OnEnterPool());
        Assert.Same(hit, pool.InstantiateObject(Singleton<EffectsSpawner>.instance.hitVFX_Prefab, Vector3.zero));
        Assert.Equal(Vector3.zero, hit.transform.position);

        GameObject plain = new GameObject("Plain");
        pool.DestroyObject(plain);
        // An object that is not poolable is destroyed instead, which takes effect only after a
        // frame.
        Engine.RunFrame();
        Assert.True(plain == null);
    }

    [Fact]
    public void TileMap_FillMoveAndShrinkAtTheEdges()
    {
        WorldBuilder builder = new WorldBuilder();
        TileMap map = builder.map;
        // From the starting 8 by 8 map this leaves 5 cells across and 3 deep, so cells are indexed
        // x + 5 * z; filling the empty map then covers all 15.
        builder.Command("resize -3 -5");
        builder.Command("mode fill");
        builder.Command("tile 1 0");
        builder.Command("at 4 2");
        Assert.All(map.tiles0, tile => Assert.True(tile.exist));

        builder.Command("mode draw");
        builder.Command("tile 2 0");
        builder.Command("at 0 0");
        builder.Command("at 4 2");
        // A move shifts every tile and leaves the row or column it vacates empty: the tile drawn
        // at (4, 2) is now at (3, 2), and column 4 is empty.
        builder.Command("move -1 0");
        Assert.Null(map.tiles0[4 + 5 * 1]);
        Assert.Equal(WorldBuilder.CellRect(2, 0), map.tiles0[3 + 5 * 2].uv);
        // Moving down one takes the tile to (3, 1) and empties the top row, z = 2.
        builder.Command("move 0 -1");
        Assert.Null(map.tiles0[0 + 5 * 2]);
        Assert.Equal(WorldBuilder.CellRect(2, 0), map.tiles0[3 + 5 * 1].uv);
        // Moving up and right takes the tile back to (4, 2) and empties the vacated corner (0, 0).
        builder.Command("move 1 1");
        Assert.Null(map.tiles0[0]);
        Assert.Equal(WorldBuilder.CellRect(2, 0), map.tiles0[4 + 5 * 2].uv);

        // Shrinking to 4 by 2 keeps cells by their coordinates and drops the rest, so (3, 1) still
        // holds the fill tile.
        builder.Command("resize -1 -1");
        Assert.Equal(8, map.tiles0.Length);
        Assert.Equal(WorldBuilder.CellRect(1, 0), map.tiles0[3 + 4 * 1].uv);
        Assert.Null(map.tiles0[0]);
    }
}
