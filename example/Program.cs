/*
 * Builds a small scene, then drives it frame by frame with scripted input and prints what happens.
 * Scene.Make lets a setup callback fill fields before any Awake runs, and SetSerialized reaches
 * private fields by reflection. Main runs the engine at 60 frames a second until 12 seconds pass
 * or the player is destroyed. It logs each new dialogue line as it appears and every object's
 * health once a second.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's loading of a scene: each object is configured while inactive, then switched on.
/// </summary>
public static class Scene
{
    /// <summary>
    /// As masks these become 1 &lt;&lt; 8 = 256 and 1 &lt;&lt; 9 = 512, which is what the scripts
    /// below receive.
    /// </summary>
    public const int PlayerLayer = 8;
    public const int WallLayer = 9;

    // An object with a circle collider of radius 0.5 and a T; left inactive, it is a prefab.
    public static T Make<T>(float x, float y, Action<T> setup = null, int layer = 0, bool active = true) where T : Component
    {
        GameObject obj = new GameObject(typeof(T).Name) { layer = layer };
        // Switched off before any component is added, so no Awake runs until setup has filled the
        // fields; for example maxHealth 400 is set before Health.Awake copies it into
        // CurrentHealth.
        obj.SetActive(false);
        obj.transform.position = new Vector2(x, y);
        obj.AddComponent<CircleCollider2D>();
        T component = obj.AddComponent<T>();
        setup?.Invoke(component);
        obj.SetActive(active);
        return component;
    }

    public static void Wall(float x, float y, float radius)
    {
        GameObject wall = new GameObject("Wall") { layer = WallLayer };
        wall.transform.position = new Vector2(x, y);
        wall.AddComponent<CircleCollider2D>().radius = radius;
    }

    // A solid collider to bounce off walls and a trigger hitbox to hit with.
    public static Wave WavePrefab() => Make<Wave>(0f, 0f, w =>
    {
        // Resizes the collider Make added; the trigger added next is a second CircleCollider2D on
        // the same object.
        w.GetComponent<CircleCollider2D>().radius = 0.2f;
        CircleCollider2D hitbox = w.gameObject.AddComponent<CircleCollider2D>();
        hitbox.isTrigger = true;
        hitbox.radius = 0.3f;
    }, active: false);

    public static WebProjectile WebPrefab() =>
        Make<WebProjectile>(0f, 0f, w => w.GetComponent<CircleCollider2D>().isTrigger = true, active: false);

    public static DialogueUI DialogueUI(GameObject panel) => Make<DialogueUI>(0f, 50f, d =>
    {
        // The panel must be set before activation, since DialogueUI.Awake hides it; the Text and
        // Image go onto the panel, where Main reads the Text back.
        SetSerialized(d, "panel", panel);
        SetSerialized(d, "lineText", panel.AddComponent<Text>());
        SetSerialized(d, "portraitImage", panel.AddComponent<Image>());
    });

    /// <summary>
    /// Finds only a non-public instance field declared on the target's runtime type; with a wrong
    /// name GetField returns null and SetValue throws NullReferenceException.
    /// </summary>
    public static void SetSerialized(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}

/// <summary>
/// Runs one scene for 12 seconds of frames with scripted input.
/// </summary>
internal static class Program
{
    /// <summary>
    /// who == null uses the engine's equality, so a destroyed component prints defeated; a live one
    /// must carry a Health.
    /// </summary>
    private static string Status(string name, Component who) =>
        $"{name} {(who == null ? "defeated" : who.GetComponent<Health>().CurrentHealth.ToString())}";

    private static void Main()
    {
        PlayerController player = Scene.Make<PlayerController>(0f, 0f, p =>
        {
            p.wavePrefab = Scene.WavePrefab();
            p.GetComponent<Health>().maxHealth = 400f;
        }, Scene.PlayerLayer);
        // At (6, 0) with radius 1, this lies on the straight line between the player at (0, 0) and
        // the spider at (10, 0).
        Scene.Wall(6f, 0f, 1f);

        SpiderEnemy spider = Scene.Make<SpiderEnemy>(10f, 0f, s =>
        {
            s.webProjectilePrefab = Scene.WebPrefab();
            s.obstacleLayers = 1 << Scene.WallLayer;
            s.gameObject.AddComponent<EnemyNavigator2D>().obstacleLayers = 1 << Scene.WallLayer;
        });
        ShardStrike shard = Scene.Make<ShardStrike>(0f, 0f, s => s.targetLayers = 1 << Scene.PlayerLayer, active: false);
        GameObject meleeWarning = new GameObject("Melee Warning");
        StoneGuardian guardian = Scene.Make<StoneGuardian>(-9f, -4f, g => { g.shardPrefab = shard; g.meleeWarning = meleeWarning; });
        GameObject attackWarning = new GameObject("Attack Warning");
        TreeEnemy tree = Scene.Make<TreeEnemy>(5f, 5f, t => { t.attackWarning = attackWarning; t.targetLayers = 1 << Scene.PlayerLayer; });
        // Created after the player, so EnemyController.Awake, which looks a player up only once,
        // finds it; speed 1 instead of the default 2.5.
        EnemyController slime = Scene.Make<EnemyController>(-6f, 8f, e => e.moveSpeed = 1f);

        GameObject panel = new GameObject("Dialogue Panel");
        Scene.DialogueUI(panel);
        Text text = panel.GetComponent<Text>();
        Scene.Make<StoryDialogueStarter>(0f, 60f, s => Scene.SetSerialized(s, "lines", new[] { "The forest has gone quiet.", "Find out why." }));
        GameObject gate = new GameObject("Gate");
        GameObject openGate = new GameObject("Open Gate");
        openGate.SetActive(false);
        // Vertical 1 from frame 72 until frame 102 asks for 30 frames at moveSpeed 5, which is 2.5
        // units, this trigger's height.
        Scene.Make<StoryDialogueTrigger>(0f, 2.5f, t =>
        {
            Scene.SetSerialized(t, "lines", new[] { "An old shrine hums with power.", "The gate ahead opens." });
            Scene.SetSerialized(t, "enableAfterDialogue", new[] { openGate });
            Scene.SetSerialized(t, "disableAfterDialogue", new[] { gate });
        });

        (float time, Action input)[] script =
        {
            (0.5f, () => Input.PressButton("Submit")),
            (1f, () => Input.PressButton("Submit")),
            (1.2f, () => Input.SetAxis("Vertical", 1f)),
            (1.7f, () => Input.SetAxis("Vertical", 0f)),
            (2.5f, () => Input.PressButton("Submit")),
            (3f, () => Input.PressButton("Submit")),
            (3.2f, () => Input.SetAxis("Horizontal", 1f)),
            (3.3f, () => Input.SetAxis("Horizontal", 0f)),
            (3.5f, () => Input.PressButton("Fire1")),
            (5.2f, () => Input.PressButton("Fire1")),
        };
        string shownLine = null;

        // player != null turns false once the player's object is destroyed, which ends the run
        // early.
        for (int frame = 1; frame <= 12 * 60 && player != null; frame++)
        {
            // A step fires on the frame equal to its time times 60, rounded: 0.5 s is frame 30 and
            // 1.2 s is frame 72. Input is set before Step, so this frame's Update sees it.
            Array.ForEach(script, step => { if (Mathf.RoundToInt(step.time * 60f) == frame) step.input(); });
            EngineLoop.Step(1f / 60f);

            if (panel.activeSelf && text.text != shownLine)
            {
                Console.WriteLine($"[{frame / 60f:F2}s] {text.text}");
            }

            // Reset to null while the panel is hidden, so a reopened dialogue prints its first
            // line even if it matches the last one shown.
            shownLine = panel.activeSelf ? text.text : null;

            if (frame % 60 == 0)
            {
                // Step may have just destroyed the player, so the && guards IsImmobilized; frame /
                // 60 is integer division and gives whole seconds.
                Console.WriteLine($"[{frame / 60}s] {Status("player", player)}, rooted {player != null && player.IsImmobilized}, gate open {openGate.activeSelf}"
                    + $" | {Status("spider", spider)}, {Status("guardian", guardian)}, {Status("tree", tree)}, {Status("slime", slime)}");
            }
        }

        Console.WriteLine(player == null ? "The player has fallen." : "The scene ran for 12 seconds.");
    }
}
