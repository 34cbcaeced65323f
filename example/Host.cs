// The host's part: what the editor and the engine do for a real build. It sets the layer table,
// registers the scenes the scripts load by name and builds each one from code, with blank
// placeholders for art and silent clips for sound, and makes the data assets the scripts read.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;
using Yarn.Unity;

/// <summary>
/// Every scene builder follows the same order: objects are made through Obj, their fields are
/// filled while their roots are still inactive, and Wake is the last call, so nothing awakens half
/// set up. Setup must run before any scene is loaded by name.
/// </summary>
public static class Host
{
    /// <summary>
    /// Layer names go to indices 8 upward in this order, so Solid is 8 and PlayerAttack is 19;
    /// reordering the array renumbers the layers. All three stage names are registered with the
    /// same BuildLevel.
    /// </summary>
    public static readonly string[] Layers = { "Solid", "Semisolid", "Stairs", "Ledges", "Interactable", "Pickups", "Player", "Audio", "PhysicsTriggers", "BodyPush", "AIStop", "PlayerAttack" };
    public static readonly string[] Stages = { "StartingArea", "SlideStart", "Exploraforest" };

    /// <summary>
    /// Two nodes, Sage and BlobDeath; BuildLevel refers to them by these titles as the Sage's start
    /// node and the spawner's death dialogue, so renaming a node means changing those strings too.
    /// </summary>
    public const string Yarn = "title: Sage\n---\nSage: The blob ahead hates visitors.\nSage: Press attack to strike it.\n===\ntitle: BlobDeath\n---\nThe blob melts away.\n===\n";

    /// <summary>
    /// Project settings and the build's scene list: the layer names, the layers that never touch
    /// each other, and a builder for each scene name.
    /// </summary>
    public static void Setup()
    {
        Engine.Reset();
        LayerMask.SetLayerName(0, "Default");
        for (int i = 0; i < Layers.Length; i++)
        {
            // Layer indices 1 to 7 and 20 to 31 get no name here.
            LayerMask.SetLayerName(8 + i, Layers[i]);
        }
        for (int a = 0; a < 32; a++)
        {
            // Starting b at a visits each unordered pair once, since IgnoreLayerCollision applies
            // to both orders of the pair.
            for (int b = a; b < 32; b++)
            {
                // Two layers collide only when each touches the other. Pickups and Player:
                // Touches(Pickups, Player) is true and Touches(Player, Pickups) is true, so they
                // collide. Solid and Player: Touches(Solid, Player) falls through to the last line
                // and is false, so physics ignores that pair.
                Physics2D.IgnoreLayerCollision(a, b, !Touches(a, b) || !Touches(b, a));
            }
        }
        SceneManager.Register("MainMenu", BuildMenu);
        foreach (var stage in Stages)
        {
            // The three stage names build the same layout.
            SceneManager.Register(stage, BuildLevel);
        }
    }

    // Pickups and the player's triggers meet only the player, the player's thrown attacks only
    // what is not the player; a body push meets only another.
    static bool Touches(int a, int b)
    {
        string name = LayerMask.LayerToName(a), other = LayerMask.LayerToName(b);
        // A Pickups layer meets Default only if both sides agree, and Touches(Pickups, Default) is
        // false, so coins, checkpoints and health pickups pass through Default bodies.
        if (name == "Pickups") return other == "Player";
        // The axe is on this layer and the Blob and the crate are on Default, so the axe can hit
        // them. The player's layer is not matched, so the axe passes through the player.
        if (name == "PlayerAttack") return other == "Default";
        if (name == "BodyPush") return other == "BodyPush";
        // Any other layer touches everything from its own side only if it is Player or Default;
        // the other side's answer still decides.
        return name == "Player" || name == "Default";
    }

