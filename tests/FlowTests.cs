/*
 * Tests game flow through built levels and the main menu. Most tests start from Level(), which
 * returns the player, then place it with Put, press keys with Hold or Up, and advance time with
 * Frames or Engine.Run. Objects are looked up by exact name through FindObjectsOfType, so the
 * scenes must contain names such as "Camera Rig", "Sage" and "Options". Objects added after a
 * scene loads are followed by Host.Wake before time runs, and SceneManager.Register supplies
 * builders for the scenes some tests load.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 19 to 24: scene changes, talking, menu, options, camera, sound.</summary>
public class FlowTests : GameTest
{
    /// <summary>
    /// First component of type T on an object with exactly this name; First throws when there is
    /// none, so a missing object fails the test at the lookup.
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    static void Put(Component c, float x, float y = 0.5f)
    {
        c.transform.position = new Vector3(x, y);
    }

    /// <summary>
    /// Colour of the fade overlay: black in the middle of a transition and clear when no fade
    /// shows.
    /// </summary>
    static Color Overlay => UnityEngine.Object.FindObjectOfType<OverlayFader>().Overlay.color;

    static Vector3 Cam => Find<CameraFollow>("Camera Rig").transform.position;

    /// <summary>
    /// Two frames of the up key, the interact press used for doors, talkers and interactable exits.
    /// </summary>
    static void Up()
    {
        Hold(2, KeyCode.UpArrow);
    }

    [Fact]
    public void Job19_DoorMovesPlayerBehindAFade()
    {
        var p = Level();
        // The move to 55 happens while the overlay is fully black. The camera settles at 36.1
        // rather than 55, matching Camera_KeptInTheBoxThatHoldsPlayer, where a player at 100 also
        // gives 36.11.
        Put(p, 50);
        ScreenFreeze.Freeze(1); // a freeze seen before, so the door's slowdown applies
        Frames(5);
        Up();
        Engine.Run(0.75f);
        Assert.Equal(Color.black, Overlay);
        Assert.Equal(0.33f, Time.timeScale);
        Assert.Equal(55, p.transform.position.x, 2);
        Engine.Run(0.75f);
        Assert.Equal(Color.clear, Overlay);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(36.1f, Cam.x, 1);
    }

    [Theory]
    [InlineData(TransitionTypes.ZipRight, false, 1)]
    [InlineData(TransitionTypes.ZipLeft, true, -1)]
    [InlineData(TransitionTypes.none, false, 0)]
    public void Transition_LandsAtNamedEntranceItsWay(TransitionTypes type, bool interact, int run)
    {
        // "Cave" is registered as a basic level plus an entrance named "2" at (8, 0.5) using the
        // row's transition type.
        SceneManager.Register("Cave", () =>
        {
            Host.BuildLevel();
            var e = Host.Obj("Entrance 2", null, 8, 0.5f).AddComponent<Entrance>();
            e.EntranceName = "2";
            e.transition = type;
            Host.Wake();
        });
        var p = Level();
        var exit = Host.Obj("Exit", null, 3, 0.5f);
        Host.Box(exit, 1, 1, interact ? "Interactable" : null, !interact);
        if (interact)
        {
            var t = exit.AddComponent<InteractableTransition>();
            t.targetScene = "Cave";
            t.targetEntrance = "2";
        }
        else
        {
            var t = exit.AddComponent<SceneTransition>();
            t.SceneName = "Cave";
            t.Entrance = "2";
        }
        Host.Wake();
        Frames(60);
        Assert.Equal("StartingArea", SceneManager.GetActiveScene().name);
        Input.Press(KeyCode.RightArrow);
        // Walk right until the player nears the exit or a fade has begun.
        while (p.transform.position.x < 2.3f && Overlay == Color.clear)
        {
            Frames(1);
        }
        Input.Release(KeyCode.RightArrow);
        Frames(3);
        if (interact)
        {
            Up();
        }
        Frames(10);
        // This later request for SlideStart does not replace the exit's change already under way,
        // since the active scene ends up as Cave.
        SceneTransitionManager.Instance.StartTransition("SlideStart", "1");
        Engine.Run(0.6f);
        Assert.Equal("Cave", SceneManager.GetActiveScene().name);
        p = UnityEngine.Object.FindObjectOfType<PlatformingController>();
        // Rounding to one decimal keeps a player standing at 8 at sign 0.
        Assert.Equal(run, Math.Sign(Math.Round(p.transform.position.x - 8, 1)));
        Assert.Equal(type == TransitionTypes.none, Overlay == Color.clear);
        Engine.Run(0.6f);
        Assert.Equal(Color.clear, Overlay);
        Assert.Equal(new Vector3(8, 0.5f), ResetManager.Instance.RespawnPoint);
    }

    static DialogueUI Lines => UnityEngine.Object.FindObjectOfType<DialogueUI>();

    /// <summary>
    /// Waits a quarter second before pressing Return; Job20 shows that a Return right after a line
    /// appears does not advance it.
    /// </summary>
    static void Next()
    {
        Engine.Run(0.25f);
        Hold(1, KeyCode.Return);
    }

    [Fact]
    public void Job20_SageTalksLineByLine()
    {
        var p = Level();
        var sage = Find<BoxCollider2D>("Sage");
        Put(p, -4);
        Frames(5);
        Assert.True(p.GetComponent<InteractController>().marker.activeSelf);
        Up();
        Assert.False(p.InControl);
        Assert.Equal("Sage: The blob ahead hates visitors.", Lines.Text.text);
        // The Sage's collider is off while it talks and back on once the dialogue ends with an
        // empty line.
        Assert.False(sage.enabled);
        Hold(1, KeyCode.Return);
        Assert.Equal("Sage: The blob ahead hates visitors.", Lines.Text.text);
        Next();
        Assert.Equal("Sage: Press attack to strike it.", Lines.Text.text);
        Next();
        Assert.Equal("", Lines.Text.text);
        Assert.True(sage.enabled);
    }

    // A dialogue may end after its starter is gone, as in a scene change.
    [Fact]
    public void Dialogue_EndsAfterItsStarterIsDestroyed()
    {
        var p = Level();
        var sage = Find<BoxCollider2D>("Sage");
        Put(p, -4);
        Frames(5);
        Up();
        UnityEngine.Object.Destroy(sage.gameObject);
        Next();
        Next();
        Assert.Equal("", Lines.Text.text);
    }

    [Fact]
    public void DeathDialogue_StartsFromItsNode()
    {
        Level();
        var blob = UnityEngine.Object.FindObjectsOfType<Blob>().Single();
        // 99 damage kills the level's only blob at once, and its death dialogue must begin at its
        // own node.
        blob.GetComponent<Health>().Hurt(new AttackData { Damage = 99 });
        Assert.Equal("The blob melts away.", Lines.CurrentLine);
    }

    [Fact]
    public void Bubbles_MoveOnOnlyOnceShown()
    {
        var p = Level();
        var body = Host.Obj("Silver", null, 3, 0.5f);
        Host.Box(body, 1, 1, "Interactable");
        body.AddComponent<SilverInterctableTalk>().Text = new[] { "a", "b", "c" };
        Host.Wake();
        Put(p, 3.3f);
        Frames(5);
        var said = "";
        // The first press shows "a", and a press 0.4 s later still finds "a". Later presses 1.2 s
        // apart show "b" and "c", and "c" stays once the list runs out, giving "aabcc".
        for (int i = 0; i < 5; i++)
        {
            Up();
            said += string.Concat(UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Where(t => t.name == "Speech Bubble").Select(t => t.text));
            Engine.Run(i == 0 ? 0.4f : 1.2f);
        }
        Assert.Equal("aabcc", said);
        // At -7 a different talker from the level shows its own bubble text.
        Put(p, -7);
        Frames(5);
        Up();
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<TextMeshPro>(), t => t.text == "Nice weather for blobs.");
    }

    /// <summary>
    /// Invokes the named button's onClick directly, without any pointer input.
    /// </summary>
    static void Click(string name)
    {
        Find<Button>(name).onClick.Invoke();
    }

    /// <summary>
    /// Loads the main menu and turns on exactly the toggles named in on, with every other toggle
    /// off.
    /// </summary>
    static void Menu(params string[] on)
    {
        SceneManager.LoadScene("MainMenu");
        Frames(2);
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Toggle>())
        {
            t.isOn = on.Contains(t.name);
        }
    }

    [Fact]
    public void Job21_MenuStartsChosenStage()
    {
        // "Exploraforest" is registered as a basic level with its entrance moved to (-2, 0.48), so
        // the spawn position shows which scene and entrance the menu used.
        SceneManager.Register("Exploraforest", () =>
        {
            Host.BuildLevel();
            Put(UnityEngine.Object.FindObjectOfType<Entrance>(), -2, 0.48f);
        });
        Menu("Forest");
        Click("Start");
        Engine.Run(1.5f);
        Assert.Equal("Exploraforest", SceneManager.GetActiveScene().name);
        Assert.Equal(new Vector3(-2, 0.48f), UnityEngine.Object.FindObjectOfType<PlatformingController>().transform.position);
        Assert.Equal(1, PlayerPrefs.GetInt("difficulty"));
    }

    [Theory]
    [InlineData("Hard", "StartingArea", 2, "Stage1")]
    [InlineData("Start", "SlideStart", 1, "Stage2", "Forest")]
    public void Menu_StageAndDifficulty(string button, string scene, int difficulty, params string[] on)
    {
        Menu(on);
        Click(button);
        Engine.Run(1.5f);
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(difficulty, PlayerPrefs.GetInt("difficulty"));
        Assert.Equal(difficulty, Difficulty.Value);
    }

    [Theory]
    [InlineData(2, 2)]
    [InlineData(7, 1)]
    public void Difficulty_ReadFromPrefsElseNormal(int stored, int value)
    {
        PlayerPrefs.SetInt("difficulty", stored);
        Assert.Equal(value, Difficulty.Value);
    }

    [Fact]
    public void Menu_QuitAndOptionsButtons()
    {
        Menu();
        Click("Quit");
        Assert.True(Engine.Quitting);
        var options = UnityEngine.Object.FindObjectOfType<MainMenu>().OptionsScreen;
        Assert.False(options.activeSelf);
        Click("Options");
        Assert.True(options.activeInHierarchy);
    }

    [Fact]
    public void Job22_OptionsSlidersAndRebinding()
    {
        // Music set before the menu loads shows up as the first slider's value. The asserts index
        // the sliders as music, effects, steps.
        Volume.Music = 0.25f;
        Menu();
        Click("Options");
        Frames(2);
        var sliders = UnityEngine.Object.FindObjectsOfType<Slider>();
        Assert.Equal(new[] { 0.25f, 1, 1 }, sliders.Select(s => s.value));
        sliders[2].value = 0.5f;
        Assert.Equal(0.5f, Volume.Steps);
        Volume.Effects = 0.7f;
        var options = Find<VolumeOptions>("Options").gameObject;
        // Turning the options object off and on reloads the sliders from Volume and picks up
        // Effects 0.7 set from code.
        options.SetActive(false);
        options.SetActive(true);
        Assert.Equal(0.7f, sliders[1].value);
        Assert.Equal(0.25f, Volume.Music);

        Rebind("Right", KeyCode.D);
        // Reloading the bindings checks that the new Right key survives a reload, and D then moves
        // a fresh player past x 1.
        MyInput.LoadBindings();
        Assert.Equal(KeyCode.D, MyInput.Bindings["Right"]);
        var p = Level();
        Hold(30, KeyCode.D);
        Assert.True(p.transform.position.x > 1);
    }

    /// <summary>
    /// Finds an action's key label: the first button text whose grandparent's first text is the
    /// action name. For example, "Jump" finds the label that reads "J" after a rebind.
    /// </summary>
    static TextMeshProUGUI KeyText(string button)
    {
        return UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.GetComponentInChildren<TextMeshProUGUI>())
            .First(t => t && t.transform.parent.parent.GetComponentInChildren<TextMeshProUGUI>().text == button);
    }

    /// <summary>
    /// Clicks the action's button, presses Return, waits 6 frames, presses the new key and then Q.
    /// KeyBind_IgnoresTheClickingKeyAndBindsOnce checks that neither Return nor Q becomes the
    /// binding.
    /// </summary>
    static void Rebind(string button, KeyCode key)
    {
        KeyText(button).transform.parent.GetComponent<Button>().onClick.Invoke();
        Hold(1, KeyCode.Return);
        Frames(6);
        Hold(1, key);
        Hold(1, KeyCode.Q);
    }

    [Fact]
    public void KeyBind_IgnoresTheClickingKeyAndBindsOnce()
    {
        Menu();
        Rebind("Jump", KeyCode.J);
        Assert.Equal("J", KeyText("Jump").text);
        Assert.Equal("J", PlayerPrefs.GetString("KeyJump"));
        Assert.Equal(KeyCode.J, MyInput.Bindings["Jump"]);
        Assert.Equal("LeftArrow", KeyText("Left").text);
    }

    [Fact]
    public void Job23_CameraEasesShakesAndFreezes()
    {
        var p = Level();
        var cam = UnityEngine.Object.FindObjectOfType<ScreenShake>().transform;
        // CameraRoot snaps to a 1/16 grid: its x times 16 is asserted to be a whole number.
        var pixel = UnityEngine.Object.FindObjectOfType<CameraRoot>().transform;
        Put(p, 20);
        Frames(3);
        // Three frames after the player jumps to 20, the camera has eased only part of the way.
        Assert.InRange(Cam.x, 0.5f, 10);
        Assert.Equal(Mathf.RoundToInt(pixel.position.x * 16), pixel.position.x * 16, 3);
        ScreenShake.Shake(1);
        Frames(1);
        Assert.NotEqual(Vector3.zero, cam.localPosition);
        // Freeze 9 stops time, and 0.2 s of run time brings the time scale back to 1.
        ScreenFreeze.Freeze(9);
        Frames(2);
        Assert.Equal(0, Time.timeScale);
        Engine.Run(0.2f);
        Assert.Equal(1, Time.timeScale);
        Engine.Run(2);
        Assert.Equal(20, Cam.x, 1);
        Assert.Equal(Vector3.zero, cam.localPosition);
    }

    [Theory]
    [InlineData(-9, -6.11f)]
    [InlineData(77, 80)]
    [InlineData(100, 36.11f)]
    public void Camera_KeptInTheBoxThatHoldsPlayer(float x, float cx)
    {
        var p = Level();
        Host.Box(Host.Obj("Box 2", null, 80, 2), 10, 14, null, true).gameObject.AddComponent<CameraConstraints>();
        Host.Wake();
        Frames(1);
        Put(p, x);
        // Snap moves the camera to its target at once, so the clamp is read without easing.
        Find<CameraFollow>("Camera Rig").Snap();
        Assert.Equal(cx, Cam.x, 1);
    }

    [Fact]
    public void FocusShiftAndBackground_FollowTheCamera()
    {
        var p = Level();
        var shift = Host.Obj("Shift", null, 5, 0.5f);
        Host.Box(shift, 1, 1);
        // Standing in the shift box offsets the camera by (2, 2): a player at (5, 0.5) gives a
        // camera at 7 and 2.5.
        shift.AddComponent<CameraFocusShift>().direction = new Vector2(2, 2);
        var bg = Host.Obj("Background", null, 1, 0).AddComponent<BackgroundElement>();
        bg.element = Host.Obj("Hills", bg.transform).transform;
        // With distance 0.5, a background at x 1 and a camera at 7 put the hills at local x 3,
        // half the camera's 6-unit offset.
        bg.distance = 0.5f;
        var par = Host.Obj("Paralax", null, 10).AddComponent<Paralax>();
        par.Near = Host.Obj("Near", par.transform).transform;
        par.Far = Host.Obj("Far", par.transform).transform;
        Host.Wake();
        Frames(2);
        Put(p, 5);
        Engine.Run(3);
        Assert.Equal(7, Cam.x, 1);
        Assert.Equal(2.5f, Cam.y, 1);
        Assert.Equal(3, bg.element.localPosition.x, 1);
        Assert.Equal(new Vector3(-2, 0), par.Near.localPosition);
        Assert.Equal(new Vector3(-0.5f, 0), par.Far.localPosition);
    }

    [Theory]
    [InlineData(4, 0, 0.8f)]
    [InlineData(0, 4.8f, 0.24f)]
    [InlineData(0, 5.2f, 0.2f)]
    [InlineData(12, 0, 0.2f)]
    public void ScreenShake_FadesWithDistanceNeverWeakens(float dx, float dy, float trauma)
    {
        Level();
        var shake = UnityEngine.Object.FindObjectOfType<ScreenShake>();
        ScreenShake.Shake(0.2f);
        ScreenShake.Shake(0.8f, (Vector2)shake.transform.position + new Vector2(dx, dy));
        Assert.Equal(trauma, shake.Trauma, 3);
    }

    /// <summary>
    /// First playing source whose clip has this name, or null when none does.
    /// </summary>
    static AudioSource Playing(string clip)
    {
        return UnityEngine.Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.isPlaying && s.clip.name == clip);
    }

    /// <summary>
    /// Presses Z, waits 10 frames, then watches up to 90 frames for a "step" or "splash" sound and
    /// returns its volume, or -1 if none plays.
    /// </summary>
    static float Landing()
    {
        Hold(1, KeyCode.Z);
        Frames(10);
        for (int i = 0; i < 90; i++)
        {
            Engine.Frame();
            var s = Playing("step") ?? Playing("splash");
            if (s)
            {
                return s.volume;
            }
        }
        return -1;
    }

    [Fact]
    public void Job24_MusicAndFootsteps()
    {
        Level();
        Volume.Music = 0.4f;
        Engine.Run(0.6f);
        var music = Playing("theme");
        Assert.Equal(0.4f, music.volume);
        Assert.Equal(0, music.priority);
        Assert.Equal(0.25f, Landing());
        Engine.Run(30);
        // 30 s later the same source still plays the theme, so the music has not been restarted.
        Assert.Same(music, Playing("theme"));
    }

    [Theory]
    [InlineData(false, 0.5f, "step", 0.0625f)]
    [InlineData(true, 1, "splash", 0.5f)]
    public void Steps_SquaredVolumeAndZoneClip(bool zone, float steps, string clip, float volume)
    {
        Level();
        if (zone)
        {
            var z = Host.Obj("Water", null, 0, 0.25f);
            Host.Box(z, 2, 0.5f, null, true);
            var a = z.AddComponent<AudioZone>();
            a.StepSound = Host.Silent("splash");
            a.Volume = 2;
            Host.Wake();
        }
        Volume.Steps = steps;
        Assert.Equal(volume, Landing());
        Assert.NotNull(Playing(clip));
    }

    [Fact]
    public void AudioPool_ReusesSourcesAndScalesEffects()
    {
        Level();
        var clip = Host.Silent("x", 0.1f);
        // Effects 0.5 scales the 0.8 sound to 0.4, the bypass call keeps 0.8, and the null clip
        // plays nothing. After 0.2 s the 0.1 s clip has ended, so the final call reuses a source
        // and the total is only 2 more than at the start.
        int count = UnityEngine.Object.FindObjectsOfType<AudioSource>().Length;
        Volume.Effects = 0.5f;
        AudioPool.PlaySound(Vector3.zero, null);
        AudioPool.PlaySound(Vector3.zero, clip, 0.8f);
        AudioPool.PlaySoundBypass(Vector3.zero, clip, 0.8f, 1);
        Assert.Equal(new[] { 0.4f, 0.8f }, UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip == clip).Select(s => s.volume));
        Engine.Run(0.2f);
        AudioPool.PlaySound(Vector3.zero, clip);
        Assert.Equal(count + 2, UnityEngine.Object.FindObjectsOfType<AudioSource>().Length);
    }

    [Fact]
    public void DelayedThemeAndWaterDrops_RepeatInTime()
    {
        SceneManager.LoadScene("StartingArea");
        var theme = UnityEngine.Object.FindObjectOfType<MusicTheme>();
        theme.clip = Host.Silent("loop", 0.2f);
        // A 0.2 s loop with a 0.5 s gap, sampled every 0.1 s, is silent for 5 samples, plays for
        // 2, then repeats, giving "-----LL-----LL".
        theme.delay = 0.5f;
        var drops = Host.Obj("Drops").AddComponent<AmbientWaterDrops>();
        drops.clips = new[] { Host.Silent("drop", 0.1f) };
        // Frequency 4 over 1.4 s must yield 3 to 10 drops, each played at the main camera's
        // position.
        drops.frequency = 4;
        Host.Wake();
        string heard = "";
        int dripped = 0;
        for (int i = 0; i < 14; i++)
        {
            Engine.Run(0.1f);
            heard += Playing("loop") ? "L" : "-";
            var drop = Playing("drop");
            if (drop)
            {
                dripped++;
                Assert.Equal(Camera.main.transform.position, drop.transform.position);
            }
        }
        Assert.Equal("-----LL-----LL", heard);
        Assert.InRange(dripped, 3, 10);
        // The same song asked for again keeps its loop; a song with no delay after it loops too.
        var music = UnityEngine.Object.FindObjectOfType<MusicPlayer>();
        music.PlaySong(theme.clip, theme.delay);
        Engine.Run(0.6f);
        Assert.NotNull(Playing("loop"));
        music.PlaySong(Host.Silent("next", 0.2f));
        Engine.Run(1);
        Assert.NotNull(Playing("next"));
    }
}
