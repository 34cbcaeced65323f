/*
 * Drives the player controller and bare Mobile bodies through fixed 0.02 s frames, then asserts on
 * position, momentum, gravity and ledge state. Each case builds its own geometry with Block and
 * Ledge, or loads the starting level, then calls Host.Wake and steps. Step keeps its keys pressed
 * for all n frames and releases them afterwards. Player returns a body already settled on a known
 * floor, and Place teleports without carrying velocity. The expected numbers pin the tuning: run
 * speed 3.5, a change of at most 0.06 a step in the air, gravity 18 and a fall cap of 10 a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class MovementTests : GameTest
{
    // Frames of one fixed step each, the keys held through them.
    static void Step(int n, params KeyCode[] keys)
    {
        // Keys are pressed before the first frame and released after the last, so Step(1, Z) is a
        // single-frame press.
        Array.ForEach(keys, Input.Press);
        for (int i = 0; i < n; i++)
        {
            // A fixed step makes distances exact: a speed of 3.5 moves 0.07 a step, and 0.2 a step
            // is 10 units a second.
            Engine.Frame(0.02f);
        }
        Array.ForEach(keys, Input.Release);
    }

    /// <summary>
    /// Empty entries are dropped, so "" gives no keys and "DownArrow RightArrow" gives two. A name
    /// that is not a KeyCode makes Enum.Parse throw.
    /// </summary>
    static KeyCode[] Keys(string names) => Array.ConvertAll(names.Split(' ', StringSplitOptions.RemoveEmptyEntries), k => (KeyCode)Enum.Parse(typeof(KeyCode), k));

    /// <summary>
    /// The box is centred on (x, y). For example, Block(0, -0.5f, 40, 1) spans x -20..20 with its
    /// top at y 0.
    /// </summary>
    static GameObject Block(float x, float y, float w, float h, string layer = "Solid")
    {
        var go = Host.Obj("Block", null, x, y);
        Host.Box(go, w, h, layer);
        return go;
    }

    /// <summary>
    /// The box goes on the "Ledges" layer with the extra Box flag set, the same way Put in
    /// WorldTests builds pickups. The returned WallGrabPoint is where HangOnly is set and the hang
    /// position is read.
    /// </summary>
    static WallGrabPoint Ledge(float x, float y, float w, float h)
    {
        var go = Host.Obj("Ledge", null, x, y);
        Host.Box(go, w, h, "Ledges", true);
        return go.AddComponent<WallGrabPoint>();
    }

    // The player standing on a floor (top at 0, from -20 to 20), past the level's first 0.3 s in
    // which no ledge is taken.
    static PlatformingController Player(float x)
    {
        Block(0, -0.5f, 40, 1);
        // The body is spawned half a unit above the floor top; once settled, every case expects it
        // to stand at y 0.48.
        var p = Host.Player(x, 0.5f).GetComponent<PlatformingController>();
        Host.Wake();
        // Sixteen steps of 0.02 s add up to 0.32 s, just past the 0.3 s window.
        Step(16);
        return p;
    }

    static Vector3 At(Component c) => c.transform.position;

    static void Place(Mobile m, float x, float y)
    {
        m.transform.position = new Vector3(x, y);
        // Zeroing both momenta means a teleport starts from rest, whatever the body was doing.
        m.HMomentum = m.VMomentum = 0;
    }

    [Fact]
    public void Job01_RunJumpAndFall()
    {
        var p = Level();
        // Thirty steps reach the 3.5 cap. The position bound follows from 0.6 s at no more than
        // 3.5, which is at most 2.1.
        Step(30, KeyCode.RightArrow);
        Assert.True(p.FaceRight);
        Assert.Equal(3.5f, p.HMomentum);
        Assert.InRange(At(p).x, 1.8f, 2.1f);
        // Ten released steps bring momentum back to exactly 0, not just close to it.
        Step(10);
        Assert.Equal(0, p.HMomentum);
        Step(1, KeyCode.Z);
        // After the press and four more steps the body is still grounded, because the launch comes
        // only on the fifth step.
        Step(4);
        Assert.True(p.Grounded);
        Assert.Equal(0.48f, At(p).y, 3);
        float top = 0;
        for (int i = 0; i < 60; i++)
        {
            Step(1);
            top = Mathf.Max(top, At(p).y);
        }
        // The peak height matches a launch speed of 7 under gravity 18: 7² / (2 × 18) ≈ 1.36,
        // inside 1.25..1.45.
        Assert.InRange(top - 0.5f, 1.25f, 1.45f);
        Assert.True(p.Grounded);
        Assert.Equal(0, p.GroundLevel, 3);
        Assert.Equal(0.48f, At(p).y, 3);
        Step(10, KeyCode.DownArrow);
        Assert.True(p.Crouching);
        Assert.Equal(0, p.HMomentum);
    }

    // Normal, directed, long directed and long neutral jumps: startup, launch, air control, gravity.
    [Theory]
    [InlineData("", 7, 0, 18)]
    [InlineData("RightArrow", 7, 2.905f, 18)]
    [InlineData("DownArrow RightArrow", 4.55f, 4.375f, 12)]
    [InlineData("DownArrow LeftArrow", 4.55f, -4.375f, 12)]
    [InlineData("DownArrow", 4.55f, 0, 18)]
    public void Jump_StartsAfterFourSteps_WithItsKind(string held, float up, float side, float gravity)
    {
        var p = Player(0);
        var keys = Keys(held);
        // Z is held together with the row's keys for the first step only, so the keys held at the
        // press choose the kind of jump.
        Step(1, Keys(held + " Z"));
        Step(4, keys);
        Assert.True(p.Grounded);
        Assert.Equal(0.48f, At(p).y, 3);
        Step(1, keys);
        // On the launch step the body rises by one step at the launch speed, for example 0.48 + 7
        // × 0.02 = 0.62.
        Assert.Equal(0.48f + up * 0.02f, At(p).y, 3);
        Assert.Equal(side, p.HMomentum, 3);
        Assert.Equal(gravity, p.Gravity);
        // The air target is 3.5 toward the held side, or 0 for a jump with no side.
        float target = Math.Sign(side) * 3.5f;
        Step(1, keys);
        // One air step moves momentum toward the target by at most 0.06. For example, 2.905
        // becomes 2.965, and 4.375, being over the cap, becomes 4.315.
        Assert.Equal(side + Mathf.Clamp(target - side, -0.06f, 0.06f), p.HMomentum, 3);
        Step(60, keys);
        Assert.True(p.Grounded);
        // Gravity is back to 18 after landing, including the rows that launched with 12.
        Assert.Equal(18, p.Gravity);
    }

    [Fact]
    public void Fall_IsCappedAtTenUnitsASecond()
    {
        var p = Player(0);
        Place(p, 0, 15);
        // Falling from 15, gravity 18 reaches the cap after about 0.56 s, so after 60 steps (1.2
        // s) the fall is at full speed.
        Step(60);
        float y = At(p).y;
        Step(1);
        Assert.Equal(0.2f, y - At(p).y, 3);
        Step(60);
        Assert.True(p.Grounded);
        Assert.Equal(0, p.VMomentum);
        Assert.Equal(0.48f, At(p).y, 3);
    }

    // A jump is still allowed for 0.1 s after running off an edge.
    [Theory]
    [InlineData(1, true)]
    [InlineData(6, false)]
    public void Jump_AfterRunningOffAnEdge_OnlyInTheGraceWindow(int late, bool jumps)
    {
        // The body starts one unit from the floor's right edge at x 20.
        var p = Player(19);
        Step(20, KeyCode.RightArrow);
        // Stepping stops at the first step the body is airborne, so the count from here is time
        // since leaving the edge.
        while (p.Grounded)
        {
            Step(1, KeyCode.RightArrow);
        }
        // With late 1, Z lands on the first airborne step (0.02 s). With late 6, it lands on the
        // sixth (0.12 s), which is past the 0.1 s grace window.
        Step(late - 1);
        Step(1, KeyCode.Z);
        Step(6);
        // The six steps after the press cover the four-step startup, so a launched jump shows
        // upward momentum.
        Assert.Equal(jumps, p.VMomentum > 0);
    }

    // Issue 3: a bare body falls, lands on a Solid floor and stops at a wall.
    [Fact]
    public void Mobile_FallsLandsAndStopsAtAWall()
    {
        Block(0, -0.5f, 20, 1);
        // The wall spans x 3..4 and y 0..2, so its left face is at 3.
        Block(3.5f, 1, 1, 2);
        var body = Host.Obj("Body", null, 0, 3);
        Host.Box(body, 0.5f, 1);
        var m = body.AddComponent<Mobile>();
        Host.Wake();
        Step(10);
        Assert.False(m.Grounded);
        Assert.InRange(At(m).y, 2, 2.9f);
        Step(30);
        Assert.True(m.Grounded);
        Assert.Equal(0, m.GroundLevel, 3);
        // A Mobile's position is its box centre, so a 1-high box on a floor topping at 0 rests at
        // 0.5.
        Assert.Equal(0.5f, At(m).y, 3);
        Assert.False(m.TouchingWall);
        m.HMomentum = 3;
        Step(60);
        Assert.True(m.TouchingWall);
        Assert.Equal(1, m.TouchingWallDirection);
        // The body stops at 2.75, which is the wall face at 3 minus half the 0.5 width. A
        // direction of 1 is the +x side it was pushed toward.
        Assert.Equal(2.75f, At(m).x, 2);
    }

    // A body rising from below passes a Semisolid or Stairs platform, and lands on it only while allowed.
    [Theory]
    [InlineData("Semisolid", true, 2.6f)]
    [InlineData("Semisolid", false, 0.5f)]
    [InlineData("Stairs", true, 2.6f)]
    [InlineData("Stairs", false, 0.5f)]
    public void OneWayPlatforms_HoldFromAboveWhileAllowed(string layer, bool allowed, float rest)
    {
        Block(0, -0.5f, 20, 1);
        // The platform's top is at 2.1, so a body of height 1 resting on it sits at 2.6.
        Block(0, 2, 4, 0.2f, layer);
        var body = Host.Obj("Body", null, 0, 0.5f);
        Host.Box(body, 0.5f, 1);
        var m = body.AddComponent<Mobile>();
        m.AllowSemiSolids = m.AllowStairs = allowed;
        Host.Wake();
        Step(2);
        // The body rises from the floor and passes the platform from below in every row. Only the
        // allow flags decide whether it lands on the platform at 2.6 or falls back to 0.5.
        m.VMomentum = 9;
        Step(60);
        Assert.True(m.Grounded);
        Assert.Equal(rest, At(m).y, 2);
    }

    [Fact]
    public void Job02_Ledges()
    {
        var p = Level();
        var ledge = At(UnityEngine.Object.FindObjectOfType<WallGrabPoint>());
        // The body starts on the ground half a unit left of the level's ledge point, then jumps
        // right into it.
        Place(p, ledge.x - 0.5f, 0.48f);
        Step(1, KeyCode.Z, KeyCode.RightArrow);
        Step(30);
        Assert.True(p.LedgeGrabDuration > 0.7f);
        // While hanging, the body is snapped exactly onto the ledge point, and LedgeGrabDuration
        // stays above 0.7.
        Assert.Equal(ledge, At(p));
        Assert.True(p.FaceRight);
        Step(3, KeyCode.UpArrow);
        // Pressing Up starts the climb, which the grab duration reports as a value below 0.7.
        Assert.InRange(p.LedgeGrabDuration, 0.01f, 0.7f);
        Step(11);
        Assert.True(p.Grounded);
        Assert.Equal(ledge.y, p.GroundLevel, 3);
        // After the climb the body stands on top, 0.2 right of the point.
        Assert.Equal(ledge.x + 0.2f, At(p).x, 3);
        // Left and Down from the top go back into a hang on the same point, still facing right.
        Step(8, KeyCode.LeftArrow, KeyCode.DownArrow);
        Assert.InRange(p.LedgeGrabDuration, 1.14f, 1.5f);
        Assert.Equal(ledge, At(p));
        Assert.True(p.FaceRight);
        Step(30);
        Step(1, KeyCode.DownArrow);
        Step(30);
        Assert.True(p.Grounded);
        // Down lets go, and the body lands on the floor more than 0.25 left of the point.
        Assert.True(At(p).x < ledge.x - 0.25f);
        Assert.Equal(0, p.GroundLevel, 3);
    }

    // Hanging on a ledge facing right: climb, hold, drop, jump away, or climb when jumping at the wall.
    [Theory]
    [InlineData("UpArrow", false, 2, true)]
    [InlineData("UpArrow", true, -1, true)]
    [InlineData("DownArrow", false, 0, true)]
    [InlineData("Z", false, 0, false)]
    [InlineData("Z RightArrow", false, 2, true)]
    public void Ledge_HangingExits(string held, bool hangOnly, float level, bool faceRight)
    {
        // The wall spans x 1..3 and y 0..2, and the ledge point sits at its top-left corner (1,
        // 2).
        Block(2, 1, 2, 2);
        var point = Ledge(1, 2, 0.8f, 0.6f);
        point.HangOnly = hangOnly;
        var p = Player(0);
        Place(p, 0.75f, 2.3f);
        p.FaceRight = true;
        Step(16);
        // The placed body has caught the ledge and hangs there with a duration of 0.7..1.
        Assert.InRange(p.LedgeGrabDuration, 0.7f, 1);
        // Each row holds its keys for 40 steps, then waits 40. A level of -1 marks the row that
        // must still be hanging.
        Step(40, Keys(held));
        Step(40);
        Assert.Equal(faceRight, p.FaceRight);
        if (level < 0)
        {
            Assert.Equal(1, p.LedgeGrabDuration, 3);
            Assert.Equal(At(point), At(p));
            return;
        }
        Assert.True(p.Grounded);
        Assert.Equal(level, p.GroundLevel, 3);
        // The body is past x 1 exactly when it ended up on top of the wall.
        Assert.Equal(level > 0, At(p).x > 1);
    }

    // A drop steps back from the wall and down, so the ledge does not catch again.
    [Fact]
    public void Ledge_DropStepsBackAndDown()
    {
        Block(2, 1, 2, 2);
        var point = Ledge(1, 2, 0.8f, 0.6f);
        var p = Player(0);
        Place(p, 0.75f, 2.3f);
        p.FaceRight = true;
        Step(16);
        var hang = At(p);
        Step(2, KeyCode.DownArrow);
        Assert.Equal(0, p.LedgeGrabDuration);
        // Two steps of Down are enough to leave the hang, 0.75 back from the wall and 0.34..0.5
        // lower.
        Assert.Equal(hang.x - 0.75f, At(p).x, 3);
        Assert.InRange(At(p).y, hang.y - 0.5f, hang.y - 0.34f);
    }

    // Pushing into a ledge within reach from the ground goes straight into the climb, unless it is hang-only.
    [Theory]
    [InlineData(false, 0.66f, true)]
    [InlineData(true, 1.12f, false)]
    public void Ledge_GrabbedFromTheGround(bool hangOnly, float first, bool climbs)
    {
        // The step spans x 1..3 and y 0..1, and the ledge point sits at (1, 1), within reach from
        // the floor.
        Block(2, 0.5f, 2, 1);
        Ledge(1, 1, 0.8f, 1).HangOnly = hangOnly;
        var p = Player(0);
        // The loop walks right and stops on the first step the grab registers, capped at 30 steps.
        for (int i = 0; i < 30 && p.LedgeGrabDuration == 0; i++)
        {
            Step(1, KeyCode.RightArrow);
        }
        Assert.Equal(first, p.LedgeGrabDuration, 3);
        Step(20);
        Assert.Equal(climbs, p.Grounded);
        // A climb ends standing on top at 1 + 0.48. A hang-only point keeps the body at the
        // point's y of 1.
        Assert.Equal(climbs ? 1.48f : 1, At(p).y, 3);
    }

    // Ledge points go where a cell and its right neighbour differ in being open, with both cells above
    // open; never beside an excluded tile; semisolid tiles with a collider count as closed.
    [Theory]
    [InlineData(true, "1.5,2.5 4.5,1.5 5.5,1.5 6.5,0.5")]
    [InlineData(false, "1.5,2.5 6.5,0.5")]
    public void LedgeGeneration_PlacesPointsAtTileEdges(bool semisolid, string expected)
    {
        var ground = ScriptableObject.CreateInstance<Tile>();
        var ice = ScriptableObject.CreateInstance<Tile>();
        var grid = Host.Obj("Grid");
        var terrain = Host.Obj("Terrain", grid.transform).AddComponent<Tilemap>();
        for (int x = 0; x < 7; x++)
        {
            terrain.SetTile(new Vector3Int(x, 0, 0), ground);
        }
        terrain.SetTile(new Vector3Int(2, 1, 0), ground);
        terrain.SetTile(new Vector3Int(3, 1, 0), ground);
        terrain.SetTile(new Vector3Int(2, 2, 0), ground);
        // Ice is the only excluded tile, so no point appears next to (3, 2).
        terrain.SetTile(new Vector3Int(3, 2, 0), ice);
        var gen = Host.Obj("Ledges").AddComponent<LedgeGeneration>();
        gen.Terrain = terrain;
        if (semisolid)
        {
            gen.SemiSolid = Host.Obj("SemiSolid", grid.transform).AddComponent<Tilemap>();
            var open = ScriptableObject.CreateInstance<Tile>();
            open.colliderType = Tile.ColliderType.None;
            gen.SemiSolid.SetTile(new Vector3Int(5, 1, 0), ground);
            // The tile at (5, 1) has a collider and closes that cell, which adds the 4.5 and 5.5
            // points. The tile at (1, 1) has ColliderType.None and leaves its cell open.
            gen.SemiSolid.SetTile(new Vector3Int(1, 1, 0), open);
        }
        var prefab = Engine.Prefab("Ledge");
        Host.Box(prefab, 0.8f, 0.6f, "Ledges", true);
        prefab.AddComponent<WallGrabPoint>();
        gen.Prefab = prefab.transform;
        gen.Exluded = ScriptableObject.CreateInstance<LedgeExlusionList>();
        gen.Exluded.Exlude = new List<TileBase> { ice };
        Host.Wake();
        gen.Generate();
        // Generate runs twice, and the list must still match exactly, so a second run leaves a
        // single set of points.
        gen.Generate();
        var placed = new List<string>();
        foreach (Transform t in gen.transform)
        {
            placed.Add(t.position.x + "," + t.position.y);
            Assert.NotNull(t.GetComponent<WallGrabPoint>());
        }
        // Positions are compared as sorted "x,y" strings, so the order in which points are created
        // does not matter.
        placed.Sort();
        Assert.Equal(expected, string.Join(" ", placed));
    }

    [Fact]
    public void Job03_GroundKinds()
    {
        var p = Level();
        var wind = Host.Obj("Wind", null, -5, 1);
        // The wind box spans x -7..-3 and pushes by (2, 0).
        Host.Box(wind, 4, 3, null, true);
        wind.AddComponent<PhysicsZone>().Push = new Vector2(2, 0);
        Host.Wake();
        Place(p, -6.5f, 0.5f);
        Step(25);
        Assert.Equal(-5.5f, At(p).x, 1);
        // The zone carries the body to -5.5 without showing up in HMomentum.
        Assert.Equal(0, p.HMomentum);
        Place(p, 8, 0.5f);
        // Holding Right and Up from x 8 brings the body onto ground at level 1. Left and Down then
        // bring it back to level 0.
        Step(70, KeyCode.RightArrow, KeyCode.UpArrow);
        Assert.True(p.Grounded);
        Assert.Equal(1, p.GroundLevel, 3);
        Step(60, KeyCode.LeftArrow, KeyCode.DownArrow);
        Assert.Equal(0, p.GroundLevel, 3);
        Assert.True(At(p).x < 10);
        Place(p, 40.5f, 2.5f);
        Step(40);
        Assert.True(p.SlipperyGround);
        Assert.True(p.Sliding);
        Assert.True(p.FaceRight);
        Assert.True(p.SlopeAngle > 0.3f);
        // On the slippery slope the slide speed is the slope angle times 4.5; for example, an
        // angle of 0.4 gives 1.8.
        Assert.Equal(p.SlopeAngle * 4.5f, p.HMomentum, 2);
        Step(10, KeyCode.LeftArrow);
        Assert.True(p.Sliding);
        // Holding Left against the slide does not stop it.
        Assert.True(p.HMomentum > 1);
    }

    // Stairs rising to a semisolid platform: walked under unless Up is held; Down holds the platform
    // except over the stairs, where the body drops through onto them.
    [Theory]
    [InlineData(-1, 0.5f, "RightArrow", 0)]
    [InlineData(-1, 0.5f, "RightArrow UpArrow", 2)]
    [InlineData(6, 2.5f, "DownArrow", 2)]
    [InlineData(3.26f, 2.5f, "DownArrow", 1.75f)]
    public void Stairs_FollowedWithUpAndDown(float x, float y, string held, float level)
    {
        var stairs = Host.Obj("Stairs", null, 0, 0);
        stairs.layer = LayerMask.NameToLayer("Stairs");
        // The stairs rise from (0, 0) to (4, 2). The semisolid spans x 3..9 with its top at 2, so
        // it overlaps the top of the stairs.
        stairs.AddComponent<EdgeCollider2D>().points = new[] { Vector2.zero, new Vector2(4, 2) };
        Block(6, 1.9f, 6, 0.2f, "Semisolid");
        var p = Player(x);
        Place(p, x, y);
        Step(90, Keys(held));
        Assert.True(p.Grounded);
        // In the last row the body starts at 3.26, above the stairs, and drops through the
        // platform to rest on the slope at level 1.75.
        Assert.Equal(level, p.GroundLevel, 2);
    }

    // Slippery ground: a tenth of the grip, momentum kept through a jump's startup, grip back on the flat.
    [Fact]
    public void SlipperyGround_KeepsMomentum()
    {
        var ice = Host.Obj("Ice", null, 0, 1);
        Host.Box(ice, 30, 3, null, true);
        ice.AddComponent<PhysicsZone>().Slippery = true;
        var p = Player(-5);
        Step(2, KeyCode.RightArrow);
        // Two steps on ice add 0.06 in all, which is 0.03 a step.
        Assert.Equal(0.06f, p.HMomentum, 3);
        Step(40, KeyCode.RightArrow);
        float run = p.HMomentum;
        Step(1, KeyCode.Z, KeyCode.RightArrow);
        Step(5, KeyCode.RightArrow);
        Assert.True(p.LostGrip);
        // The startup brakes for four steps at a tenth of the grip, then the jump adds to the run.
        Assert.Equal(run - 0.12f + 0.35f * 3.5f * 0.83f, p.HMomentum, 2);
        Step(45, KeyCode.RightArrow);
        Assert.True(p.Grounded);
        Assert.False(p.LostGrip);
        Step(10);
        // After landing and ten released steps, momentum is still 2.5..3.5 even though the grip is
        // back.
        Assert.InRange(p.HMomentum, 2.5f, 3.5f);
    }
}