    public static Sprite Blank()
    {
        // The pivot is centred, and 16 pixels at 16 per unit make a sprite one world unit square.
        return Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f), 16);
    }

    public static AudioClip Silent(string name, float seconds = 0.25f)
    {
        // Mono at 44100 Hz: the default 0.25 s gives 11025 samples, and the 30 s theme gives
        // 1323000. The samples are never written.
        return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
    }

    /// <summary>
    /// Scene roots waiting for Wake, in the order they were made.
    /// </summary>
    static readonly List<GameObject> loading = new List<GameObject>();

    /// <summary>
    /// A new object; a scene root waits inactive until Wake, so that, as in a scene load, every
    /// field is set before any Awake runs.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        if (parent == null)
        {
            // Children made under such a root stay inactive through their parent, so their Awake
            // waits as well.
            go.SetActive(false);
            loading.Add(go);
        }
        go.transform.SetParent(parent);
        // The position is set after parenting, so x and y are world coordinates even for a child.
        go.transform.position = new Vector3(x, y);
        return go;
    }

    public static void Wake()
    {
        // Roots wake in creation order, so the managers, made first by each builder, run Awake
        // before the objects made after them.
        loading.ForEach(go => go.SetActive(true));
        // Emptied so the next scene's builder starts with its own roots only.
        loading.Clear();
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, string layer = null, bool trigger = false)
    {
        // An existing collider is reused, so calling Box again on the same object resizes that
        // collider instead of adding a second one.
        var box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        if (layer != null)
        {
            // With no layer given, the object keeps its current layer, which is Default for a new
            // object.
            go.layer = LayerMask.NameToLayer(layer);
        }
        return box;
    }

    // A body with hitboxes under its Rigidbody2D, a placeholder sprite, an animator and health.
    static Health Body(GameObject go, float w, float h, int maxHP, string layer = null)
    {
        Box(go, w, h, layer);
        // The Rigidbody2D is added after the collider, so the collider moves with this body.
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<SpriteRenderer>().sprite = Blank();
        go.AddComponent<Animator>();
        var health = go.AddComponent<Health>();
        health.MaxHP = maxHP;
        return health;
    }

    static GameObject Ground(string name, float x, float y, float w, float h, string layer = "Solid")
    {
        // The box is centred on x and y. The Floor at 10.5 with width 41 spans -10 to 31, and its
        // top is at 0.
        var go = Obj(name, null, x, y);
        Box(go, w, h, layer);
        return go;
    }

    static T Text<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    static Button MenuButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle MenuToggle(string name, Transform parent, bool on)
    {
        var toggle = Obj(name, parent).AddComponent<Toggle>();
        toggle.isOn = on;
        return toggle;
    }

    // The managers every scene shares: the fader, the scene transition and the audio pool; a
    // level also has the camera rig.
    static void Managers(bool level)
    {
        var overlay = Obj("Overlay").AddComponent<SpriteRenderer>();
        overlay.color = Color.clear;
        // The overlay starts fully transparent.
        overlay.gameObject.AddComponent<OverlayFader>().Overlay = overlay;
        Obj("SceneTransitionManager").AddComponent<SceneTransitionManager>();
        Obj("AudioPool").AddComponent<AudioPool>();
        if (!level)
        {
            return;
        }
        // The hierarchy is Camera Rig, then CameraOffsetRoot, then Main Camera, then Pixel Root.
        // CameraFollow moves the rig and finds this camera among its children.
        var rig = Obj("Camera Rig");
        var follow = rig.AddComponent<CameraFollow>();
        var offset = Obj("CameraOffsetRoot", rig.transform);
        follow.CameraOffsetRoot = offset.transform;
        var cam = Obj("Main Camera", offset.transform);
        var camera = cam.AddComponent<Camera>();
        camera.orthographicSize = 5;
        // A half height of 5 and a 16:9 aspect give a half width of about 8.89, which CameraFollow
        // uses when it fits the view inside a bounds box.
        camera.aspect = 16f / 9f;
        cam.AddComponent<AudioListener>();
        cam.AddComponent<ScreenShake>();
        var pixel = Obj("Pixel Root", cam.transform);
        // 16 matches the pixels per unit of Blank's sprites.
        pixel.AddComponent<PixelPerfectCamera>().assetsPPU = 16;
        pixel.AddComponent<CameraRoot>();
    }

    /// <summary>
    /// The main menu: the stage toggles, the start, hard, options and quit buttons, the options
    /// screen with the volume sliders and the key binding list.
    /// </summary>
    public static void BuildMenu()
    {
        Managers(false);
        var ui = Obj("Menu");
        var menu = ui.AddComponent<MainMenu>();
        // Only the first stage starts switched on.
        menu.Stage1 = MenuToggle("Stage1", ui.transform, true);
        menu.Stage2 = MenuToggle("Stage2", ui.transform, false);
        menu.Forest = MenuToggle("Forest", ui.transform, false);
        MenuButton("Start", ui.transform, menu.StartGame);
        menu.HardButton = MenuButton("Hard", ui.transform, menu.HardMode).gameObject;
        MenuButton("Options", ui.transform, menu.Options);
        MenuButton("Quit", ui.transform, menu.Quit);

        var slider = Engine.Prefab("Slider Row");
        Text<TextMeshProUGUI>("Label", slider.transform);
        Obj("Slider", slider.transform).AddComponent<Slider>();
        var options = Obj("Options", ui.transform);
        // The screen is deactivated on its own, so it stays hidden after Wake activates the Menu
        // root.
        options.SetActive(false);
        options.AddComponent<VolumeOptions>().SliderPrefab = slider;
        menu.OptionsScreen = options;

        var row = Engine.Prefab("Key Row");
        Text<TextMeshProUGUI>("Name", row.transform);
        var key = Obj("Key", row.transform);
        key.AddComponent<Button>();
        Text<TextMeshProUGUI>("Key Text", key.transform);
        var keys = Obj("Keys", ui.transform).AddComponent<KeyBindUI>();
        keys.ListPrefab = row;
        // Program's click command finds buttons by object name; these strings are names given to
        // the key binding list.
        keys.buttons = new[] { "Left", "Right", "Up", "Down", "Jump", "Attack", "Block", "Special" };
        // Every field of the menu is set before any of its Awake calls run.
        Wake();
    }

    static FrameData Frames(string clip, int duration, params AnimationComponent[] components)
    {
        var data = ScriptableObject.CreateInstance<FrameData>();
        data.AnimationClip = clip;
        data.duration = duration;
        // Integer division: a duration of 18 gives frame 9, and 25 would give 12.
        data.cancelFrame = duration / 2;
        data.Components = components;
        return data;
    }

    static AttackPattern Pattern(FrameData data)
    {
        var pattern = ScriptableObject.CreateInstance<AttackPattern>();
        pattern.FrameData = data;
        // An empty chain, not null.
        pattern.Chain = new FrameData[0];
        return pattern;
    }

    static AnimationComponent Strike(int start, int frames, DamageCategory category, AudioClip hit)
    {
        // One clip serves for both hit and miss.
        return new AnimationComponent { startFrame = start, activeFrames = frames, type = AnimationComponentType.strike, DamageCategory = category, powClip = "small", HitSound = hit, MissSound = hit };
    }

    static AnimationComponent Force(int start, float x, float y, float keep = 0.5f)
    {
        // A one-frame push. The default keep of 0.5 applies unless a fourth argument is given; the
        // roll passes 0.
        return new AnimationComponent { startFrame = start, activeFrames = 1, type = AnimationComponentType.addForce, force = new Vector2(x, y), MomentumMultiplier = keep };
    }

    /// <summary>
    /// The player with every component of its jobs: body, health, mana, input, attacks,
    /// animation, sounds and interaction.
    /// </summary>
    public static GameObject Player(float x, float y)
    {
        var go = Obj("Player", null, x, y);
        // A 0.5 by 1 box on the Player layer, with 24 hit points.
        Body(go, 0.5f, 1, 24, "Player").EasyMultiplier = 1;
        // The pivot stands 0.48 above the feet, as a character sprite's would.
        go.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.02f);
        go.AddComponent<Mana>().Max = 120;
        go.AddComponent<PlatformingController>();
        var hit = Silent("hit");
        var attacks = go.AddComponent<AttackController>();
        attacks.NeutralAttack = Pattern(Frames("Jab", 18, Strike(4, 3, DamageCategory.light, hit)));
        attacks.ForwardAttack = Pattern(Frames("Kick", 22, Force(2, 2, 0), Strike(6, 3, DamageCategory.medium, hit)));
        attacks.DownAttack = Pattern(Frames("Sweep", 24, Strike(6, 4, DamageCategory.medium, hit), new AnimationComponent { startFrame = 0, activeFrames = 24, type = AnimationComponentType.groundFriction }));
        attacks.DragonPunch = Pattern(Frames("DragonPunch", 30, new AnimationComponent { startFrame = 0, activeFrames = 6, type = AnimationComponentType.iFrames }, Force(2, 0.5f, 6), Strike(2, 6, DamageCategory.heavy, hit)));
        // Frames has no parameter for these values, so they are set on the pattern's FrameData
        // afterwards.
        attacks.DragonPunch.FrameData.landCancel = true;
        attacks.DragonPunch.FrameData.endLag = 8;
        attacks.AirAttack = Pattern(Frames("AirKick", 20, Strike(3, 8, DamageCategory.medium, hit)));
        attacks.AirAttack.FrameData.landCancel = true;
        attacks.CounterAttack = Pattern(Frames("Counter", 20, new AnimationComponent { startFrame = 0, activeFrames = 10, type = AnimationComponentType.superArmor }, Strike(3, 4, DamageCategory.heavy, hit)));
        attacks.BackRoll = Pattern(Frames("Roll", 24, new AnimationComponent { startFrame = 0, activeFrames = 16, type = AnimationComponentType.iFrames }, Force(0, -4, 0, 0)));
        // From the jab, a neutral cancel goes into the kick pattern.
        attacks.NeutralAttack.NeutralCancel = attacks.ForwardAttack;
        // The chained assignment gives all four sounds the same silent clip.
        attacks.HitConfirmationSound = attacks.SweepSound = attacks.ParrySound = attacks.BlockSound = hit;
        // The kick hitbox is placed 0.7 to the left of the player's world x. It gets no layer, so
        // it stays on Default.
        var kick = Obj("Kick Hitbox", go.transform, x - 0.7f, y);
        attacks.KickHitbox = Box(kick, 1, 0.6f, null, true);
        attacks.Projectile = Axe();
        attacks.AxeUnlocked = true;
        var animator = go.AddComponent<PlatformingAnimator>();
        animator.JumpClip = Engine.Prefab("Jump Dust");
        animator.JumpClip.AddComponent<SpriteRenderer>().sprite = Blank();
        animator.JumpClip.AddComponent<RandomAnimation>().clips = new[] { new AnimationClip { name = "Dust", length = 0.25f } };
        var sounds = go.AddComponent<Sounds>();
        sounds.StepSound = Silent("step");
        sounds.HurtSound = hit;
        go.AddComponent<PlayerOnStruckInvulnerable>();
        var interact = go.AddComponent<InteractController>();
        interact.marker = Obj("Interact Marker", go.transform);
        // The marker is hidden until the interaction code shows it.
        interact.marker.SetActive(false);
        go.AddComponent<PlayerInput>();
        return go;
    }

    static GameObject Axe()
    {
        var axe = Engine.Prefab("Axe");
        axe.AddComponent<SpriteRenderer>().sprite = Blank();
        axe.AddComponent<Projectile>().Direction = new Vector2(-8, 3);
        var hitbox = axe.AddComponent<PassiveHitbox>();
        // On the PlayerAttack layer, the axe collides only with Default objects.
        hitbox.Collider = Box(axe, 0.4f, 0.4f, "PlayerAttack", true);
        hitbox.startActive = true;
        hitbox.damage = 4;
        hitbox.KnocksForward = true;
        return axe;
    }

    static GameObject Blob()
    {
        var blob = Engine.Prefab("Blob");
        // A Default-layer body with 16 HP takes four axe hits at 4 damage each.
        Body(blob, 0.8f, 0.6f, 16);
        var b = blob.AddComponent<Blob>();
        var bump = Obj("Bump", blob.transform);
        b.PassiveHitbox = bump.AddComponent<PassiveHitbox>();
        b.PassiveHitbox.Collider = Box(bump, 0.7f, 0.5f, null, true);
        b.PassiveHitbox.damage = 2;
        b.PassiveHitbox.startActive = true;
        b.StrikeHurtbox = Box(Obj("Strike", blob.transform, -0.6f), 1, 0.6f, null, true);
        b.QuickStrikeHurtbox = Box(Obj("Quick Strike", blob.transform, -0.5f), 0.8f, 0.5f, null, true);
        return blob;
    }

    static GameObject Coin()
    {
        var coin = Engine.Prefab("Coin");
        // On Pickups, a coin collides only with the Player layer.
        Box(coin, 0.2f, 0.2f, "Pickups", true);
        coin.AddComponent<SpriteRenderer>().sprite = Blank();
        coin.AddComponent<Coin>();
        return coin;
    }

    static void Hud(Health player)
    {
        var hud = Obj("HUD");
        var hearts = Obj("Hearts", hud.transform);
        var display = hearts.AddComponent<HeartDisplay>();
        // One list of five sprites, shared with the shield display below.
        display.Sprites = new List<Sprite> { Blank(), Blank(), Blank(), Blank(), Blank() };
        display.Hearts = new List<Image> { Obj("Heart", hearts.transform).AddComponent<Image>() };
        var shield = Obj("Shield", hud.transform).AddComponent<HeartDisplay>();
        shield.Sprites = display.Sprites;
        shield.Hearts = new List<Image> { Obj("Shield Heart", shield.transform).AddComponent<Image>() };
        var health = hud.AddComponent<HealthDisplay>();
        health.Target = player;
        health.Portrait = Obj("Portrait", hud.transform).AddComponent<Image>();
        health.HealthySprite = Blank();
        health.KOSprite = Blank();
        health.HealthSprites = new[] { Blank(), Blank(), Blank() };
        health.HealthBar = hearts;
        health._shieldbar = shield;
        var mana = Obj("Mana Bar", hud.transform);
        mana.AddComponent<ManaBar>().Bar = Obj("Mana Fill", mana.transform).AddComponent<GUIBar>();
        var money = Obj("Money", hud.transform).AddComponent<MoneyCounter>();
        money.Text = Text<TextMeshProUGUI>("Money Text", money.transform);
        // All three coin sounds share one silent clip.
        money.smolCoinClip = money.lastCoinClip = money.bigCoinClip = Silent("coin");
    }

    /// <summary>
    /// The one level, under all three stage names: floor and wall, a semisolid platform, stairs,
    /// a slippery slope, a ledge, the player and its HUD, the managers, a checkpoint, a pit, a
    /// crate of coins, a health pickup, a Blob from a spawner, two talkers and two doors.
    /// </summary>
    public static void BuildLevel()
    {
        Managers(true);
        // The entrance stands where the player is spawned.
        var entrance = Obj("Entrance 1", null, 0, 0.48f).AddComponent<Entrance>();
        entrance.transition = TransitionTypes.Fade;
        // With the collider offset of 0.02 and height 1, the box bottom is at 0.48 + 0.02 - 0.5 =
        // 0, the Floor's top.
        var player = Player(0, 0.48f);
        var health = player.GetComponent<Health>();
        Hud(health);

        var constraints = Obj("Camera Bounds", null, 15, 2);
        // The trigger box spans x -15 to 45 and y -5 to 9, wider and taller than the 17.8 by 10
        // view.
        Box(constraints, 60, 14, null, true);
        constraints.AddComponent<CameraConstraints>();

        var reset = Obj("ResetManager").AddComponent<ResetManager>();
        reset.Player = player.transform;
        var souls = Obj("DarkSouls").AddComponent<DarkSouls>();
        souls.Player = health;
        souls.GameOver = Obj("You Died", souls.transform);
        souls.GameOver.SetActive(false);
        Obj("LocalTransition").AddComponent<LocalTransition>();

        var numbers = Obj("FloatingNumbers").AddComponent<FloatingNumbers>();
        numbers.prefab = Engine.Prefab("Number");
        numbers.prefab.AddComponent<TextMeshPro>();
        numbers.prefab.AddComponent<Animator>();
        var effects = Obj("HitEffectPool").AddComponent<HitEffectPool>();
        // All four effect kinds use one prefab.
        effects.Small = effects.Big = effects.Low = effects.SRK = Engine.Prefab("Hit Effect");

        var music = Obj("Music");
        music.AddComponent<MusicPlayer>();
        music.GetComponent<AudioSource>().loop = true;
        var theme = Obj("Theme").AddComponent<MusicTheme>();
        theme.clip = Silent("theme", 30);

        var dialogue = Obj("Dialogue");
        // The Sage is given the same Yarn text below.
        dialogue.AddComponent<DialogueRunner>().AddScript(new TextAsset(Yarn));
        var lines = dialogue.AddComponent<DialogueUI>();
        lines.Text = Text<TextMeshProUGUI>("Line", dialogue.transform);
        Obj("SpeechBubbler").AddComponent<SpeechBubbler>();

        // Floor from -10 to 31, a pit to 32.5, floor again to 60 with a wall there; a ramp up to
        // 1.5 at 40 and an icy slope down from it.
        Ground("Floor", 10.5f, -0.5f, 41, 1);
        // Centre 46.25 and width 27.5 give 32.5 to 60, leaving a gap from 31 to 32.5. The walls
        // span 60 to 61 and -11 to -10.
        Ground("Far Floor", 46.25f, -0.5f, 27.5f, 1);
        Ground("Wall", 60.5f, 4, 1, 10);
        Ground("Left Wall", -10.5f, 4, 1, 10);
        // The platform is a semisolid spanning x 5 to 7 with its top at 1.2.
        Ground("Platform", 6, 1.1f, 2, 0.2f, "Semisolid");
        var stairs = Obj("Stairs", null, 10, 0);
        stairs.layer = LayerMask.NameToLayer("Stairs");
        // Points are local to the object at (10, 0), so the stair edge runs from (10, 0) to (12,
        // 1). The Landing spans x 12 to 14 with its top at 1.0, meeting the stairs' top end.
        stairs.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(0, 0), new Vector2(2, 1) };
        Ground("Landing", 13, 0.9f, 2, 0.2f, "Semisolid");
        var ramp = Obj("Ramp", null, 36, 0);
        ramp.layer = LayerMask.NameToLayer("Solid");
        // In world space the ramp runs from 36 to 44 and peaks at 1.5 at x 40.
        ramp.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(0, 0), new Vector2(4, 1.5f), new Vector2(8, 0) };
        var ice = Obj("Ice", null, 42, 1);
        // The ice trigger spans x 40 to 44 and y -0.5 to 2.5, covering the down side of the ramp.
        Box(ice, 4, 3, null, true);
        ice.AddComponent<PhysicsZone>().Slippery = true;
        Ground("Ledge Block", 20, 1, 2, 2);
        var ledge = Obj("Ledge", null, 19, 2);
        // The Ledge Block spans x 19 to 21 and y 0 to 2, so this grab point sits on its top left
        // corner.
        Box(ledge, 0.8f, 0.6f, "Ledges", true);
        ledge.AddComponent<WallGrabPoint>();

        // The Checkpoint is on Pickups, so it meets only the player. The Soft Checkpoint stays on
        // Default.
        Box(Obj("Checkpoint", null, 25, 1), 1, 2, "Pickups", true).gameObject.AddComponent<Checkpoint>();
        Box(Obj("Soft Checkpoint", null, 28, 1), 1, 2, null, true).gameObject.AddComponent<SoftCheckpoint>();
        // The pit spans x 30.25 to 33.25 and y -3.5 to -1.5, under the floor gap.
        Box(Obj("Pit", null, 31.75f, -2.5f), 3, 2, null, true).gameObject.AddComponent<SoftReset>();

        var crate = Obj("Crate", null, 4, 0.5f);
        // A Default-layer body with 12 HP and weight 3.
        Body(crate, 0.8f, 0.8f, 12).weight = 3;
        var smash = crate.AddComponent<Smashable>();
        smash.Coins = Coin();
        var gib = Engine.Prefab("Gib");
        gib.AddComponent<SpriteRenderer>().sprite = Blank();
        smash.Gibs = new[] { gib.AddComponent<Projectile>() };

        var pickup = Obj("Health Pickup", null, 26, 0.5f);
        Box(pickup, 0.5f, 0.5f, "Pickups", true);
        var heal = pickup.AddComponent<HealthPickup>();
        heal.Respawn = true;
        heal.Heal = 8;

        var spawner = Obj("Blob Spawner", null, 24, 0.5f).AddComponent<EnemySpawner>();
        spawner.Prefab = Blob();
        spawner.DeathDialogue = "BlobDeath";
        spawner.transition_map = "";

        var sage = Obj("Sage", null, -4, 0.5f);
        Box(sage, 1, 1, "Interactable");
        var talk = sage.AddComponent<InteractableDialoguestarter>();
        talk.YarnFile = new TextAsset(Yarn);
        // Matches the node title "Sage" in the Yarn text.
        talk.StartNode = "Sage";
        var villager = Obj("Villager", null, -7, 0.5f);
        Box(villager, 1, 1, "Interactable");
        villager.AddComponent<InteractableTextBubble>().Text = "Nice weather for blobs.";

        var door = Obj("Door", null, 50, 0.5f);
        Box(door, 1, 1, "Interactable");
        var back = Obj("Back Door", null, 55, 0.5f);
        Box(back, 1, 1, "Interactable");
        // Each door is the other's destination. The back door's component is added inside this
        // line and fetched on the next one.
        door.AddComponent<InteractableDoor>().Destination = back.AddComponent<InteractableDoor>();
        back.GetComponent<InteractableDoor>().Destination = door.GetComponent<InteractableDoor>();
        // Called last, after every field in the level is set.
        Wake();
    }
}
