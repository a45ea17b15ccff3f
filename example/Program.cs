// The start: does the host's part on the engine stand-in. It builds the six scenes from the src/
// components, loads scene 0 and runs the frame loop on commands read from standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps no state between commands: each command looks up its objects again, so its answer follows
/// whatever scene the engine has active.
/// </summary>
public static class Game
{
    static void Main()
    {
        Console.WriteLine(Start());
        for (string line; (line = Console.ReadLine()) != null;) Console.WriteLine(Do(line));
    }

    /// <summary>Hands the scenes to the SceneManager and loads the start menu.</summary>
    public static string Start()
    {
        // Destroys every object left from an earlier run and drops any queued load, so Start can
        // be called again.
        Engine.Reset();
        // Build indexes 1 to 4 share the level builder and 0 and 5 share the menu builder, so
        // scenes of one kind differ only in their build index.
        SceneManager.scenes = new Action[] { Menu, Level, Level, Level, Level, Menu };
        // This only queues the load. The first frame in Step builds scene 0 and wakes its
        // behaviours, and Step's second frame gives them Start and Update.
        SceneManager.LoadScene(0);
        return Step();
    }

    static void Menu()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        var menu = new GameObject("Menu");
        menu.AddComponent<Button>();
        menu.AddComponent<StartScene>();
        var music = new GameObject("StartBGM");
        var menuMusic = Clip("menu");
        music.AddComponent<AudioSource>().clip = menuMusic;
        Set(music.AddComponent<StartBGM>(), "levelBGM", menuMusic);
    }

    /// <summary>
    /// Runs on every level load, so each load makes a new GameSession, Canvas and AudioManager
    /// beside any that components kept from an earlier scene.
    /// </summary>
    static void Level()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("GameSession").AddComponent<GameSession>();
        var hud = new GameObject("Canvas");
        hud.AddComponent<Canvas>();
        var ui = hud.AddComponent<UIScript>();
        // The Image is the panel that Step reports; starting it at 0 makes a fresh level read
        // panel 0.00.
        hud.AddComponent<Image>().fillAmount = 0f;
        // Both texts sit on one object, where GetComponent would find only the first, so the
        // UIScript fields are wired directly.
        ui.livesText = hud.AddComponent<TextMeshProUGUI>();
        ui.scoreText = hud.AddComponent<TextMeshProUGUI>();
        var music = new GameObject("AudioManager");
        music.AddComponent<AudioSource>();
        Set(music.AddComponent<AudioManager>(), "levelBGM", new[] { Clip("level1"), Clip("level2"), Clip("level3") });
        var coin = Thing("Coin", trigger: true);
        coin.AddComponent<Animator>();
        Set(coin.AddComponent<CoinPickup>(), "coinPickupSFX", Clip("coin"));
        var exit = Thing("Exit", tag: "Exit", trigger: true);
        exit.AddComponent<LevelExit>();
        exit.AddComponent<Animator>();

        var player = new GameObject("Player") { layer = LayerMask.NameToLayer("Player") };
        var movement = player.AddComponent<PlayerMovement>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();
        // The capsule is what commands call body and the box is feet; Colliders picks them by
        // type, so their order here does not matter.
        player.AddComponent<CapsuleCollider2D>();
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<AudioSource>();
        Set(movement, "mySpriteRenderer", player.AddComponent<SpriteRenderer>());
        var gun = new GameObject("Gun").transform;
        gun.position = new Vector3(1f, 0f, 0f);
        Set(movement, "gun", gun);
        Set(movement, "animationClip", new AnimationClip { name = "bulletSpin" });
        Set(movement, "dieSFX", Clip("die"));
        Set(movement, "jumpSFX", Clip("jump"));
        Set(movement, "exitSFX", Clip("exit"));
        // Level runs inside a scene load, so behaviours added now wait for Awake until the build
        // ends. The bullet is out of the scene list by then, so its Bullet gets neither Awake nor
        // Update, while each clone is woken as Instantiate adds it.
        var bullet = Engine.Prefab(new GameObject("Bullet"));
        bullet.AddComponent<Bullet>();
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(movement, "bullet", bullet);

        var enemy = Thing("Enemy", "Enemies", "Enemy", true);
        enemy.AddComponent<EnemyMovement>();
        enemy.AddComponent<Rigidbody2D>();
        Thing("Ground", "Ground");
        Thing("Ladder", "ClimbLadder", trigger: true);
        Thing("Spikes", "Hazards");
        Thing("Mushroom", tag: "Bouncing");
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static GameObject Thing(string name, string layer = "Default", string tag = "Untagged", bool trigger = false)
    {
        var thing = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
        thing.AddComponent<BoxCollider2D>().isTrigger = trigger;
        return thing;
    }

    /// <summary>Sets a serialized field, as a scene file does.</summary>
    static void Set(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

    /// <summary>Carries out one command, runs the frames it needs and answers with the status line.</summary>
    public static string Do(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless, and a blank line gives no
        // words, which ends in the unknown-command answer.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture makes 2.5 mean two and a half in any locale; text that is not a
        // number throws FormatException, which is answered below.
        float Number(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        var player = Object.FindObjectOfType<PlayerMovement>();
        try
        {
            switch (w.Length == 0 ? "" : w[0])
            {
                // Each when guard checks the word count, so a known word with the wrong number of
                // arguments falls through to default.
                case "click" when w.Length == 2:
                    var menu = Object.FindObjectOfType<StartScene>();
                    if (menu == null) return "no button here";
                    menu.OnClicked(w[1]);
                    break;
                case "move" when w.Length == 3:
                case "jump" when w.Length == 1:
                case "fire" when w.Length == 1:
                    if (player == null) return "no player here";
                    if (w[0] == "move") player.gameObject.SendMessage("OnMove", new InputValue(new Vector2(Number(1), Number(2))));
                    else player.gameObject.SendMessage(w[0] == "jump" ? "OnJump" : "OnFire", new InputValue(1f));
                    break;
                case "touch" when w.Length == 3:
                case "leave" when w.Length == 3:
                    // Every collider of one name meets every collider of the other: touch Player
                    // Coin makes two contacts, one from the capsule and one from the box, and each
                    // sends its own enter messages.
                    var a = Colliders(w[1]);
                    var b = Colliders(w[2]);
                    if (a.Length == 0 || b.Length == 0) return "no such object";
                    foreach (var x in a)
                        foreach (var y in b)
                            if (w[0] == "touch") Engine.Touch(x, y); else Engine.Leave(x, y);
                    break;
                case "wait" when w.Length == 2:
                    // Rounds seconds to frames and runs all but the last, which Step adds. For
                    // example, wait 2.5 gives 125 frames, 124 here and one in Step, plus one more
                    // if that frame loads a scene. wait 0 still runs Step's frame.
                    for (int frames = (int)Math.Round(Number(1) / Time.deltaTime); frames > 1; frames--) Engine.Frame();
                    break;
                default:
                    return "unknown command: see the README";
            }
        }
        catch (FormatException)
        {
            return "not a number";
        }
        return Step();
    }

    static Collider2D[] Colliders(string name)
    {
        // Both feet and body look up Player. A name with no object gives an empty array, which Do
        // answers with no such object; only the first object of a name is used.
        var colliders = GameObject.Find(name is "feet" or "body" ? "Player" : name)?.GetComponents<Collider2D>() ?? new Collider2D[0];
        return name switch
        {
            "feet" => colliders.OfType<BoxCollider2D>().ToArray(),
            "body" => colliders.OfType<CapsuleCollider2D>().ToArray(),
            _ => colliders,
        };
    }

    /// <summary>One frame, and one more when it loaded a scene so the new one starts and updates.</summary>
    static string Step()
    {
        // Frame is true when it loaded a scene; the extra frame runs Start and a first Update in
        // the new scene before the status is read.
        if (Engine.Frame()) Engine.Frame();
        var status = "scene " + SceneManager.GetActiveScene().buildIndex;
        var ui = Object.FindObjectOfType<UIScript>();
        if (ui != null) status += " | " + ui.livesText.text + ", " + ui.scoreText.text;
        var player = Object.FindObjectOfType<PlayerMovement>();
        if (player != null)
        {
            var animator = player.GetComponent<Animator>();
            status += $" | velocity {player.GetComponent<Rigidbody2D>().velocity} facing {player.transform.localScale.x}"
                + (animator.GetBool("isRunning") ? " running" : "") + (animator.GetBool("isClimbing") ? " climbing" : "");
        }
        var panel = Object.FindObjectOfType<Image>();
        if (panel != null) status += $" | panel {panel.fillAmount:F2}";
        // A level's AudioManager source comes first, then the menu's StartBGM source; with
        // neither, the music part is left off.
        var music = Object.FindObjectOfType<AudioManager>()?.GetComponent<AudioSource>() ?? Object.FindObjectOfType<StartBGM>()?.GetComponent<AudioSource>();
        return music == null ? status : status + " | music " + music.clip.name;
    }
}
