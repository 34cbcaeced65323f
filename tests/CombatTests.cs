/*
 * Drives combat through simulated input and direct Hurt and Heal calls, then checks the damage
 * taken, the animator states and when the player regains control. Dummy and Spike place a Health
 * target or an always-active hitbox near the player. Attack turns a short step string into held
 * keys ending in the attack key, Clip reads the animator's current state, and StepsToControl
 * counts 0.02 s steps until InControl returns. Several theories vary one setting, such as a cancel
 * window, end lag, ice or player state, and compare the outcome across cases.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    static Health Dummy(float x, int hp = 40, float easy = 1)
    {
        var go = Host.Obj("Dummy", null, x, 0.5f);
        Host.Box(go, 0.5f, 1);
        go.AddComponent<SpriteRenderer>();
        var health = go.AddComponent<Health>();
        // hp and easy are stored as MaxHP and EasyMultiplier before Host.Wake;
        // Health_EasyDifficultyScalesMaxHP reads MaxHP back afterwards.
        health.MaxHP = hp;
        health.EasyMultiplier = easy;
        Host.Wake();
        return health;
    }

    static GameObject Spike(float x, int damage)
    {
        var go = Host.Obj("Spike", null, x, 0.5f);
        var spike = go.AddComponent<PassiveHitbox>();
        spike.Collider = Host.Box(go, 0.5f, 1, null, true);
        // With startActive the hitbox hurts from the start: a 5-damage spike gives an unguarded
        // player a Loss of 5, and a 6-damage spike gives 4 while the player blocks.
        spike.startActive = true;
        spike.damage = damage;
        Host.Wake();
        return go;
    }

    // Each step is held 3 frames: letters L R D J (jump) or "-" for none; the last step also presses Attack.
    static void Attack(string steps)
    {
        var list = steps.Split(' ');
        for (int i = 0; i < list.Length; i++)
        {
            // Other characters map to KeyCode.None and are dropped, so "-" holds nothing. For "R D
            // DR" this holds Right, then Down, then Down, Right and X together.
            var keys = list[i].Select(c => c == 'L' ? KeyCode.LeftArrow : c == 'R' ? KeyCode.RightArrow : c == 'D' ? KeyCode.DownArrow : c == 'J' ? KeyCode.Z : KeyCode.None).Where(k => k != KeyCode.None);
            Hold(3, i == list.Length - 1 ? keys.Append(KeyCode.X).ToArray() : keys.ToArray());
        }
    }

    static string Clip(Component c) => c.GetComponent<Animator>().CurrentState;

    // Fixed steps of 0.02 s until the player is back in control.
    static int StepsToControl(PlatformingController p)
    {
        float start = Time.timeSinceLevelLoad;
        for (int i = 0; i < 200 && !p.InControl; i++)
        {
            Engine.Frame(0.02f);
        }
        // Elapsed time divided by 0.02 gives the step count: 0 when the player is already in
        // control, at most 200 when control never returns.
        return Mathf.RoundToInt((Time.timeSinceLevelLoad - start) / 0.02f);
    }

    [Fact]
    public void Job04_PlayerAttacks()
    {
        var p = Level();
        var dummy = Dummy(1);
        // The hit from this motion is expected to deal 6, make the player invulnerable and stop
        // time at timeScale 0, with a hit effect spawned.
        Attack("R D DR");
        Assert.Equal("DragonPunch", Clip(p));
        Assert.True(p.GetComponent<AttackController>().Invulnerable);
        Assert.Equal(6, dummy.Loss);
        Assert.Equal(0, Time.timeScale);
        Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Hit Effect(Clone)");
        Frames(30);
        // Thirty frames later the player is expected off the ground.
        Assert.False(p.Grounded);
    }

    /// <summary>
    /// A lone press gives Jab, L gives Kick, D gives Sweep and the L D R motion gives Roll. A jump
    /// followed by three empty steps attacks in the air as AirKick, yet the same motion made in the
    /// air still gives Roll.
    /// </summary>
    [Theory]
    [InlineData("-", "Jab")]
    [InlineData("L", "Kick")]
    [InlineData("D", "Sweep")]
    [InlineData("L D R", "Roll")]
    [InlineData("J - - -", "AirKick")]
    [InlineData("J - L D R", "Roll")]
    public void Attack_KeysPickPattern(string steps, string clip)
    {
        var p = Level();
        Attack(steps);
        Frames(2);
        Assert.Equal(clip, Clip(p));
    }

    [Theory]
    [InlineData(true, "Kick")]
    [InlineData(false, "Jab")]
    public void Attack_CancelsOnlyAfterHit(bool target, string clip)
    {
        var p = Level();
        // The dummy at x -1 gets hit by the jab; only then does a second X press 20 frames later
        // switch the clip to Kick.
        if (target) Dummy(-1);
        Attack("-");
        Frames(20);
        Hold(3, KeyCode.X);
        Assert.Equal(clip, Clip(p));
    }

    [Theory]
    [InlineData(0, 5, Precondition.hit, true, 2)]
    [InlineData(0, 2, Precondition.hit, true, 17)]
    [InlineData(3, 0, Precondition.any, false, 3)]
    [InlineData(3, 2, Precondition.miss, true, 17)]
    [InlineData(3, 2, Precondition.miss, false, 3)]
    [InlineData(0, 1, Precondition.air, false, 17)]
    [InlineData(5, 1, Precondition.ground, false, 5)]
    public void Attack_ComponentWindowsAndPreconditions(int start, int active, Precondition pre, bool target, int steps)
    {
        var p = Level();
        if (target) Dummy(-1);
        // The neutral attack gets a 1-frame strike on frame 2 plus a cancel window taken from the
        // data, and cases where the cancel does not apply expect 17 steps. A window of frames 0
        // and 1 ends before the strike, so its hit precondition fails, while 0 to 4 catches the
        // hit and gives 2. A miss window gives 3 only without a target, air never fires on the
        // ground, and ground from frame 5 gives 5.
        p.GetComponent<AttackController>().NeutralAttack.FrameData.Components = new[]
        {
            new AnimationComponent { startFrame = 2, activeFrames = 1, type = AnimationComponentType.strike },
            new AnimationComponent { startFrame = start, activeFrames = active, precondition = pre, type = AnimationComponentType.cancelAnimation },
        };
        // Press and release take one 0.02 s frame each before the count starts.
        Input.Press(KeyCode.X);
        Engine.Frame(0.02f);
        Input.Release(KeyCode.X);
        Engine.Frame(0.02f);
        Assert.Equal(steps, StepsToControl(p));
    }

    [Theory]
    [InlineData(8, "LandCancel")]
    [InlineData(12, "FlinchLand")]
    public void Attack_LandCancelThenEndLag(int endLag, string shown)
    {
        var p = Level();
        // endLag 8 is expected to show LandCancel and 12 FlinchLand on landing, either as the
        // state or as an animator bool. Control returns endLag steps after touching down, give or
        // take one.
        p.GetComponent<AttackController>().AirAttack.FrameData.endLag = endLag;
        p.GetComponent<AttackController>().AirAttack.FrameData.duration = 60;
        Attack("J - - -");
        // Steps 0.02 s at a time until grounded, at most 100 steps.
        for (int i = 0; i < 100 && !p.Grounded; i++)
        {
            Engine.Frame(0.02f);
        }
        Assert.True(Clip(p) == shown || p.GetComponent<Animator>().GetBool(shown));
        Assert.InRange(StepsToControl(p), endLag, endLag + 1);
    }

    [Theory]
    [InlineData(true, -0.2f)]
    [InlineData(false, -2)]
    public void Attack_ForceCutOnSlipperyGround(bool ice, float momentum)
    {
        var p = Level();
        var zone = Host.Obj("Ice Patch", null, 0, 0.5f);
        Host.Box(zone, 4, 2, null, true);
        // A PhysicsZone around the player's start, whose Slippery flag is the tested variable.
        zone.AddComponent<PhysicsZone>().Slippery = ice;
        Host.Wake();
        Frames(2);
        var attacks = p.GetComponent<AttackController>();
        // The neutral attack plays the forward pattern, so an X press with no direction uses that
        // pattern's force.
        attacks.NeutralAttack = attacks.ForwardAttack;
        Attack("-");
        Frames(3);
        // On ice the momentum three frames in is expected to be a tenth of the -2 reached on
        // normal ground, to three decimal places.
        Assert.Equal(momentum, p.HMomentum, 3);
    }

    [Fact]
    public void Job05_BlockParryCounter()
    {
        var p = Level();
        // C is pressed here and never released in this test.
        Input.Press(KeyCode.C);
        Frames(5);
        Assert.True(p.GetComponent<AttackController>().Blocking);
        var spike = Spike(0, 6);
        Frames(3);
        UnityEngine.Object.Destroy(spike);
        // The 6-damage spike costs 4 while blocking.
        Assert.Equal(4, p.Health.Loss);
        Assert.True(p.GetComponent<Animator>().GetBool("Block"));
        Hold(3, KeyCode.X);
        Frames(10);
        // An attack press after being hit while blocking is expected to play Counter.
        Assert.Equal("Counter", Clip(p));
    }

    // With no counter pattern, a press in the counter window is ignored, and one after the
    // blockstun plays a jab: the press is used up, so it does not cancel the jab once it hits.
    [Fact]
    public void Block_AttackPressFromBlockPlaysOnePattern()
    {
        var p = Level();
        var attacks = p.GetComponent<AttackController>();
        attacks.CounterAttack = null;
        // cancelFrame 4 would let a press cancel the jab after it hits; ending on Jab with the
        // dummy's Loss at 2 shows the used-up press did not.
        attacks.NeutralAttack.FrameData.cancelFrame = 4;
        var dummy = Dummy(-1);
        Input.Press(KeyCode.C);
        Frames(5);
        var spike = Spike(0, 6);
        Frames(3);
        UnityEngine.Object.Destroy(spike);
        Hold(3, KeyCode.X);
        Frames(30);
        // C is still held from the start, so blocking is on again when the second press comes.
        Assert.True(attacks.Blocking);
        Hold(3, KeyCode.X);
        Frames(20);
        Assert.Equal("Jab", Clip(p));
        Assert.Equal(2, dummy.Loss);
    }

    [Theory]
    [InlineData(3, 5)]
    [InlineData(30, 4)]
    public void Block_ParriesOnlyWhenFreshHalfASecondApart(int gap, int loss)
    {
        var p = Level();
        // C is held for 24 frames, released for gap frames, then pressed again 3 frames before the
        // hit. After a 30-frame gap the 6-damage hit costs 4, the same as the fresh block in
        // Job05. After only 3 frames it costs 5, as a block held 30 frames does in
        // Struck_PlayerStateAdjustsDamage.
        Hold(24, KeyCode.C);
        Frames(gap);
        Input.Press(KeyCode.C);
        Frames(3);
        p.Health.Hurt(new AttackData { Damage = 6, StunFrames = 20 });
        Assert.Equal(loss, p.Health.Loss);
    }

    /// <summary>
    /// Each row sets one state before a 6-damage, 20-stun hit with force 2. A plain hit costs 6. A
    /// flinching player takes 3 from an active hit and nothing from a passive one. The roll's
    /// invincibility takes nothing and the counter pattern's armor takes 4, both marking the hit
    /// blocked and zeroing its force. A block held 30 frames costs 5 and marks the hit blocked but
    /// keeps its force.
    /// </summary>
    [Theory]
    [InlineData("none", false, 6, false)]
    [InlineData("flinch", true, 0, false)]
    [InlineData("flinch", false, 3, false)]
    [InlineData("iframes", false, 0, true)]
    [InlineData("armor", false, 4, true)]
    [InlineData("block", false, 5, true)]
    public void Struck_PlayerStateAdjustsDamage(string state, bool passive, int loss, bool blocked)
    {
        var p = Level();
        var attacks = p.GetComponent<AttackController>();
        if (state == "flinch") p.Flinching = true;
        if (state == "iframes") Attack("L D R");
        if (state == "armor")
        {
            // Armor comes from playing the counter pattern as the neutral attack.
            attacks.NeutralAttack = attacks.CounterAttack;
            Attack("-");
        }
        if (state == "block")
        {
            Input.Press(KeyCode.C);
            Frames(30);
        }
        var hit = new AttackData { Damage = 6, StunFrames = 20, ForceAndDirection = 2, passive = passive };
        p.Health.Hurt(hit);
        Assert.Equal(loss, p.Health.Loss);
        Assert.Equal(blocked, hit.blocked);
        Assert.Equal(state == "iframes" || state == "armor", hit.ForceAndDirection == 0);
    }

    [Fact]
    public void Job06_AxeThrow()
    {
        var p = Level();
        var mana = p.GetComponent<Mana>();
        var bar = UnityEngine.Object.FindObjectOfType<GUIBar>().transform;
        // One toss costs 40 of 120 mana, and the GUI bar's x scale is the fraction left: 80 / 120.
        Hold(3, KeyCode.V);
        Assert.Equal(80, mana.Left);
        Assert.Equal(80 / 120f, bar.localScale.x, 3);
        Frames(15);
        // After 15 frames the thrown axe exists; 20 frames later it is left of x -1 and has not
        // hurt its thrower.
        var axe = UnityEngine.Object.FindObjectsOfType<Projectile>().Single(a => a.name == "Axe(Clone)");
        Frames(20);
        Assert.True(axe.transform.position.x < -1);
        Assert.Equal(0, p.Health.Loss);
        // Two more tosses 45 frames apart use up the remaining 80.
        for (int i = 0; i < 2; i++)
        {
            Frames(45);
            Hold(3, KeyCode.V);
        }
        Assert.Equal(0, mana.Left);
        var animator = p.GetComponent<Animator>();
        // Clearing the trigger first means GetBool afterwards shows whether the press with no mana
        // set it again.
        animator.ResetTrigger("AxeToss");
        Frames(45);
        Hold(3, KeyCode.V);
        Assert.False(animator.GetBool("AxeToss"));
        // Healing refills mana by the same amount: 20 gives a bar of 20 / 120 = 1/6, and 200 stops
        // at the 120 maximum.
        p.Health.Heal(20);
        Assert.Equal(20, mana.Left);
        Assert.Equal(1 / 6f, bar.localScale.x, 3);
        p.Health.Heal(200);
        Assert.Equal(120, mana.Left);
        // With the axe locked a press spends nothing.
        p.GetComponent<AttackController>().AxeUnlocked = false;
        Frames(45);
        Hold(3, KeyCode.V);
        Assert.Equal(120, mana.Left);
    }

    [Fact]
    public void Job07_Health()
    {
        var p = Level();
        var sprite = p.GetComponent<SpriteRenderer>();
        var spike = Spike(0, 5);
        Frames(2);
        UnityEngine.Object.Destroy(spike);
        Assert.Equal(5, p.Health.Loss);
        Assert.True(p.Flinching);
        Assert.NotEqual(Color.white, sprite.color);
        // A single damage number is expected: it shows "-5" now and, after the heal, "+3".
        var number = UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Single();
        Assert.Equal("-5", number.text);
        // Sixty frames later the tint has settled to gray and the number is hidden.
        Frames(60);
        Assert.Equal(Color.gray, sprite.color);
        Assert.False(number.gameObject.activeSelf);
        p.Health.Heal(3);
        Assert.Equal("+3", number.text);
        Assert.Equal(2, p.Health.Loss);
        // A 100-damage spike at the player's position is expected to knock it out and set the
        // animator's KO bool.
        Spike(p.transform.position.x, 100);
        Frames(3);
        Assert.True(p.Health.KO);
        Assert.True(p.GetComponent<Animator>().GetBool("KO"));
    }

    /// <summary>
    /// bonusHealth is 40 and MaxHP 100. Bonus absorbs damage first: 90 against 30 bonus leaves a
    /// loss of 60, and 10 against 30 leaves bonus 20. Loss stops at 100, and time freezes only when
    /// a hit brings it there, not when it was already 100. Negative damage changes nothing. Healing
    /// 20 from a loss of 10 gives loss 0 and bonus 5; healing 12 from a loss of 50 gives 38 and
    /// raises bonus from 38 to 40.
    /// </summary>
    [Theory]
    [InlineData(30, 0, 90, 0, 60, 0, false)]
    [InlineData(30, 0, 10, 0, 0, 20, false)]
    [InlineData(0, 90, 20, 0, 100, 0, true)]
    [InlineData(0, 100, 5, 0, 100, 0, false)]
    [InlineData(5, 0, -3, 0, 0, 5, false)]
    [InlineData(0, 10, 0, 20, 0, 5, false)]
    [InlineData(38, 50, 0, 12, 38, 40, false)]
    public void Health_BonusTakesDamageFirstAndHealRefills(int bonusLeft, int loss, int hurt, int heal, int expLoss, int expBonus, bool freeze)
    {
        Level();
        var d = Dummy(5, 100);
        Frames(1);
        d.bonusHealth = 40;
        d.bonusHealthLeft = bonusLeft;
        d.Loss = loss;
        d.Hurt(new AttackData { Damage = hurt });
        d.Heal(heal);
        Frames(1);
        Assert.Equal(expLoss, d.Loss);
        Assert.Equal(expBonus, d.bonusHealthLeft);
        Assert.Equal(expLoss == 100, d.KO);
        // timeScale 0 is the freeze expected when a hit brings the loss to 100.
        Assert.Equal(freeze ? 0 : 1, Time.timeScale);
    }

    [Theory]
    [InlineData(1, 0.5f, 1000, 500)]
    [InlineData(2, 0.5f, 1000, 1000)]
    public void Health_EasyDifficultyScalesMaxHP(int difficulty, float multiplier, int hp, int expected)
    {
        Level();
        // Difficulty is set before the dummy is built and woken; difficulty 1 with multiplier 0.5
        // turns 1000 into 500, while difficulty 2 keeps 1000.
        Difficulty.Value = difficulty;
        var d = Dummy(5, hp, multiplier);
        Frames(1);
        Assert.Equal(expected, d.MaxHP);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SuperArmor_RemovesKnockbackAndStun(bool enabled)
    {
        Level();
        var d = Dummy(5);
        // The SuperArmor component is added, enabled or disabled, after Dummy has already called
        // Host.Wake.
        d.gameObject.AddComponent<SuperArmor>().enabled = enabled;
        Frames(1);
        var hit = new AttackData { Damage = 4, StunFrames = 20, ForceAndDirection = 2 };
        d.Hurt(hit);
        // Enabled armor marks the hit and zeroes its stun and force but still lets all 4 damage
        // through; disabled, the hit is left as it was.
        Assert.Equal(enabled, hit.SuperArmor);
        Assert.Equal(enabled ? 0 : 20, hit.StunFrames);
        Assert.Equal(enabled ? 0 : 2, hit.ForceAndDirection);
        Assert.Equal(4, d.Loss);
    }
}
