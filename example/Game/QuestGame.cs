// The host's part for the game, done as Unity's player would: it builds the scenes in code on the
// engine stand-in (blank placeholder sprites and clips), runs frames and takes typed commands.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A fixed simulation step in seconds, copied into the engine by the constructor; wait turns
/// seconds into frames with it, so wait 1 runs RoundToInt(1 / (1/30)) = 30 frames.
/// </summary>
public class QuestGame
{
    public const float frameStep = 1f / 30;

    /// <summary>
    /// This single 32 by 32 texture sits behind every placeholder sprite that Blank makes.
    /// </summary>
    static readonly Texture2D blank = new Texture2D(32, 32);

    /// <summary>
    /// Prints the first screen, then answers each input line until input ends and ReadLine returns
    /// null.
    /// </summary>
    public static void Main()
    {
        QuestGame game = new QuestGame();
        Console.WriteLine(game.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.WriteLine(game.Command(line));
    }

    public QuestGame()
    {
        // Clears whatever an earlier game left in the engine before anything new is built.
        Engine.Reset();
        Engine.frameStep = frameStep;
        // A fixed seed makes random outcomes repeat from run to run, so the same commands give the
        // same screens.
        UnityEngine.Random.InitState(1);

        // The saver is made before any scene and carries the AudioSource that Screen reads the
        // music from.
        GameObject saver = new GameObject("GlobalSaver");
        saver.AddComponent<GlobalSaver>();
        saver.AddComponent<AudioSource>();
        saver.AddComponent<MusicManager>();

        // Each scene is built in code by its builder, registered under the name that LoadScene and
        // the teleporters use.
        SceneManager.Register("Village", BuildVillage);
        SceneManager.Register("Forest", BuildForest);
        SceneManager.LoadScene("Village");
    }

    #region Commands

    /// <summary>
    /// Runs one typed command and returns the new screen, or a usage line for an unknown or
    /// malformed command, in which case no frame runs; click 320 240, for example, presses at that
    /// pixel for one frame.
    /// </summary>
    public string Command(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        float a = 0, b = 0;
        // The invariant culture makes 1.5 parse the same under any locale; a second number is
        // required only when there are three or more words, and each branch still checks the exact
        // word count.
        bool numbers = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
            && (words.Length < 3 || float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b));
        DialogUI dialog = Singleton<DialogController>.instance.dialogueUI;
        string command = words.Length > 0 ? words[0] : "";

        if (command == "click" && numbers && words.Length == 3)
        {
            // RunFrame releases input at its end, so the press counts for this one frame only.
            Input.Press(a, b);
            Engine.RunFrame();
        }
        else if (command == "text" && words.Length == 1 && dialog.gameObject.activeSelf)
        {
            // Accepted only while the dialog panel itself is active; otherwise text falls through
            // to the usage line.
            dialog.TextClicked();
            Engine.RunFrame();
        }
        else if (command == "option" && numbers && words.Length == 2 && a >= 1 && a <= Options(dialog).Length && a == (int)a)
        {
            // N is 1-based and must be a whole number no larger than the count of shown buttons,
            // so option 1.5, or option 4 with three buttons, is refused.
            dialog.OptionClicked((int)a - 1);
            Engine.RunFrame();
        }
        else if (command == "wait" && numbers && words.Length == 2 && a >= 0)
        {
            // Seconds become a rounded frame count: wait 0.5 runs 15 frames, while wait 0.01
            // rounds 0.3 down to 0, runs none and still returns the screen.
            for (int i = Mathf.RoundToInt(a / frameStep); i > 0; i--)
                Engine.RunFrame();
        }
        else
        {
            return "wrong command: " + line + " (click X Y, text, option N, wait S)";
        }
        return Screen();
    }

    static Button[] Options(DialogUI dialog)
    {
        // While the panel is inactive in the hierarchy no buttons count, so option is refused and
        // Screen lists no options.
        return dialog.gameObject.activeInHierarchy ? dialog.GetComponentsInChildren<Button>() : new Button[0];
    }

