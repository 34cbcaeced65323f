/*
 * Tests enemy behaviour by building a small scene, assembling enemies from layered builders and
 * stepping the engine frame by frame. Each test reads animator states, health, positions and which
 * scripts are enabled. The builders stack: Body gives a collider, rigidbody, renderer, animator
 * and a 40-HP Health. Walker adds movement and an attack player, and Fighter adds a move picker
 * fed with MoveOption assets made by Opt, Pat, Fd and C. Scene sets the shared rig and player
 * fields, so it runs before any builder in the tests that use them. Host.Wake follows the setup,
 * and a second call follows any enemy added later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    /// <summary>
    /// Parent of the camera; tests move it to put an enemy on or off camera, for example to x 20 to
    /// hide one.
    /// </summary>
    Transform rig;
    /// <summary>
    /// The player's controller, set by Scene; tests read its Health to measure hits and move its
    /// transform.
    /// </summary>
    PlatformingController player;

    // A floor, the player, a camera at the origin, floating numbers and a reset manager.
    void Scene(float px = 0, float py = 0.5f)
    {
        // Pins the difficulty to 1 so the numbers asserted below are measured at one fixed level.
        Difficulty.Value = 1;
        player = Host.Player(px, py).GetComponent<PlatformingController>();
        Host.Box(Host.Obj("Floor", null, 0, -0.5f), 60, 1, "Solid");
        rig = Host.Obj("Rig").transform;
        Host.Obj("Cam", rig).AddComponent<Camera>().gameObject.AddComponent<ScreenShake>();
        var fx = Host.Obj("FX").AddComponent<HitEffectPool>();
        fx.Small = fx.Big = fx.Low = fx.SRK = Engine.Prefab("Pow");
        var n = Host.Obj("Numbers").AddComponent<FloatingNumbers>();
        n.prefab = Engine.Prefab("N");
        n.prefab.AddComponent<TMPro.TextMeshPro>();
        n.prefab.AddComponent<Animator>();
        // The reset manager follows the player's transform; the CeilingBlob and Beehive tests call
        // Reset on it later.
        Host.Obj("Reset").AddComponent<ResetManager>().Player = player.transform;
    }

    /// <summary>
    /// Base of every enemy builder: a box collider at (x, y) with a rigidbody, sprite renderer,
    /// animator and a Health of 40 max HP. The default y 0.5 is the height every standing enemy
    /// uses.
    /// </summary>
    static GameObject Body(float x, float y = 0.5f)
    {
        var go = Host.Obj("Enemy", null, x, y);
        Host.Box(go, 0.8f, 1);
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Animator>();
        go.AddComponent<Health>().MaxHP = 40;
        return go;
    }

    /// <summary>
    /// Adds a child "Hit" box 0.6 units left of the body's current position, at the same height,
    /// and returns its collider for use as an attack hitbox.
    /// </summary>
    static Collider2D Hitbox(GameObject go)
    {
        var p = go.transform.position;
        return Host.Box(Host.Obj("Hit", go.transform, p.x - 0.6f, p.y), 0.8f, 0.8f, null, true);
    }

    /// <summary>
    /// A Body that can move, through MobileEnemy, and play attack patterns that strike through the
    /// Hitbox above.
    /// </summary>
    static GameObject Walker(float x)
    {
        var go = Body(x);
        go.AddComponent<MobileEnemy>();
        go.AddComponent<AttackPatternPlayer>().Hitbox = Hitbox(go);
        return go;
    }

    /// <summary>
    /// A Walker driven by an EnemyMovePicker whose movement choices are the given options. The
    /// easy, hard and recovery lists start as empty arrays rather than null, and a test fills one
    /// in where it needs it. The EnemyAnimator is handed Grounded and Blocking, the two bools the
    /// tests read back.
    /// </summary>
    static EnemyMovePicker Fighter(float x, params MoveOption[] moves)
    {
        var go = Walker(x);
        var ai = go.AddComponent<EnemyMovePicker>();
        ai.MovementOptions = moves;
        ai.EasyOptions = ai.HardOptions = ai.RecoveryOptions = new MoveOption[0];
        go.AddComponent<EnemyAnimator>().triggers = new List<string> { "Grounded", "Blocking" };
        return ai;
    }

    // A patrolling guard: BasicAI with a Sentry (or an AggroRadius), passive Patrol and active Chase.
    static BasicAI Guard(float x, bool aggro = false)
    {
        var go = Walker(x);
        // aggro picks how the guard notices the player: an AggroRadius box instead of a Sentry.
        // Sentry_SpotsInFrontInSightOnCamera shows what a Sentry needs: the player ahead,
        // unblocked and on camera.
        if (aggro)
        {
            go.AddComponent<AggroRadius>();
        }
        else
        {
            go.AddComponent<Sentry>();
        }
        var patrol = go.AddComponent<Patrol>();
        patrol.leftBound = -1;
        patrol.rightBound = 1;
        var ai = go.AddComponent<BasicAI>();
        ai.PassiveScripts = new MonoBehaviour[] { patrol };
        ai.ActiveScripts = new MonoBehaviour[] { go.AddComponent<Chase>() };
        return ai;
    }

    /// <summary>
    /// A Fighter with no movement options, plus Sentry, Patrol, Chase and SleepyWolf; WolfAI is
    /// added last and returned.
    /// </summary>
    static WolfAI Wolf(float x)
    {
        var go = Fighter(x).gameObject;
        go.AddComponent<Sentry>();
        go.AddComponent<Patrol>();
        go.AddComponent<Chase>();
        go.AddComponent<SleepyWolf>();
        return go.AddComponent<WolfAI>();
    }

    /// <summary>
    /// Blob with a child "Bump" passive hitbox of damage 2 that starts active; its strike and
    /// quick-strike hurtboxes share one Hitbox.
    /// </summary>
    static Blob MakeBlob(float x)
    {
        var go = Body(x);
        var b = go.AddComponent<Blob>();
        // The bump sits at y 0.5, the same height Body(x) gives the blob by default.
        var bump = Host.Obj("Bump", go.transform, x, 0.5f);
        b.PassiveHitbox = bump.AddComponent<PassiveHitbox>();
        b.PassiveHitbox.Collider = Host.Box(bump, 0.7f, 0.5f, null, true);
        b.PassiveHitbox.damage = 2;
        b.PassiveHitbox.startActive = true;
        b.StrikeHurtbox = b.QuickStrikeHurtbox = Hitbox(go);
        return b;
    }

    /// <summary>
    /// Makes a prefab named by name carrying a Projectile with Direction (x, y). Enemies spawn
    /// clones of it, which tests find under the name followed by "(Clone)".
    /// </summary>
    static Projectile Shot(string name, float x, float y)
    {
        var p = Engine.Prefab(name).AddComponent<Projectile>();
        p.Direction = new Vector2(x, y);
        return p;
    }

    /// <summary>
    /// Knight whose sword is a child projectile at height 1 that starts inactive. Job14 reads the
    /// sword turning active as the toss and inactive again as the catch.
    /// </summary>
    static Knight MakeKnight(float x)
    {
        var go = Body(x);
        var k = go.AddComponent<Knight>();
        k.StrikeHitbox = Hitbox(go);
        var sword = Host.Obj("Sword", go.transform, x, 1);
        k.SwordProjectile = sword.AddComponent<Projectile>();
        sword.SetActive(false);
        k.ShockwavePrefab = Engine.Prefab("Wave");
        return k;
    }

    /// <summary>
    /// One hitbox serves both the strike and the counter. Thrown rocks are clones of a "Rock"
    /// projectile with zero direction, spawned from a child "Mouth" at height 1.
    /// </summary>
    static Otyugh MakeOtyugh(float x)
    {
        var go = Body(x);
        var o = go.AddComponent<Otyugh>();
        o.StrikeHitbox = o.CounterHitbox = Hitbox(go);
        o.ProjetileSpawnPoint = Host.Obj("Mouth", go.transform, x, 1);
        o.Projectile = Shot("Rock", 0, 0);
        return o;
    }

    /// <summary>
    /// A thin "Solid" box at x standing on the floor; tests place it between an enemy and the
    /// player to break line of sight.
    /// </summary>
    static GameObject Wall(float x) => Host.Box(Host.Obj("Wall", null, x, 1.5f), 0.1f, 3, "Solid").gameObject;

    static T New<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

    /// <summary>
    /// FrameData asset for one clip of duration frames, with cancelFrame fixed at 3 and the given
    /// timed components.
    /// </summary>
    static FrameData Fd(string clip, int duration, params AnimationComponent[] cs)
    {
        var f = New<FrameData>();
        f.AnimationClip = clip;
        f.duration = duration;
        f.cancelFrame = 3;
        f.Components = cs;
        return f;
    }

    /// <summary>
    /// AttackPattern that plays f and then the chain in order; Pattern_ChainRunsUnlessFlinched
    /// checks that a flinch stops the chain.
    /// </summary>
    static AttackPattern Pat(FrameData f, params FrameData[] chain)
    {
        var p = New<AttackPattern>();
        p.FrameData = f;
        p.Chain = chain;
        return p;
    }

    /// <summary>
    /// Sets only the type and the start and length of the active window; callers fill in force or
    /// prefab where a type needs them.
    /// </summary>
    static AnimationComponent C(AnimationComponentType type, int start, int frames = 2) => new AnimationComponent { type = type, startFrame = start, activeFrames = frames };

    /// <summary>
    /// MoveOption with the given reach and vertical limits maxy 1 and miny -1; other fields keep
    /// their defaults unless a test sets them.
    /// </summary>
    static MoveOption Opt(AttackPattern p, float reach = 2)
    {
        var o = New<MoveOption>();
        o.AttackPattern = p;
        o.reach = reach;
        o.maxy = 1;
        o.miny = -1;
        return o;
    }

    /// <summary>
    /// Steps at most frames frames and stops as soon as done is true, then asserts done. done
    /// therefore runs once more in the assert, which matters for a condition with side effects,
    /// such as Job14's peak-height tracker.
    /// </summary>
    static void Until(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Engine.Frame();
        }
        Assert.True(done());
    }

    /// <summary>
    /// Every live component of type T on an object with exactly this name; spawned clones are found
    /// through their "(Clone)" suffix.
    /// </summary>
    static T[] All<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.name == name).ToArray();

    /// <summary>
    /// Applies a plain hit of damage and stun frames straight to the target's Health, with no
    /// hitbox or attacker involved.
    /// </summary>
    static void Hurt(Component c, int damage = 3, int stun = 10) => c.GetComponent<Health>().Hurt(new AttackData { Damage = damage, StunFrames = stun });

    // Runs frames, listing each state the animator enters.
    static List<string> Seen(Animator a, int frames)
    {
        var seen = new List<string>();
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            // Records only changes of state, so a state held for many frames appears once. A state
            // entered and left between two frames is never recorded.
            if (seen.LastOrDefault() != a.CurrentState)
            {
                seen.Add(a.CurrentState);
            }
        }
        return seen;
    }

    [Fact]
    public void Job10_EnemyPicksAndPlaysItsMove()
    {
        Scene();
        // Fighter at x 1 whose only move, "Slash", lasts 20 frames with a strike from frame 4; the
        // player stands at x 0, inside the default reach of 2.
        var ai = Fighter(1, Opt(Pat(Fd("Slash", 20, C(AnimationComponentType.strike, 4)))));
        Host.Wake();
        var seen = Seen(ai.GetComponent<Animator>(), 40);
        Assert.Contains("Slash", seen);
        Assert.Equal(22, player.GetComponent<Health>().HPLeft);
        Assert.True(ai.GetComponent<Animator>().GetBool("Grounded"));
    }

    [Fact]
    public void Pattern_HopLandCancelsOnTheAnimator()
    {
        Scene();
        // A single-frame upward force of 6 at frame 0 makes the hop. Duration 200 is longer than
        // the 100-frame wait below, so only the landing cancel can end the attack in time.
        var hop = C(AnimationComponentType.addForce, 0, 1);
        hop.force = new Vector2(0, 6);
        var f = Fd("Hop", 200, hop);
        f.landCancel = true;
        var a = Fighter(1, Opt(Pat(f))).GetComponent<Animator>();
        // Jump is set by hand before waking; the test then checks it has been cleared once Hop
        // plays.
        a.SetTrigger("Jump");
        Host.Wake();
        Until(() => a.CurrentState == "Hop");
        Assert.False(a.GetBool("Jump"));
        Until(() => a.GetBool("LandCancel"), 100);
        Assert.False(a.GetComponent<AttackPatternPlayer>().Attacking);
    }

    /// <summary>
    /// The user sits at the origin, dx and dy place the target, and run is the target's horizontal
    /// momentum. Against the valid base row, height 1 or -1.5, being airborne, chance 0 and
    /// distance 2.5 each make the option invalid. Momentum changes the result: dx 3 passes with run
    /// -3, while dx 0.3 fails with run 3.
    /// </summary>
    [Theory]
    [InlineData(1.5f, 0, 0, true, 1, true)]
    [InlineData(2.5f, 0, 0, true, 1, false)]
    [InlineData(0.3f, 0, 3, true, 1, false)]
    [InlineData(1, 1, 0, true, 1, false)]
    [InlineData(1, -1.5f, 0, true, 1, false)]
    [InlineData(3, 0, -3, true, 1, true)]
    [InlineData(1, 0, 0, false, 1, false)]
    [InlineData(1, 0, 0, true, 0, false)]
    public void MoveOption_Valid(float dx, float dy, float run, bool grounded, float chance, bool valid)
    {
        Mobile user = new GameObject().AddComponent<Mobile>(), target = new GameObject().AddComponent<Mobile>();
        user.ForceGrounded(grounded);
        target.transform.position = new Vector3(dx, dy);
        target.HMomentum = run;
        var o = Opt(Pat(Fd("M", 1)));
        o.minimumRange = 0.5f;
        o.anticipation = 0.5f;
        o.chance = chance;
        Assert.Equal(valid, o.Valid(user, target));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Pattern_ChainRunsUnlessFlinched(bool struck)
    {
        Scene();
        // Wind then Lunge, 15 frames each. In the struck case the fighter takes a hit with 30 stun
        // frames during Wind, and Lunge must then be absent from the next 30 frames.
        var ai = Fighter(1.5f, Opt(Pat(Fd("Wind", 15), Fd("Lunge", 15))));
        Host.Wake();
        var a = ai.GetComponent<Animator>();
        Until(() => a.CurrentState == "Wind");
        if (struck)
        {
            Hurt(ai, 3, 30);
        }
        Assert.Equal(!struck, Seen(a, 30).Contains("Lunge"));
    }

    [Theory]
    [InlineData(1f, true)]
    [InlineData(2.4f, false)]
    public void Pattern_NeutralCancelNeedsAHit(float x, bool hits)
    {
        Scene();
        var move = Pat(Fd("Jab", 20, C(AnimationComponentType.strike, 1)));
        move.NeutralCancel = Pat(Fd("Follow", 10));
        var a = Fighter(x, Opt(move, 3)).GetComponent<Animator>();
        Host.Wake();
        Until(() => a.CurrentState == "Jab");
        Assert.Equal(hits, Seen(a, 25).Contains("Follow"));
    }

    [Fact]
    public void Components_ForceArmourAndSpawn()
    {
        Scene();
        // Rush lasts 40 frames: a one-frame push of 5 at frame 0, super armour over all 40 frames,
        // and a Shard spawned at frame 2. The fighter is at 2.5 with reach 3 and the player at 0.
        var force = C(AnimationComponentType.addForce, 0, 1);
        force.force = new Vector2(5, 0);
        var spawn = C(AnimationComponentType.spawnObject, 2, 1);
        spawn.prefab = Engine.Prefab("Shard");
        // The prefab faces +1, yet the clone is asserted to face -1, toward the player, so the
        // clone's facing does not come from the prefab.
        spawn.prefab.transform.SetForward(1);
        var ai = Fighter(2.5f, Opt(Pat(Fd("Rush", 40, force, C(AnimationComponentType.superArmor, 0, 40), spawn)), 3));
        Host.Wake();
        var body = ai.GetComponent<MobileEnemy>();
        Until(() => All<Transform>("Shard(Clone)").Length > 0);
        var shard = All<Transform>("Shard(Clone)").Single();
        // The shard appears 0.4 to 0.7 units to the left of the body, the side facing the player.
        Assert.InRange(body.transform.position.x - shard.position.x, 0.4f, 0.7f);
        Assert.Equal(-1, shard.Forward());
        var ad = new AttackData { Damage = 3, ForceAndDirection = 3, StunFrames = 30 };
        body.Health.Hurt(ad);
        // Under super armour the hit counts as blocked and causes no flinch. The body's momentum
        // is still below -4, and Rush keeps playing.
        Assert.True(ad.blocked && !body.Flinching && body.HMomentum < -4);
        Assert.Equal("Rush", ai.GetComponent<Animator>().CurrentState);
    }

    [Fact]
    public void Picker_BlocksOnRecoveryThenCounters()
    {
        Scene();
        // Reach 0.1 keeps the slash short of the player one unit away, so the fighter waits until
        // it is hurt.
        var ai = Fighter(1, Opt(Pat(Fd("Slash", 20)), 0.1f));
        ai.blockOnRecover = true;
        ai.RecoveryOptions = new[] { Opt(Pat(Fd("Counter", 20))) };
        Host.Wake();
        var a = ai.GetComponent<Animator>();
        Frames(5);
        Hurt(ai);
        Assert.Equal("Flinch", a.CurrentState);
        // After the flinch, blockOnRecover raises Blocking, and the next hit is reported as
        // blocked before the recovery option "Counter" plays.
        Until(() => a.GetBool("Blocking"));
        var ad = new AttackData { Damage = 3, StunFrames = 10 };
        ai.GetComponent<Health>().Hurt(ad);
        Assert.True(ad.blocked);
        Assert.Equal(16, ai.GetComponent<Health>().HPLeft);
        Assert.Contains("Counter", Seen(a, 30));
    }

    [Fact]
    public void Job11_PatrolTurnsSpotsAndChases()
    {
        Scene();
        var ai = Guard(-4);
        ai.gameObject.AddComponent<LookAtPlayer>();
        Host.Wake();
        var body = ai.GetComponent<MobileEnemy>();
        // After 60 frames the guard is still patrolling and already past -4.5, so it has walked
        // left, away from the player at 0.
        Frames(60);
        Assert.True(body.transform.position.x < -4.5f && ai.GetComponent<Patrol>().enabled);
        Until(() => ai.GetComponent<Chase>().enabled);
        Assert.False(ai.GetComponent<Patrol>().enabled);
        Assert.True(body.FaceRight);
        var x = body.transform.position.x;
        Frames(30);
        Assert.True(body.transform.position.x > x + 1);
        Assert.Equal(0.99f, ai.GetComponent<Animator>().GetFloat("Look"));
    }

    /// <summary>
    /// The player stands at 0. It is spotted from an enemy at 3 in front and at -0.8 just behind,
    /// but not from -3 behind or from 6.5. A wall at 1.5 hides it, and so does a camera moved to
    /// 20.
    /// </summary>
    [Theory]
    [InlineData(3, false, 0, true)]
    [InlineData(-3, false, 0, false)]
    [InlineData(-0.8f, false, 0, true)]
    [InlineData(6.5f, false, 0, false)]
    [InlineData(3, true, 0, false)]
    [InlineData(3, false, 20, false)]
    public void Sentry_SpotsInFrontInSightOnCamera(float x, bool wall, float camX, bool spots)
    {
        Scene();
        var go = Body(x);
        go.AddComponent<MobileEnemy>().Suspend = true;
        int spotted = 0;
        go.AddComponent<Sentry>().OnSpot += () => spotted++;
        if (wall)
        {
            Wall(1.5f);
        }
        rig.position = new Vector3(camX, 0);
        Host.Wake();
        Frames(80);
        Assert.Equal(spots, spotted > 0);
    }

    [Fact]
    public void BasicAI_TurnsPassiveAfterThreeMisses()
    {
        Scene();
        // The guard at 3 has a wall at 1.5 between it and the player, so hurting it is what turns
        // on Chase. It still chases 120 frames later and is back on Patrol by 190.
        var ai = Guard(3);
        Wall(1.5f);
        Host.Wake();
        Frames(5);
        Hurt(ai);
        Frames(120);
        Assert.True(ai.GetComponent<Chase>().enabled);
        Frames(70);
        Assert.True(ai.GetComponent<Patrol>().enabled && !ai.GetComponent<Chase>().enabled);
    }

    [Theory]
    [InlineData(4, 0.5f, true)]
    [InlineData(6, 0.5f, false)]
    [InlineData(1, 3, false)]
    public void AggroRadius_WakesInItsBox(float x, float y, bool wakes)
    {
        Scene();
        var ai = Guard(x, true);
        ai.GetComponent<Mobile>().Suspend = true;
        ai.transform.position = new Vector3(x, y);
        Host.Wake();
        Frames(30);
        Assert.Equal(wakes, ai.GetComponent<Chase>().enabled);
    }

    [Fact]
    public void Group_WakesAllMembersAndReturnsToPatrol()
    {
        Scene();
        // Members stand at 3 and 5, and the one at 5 is turned to face right, away from the
        // player; the test still requires both to wake.
        var members = new[] { Fighter(3), Fighter(5) };
        members[1].transform.SetForward(1);
        foreach (var m in members)
        {
            m.gameObject.AddComponent<Sentry>();
            m.gameObject.AddComponent<Patrol>();
            m.gameObject.AddComponent<Chase>();
        }
        Host.Obj("Group", null, 4).AddComponent<Group>().Members = members;
        Host.Wake();
        Frames(1);
        Assert.True(members.All(m => !m.GetComponent<Chase>().enabled && !m.enabled));
        Until(() => members.All(m => m.GetComponent<Chase>().enabled && m.enabled));
        Assert.True(members.All(m => !m.GetComponent<Patrol>().enabled));
        // Moving the player far left lets both members drop back to Patrol, with Chase and the
        // picker off, within 30 frames.
        player.transform.position = new Vector3(-8, 0.5f);
        Frames(30);
        Assert.True(members.All(m => m.GetComponent<Patrol>().enabled && !m.GetComponent<Chase>().enabled && !m.enabled));
    }

    [Fact]
    public void Job12_SleepyWolfWakesAndAttacks()
    {
        Scene();
        var wolf = Wolf(3.5f);
        wolf.sleep = true;
        // Behind a wall, woken more than 3 s in: it attacks though it does not see the player.
        Wall(1.9f);
        Host.Wake();
        var a = wolf.GetComponent<Animator>();
        Frames(190);
        Assert.Equal("DeadRest", a.CurrentState);
        Assert.False(wolf.GetComponent<Chase>().enabled || wolf.GetComponent<Sentry>().enabled);
        // The player walks right toward the wall and the wolf for 30 frames; afterwards the wolf
        // must be in WakeUp.
        Hold(30, KeyCode.RightArrow);
        Assert.Equal("WakeUp", a.CurrentState);
        Frames(80);
        Assert.True(wolf.GetComponent<Chase>().enabled && wolf.GetComponent<EnemyMovePicker>().enabled);
        Assert.False(wolf.GetComponent<SleepyWolf>().enabled);
        Assert.NotNull(wolf.GetComponent<Mobile>().BodyPush);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Wolf_SpottingAttacksOnlyIfStillSeen(bool wall)
    {
        Scene();
        // The wolf stands at 0.8, close to the player at 0, and the optional wall at 0.32 stands
        // between them. It spots the player either way, but raises Alert and chases only when
        // nothing blocks the view.
        var wolf = Wolf(0.8f);
        if (wall)
        {
            Wall(0.32f);
        }
        Host.Wake();
        Frames(150);
        Assert.True(wolf.GetComponent<Animator>().GetBool("Spot"));
        Assert.Equal(!wall, wolf.GetComponent<Animator>().GetBool("Alert"));
        Assert.Equal(!wall, wolf.GetComponent<Chase>().enabled);
    }

    [Fact]
    public void Job13_BlobCreepsBumpsFlinchesAndHops()
    {
        Scene();
        // The blob starts at -2 facing right; its bump must bring the player to 22 HP while the
        // blob keeps creeping past -1.5.
        var blob = MakeBlob(-2);
        blob.transform.SetForward(1);
        Host.Wake();
        var hp = player.GetComponent<Health>();
        Until(() => hp.HPLeft == 22);
        Assert.True(blob.FaceRight && blob.transform.position.x > -1.5f);
        Frames(40);
        // One frame of X is the player's hit that makes the blob flinch and drop below 20 HP.
        Hold(1, KeyCode.X);
        Until(() => blob.Flinching, 30);
        Assert.True(blob.Health.HPLeft < 20);
        var a = blob.GetComponent<Animator>();
        // After the flinch the blob sets MiniJump and then leaves the ground.
        Until(() => a.GetBool("MiniJump"), 120);
        Until(() => !blob.Grounded, 60);
    }

    // A killing hit while the blob still flinches from the last one knocks it out all the same.
    [Fact]
    public void Blob_KilledWhileFlinchingIsKnockedOut()
    {
        Scene();
        var blob = MakeBlob(3);
        Host.Wake();
        Frames(2);
        Hurt(blob, 3, 30);
        Frames(2);
        Assert.True(blob.Flinching);
        Hurt(blob, 40);
        Assert.True(blob.GetComponent<Animator>().GetBool("KO"));
        Assert.False(blob.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void CeilingBlob_DripsDieAndReset()
    {
        Scene();
        // The ceiling blob hangs at y 4. Drip is set by frame 57, and the drop appears within the
        // next 20 frames straight below at x 3. It then falls more than 0.2 in 10 frames.
        var go = Body(3, 4);
        var drip = go.AddComponent<CeilingBlob>();
        drip.Drop = Shot("Drop", 0, 0);
        Host.Wake();
        Frames(57);
        Assert.True(go.GetComponent<Animator>().GetBool("Drip"));
        Assert.Empty(All<Projectile>("Drop(Clone)"));
        Frames(20);
        var drop = All<Projectile>("Drop(Clone)").Single().transform;
        var y = drop.position.y;
        Assert.Equal(3, drop.position.x, 3);
        Frames(10);
        Assert.True(drop.position.y < y - 0.2f);
        // 40 damage equals the 40 max HP from Body. The object is inactive 40 frames later, and
        // ResetManager.Reset brings it back with KO cleared.
        Hurt(drip, 40);
        Frames(40);
        Assert.False(go.activeSelf);
        ResetManager.Instance.Reset();
        Assert.True(go.activeSelf && !drip.GetComponent<Health>().KO);
    }

    [Theory]
    [InlineData(0, 2)]
    [InlineData(20, 0)]
    public void BossBlob_ShootsOnlyOnCamera(float camX, int shots)
    {
        Scene();
        var go = Body(-7.5f);
        var boss = go.AddComponent<BossBlob>();
        boss.TopTentacle = boss.BottomTentacle = go.GetComponent<Animator>();
        boss.ProjectilePrefab = Shot("Spit", -5, 2);
        boss.ProjectileSpawnAnchor = go.transform;
        rig.position = new Vector3(camX, 0);
        Host.Wake();
        Frames(110);
        var spit = All<Projectile>("Spit(Clone)");
        Assert.Equal(shots, spit.Length);
        Assert.All(spit, s => Assert.True(s.transform.position.x > -7));
        Assert.Equal(shots > 0, boss.transform.position.x > -7.4f);
    }

    [Fact]
    public void Job14_KnightTossesAndCatchesItsSword_OtyughThrowsAtThePlayer()
    {
        // The player starts at (3, 2.8), on a ledge at y 2.2 directly above the knight at x 3.
        Scene(3, 2.8f);
        Host.Box(Host.Obj("Ledge", null, 3, 2.2f), 2, 0.2f, "Solid");
        var knight = MakeKnight(3);
        Host.Wake();
        var sword = knight.SwordProjectile.gameObject;
        Until(() => sword.activeSelf, 120);
        float top = 0;
        // Each check folds the sword's current height into top, so the wait ends once the sword is
        // inactive again, with top holding its peak.
        Until(() => (top = Mathf.Max(top, sword.transform.position.y)) > 0 && !sword.activeSelf, 150);
        Assert.True(top > 3 && sword.transform.position.y > 0 && knight.GetComponent<Animator>().GetBool("Grab"));
        // The Otyugh is added after the first Wake, so a second Host.Wake follows.
        MakeOtyugh(7);
        Host.Wake();
        Until(() => All<Projectile>("Rock(Clone)").Length > 0, 120);
        var rock = All<Projectile>("Rock(Clone)").Single().transform;
        var start = rock.position;
        Frames(20);
        // The rock moves left toward the player and upward within 20 frames, even though Shot gave
        // the prefab a zero Direction.
        Assert.True(rock.position.x < start.x - 0.5f && rock.position.y > start.y + 0.5f);
    }

    [Fact]
    public void Knight_StrikesAndSendsAShockwaveAhead()
    {
        Scene();
        // The knight stands at -0.8, left of the player at 0. Its wave appears at (0.2, 0), 1 unit
        // to its right, heading right, and the strike leaves the player at 18 HP.
        var knight = MakeKnight(-0.8f);
        Host.Wake();
        Until(() => knight.GetComponent<Animator>().GetBool("Attack"), 60);
        Until(() => All<Transform>("Wave(Clone)").Length > 0, 90);
        Assert.Equal(18, player.GetComponent<Health>().HPLeft);
        var wave = All<Transform>("Wave(Clone)").Single();
        Assert.True(Vector2.Distance(new Vector2(0.2f, 0), wave.position) < 0.01f);
        Assert.Equal(1, wave.Forward());
    }

    [Fact]
    public void Otyugh_BlocksAHitThenCounters()
    {
        Scene();
        var otyugh = MakeOtyugh(1);
        Host.Wake();
        var a = otyugh.GetComponent<Animator>();
        Frames(5);
        Hurt(otyugh);
        Frames(40);
        Assert.True(a.GetBool("Block") && !a.GetBool("Counter"));
        // The player goes from 24 to 21, so the counter costs the player 3 HP.
        Assert.Equal(24, player.GetComponent<Health>().HPLeft);
        Frames(70);
        Assert.True(a.GetBool("Counter") && !a.GetBool("Strike"));
        Assert.Equal(21, player.GetComponent<Health>().HPLeft);
    }

    [Fact]
    public void Job15_FlyersWakeOnCameraFollowCircleAndCharge()
    {
        Scene();
        // The bee at 12 stays put while the camera is at 0 and chases after the rig moves to 8.
        // The ring stays 0.5 to 1.1 units from its start (-3, 3). The head starting at -6 heads
        // right with a vertical swing under 0.51.
        var bee = Body(12, 2).AddComponent<FlyingEnemy>();
        bee.gameObject.AddComponent<AirFollow>();
        var ring = Body(-3, 3).AddComponent<FlyingEnemy>();
        ring.gameObject.AddComponent<AirCircle>();
        var head = Body(-6, 1.5f);
        Host.Obj("Bite", head.transform, -6, 1.5f).AddComponent<PassiveHitbox>();
        var medusa = head.AddComponent<MedusaHead>();
        medusa.Speed = 2;
        medusa.Wobble = 1;
        Host.Wake();
        Frames(60);
        Assert.Equal(12, bee.transform.position.x, 3);
        Assert.True(head.transform.position.x > -5.2f && head.transform.Forward() == 1 && Mathf.Abs(head.transform.position.y - 1.5f) < 0.51f);
        rig.position = new Vector3(8, 0);
        Frames(200);
        Assert.True(bee.transform.position.x < 7 && ring.transform.position.y < 2.6f);
        Assert.InRange(Vector2.Distance(ring.transform.position, new Vector2(-3, 3)), 0.5f, 1.1f);
    }

    [Fact]
    public void Beehive_SendsItsBeeWhileOnCameraAndRevivesOnReset()
    {
        Scene();
        // The bee prefab is a small box with Health, FlyingEnemy and AirFollow; the hive spawns
        // one clone of it within two frames.
        var hive = Body(3, 2);
        var fab = Engine.Prefab("Bee");
        Host.Box(fab, 0.4f, 0.4f);
        fab.AddComponent<Health>();
        fab.AddComponent<FlyingEnemy>();
        var b = hive.AddComponent<Beehive>();
        b.BeeFab = fab.AddComponent<AirFollow>();
        Host.Wake();
        Frames(2);
        var bee = All<AirFollow>("Bee(Clone)").Single();
        Assert.Same(player.transform, bee.Target);
        // With the camera rig at 20 the hive is off camera, and the bee's target switches from the
        // player to the hive.
        rig.position = new Vector3(20, 0);
        Frames(2);
        Assert.Same(hive.transform, bee.Target);
        rig.position = Vector3.zero;
        Frames(2);
        Assert.Same(player.transform, bee.Target);
        Hurt(b, 100);
        Assert.False(hive.GetComponent<Collider2D>().enabled || b.enabled);
        // After Reset the old bee tests false, as Unity reports a destroyed object, and exactly
        // one new clone exists, with the hive revived.
        ResetManager.Instance.Reset();
        Frames(1);
        Assert.False(bee);
        Assert.Single(All<AirFollow>("Bee(Clone)"));
        Assert.True(b.enabled && hive.GetComponent<Collider2D>().enabled && !hive.GetComponent<Health>().KO);
    }
}
