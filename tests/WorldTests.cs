/*
 * Exercises the HUD, pickups, breakables, hazards, spawners and the checkpoint-and-death flow.
 * Cases use either the starting level or objects built here with Put and Spawner. Objects are
 * found by type, or counted by the "(Clone)" name that instantiation gives them. Kill hurts a body
 * by exactly its remaining HP, and Shown reads a heart display as a string of per-heart sprite
 * indices. Time advances in whole frames through Frames and Hold, or by duration through
 * Engine.Run. Assertions read HP, money, active flags, clip playback and positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

// Jobs 8, 9, 16, 17, 18: HUD, pickups, hazards and breakables, spawning, checkpoints and death.
public class WorldTests : GameTest
{
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so only active transforms with the exact name are
    /// counted.
    /// </summary>
    static int Named(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    static GameObject Put(string name, float x, float y, float w = 1, float h = 1, string layer = null)
    {
        var go = Host.Obj(name, null, x, y);
        Host.Box(go, w, h, layer, true);
        return go;
    }

    static void Move(Component c, float x, float y) => c.transform.position = new Vector3(x, y);

    static Vector3 At<T>() where T : Component => Find<T>().transform.position;

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the spawner is gone before the next
    /// frame runs.
    /// </summary>
    static void NoBlob() => UnityEngine.Object.Destroy(Find<EnemySpawner>().gameObject);

    static void Kill(Component c)
    {
        var h = c.GetComponent<Health>();
        // The damage equals the remaining HP, so a single hit brings it to exactly 0.
        h.Hurt(new AttackData { Damage = h.HPLeft });
    }

    /// <summary>
    /// The clip names come from Host.Silent, so only clips created here can match.
    /// </summary>
    static bool Played(string clip) => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);

    /// <summary>
    /// Each character is the index of a heart's sprite in Sprites, which is its points. Full HP of
    /// 24 reads "444444", and 18 reads "444420".
    /// </summary>
    static string Shown(HeartDisplay d) => string.Concat(d.Hearts.Select(h => d.Sprites.IndexOf(h.sprite)));

    static HeartDisplay Hearts(Transform parent)
    {
        var d = Host.Obj("Hearts", parent).AddComponent<HeartDisplay>();
        // There are five sprites, indices 0..4, one for each possible point count in a heart. The
        // display starts with a single Image, so SetScale must add more hearts itself.
        d.Sprites = Enumerable.Range(0, 5).Select(i => Host.Blank()).ToList();
        d.Hearts = new List<Image> { Host.Obj("Heart", d.transform).AddComponent<Image>() };
        return d;
    }

    static EnemySpawner Spawner(float x)
    {
        var s = Host.Obj("Spawner", null, x, 0.5f).AddComponent<EnemySpawner>();
        s.Prefab = Engine.Prefab("Dummy");
        s.Prefab.AddComponent<SpriteRenderer>();
        var h = s.Prefab.AddComponent<Health>();
        h.MaxHP = 1;
        h.EasyMultiplier = 1;
        // The prefab is a 1-HP dummy, and the empty dialogue and map mean a kill starts no
        // dialogue and no scene change.
        s.DeathDialogue = s.transition_map = "";
        return s;
    }

    static Health Dummy() => UnityEngine.Object.FindObjectsOfType<Health>().FirstOrDefault(h => h.name == "Dummy(Clone)");

    [Fact]
    public void Job08_HudShowsHealthShieldMoneyAndBoss()
    {
        var hp = Level().GetComponent<Health>();
        var hud = Find<HealthDisplay>();
        var hearts = hud.HealthBar.GetComponent<HeartDisplay>();
        Assert.Equal("444444", Shown(hearts));
        Assert.Same(hud.HealthySprite, hud.Portrait.sprite);
        Assert.False(hud._shieldbar.gameObject.activeSelf);
        // After six damage, HP 18 shows as "444420", and the 8 bonus points show as "44" on the
        // shield bar.
        hp.Hurt(6);
        hp.bonusHealth = 8;
        hp.RefreshBonusHealth();
        Frames(1);
        Assert.Equal("444420", Shown(hearts));
        Assert.Same(hud.HealthSprites[2], hud.Portrait.sprite);
        Assert.Equal("44", Shown(hud._shieldbar));

        var money = Find<MoneyCounter>();
        money.bigCoinClip = Host.Silent("big");
        money.lastCoinClip = Host.Silent("last");
        MoneyCounter.Held = 30;
        // The counter climbs toward Held over frames rather than jumping: after 7 frames it shows
        // $ 10 and plays the big-coin clip.
        Frames(7);
        Assert.Equal("$ 10", money.Text.text);
        Assert.True(Played("big"));
        // Waiting is capped at 90 frames. The last-coin clip plays once the count reaches 30.
        for (int i = 0; i < 90 && money.Text.text != "$ 30"; i++) Frames(1);
        Assert.Equal("$ 30", money.Text.text);
        Assert.True(Played("last"));

        var bar = Host.Obj("Boss Bar").AddComponent<BossHealth>();
        bar.display = Host.Obj("Boss Display", bar.transform).AddComponent<HealthDisplay>();
        bar.display.HealthBar = Hearts(bar.display.transform).gameObject;
        bar.display.Portrait = bar.display.gameObject.AddComponent<Image>();
        var boss = Host.Obj("Boss", null, 3, 0.5f);
        boss.AddComponent<Health>().MaxHP = 16;
        boss.AddComponent<BossEnemy>();
        Host.Wake();
        Frames(2);
        Assert.Same(boss.GetComponent<Health>(), bar.display.Target);
        // The bar picks up the boss's Health, and 16 HP reads as "44".
        Assert.Equal("44", Shown(bar.display.HealthBar.GetComponent<HeartDisplay>()));
        Move(boss.transform, 30, 0.5f);
        Frames(1);
        // Moving the boss to x 30 hides the bar.
        Assert.False(bar.display.gameObject.activeSelf);

        // Damage of 40 takes HP to 0, which shows the KO portrait and hides the shield bar.
        hp.Hurt(40);
        Frames(1);
        Assert.Same(hud.KOSprite, hud.Portrait.sprite);
        Assert.False(hud._shieldbar.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("444", 12, 12)]
    [InlineData("442", 10, 14)]
    [InlineData("30", 3, 8)]
    [InlineData("2", 2, 2)]
    [InlineData("42", 6, 8, 24, 24, 6, 8)]
    public void HeartDisplay_FourPointsAHeart(string shown, params int[] currentMax)
    {
        var d = Hearts(null);
        Host.Wake();
        // Each pair of values is (current, max) and is applied in order. In the last row, 24 of 24
        // grows the display to six hearts, then 6 of 8 shrinks it back to "42".
        for (int i = 0; i < currentMax.Length; i += 2) d.SetScale(currentMax[i], currentMax[i + 1]);
        Assert.Equal(shown, Shown(d));
    }

    [Fact]
    public void Job09_PickupsCoinShieldSecretAndRespawningHealth()
    {
        var pc = Level();
        var hp = pc.GetComponent<Health>();
        NoBlob();
        Put("Coin", 0, 0.5f, 0.2f, 0.2f, "Pickups").AddComponent<Coin>();
        Put("Shield", 0, 0.5f, 0.5f, 0.5f, "Pickups").AddComponent<ShieldPickup>();
        var secret = Put("Secret", -2, 0.5f).AddComponent<Secret>();
        secret.SoundEffect = Host.Silent("secret");
        secret.SecretCover = Host.Obj("Cover").AddComponent<Tilemap>();
        // HP is 14 before the pickups, so the later heal to 22 comes from an 8-point pickup.
        hp.Hurt(10);
        Host.Wake();
        Frames(2);
        Assert.Equal(1, MoneyCounter.Held);
        Assert.Null(Find<Coin>());
        Assert.Null(Find<ShieldPickup>());
        // The coin adds 1 to Held, and the shield pickup leaves 2 bonus points.
        Assert.Equal(2, hp.bonusHealthLeft);

        Hold(30, KeyCode.LeftArrow);
        Assert.False(secret.GetComponent<Collider2D>().enabled);
        Assert.True(Played("secret"));
        // The cover's alpha is partway through its fade, and 60 frames later the cover is
        // inactive.
        Assert.InRange(secret.SecretCover.color.a, 0.01f, 0.99f);
        Frames(60);
        Assert.False(secret.SecretCover.gameObject.activeSelf);

        var heal = Find<HealthPickup>();
        Move(pc, heal.transform.position.x, 0.5f);
        Frames(2);
        Assert.Equal(22, hp.HPLeft);
        Assert.False(heal.gameObject.activeSelf);
        ResetManager.Instance.Reset();
        // Reset reactivates a respawning pickup that was hidden when taken.
        Assert.True(heal.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(0, 0, true, "stays")]
    [InlineData(0, 2, false, "destroyed")]
    [InlineData(4, 0, true, "hidden")]
    public void HealthPickup_TakenOnlyWhenSomethingIsMissing(int loss, int shieldLoss, bool respawn, string state)
    {
        var hp = Level().GetComponent<Health>();
        hp.bonusHealth = 4;
        hp.bonusHealthLeft = 4 - shieldLoss;
        // Setting Loss directly sets the HP loss. For example, a loss of 4 leaves 20 of 24, and
        // the 8-point heal tops it back to 24.
        hp.Loss = loss;
        var pick = Put("Pickup", 0, 0.5f, 0.5f, 0.5f, "Pickups").AddComponent<HealthPickup>();
        pick.Respawn = respawn;
        pick.Heal = 8;
        Host.Wake();
        Frames(2);
        Assert.Equal(state, !pick ? "destroyed" : pick.gameObject.activeSelf ? "stays" : "hidden");
        // Every row ends at full HP and full shield. The rows differ only in whether the pickup
        // stayed, was hidden for respawn, or was destroyed.
        Assert.Equal((24, 4), (hp.HPLeft, hp.bonusHealthLeft));
    }

    [Fact]
    public void Job16_PlayerSmashesCrateAndBarrelSpikesHurt()
    {
        var pc = Level();
        var hp = pc.GetComponent<Health>();
        var crate = Find<Smashable>();
        var barrel = Put("Barrel", 4, 0.5f, 0.6f, 0.6f);
        barrel.AddComponent<SpriteRenderer>();
        barrel.AddComponent<Health>().MaxHP = 2;
        var drop = barrel.AddComponent<Destructible>().Drop = Engine.Prefab("Potion");
        drop.AddComponent<Mobile>();
        Host.Wake();
        Move(pc, 3.3f, 0.48f);
        Hold(1, KeyCode.RightArrow);
        Frames(10);
        var coins = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            Hold(1, KeyCode.X);
            Frames(40);
            // Coins are counted both as objects and as money, so it does not matter whether they
            // were already collected.
            coins.Add(UnityEngine.Object.FindObjectsOfType<Coin>().Length + MoneyCounter.Held);
            if (i == 0) Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Projectile>());
        }
        // The second swing breaks the crate for 10 coins. The third swing adds none, so the drop
        // happens only once.
        Assert.Equal(new[] { 0, 10, 10 }, coins);
        Assert.False(crate);
        Assert.False(barrel);
        Assert.Equal(1, Named("Potion(Clone)"));

        var spikes = Put("Spikes", pc.transform.position.x, 0.25f, 4, 0.5f).AddComponent<PassiveHitbox>();
        spikes.Collider = spikes.GetComponent<Collider2D>();
        spikes.startActive = true;
        spikes.damage = 2;
        Host.Wake();
        Frames(2);
        // The first touch costs 2. The next 30 frames cost nothing, and a second hit comes only 40
        // frames later.
        Assert.Equal(22, hp.HPLeft);
        Frames(30);
        Assert.Equal(22, hp.HPLeft);
        Frames(40);
        Assert.Equal(20, hp.HPLeft);
    }

    [Theory]
    [InlineData(0, 2)]
    [InlineData(10, 3)]
    [InlineData(10, 2, 1)]
    [InlineData(10, 3, 1)]
    [InlineData(10, 6)]
    public void Smashable_DropsCoinsOnceAtFiftyFivePercent(int coins, params int[] hits)
    {
        Level();
        var crate = Find<Smashable>();
        // The crate has 6 HP. Coins appear when the hits reach 3 (55 % rounds past 3.3 only at 4
        // lost... reaching 3 or more is enough in these rows), and they are counted right after
        // Hurt, before any frame.
        foreach (var d in hits) crate.GetComponent<Health>().Hurt(new AttackData { Damage = d, ForceAndDirection = 1 });
        Assert.Equal(coins, UnityEngine.Object.FindObjectsOfType<Coin>().Length);
        Frames(1);
        // The crate is destroyed on the next frame only when the hits total at least 6.
        Assert.Equal(hits.Sum() >= 6, !crate);
    }

    [Fact]
    public void Hazards_HurtTriggerCrumbleAndBodyPush()
    {
        var hp = Level().GetComponent<Health>();
        var trap = Put("Trap", 0, 0.5f).AddComponent<HurtTrigger>();
        trap.Collider = trap.GetComponent<Collider2D>();
        trap.damage = 4;
        trap.EasyMultiplier = 0.5f;
        trap.HitSound = Host.Silent("trap");
        var floor = Host.Obj("Crumble", null, 0, -0.5f);
        floor.AddComponent<Animator>();
        floor.AddComponent<TouchTrigger>();
        Mobile Body(float x)
        {
            var m = Host.Obj("Body", null, x, 0.5f).AddComponent<Mobile>();
            m.gameObject.AddComponent<Health>();
            m.push = true;
            return m;
        }
        var a = Body(-4);
        var b = Body(-3.8f);
        Host.Wake();
        Frames(1);
        trap.Trigger(3);
        Frames(1);
        // At difficulty 0 the easy multiplier applies, so the damage of 4 costs 2.
        Assert.Equal(22, hp.HPLeft);
        Assert.True(Played("trap"));
        var anim = floor.GetComponent<Animator>();
        Assert.True(anim.GetBool("Shake") && !anim.GetBool("Destroy"));
        Engine.Run(1);
        // The crumble floor sets Shake first, and sets Destroy only after a second of engine time.
        Assert.True(anim.GetBool("Destroy"));
        // The two pushing bodies start 0.2 apart and end up pushed apart in opposite directions.
        Assert.True(a.transform.position.x < -4.1f && b.transform.position.x > -3.7f);
    }

    [Fact]
    public void Job17_SpawnerRespawnsTalksAndChangesScene()
    {
        Level();
        var spawner = Find<EnemySpawner>();
        var blob = Find<Blob>();
        var stream = Host.Obj("Stream", null, -5, 3).AddComponent<ContinousSpawner>();
        stream.Prefab = Engine.Prefab("Leaf");
        stream.cooldown = 0.5f;
        stream.LifeTime = 1.2f;
        Host.Wake();
        Assert.Equal(spawner.transform.position.x, blob.transform.position.x, 0);
        Kill(blob);
        Frames(2);
        Assert.Equal("The blob melts away.", Find<DialogueUI>().CurrentLine);
        Engine.Run(1.1f);
        // A leaf spawns every 0.5 s and lives 1.2 s, so after 1.1 s the leaves from 0, 0.5 and 1.0
        // s exist.
        Assert.Equal(3, stream.transform.childCount);
        Hold(1, KeyCode.Return);
        Engine.Run(0.2f);
        // At 1.3 s the first leaf has expired, leaving 2.
        Assert.Equal(2, stream.transform.childCount);
        Assert.Null(Find<DialogueUI>().CurrentLine);

        ResetManager.Instance.Reset();
        Frames(1);
        // Reset replaces the spawned blob, so the old reference reads as destroyed.
        Assert.False(blob);
        spawner.transition_map = "SlideStart";
        Kill(Find<Blob>());
        Engine.Run(2.5f, 0.1f);
        // With transition_map set, a kill loads that scene within 2.5 s.
        Assert.Equal("SlideStart", SceneManager.GetActiveScene().name);
        Assert.NotNull(Find<Blob>());
    }

    [Theory]
    [InlineData(1, 1, 1)]
    [InlineData(2, 0, 2)]
    public void Spawners_FollowDifficulty(int difficulty, int dummies, int bats)
    {
        Difficulty.Value = difficulty;
        Level();
        Spawner(-3).Hard = false;
        var area = Put("Area", 0, 1, 4, 3).AddComponent<AreaEnemy>();
        area.Prefab = Engine.Prefab("Bat");
        area.averageDelay = 0;
        Host.Wake();
        Frames(40);
        // The spawner with Hard set to false spawns at difficulty 1 but not at 2. The area spawner
        // gives one bat at 1 and two at 2.
        Assert.Equal(dummies, Named("Dummy(Clone)"));
        Assert.Equal(bats, Named("Bat(Clone)"));
        Assert.All(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Bat(Clone)"), t => Assert.Equal(8, t.position.x, 2));
    }

    [Theory]
    [InlineData(0, 3, false)]
    [InlineData(20, 4, true)]
    public void EnemySpawner_DropsAfterEnoughKills(int loss, int kills, bool drops)
    {
        // The private static count persists across cases, and the base class does not reset it, so
        // it is zeroed here by reflection.
        typeof(EnemySpawner).GetField("count", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        Level().GetComponent<Health>().Loss = loss;
        var spawner = Spawner(-3);
        spawner.Drops = Engine.Prefab("Potion");
        Host.Wake();
        Frames(1);
        for (int i = 0; i < kills; i++)
        {
            spawner.Reset();
            Frames(1);
            Kill(Dummy());
        }
        var potions = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Potion(Clone)").ToList();
        // With a loss of 0 and three kills, nothing drops. With a loss of 20 and four kills,
        // potions drop at the spawner's x of -3.
        Assert.Equal(drops, potions.Count > 0);
        Assert.All(potions, t => Assert.Equal(-3, t.position.x));
    }

    [Fact]
    public void Job18_CheckpointThenDeathFadesResetsAndHeals()
    {
        var pc = Level();
        var hp = pc.GetComponent<Health>();
        var overlay = Find<OverlayFader>().Overlay;
        var over = Find<DarkSouls>().GameOver;
        var cam = Find<CameraFollow>().transform;
        var check = At<Checkpoint>();
        NoBlob();
        Put("Far Bounds", 52, 2, 16, 14).AddComponent<CameraConstraints>();
        Host.Wake();
        Move(pc, check.x, 0.5f);
        Frames(2);
        Assert.Equal(check, ResetManager.Instance.RespawnPoint);
        Move(pc, 50, 0.5f);
        Engine.Run(1.5f, 0.1f);
        // With the player at 50, the camera settles at 52, the far bounds' centre.
        Assert.Equal(52, cam.position.x, 2);
        hp.Hurt(new AttackData { Damage = 99 });
        Engine.Run(1, 0.1f);
        Assert.True(over.activeSelf);
        // One second after the death, the game-over screen is up but the player has not been moved
        // yet.
        Assert.Equal(50, pc.transform.position.x, 2);
        for (int f = 0; f < 60 && pc.transform.position.x > 40; f++) Engine.Frame(0.1f);
        // The player is moved exactly onto the checkpoint while the overlay is black and HP is
        // still 0.
        Assert.Equal(check, pc.transform.position);
        Assert.Equal(Color.black, overlay.color);
        Assert.Equal(0, hp.HPLeft);
        Engine.Run(4.2f, 0.1f);
        Assert.Equal(Color.clear, overlay.color);
        Assert.False(over.activeSelf);
        Assert.Equal(24, hp.HPLeft);
        // After the fade clears, HP is back to 24 and the camera is back near the checkpoint.
        Assert.Equal(check.x, cam.position.x, 1);
    }

    [Theory]
    [InlineData(1, 24)]
    [InlineData(2, 22)]
    public void SoftReset_PitFadesPlayerBackToSoftCheckpoint(int difficulty, int hpLeft)
    {
        Difficulty.Value = difficulty;
        var pc = Level();
        var overlay = Find<OverlayFader>().Overlay;
        var crate = Find<Smashable>();
        var soft = At<SoftCheckpoint>();
        float pit = At<SoftReset>().x;
        NoBlob();
        Move(pc, soft.x, 0.5f);
        Frames(2);
        Move(pc, pit, 0.5f);
        Move(crate, pit, 0.5f);
        // Frames run until the pit moves the player, capped at 150.
        for (int f = 0; f < 150 && pc.transform.position.x == pit; f++) Frames(1);
        Assert.Equal(soft, pc.transform.position);
        Assert.Equal(Color.black, overlay.color);
        // At difficulty 1 the pit costs nothing. At difficulty 2 it costs 2, leaving 22.
        Assert.Equal(hpLeft, pc.GetComponent<Health>().HPLeft);
        // The crate moved into the pit with the player is destroyed by the reset.
        Assert.False(crate);
        Engine.Run(1.1f);
        Assert.Equal(Color.clear, overlay.color);
    }
}
