using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds the scene in code as the engine would load it. Every root is made
/// inactive, its serialized fields are set, and only then is it woken.
/// </summary>
public class DemoScene
{
    public const int PlayerLayer = 3, GroundLayer = 6, PlatformLayer = 7;

    public GameObject Player, Shooter, Platform, LobbyPanel, InPlayPanel, ImpactPrefab;
    public PlayerData Data;
    public PlayerController2D Controller;
    public Rigidbody2D Body;
    public Animator Animator;
    public InputAction Move, Jump, Crouch, Previous;
    public Camera Camera;
    public CameraManager CameraManager;
    public Image MaskBarPanel;
    private readonly List<GameObject> _roots = new List<GameObject>();

    public static DemoScene Build()
    {
        Engine.Clear();
        var scene = new DemoScene();

        var sound = scene.Make("Sound", 0f, 0f);
        sound.AddComponent<AudioSource>();
        var clips = new List<AudioClip>();
        foreach (var clipName in new[] { "PlayerJump", "DASH_SOUND", "Invincibility", "Heal" })
            clips.Add(new AudioClip { name = clipName }); // blank placeholders
        Serialize(sound.AddComponent<Sound>(), "_clips", clips);

        var canvas = scene.Make("Canvas", 0f, 0f);
        scene.LobbyPanel = scene.Make("LobbyPanel", 0f, 0f, canvas.transform);
        scene.LobbyPanel.AddComponent<Image>();
        var playerInfo = scene.Make("PlayerInfo", 0f, 0f, scene.LobbyPanel.transform).AddComponent<TMP_Text>();
        scene.InPlayPanel = scene.Make("InPlayPanel", 0f, 0f, canvas.transform);
        scene.InPlayPanel.SetActive(false);
        var maskBar = scene.Make("MaskBar", 0f, 0f, scene.InPlayPanel.transform);
        scene.MaskBarPanel = maskBar.AddComponent<Image>();
        var maskBarScript = maskBar.AddComponent<PlayerMaskBar>();

        var gameManager = scene.Make("GameManager", 0f, 0f);
        gameManager.AddComponent<GameManager>();
        var states = gameManager.AddComponent<GameStateManager>();
        Serialize(states, "_lobbyPanel", scene.LobbyPanel);
        Serialize(states, "_inPlayPanel", scene.InPlayPanel);
        Serialize(states, "_playerInfo", playerInfo);

        var ground = scene.Make("Ground", 0f, -0.5f);
        ground.layer = GroundLayer;
        ground.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);

        scene.Platform = scene.Make("Platform", -6f, 1.25f);
        scene.Platform.layer = PlatformLayer;
        scene.Platform.AddComponent<BoxCollider2D>().size = new Vector2(3f, 0.5f);
        var platformBody = scene.Platform.AddComponent<Rigidbody2D>();
        platformBody.bodyType = RigidbodyType2D.Kinematic;
        platformBody.linearVelocity = new Vector2(1f, 0f);

        scene.Shooter = scene.Make("Shooter", 8f, 0.5f);
        scene.Shooter.AddComponent<BoxCollider2D>();

        scene.Data = new PlayerData("Player1", new InputDevice(), new Color(0.2f, 0.6f, 1f), Entity.Team.Red);
        scene.MakePlayer(scene.Data, maskBarScript);

        var cameraObject = scene.Make("Main Camera", 0f, 0f);
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        scene.Camera = cameraObject.AddComponent<Camera>();
        scene.Camera.orthographic = true;
        scene.CameraManager = cameraObject.AddComponent<CameraManager>();
        scene.CameraManager.enableAutoZoom = true;
        scene.CameraManager.Targets = new List<Transform> { scene.Player.transform, scene.Shooter.transform };

        // A prefab: never woken itself, only copied.
        scene.ImpactPrefab = new GameObject("Impact");
        scene.ImpactPrefab.SetActive(false);