    /// <summary>
    /// The state is rendered as text: the scene, the player's position and animation flags, each
    /// object that shows something or takes clicks with its screen pixel, the combat rings, the
    /// open dialog and the music.
    /// </summary>
    public string Screen()
    {
        StringBuilder s = new StringBuilder();
        Transform player = Singleton<Player>.instance.transform;
        Animator animator = player.GetComponentInChildren<Animator>();
        s.AppendLine("scene " + SceneManager.GetActiveScene().name);
        s.AppendLine(string.Format("player {0} moving={1} direction={2}", player.position, animator.GetBool(Utils.movingAlias), animator.GetInteger(Utils.directionAlias)));
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            string shows = "";
            foreach (Renderer r in t.GetComponents<Renderer>())
            {
                if (!r.enabled) continue;
                SpriteRenderer sr = r as SpriteRenderer;
                TextMesh text = t.GetComponent<TextMesh>();
                // Color is printed only when it is not white.
                if (sr != null) shows += " sprite=" + (sr.sprite == null ? "none" : sr.sprite.name) + (sr.color.Equals(Color.white) ? "" : " " + sr.color);
                if (text != null) shows += " text=\"" + text.text + "\" " + text.color;
                shows += " order=" + r.sortingOrder;
            }
            foreach (Collider2D c in t.GetComponents<Collider2D>())
                if (c.enabled) shows += " collider";
            // Objects with no enabled renderer and no enabled 2D collider, such as empty parents,
            // are left out.
            if (shows == "") continue;
            if (!t.localScale.Equals(Vector3.one)) shows += " scale=" + t.localScale;
            // Positions are given in the main camera's screen pixels, rounded to whole numbers by
            // F0.
            Vector3 pixel = Camera.main.WorldToScreenPoint(t.position);
            s.AppendLine(string.Format("  {0} at {1:F0} {2:F0}:{3}", Path(t), pixel.x, pixel.y, shows));
        }
        foreach (CombatUI ring in UnityEngine.Object.FindObjectsOfType<CombatUI>())
            s.AppendLine(string.Format("ring of {0}: {1:F2}", ring.transform.parent.name, ring.ratio));
        DialogUI dialog = Singleton<DialogController>.instance.dialogueUI;
        if (dialog.gameObject.activeInHierarchy)
        {
            // Found by the child name Avatar given in BuildCommon; the sprite name is shown only
            // while the Image is enabled.
            Image avatar = dialog.transform.FindChild("Avatar").GetComponent<Image>();
            s.AppendLine(string.Format("dialog [{0}] {1}", avatar.enabled ? avatar.sprite.name : "", dialog.questionText.text));
            Button[] options = Options(dialog);
            for (int i = 0; i < options.Length; i++)
                s.AppendLine(string.Format("  option {0}: {1}", i + 1, options[i].GetComponentInChildren<Text>().text));
        }
        AudioSource music = GlobalSaver.instance.GetComponent<AudioSource>();
        s.Append(string.Format("music {0} volume {1:F1}", music.clip == null ? "none" : music.clip.name, music.volume));
        return s.ToString();
    }

    static string Path(Transform t)
    {
        // Joins names from the root down with slashes, as in Granny/Sprite for the child that
        // Clickable gives Granny.
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    #endregion

    #region Scenes

    /// <summary>
    /// The basket and the mushrooms are children of GrannyQuest, whose Activator is keyed Granny
    /// with activateChildren set.
    /// </summary>
    void BuildVillage()
    {
        BuildCommon("Village theme", new Vector3(6.5f, 0, 4));

        Npc(Make("Granny", null, new Vector3(2, 0, 8)));
        Activator quest = Make("GrannyQuest", null, Vector3.zero).AddComponent<Activator>();
        quest.activateChildren = true;
        quest.activationKey = "Granny";
        Well well = Saved(Clickable(Make("Well", null, new Vector3(4, 0, 9.5f)), "Well", false).AddComponent<Well>());
        Saved(Clickable(Make("Basket", quest.transform, new Vector3(1, 0, 6)), "Basket", false).AddComponent<Basket>()).well = well;
        GameObject mushrooms = Make("Mushrooms", quest.transform, Vector3.zero);
        Saved(mushrooms.AddComponent<MushroomController>());
        // Three mushrooms sit at local (1, 0, 1.5), (2.5, 0, 2) and (4, 0, 1.5), and their click
        // colliders start disabled.
        for (int i = 0; i < 3; i++)
            Clickable(Make("Mushroom" + (i + 1), mushrooms.transform, new Vector3(1 + 1.5f * i, 0, 1.5f + (i % 2) * 0.5f)), "Mushroom", false).AddComponent<Mushroom>();

        Npc(Make("Rabbit", null, new Vector3(12, 0, 7)));
        RatController rats = Saved(Make("Rats", null, Vector3.zero).AddComponent<RatController>());
        rats.activationKey = "Rats";
        rats.saveID = "Village_Rats";
        Vector3[] waypoints = { new Vector3(9, 0, 5), new Vector3(12, 0, 5), new Vector3(12, 0, 2), new Vector3(9, 0, 2), new Vector3(10.5f, 0, 3.5f) };
        foreach (Vector3 waypoint in waypoints)
            Make("Waypoint", rats.transform, waypoint);
        // This rat template is marked as a prefab and handed to the controller as ratPrefab; its
        // agent moves at 0.5 rather than the default 3.5.
        GameObject rat = Make("Rat", null, Vector3.zero);
        rat.isPrefab = true;
        rat.AddComponent<NavMeshAgent>().speed = 0.5f;
        GameObject ratSprite = Make("Sprite", rat.transform, Vector3.zero);
        ratSprite.AddComponent<PositionAligner>();
        ratSprite.AddComponent<Animator>();
        Sprite(ratSprite, "Rat").gameObject.AddComponent<BoxCollider2D>();
        Ring(rat.AddComponent<Rat>());
        rats.ratPrefab = rat;

        Ring(Clickable(Make("Dummy", null, new Vector3(8, 0, 8)), "Dummy").AddComponent<Dummy>());

        GameObject skunk = Make("SkunkMushroom", null, new Vector3(6, 0, 0.8f));
        Clickable(skunk, "SkunkMushroom");
        // The face sits one unit above the mushroom's shown sprite, because Plane gives the offset
        // from the flat position to the shown one.
        Sprite(Make("SkunkVFX", skunk.transform, Plane(skunk.transform.position) + new Vector3(0, 1, 0)), "SkunkFace");
        Ring(skunk.AddComponent<SkunkMushroom>());

        GameObject dante = Make("Dante", null, new Vector3(10, 0, 9.5f));
        Npc(dante);
        Dante guard = Saved(dante.AddComponent<Dante>());
        guard.activationKey = "Dante";
        // The barrier is a top-level sprite placed straight at the shown position of the flat
        // point (11, 0, 10).
        guard.barrier = Sprite(Make("Barrier", null, PositionAligner.GetPlanePosition(new Vector3(11, 0, 10))), "Barrier").gameObject;

        // This teleporter leads to Forest with (5, 0, 5) as the start; the Forest teleporter leads
        // back to (11.5, 0, 9).
        Teleporter(new Vector3(12.5f, 0, 9.8f), "Forest", new Vector3(5, 0, 5));
    }

    void BuildForest()
    {
        BuildCommon("Forest theme", new Vector3(6.5f, 0, 6));
        Teleporter(new Vector3(2, 0, 2), "Village", new Vector3(11.5f, 0, 9));
    }

    // What every scene has: its GameManager, managers, pool and effects, camera, player and UI.
    void BuildCommon(string music, Vector3 playerStart)
    {
        Make("GameManager", null, Vector3.zero).AddComponent<GameManager>().ambientMusic = new AudioClip(music);

        // Screen depends on this shape: it finds the child named Avatar, and each option label is
        // the Text under one of the three Buttons.
        GameObject ui = Make("DialogPanel", null, Vector3.zero);
        DialogUI dialog = ui.AddComponent<DialogUI>();
        Make("Avatar", ui.transform, Vector3.zero).AddComponent<Image>();
        dialog.questionText = Make("Text", ui.transform, Vector3.zero).AddComponent<Text>();
        for (int i = 1; i <= 3; i++)
        {
            GameObject button = Make("Option" + i, ui.transform, Vector3.zero);
            button.AddComponent<Button>();
            Make("Text", button.transform, Vector3.zero).AddComponent<Text>();
        }
        // The panel starts inactive, so at first text and option are refused.
        ui.SetActive(false);

        GameObject managers = Make("Managers", null, Vector3.zero);
        DialogController dialogs = managers.AddComponent<DialogController>();
        dialogs.dialogueUI = dialog;
        dialogs.dialogueContainer = managers.AddComponent<DialogContainer>();
        managers.AddComponent<QuestController>();
        managers.AddComponent<InventoryController>();
        InputController input = managers.AddComponent<InputController>();
        // Savable sits on the same object as QuestController and InventoryController, which
        // implement ISavable.
        managers.AddComponent<Savable>();
        input.clickCursor = Sprite(Make("ClickCursor", null, Vector3.zero), null).gameObject.AddComponent<ClickCursor>();
        input.clickCursor.sprites = new[] { Blank("Click1"), Blank("Click2"), Blank("Click3") };
        input.objectCursor = Sprite(Make("ObjectCursor", null, Vector3.zero), null).gameObject.AddComponent<ObjectCursor>();
        // The object cursor's renderer starts disabled, so Screen lists it only once something
        // enables it.
        input.objectCursor.GetComponent<SpriteRenderer>().enabled = false;

        GameObject pool = Make("PoolManager", null, Vector3.zero);
        pool.AddComponent<PoolManager>();
        Make("PoolStorage", pool.transform, Vector3.zero).SetActive(false);
        EffectsSpawner effects = Make("EffectsSpawner", null, Vector3.zero).AddComponent<EffectsSpawner>();
        effects.floatinTextPrefab = Make("FloatingText", null, Vector3.zero);
        effects.floatinTextPrefab.AddComponent<FloatingText>().lifeTime = 1;
        effects.floatinTextPrefab.AddComponent<TextMesh>();
        effects.floatinTextPrefab.AddComponent<MeshRenderer>();
        effects.floatinTextPrefab.AddComponent<Poolable>().poolTag = "FloatingText";
        effects.hitVFX_Prefab = Sprite(Make("HitVFX", null, Vector3.zero), "Hit").gameObject;
        effects.hitVFX_Prefab.AddComponent<TimedObject>().lifeTime = 0.3f;
        effects.hitVFX_Prefab.AddComponent<Poolable>().poolTag = "HitVFX";
        effects.floatinTextPrefab.isPrefab = effects.hitVFX_Prefab.isPrefab = true;

        GameObject player = Make("Player", null, playerStart);
        player.AddComponent<Player>();
        player.AddComponent<NavMeshAgent>();
        player.AddComponent<PlayerDamagable>();
        // The body hangs under a Sprite child offset by Plane, so the player shows at the
        // tilted-plane position of its flat start.
        GameObject playerSprite = Make("Sprite", player.transform, Plane(playerStart));
        playerSprite.AddComponent<PositionAligner>();
        playerSprite.AddComponent<UnitAnimator>();
        playerSprite.AddComponent<Animator>();
        Sprite(Make("Body", playerSprite.transform, Vector3.zero), "Player").gameObject.AddComponent<DynamicSpriteSorter>();

        // The camera sits 14 units back along z at the player's shown start; since the camera's x
        // and y are the screen centre, the player's sprite starts in the middle of the screen.
        GameObject camera = Make("Main Camera", null, PositionAligner.GetPlanePosition(playerStart) - new Vector3(0, 0, 14));
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraConroller>();
    }

    static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        // Parenting comes before the position, so localPosition is taken relative to the parent.
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    // from a flat position to where the object shows, on the tilted plane
    static Vector3 Plane(Vector3 flat)
    {
        // When used as the local position of a child under an unparented, unrotated, unscaled root
        // at flat, this lands the child at GetPlanePosition(flat).
        return PositionAligner.GetPlanePosition(flat) - flat;
    }

    static Sprite Blank(string name)
    {
        // A pivot at the bottom centre with 32 pixels per unit makes each placeholder one unit
        // square, standing on its position.
        Sprite sprite = UnityEngine.Sprite.Create(blank, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0), 32);
        sprite.name = name;
        return sprite;
    }

    static SpriteRenderer Sprite(GameObject go, string sprite)
    {
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        // A null name leaves the renderer without a sprite, which Screen prints as sprite=none.
        sr.sprite = sprite == null ? null : Blank(sprite);
        return sr;
    }

    // a direct child that shows the object and takes its clicks
    static GameObject Clickable(GameObject root, string sprite, bool clickable = true)
    {
        GameObject child = Make("Sprite", root.transform, Plane(root.transform.position));
        Sprite(child, sprite).sortingOrder = SpriteSorter.GetLayerOrder(child.transform);
        BoxCollider2D box = child.AddComponent<BoxCollider2D>();
        // A 1 by 1.5 box raised by 0.75 spans from the bottom-centre pivot up to 1.5 units above
        // it.
        box.size = new Vector2(1, 1.5f);
        box.offset = new Vector2(0, 0.75f);
        box.enabled = clickable;
        // Returns the root, not the child, so callers add their behaviour to the root.
        return root;
    }

    // the NPC's dialog starts at the node of its name
    static void Npc(GameObject root)
    {
        NPC npc = Clickable(root, root.name).AddComponent<NPC>();
        npc.startDialog = root.name;
        // Granny, for example, gets startDialog Granny and an avatar sprite named Granny_Avatar.
        npc.avatar = Blank(root.name + "_Avatar");
    }

    static T Saved<T>(T savable) where T : Component
    {
        savable.gameObject.AddComponent<Savable>();
        return savable;
    }

    static void Ring(DamagableUI damagable)
    {
        GameObject ui = Make("CombatUI", damagable.transform, Vector3.zero);
        // The ring's collider is a child of this CombatUI object, which is how InputController
        // tells a ring click apart and sends it to combat.
        damagable.combatUI = ui.AddComponent<CombatUI>();
        ui.AddComponent<PositionAligner>();
        GameObject ring = Make("Ring", ui.transform, Vector3.zero);
        ring.AddComponent<MeshFilter>();
        ring.AddComponent<MeshRenderer>();
        ring.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 1.6f);
    }

    static void Teleporter(Vector3 at, string scene, Vector3 start)
    {
        Teleporter teleporter = Clickable(Make("Teleporter", null, at), "Teleporter").AddComponent<Teleporter>();
        teleporter.scene = scene;
        teleporter.position = start;
    }

    #endregion
}
