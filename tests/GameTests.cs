/*
 * Plays the quest game end to end. xUnit makes a new GameTests for each Fact, so every test starts
 * from a fresh QuestGame and drives it through the text commands a player would type, clicking by
 * projecting world points through the main camera. Wait advances game time, and the asserts read
 * back scene objects found by name, singleton state and on-screen text. Command skips the
 * interface and runs dialog commands directly to set up quest state. Parallel runs are turned off
 * because singletons, scenes and engine objects live in static state shared by every test.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the game does, played through example/Game as its commands do.
public class GameTests
{
    readonly QuestGame game = new QuestGame();

    /// <summary>
    /// Looked up on every use, so after a scene change it follows whatever Player instance is
    /// current.
    /// </summary>
    Transform player { get { return Singleton<Player>.instance.transform; } }

    /// <summary>
    /// Invariant culture keeps the decimal point a dot whatever the machine's locale.
    /// </summary>
    void Wait(float seconds)
    {
        game.Command("wait " + seconds.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Goes through the screen: the world point becomes pixel coordinates of the main camera, and
    /// the game handles it as a click there.
    /// </summary>
    void Click(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        game.Command(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", p.x, p.y));
    }

    void ClickGround(float x, float z)
    {
        // The ground point is first lifted onto the tilted ground plane, where the game draws it.
        Click(PositionAligner.GetPlanePosition(new Vector3(x, 0, z)));
    }

    void ClickOn(string name)
    {
        ClickOn(GameObject.Find(name));
    }

    /// <summary>
    /// Aims at the centre of the first BoxCollider2D under the object, its position plus its
    /// offset; a missing object or collider throws.
    /// </summary>
    void ClickOn(GameObject target)
    {
        BoxCollider2D box = target.GetComponentInChildren<BoxCollider2D>();
        Click(box.transform.position + (Vector3)box.offset);
    }

    void WaitFor(System.Func<bool> done)
    {
        // Up to 100 steps of 0.1 seconds, ten seconds of game time; the final assert fails the
        // test if the condition never held.
        for (int i = 0; i < 100 && !done(); i++)
            Wait(0.1f);
        Assert.True(done());
    }

    static void Command(string command)
    {
        Singleton<DialogController>.instance.PerformCommand(command);
    }

    static string[] Texts()
    {
        // Floating texts such as pickup messages are TextMesh objects; only the ones
        // FindObjectsOfType still finds are returned.
        return Object.FindObjectsOfType<TextMesh>().Select(t => t.text).ToArray();
    }

    // a full strike of the player on a damagable's ring
    void Strike(DamagableUI target, float ratio = 1)
    {
        // The hit is read from ratio, so it is set first. A ratio of 1 deals 10 in
        // StrikeOnTheCombatRing, while 0.9 deals 8. The wait lets the strike finish before the
        // next one.
        target.combatUI.ratio = ratio;
        Singleton<Player>.instance.CombatClicked(target.combatUI.transform.GetChild(0).GetComponent<BoxCollider2D>());
        Wait(0.6f);
    }

    [Fact]
    public void WalkToTheClickedGround()
    {
        // Each test starts with a short wait so the game has run before anything is clicked.
        Wait(0.1f);
        float cameraX = Camera.main.transform.position.x;
        ClickGround(4, 6);
        SpriteRenderer cursor = GameObject.Find("ClickCursor").GetComponent<SpriteRenderer>();
        Assert.Equal("Click1", cursor.sprite.name);
        Assert.Equal(PositionAligner.GetPlanePosition(new Vector3(4, 0, 6)).y, cursor.transform.position.y, 3);
        Wait(0.3f);
        Animator animator = player.GetComponentInChildren<Animator>();
        Assert.True(animator.GetBool(Utils.movingAlias));
        // The target lies left of the start, and the animator keeps that direction as an int.
        Assert.Equal((int)Direction.Left, animator.GetInteger(Utils.directionAlias));
        Transform body = player.FindChild("Sprite").FindChild("Body");
        // The body's depth and sort order both come from the player's place on the plane, so
        // nearer sprites draw in front.
        Assert.Equal(PositionAligner.GetPlanePosition(player.position).z, body.position.z, 3);
        Assert.Equal(SpriteSorter.GetLayerOrder(body), body.GetComponent<SpriteRenderer>().sortingOrder);
        Wait(1);
        // Compared as printed strings, so float error below the printed precision still passes.
        Assert.Equal(new Vector3(4, 0, 6).ToString(), player.position.ToString());
        Assert.False(animator.GetBool(Utils.movingAlias));
        Assert.Equal(cameraX, Camera.main.transform.position.x, 3); // held at the left limit
        ClickGround(12, 6);
        Wait(3);
        // A target far to the right pulls the camera away from its left limit.
        Assert.True(Camera.main.transform.position.x > cameraX + 0.1f);
    }

    [Fact]
    public void TalkToAnNpc()
    {
        Wait(0.1f);
        ClickOn("Granny");
        Wait(3);
        // The player stops between half a unit and about one unit from Granny rather than on her.
        Assert.InRange((player.position - GameObject.Find("Granny").transform.position).magnitude, 0.5f, 1.01f);
        DialogUI dialog = Singleton<DialogController>.instance.dialogueUI;
        Assert.Contains("dialog [Granny_Avatar] Внучек, поможешь бабушке?\n  option 1: Помогу\n  option 2: Некогда", game.Screen());

        Vector3 at = player.position;
        ClickGround(6, 3);
        Wait(0.5f);
        // While the dialog is open, ground clicks do not move the player.
        Assert.Equal(at, player.position);

        game.Command("option 1");
        Assert.Equal("Набери ведро воды в колодце, потом собери три гриба.", dialog.questionText.text);
        game.Command("text");
        // "text" moves past the last line and closes the window, after which clicks move the
        // player again.
        Assert.False(dialog.gameObject.activeSelf);
        ClickGround(6, 3);
        Wait(0.5f);
        Assert.NotEqual(at, player.position);
    }

    [Fact]
    public void DialogsDriveQuestsAndVariables()
    {
        Wait(0.1f);
        // Talking to Dante opens the Dummy quest and sets the dante variable to 1 through the
        // dialog's commands.
        ClickOn("Dante");
        Wait(3);
        Assert.Contains("Сначала потренируйся на чучеле.", game.Screen());
        game.Command("text");
        Assert.True(Singleton<QuestController>.instance.QuestOpened("Dummy"));
        Assert.Equal(1, Singleton<DialogContainer>.instance.GetInt("dante"));
    }

    [Fact]
    public void GrannysErrands()
    {
        Wait(0.1f);
        InventoryController inventory = Singleton<InventoryController>.instance;
        // Activation enables the errand's objects; the test then walks to each one and checks the
        // inventory and the floating message.
        Command("activate Granny");
        Wait(0.1f);
        ClickOn("Basket");
        WaitFor(() => inventory.HasItem("Granny_Bucket_Empty"));
        Assert.Contains("подобран предмет: ведро", Texts());
        // A picked-up object disappears only after a frame, hence the wait before Find.
        Wait(0.1f);
        Assert.Null(GameObject.Find("Basket"));
        ClickOn("Well");
        WaitFor(() => inventory.HasItem("Granny_Bucket_Full"));
        Assert.Contains("ведро наполнено", Texts());
        // Filling replaces the empty bucket rather than adding a second item.
        Assert.False(inventory.HasItem("Granny_Bucket_Empty"));
        for (int i = 1; i <= 3; i++)
        {
            Assert.NotNull(GameObject.Find("Mushrooms"));
            ClickOn("Mushroom" + i);
            // Each mushroom adds one to the same item; after the third, the Mushrooms group is
            // gone.
            WaitFor(() => inventory.ItemAmount("Granny_Mushroom") == i);
            Assert.Contains("подобран предмет: гриб", Texts());
        }
        Wait(0.1f);
        Assert.Null(GameObject.Find("Mushrooms"));
    }

    [Fact]
    public void StrikeOnTheCombatRing()
    {
        Wait(0.1f);
        ClickOn("Dummy");
        // Walking up to the dummy brings up its combat ring, whose ratio keeps changing with time.
        Wait(2.5f);
        CombatUI ring = GameObject.Find("Dummy").GetComponent<DamagableUI>().combatUI;
        Assert.True(ring.gameObject.activeInHierarchy);
        float ratio = ring.ratio;
        Wait(0.2f);
        Assert.NotEqual(ratio, ring.ratio);

        ring.ratio = 0.9f;
        ClickOn(ring.gameObject);
        // A hit lifts the player's sprite above the ground plane and halts the NavMeshAgent while
        // the strike plays.
        Assert.True(player.FindChild("Sprite").position.y > PositionAligner.GetPlanePosition(player.position).y);
        Assert.True(player.GetComponent<NavMeshAgent>().isStopped);
        TextMesh text = Object.FindObjectsOfType<TextMesh>().Single();
        // At ratio 0.9 the damage text reads 8 in green, and the hit effect is mirrored by a
        // negative x scale.
        Assert.Equal("8", text.text);
        Assert.Equal(Color.green, text.color);
        Assert.Equal(-1, GameObject.Find("HitVFX(Clone)").transform.localScale.x);
        Wait(1);
        Assert.False(player.GetComponent<NavMeshAgent>().isStopped);
        // After a second the text goes back under PoolStorage and is no longer found as an active
        // object.
        Assert.Equal("PoolStorage", text.transform.parent.name);
        Assert.Empty(Object.FindObjectsOfType<TextMesh>());

        Strike(GameObject.Find("Dummy").GetComponent<DamagableUI>());
        // The next strike reuses the very same pooled TextMesh.
        Assert.Same(text, Object.FindObjectsOfType<TextMesh>().Single());
        Assert.Equal("10", text.text);
    }

    [Fact]
    public void TrainingDummy()
    {
        Wait(0.1f);
        DamagableUI dummy = GameObject.Find("Dummy").GetComponent<DamagableUI>();
        // Without the Dummy quest a strike completes nothing. Once the quest is taken, the next
        // strike closes it, and a third kills the dummy while its object stays in the scene.
        Strike(dummy);
        Assert.DoesNotContain("Тренировка завершена", Texts());
        Command("takequest Dummy");
        Strike(dummy);
        Assert.Contains("Тренировка завершена", Texts());
        Assert.True(Singleton<QuestController>.instance.QuestClosed("Dummy"));
        Strike(dummy);
        Wait(0.1f);
        Assert.True(dummy.isDead);
        Assert.NotNull(GameObject.Find("Dummy"));
    }

    [Fact]
    public void Rats()
    {
        Wait(0.1f);
        Command("takequest Rabbit_Rats");
        // Activation spawns five rats, each on the waypoint child of the same index.
        Command("activate Rats");
        Rat[] rats = Object.FindObjectsOfType<Rat>();
        Transform waypoints = GameObject.Find("Rats").transform;
        Assert.Equal(5, rats.Length);
        for (int i = 0; i < 5; i++)
            Assert.Equal(waypoints.GetChild(i).position, rats[i].transform.position);
        Wait(1);
        for (int i = 0; i < 5; i++)
        {
            Rat rat = rats[i];
            Vector3 heading = rat.GetComponent<NavMeshAgent>().velocity.normalized;
            // After a second, each rat heads toward some waypoint other than its own start, within
            // 0.01 of direction.
            Assert.Contains(Enumerable.Range(0, 5), w => w != i && (heading - (waypoints.GetChild(w).position - rat.transform.position).normalized).magnitude < 0.01f);
            Assert.Equal((int)Utils.AngleToDirection(rat.transform.eulerAngles.y), rat.GetComponentInChildren<Animator>().GetInteger(Utils.directionAlias));
        }
        foreach (Rat rat in rats)
        {
            // A rat takes two strikes; the quest state stays 0 until all five are dead and then
            // becomes 1.
            Strike(rat);
            Assert.Equal(0, Singleton<QuestController>.instance.GetState("Rabbit_Rats"));
            Strike(rat);
        }
        Assert.Empty(Object.FindObjectsOfType<Rat>());
        Assert.Equal(1, Singleton<QuestController>.instance.GetState("Rabbit_Rats"));
    }

    [Fact]
    public void SkunkMushroomFace()
    {
        Wait(0.1f);
        Transform face = GameObject.Find("SkunkMushroom").transform.FindChild("SkunkVFX");
        Assert.False(face.gameObject.activeSelf);
        // Coming near the mushroom shows its face at full scale; walking away shrinks it and then
        // hides it.
        ClickGround(6, 2.5f);
        Wait(1.5f);
        Assert.True(face.gameObject.activeSelf);
        Assert.Equal(1, face.localScale.x);
        ClickGround(6, 7);
        Wait(0.5f);
        Assert.True(face.localScale.x < 1);
        Wait(1);
        Assert.False(face.gameObject.activeSelf);

        SkunkMushroom skunk = GameObject.Find("SkunkMushroom").GetComponent<SkunkMushroom>();
        Strike(skunk);
        Strike(skunk);
        // Tested with == rather than Assert.Null, since a destroyed object compares equal to null
        // while the reference is still held.
        Assert.True(face == null);
        // Two strikes destroy the face child and the SkunkMushroom component, but the object
        // itself remains.
        Assert.Null(GameObject.Find("SkunkMushroom").GetComponent<SkunkMushroom>());
    }

    [Fact]
    public void DanteRemovesTheBarrier()
    {
        Wait(0.1f);
        // Activating Dante removes the barrier within a frame.
        Assert.NotNull(GameObject.Find("Barrier"));
        Command("activate Dante");
        Wait(0.1f);
        Assert.Null(GameObject.Find("Barrier"));
    }

    [Fact]
    public void TravelKeepsEverySavable()
    {
        Wait(0.1f);
        Command("takequest Granny");
        Command("activate Granny");
        Command("activate Rats");
        Command("activate Dante");
        Command("set $dante 2");
        Wait(0.1f);
        ((IInteractable)GameObject.Find("Basket").GetComponent<Basket>()).Interact();
        ((IInteractable)GameObject.Find("Mushroom1").GetComponent<Mushroom>()).Interact();
        // The basket and first mushroom were taken by calling Interact directly, so the player
        // need not walk to them; two strikes then kill the first rat, leaving four.
        Strike(Object.FindObjectsOfType<Rat>()[0]);
        Strike(Object.FindObjectsOfType<Rat>()[0]);

        ClickOn("Teleporter");
        Wait(4);
        Assert.Equal("Forest", SceneManager.GetActiveScene().name);
        // The teleporter puts the player at each scene's arrival point: (5, 0, 5) in Forest and
        // (11.5, 0, 9) back in Village.
        Assert.Equal(new Vector3(5, 0, 5), player.position);
        ClickOn("Teleporter");
        Wait(4);
        Assert.Equal("Village", SceneManager.GetActiveScene().name);
        Assert.Equal(new Vector3(11.5f, 0, 9), player.position);

        // Every change made before the trip, from removed objects to variables, quests and items,
        // is restored on return.
        Assert.Null(GameObject.Find("Basket"));
        Assert.True(GameObject.Find("Well").GetComponentInChildren<BoxCollider2D>().enabled);
        Assert.Null(GameObject.Find("Mushroom1"));
        Assert.True(GameObject.Find("Mushroom2").GetComponentInChildren<BoxCollider2D>().enabled);
        Assert.Equal(4, Object.FindObjectsOfType<Rat>().Length);
        Assert.Null(GameObject.Find("Barrier"));
        Assert.Equal(2, Singleton<DialogContainer>.instance.GetInt("dante"));
        Assert.True(Singleton<QuestController>.instance.QuestOpened("Granny"));
        Assert.Equal(1, Singleton<InventoryController>.instance.ItemAmount("Granny_Mushroom"));

        Command("loadlevel Forest");
        // Loading a scene by command uses a different spot from the teleporter's arrival.
        Assert.Equal(new Vector3(6.5f, 0, 6), player.position);
    }

    [Fact]
    public void AmbientMusicFades()
    {
        // Taken before any wait, since GlobalSaver already exists once the game is built, and its
        // AudioSource carries the music across scenes.
        AudioSource music = GlobalSaver.instance.GetComponent<AudioSource>();
        Wait(0.5f);
        Assert.Equal("Village theme", music.clip.name);
        // The theme fades in: half a second in, the volume is partway up, and after another second
        // it is 1.
        Assert.InRange(music.volume, 0.3f, 0.7f);
        Wait(1);
        Assert.Equal(1, music.volume);
        Command("loadlevel Forest");
        Wait(0.5f);
        // On a scene change the old theme keeps playing and fades out before the Forest theme
        // replaces it and fades in.
        Assert.Equal("Village theme", music.clip.name);
        Assert.InRange(music.volume, 0.3f, 0.7f);
        Wait(1);
        Assert.Equal("Forest theme", music.clip.name);
        Wait(1.2f);
        Assert.Equal(1, music.volume);
    }
}