        foreach (var root in scene._roots) root.SetActive(true);
        return scene;
    }

    private void MakePlayer(PlayerData data, PlayerMaskBar maskBar)
    {
        Player = Make(data.PlayerName, 0f, 0.5f);
        Player.layer = PlayerLayer;
        Body = Player.AddComponent<Rigidbody2D>();
        Player.AddComponent<BoxCollider2D>();
        var sensor = Make("Sensor", 0f, 0.5f, Player.transform).AddComponent<BoxCollider2D>();
        sensor.isTrigger = true;
        var input = Player.AddComponent<PlayerInput>();
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerControls.inputactions"));
        input.actions = InputActionAsset.FromJson(json);
        var map = input.actions.FindActionMap("Player", true);
        (Move, Jump, Crouch, Previous) = (map.FindAction("Move"), map.FindAction("Jump"), map.FindAction("Crouch"), map.FindAction("Previous"));
        Animator = Player.AddComponent<Animator>();

        var masks = new List<PowerMask>();
        foreach (var type in new[] { PowerMask.MaskType.Heal, PowerMask.MaskType.Godmode, PowerMask.MaskType.Beam })
        {
            var mask = Player.AddComponent<PowerMask>();
            mask.MaskPower = type;
            masks.Add(mask);
        }
        var player = Player.AddComponent<Player>();
        player.PlayerColor = data.PlayerColor;
        Serialize(player, "_powerMasks", masks);
        Serialize(player, "_healEffect", Make("HealEffect", 0f, 0.5f, Player.transform).AddComponent<ParticleSystem>());
        Serialize(player, "_godEffect", Make("GodEffect", 0f, 0.5f, Player.transform).AddComponent<ParticleSystem>());
        Serialize(player, "_maskBar", maskBar);

        Controller = Player.AddComponent<PlayerController2D>();
        Controller.groundMask = 1 << GroundLayer;
        Controller.movingPlatformMask = 1 << PlatformLayer;
        Controller.groundCheckLeft = Make("GroundCheckLeft", -0.45f, 0f, Player.transform).transform;
        Controller.groundCheckCenter = Make("GroundCheckCenter", 0f, 0f, Player.transform).transform;
        Controller.groundCheckRight = Make("GroundCheckRight", 0.45f, 0f, Player.transform).transform;
        var visual = Make("Visual", 0f, 0.5f, Player.transform);
        visual.AddComponent<SpriteRenderer>();
        Controller.visualRoot = visual.transform;
        Controller.respawnPoint = Make("RespawnPoint", 0f, 0.5f).transform;
        Serialize(Controller, "_playerAnimator", Animator);
    }

    /// <summary>The shooter fires a projectile of this damage at the player.</summary>
    public Projectile2D Shoot(int damage)
    {
        var from = Shooter.transform.position;
        var to = Player.transform.position;
        float dx = to.x - from.x, dy = to.y - from.y, length = MathF.Max(MathF.Sqrt(dx * dx + dy * dy), 1e-4f);
        var shot = Make("Projectile", from.x, from.y);
        var box = shot.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.2f, 0.2f);
        box.isTrigger = true;
        var body = shot.AddComponent<Rigidbody2D>();
        body.bodyType = RigidbodyType2D.Kinematic;
        body.linearVelocity = new Vector2(dx / length, dy / length) * 15f;
        var projectile = shot.AddComponent<Projectile2D>();
        projectile.damage = damage;
        projectile.hitMask = (1 << PlayerLayer) | (1 << GroundLayer);
        projectile.impactVfxPrefab = ImpactPrefab;
        projectile.owner = Shooter;
        shot.SetActive(true);
        return projectile;
    }

    public static void Wait(float seconds) => Engine.Step((int)Math.Round(seconds / Time.deltaTime));

    public string Status()
    {
        var camera = Camera.transform.position;
        return $"t={Time.time:0.00} pos={Player.transform.position} vel={Body.linearVelocity} " +
            $"grounded={Animator.GetBool("IsGrounded")} health={Controller.CurrentHealth} lives={Controller.lives} " +
            $"god={Controller.IsGod} dashing={Controller.IsDashing} active={Player.activeSelf} " +
            $"camera={camera} size={Camera.orthographicSize:0.00} lobby={LobbyPanel.activeSelf} inplay={InPlayPanel.activeSelf}";
    }

    // A root waits, inactive, until the whole scene is set; a child wakes with its root.
    private GameObject Make(string name, float x, float y, Transform parent = null)
    {
        var made = new GameObject(name);
        if (parent == null)
        {
            made.SetActive(false);
            _roots.Add(made);
        }
        made.transform.SetParent(parent);
        made.transform.position = new Vector3(x, y, 0f);
        return made;
    }

    // What the scene loader does with a private [SerializeField].
    private static void Serialize(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
