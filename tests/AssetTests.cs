/*
 * Exercises the game's tile rules, the credits roll, sprite-sheet recolouring and the animation
 * helpers, by building objects with Host, advancing frames and comparing what comes out. The tile
 * tests share one path. NewTile fills a tile's public Sprite and Sprite[] fields with blank
 * sprites named after those fields. Map lays that tile out from a slash-separated text grid, and
 * Look reads back the chosen sprite's name, adding " mirrored" for a flipped cell, so every
 * expected string is a field name. The other tests compare texts, pixels, animator values and
 * counts against fixed values or ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpriteSheets;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class AssetTests : GameTest
{
    // A tile whose Sprite and Sprite[] fields hold blank sprites named after the field (arrays: name + index).
    static T NewTile<T>(string unset = null) where T : TileBase
    {
        var tile = ScriptableObject.CreateInstance<T>();
        // Type.GetFields() with no flags returns public fields only, so non-public sprite fields
        // stay null. The field named by unset is skipped and left null, which lets a theory show a
        // fallback: with AllAlone unset, a lone padded cell expects TopSingle instead of AllAlone.
        foreach (var f in typeof(T).GetFields().Where(f => f.Name != unset))
        {
            if (f.FieldType == typeof(Sprite))
            {
                f.SetValue(tile, Named(f.Name));
            }
            else if (f.FieldType == typeof(Sprite[]))
            {
                // Arrays get three sprites with the index appended to the field name, so Left
                // becomes Left0..Left2 and Middle2 becomes Middle20..Middle22; the bridge test
                // reads the chosen index back from these names.
                f.SetValue(tile, Enumerable.Range(0, 3).Select(i => Named(f.Name + i)).ToArray());
            }
        }
        return tile;
    }

    static Sprite Named(string name)
    {
        var s = Host.Blank();
        // Tests tell chosen sprites apart by this name, or by reference where they hold the sprite
        // itself.
        s.name = name;
        return s;
    }

    // Rows top to bottom ('#' the tile, '?' the cell read back, '.' empty); pad widens cellBounds by one empty ring.
    // Cells are set twice, as a scene load sees every neighbour.
    static Tilemap Map(TileBase tile, bool pad, string grid, out Vector3Int at)
    {
        var map = new GameObject("Map").AddComponent<Tilemap>();
        // Row 0 is the top: r maps to y = rows.Length - 1 - r, so in ".#./.?./..." the '#' sits at
        // (1, 2), directly above the '?' at (1, 1).
        var rows = grid.Split('/');
        at = default;
        // The two plain tiles go diagonally outside the grid, for a 3x3 grid at (-2, -2) and (4,
        // 4), so the bounds take in the empty ring at x and y of -1 and 3 around it.
        if (pad)
        {
            var plain = ScriptableObject.CreateInstance<Tile>();
            map.SetTile(new Vector3Int(-2, -2, 0), plain);
            map.SetTile(new Vector3Int(rows[0].Length + 1, rows.Length + 1, 0), plain);
        }
        for (int pass = 0; pass < 2; pass++)
        {
            for (int r = 0; r < rows.Length; r++)
            {
                for (int x = 0; x < rows[r].Length; x++)
                {
                    var p = new Vector3Int(x, rows.Length - 1 - r, 0);
                    // at keeps the last '?' found and stays (0, 0, 0) when the grid has none.
                    at = rows[r][x] == '?' ? p : at;
                    // '?' is not skipped, so the read-back cell holds the same tile as the '#'
                    // cells.
                    if (rows[r][x] != '.')
                    {
                        map.SetTile(p, tile);
                    }
                }
            }
        }
        return map;
    }

    static string Look(Tilemap map, Vector3Int p)
    {
        var s = map.GetSprite(p);
        // A cell with no sprite gives null rather than a name; a negative m00 in the cell's
        // transform matrix means its x axis is flipped, reported as the suffix " mirrored".
        return s == null ? null : s.name + (map.GetTransformMatrix(p).m00 < 0 ? " mirrored" : "");
    }

    [Fact]
    public void Job25_SmartTileBlockPicksEdgesAndMirrors()
    {
        // The grid has no '?', so the cell out value is discarded and each cell is read directly.
        var map = Map(NewTile<SmartTile>(), true, "###/###/###", out _);
        string At(int x, int y) => Look(map, new Vector3Int(x, y, 0));
        // The left column expects the right column's corner and side sprites flipped, and only the
        // centre shows Solid.
        Assert.Equal("TopCorner mirrored", At(0, 2));
        Assert.Equal("Top", At(1, 2));
        Assert.Equal("TopCorner", At(2, 2));
        Assert.Equal("Side mirrored", At(0, 1));
        Assert.Equal("Solid", At(1, 1));
        Assert.Equal("Side", At(2, 1));
        Assert.Equal("BottomCorner mirrored", At(0, 0));
        Assert.Equal("Bottom", At(1, 0));
        Assert.Equal("BottomCorner", At(2, 0));
        // The origin is the bottom-left cell of the block, which expects a sprite-shaped collider.
        Assert.Equal(Tile.ColliderType.Sprite, map.GetColliderType(Vector3Int.zero));
        // Removing the top row turns the middle row into the top.
        for (int x = 0; x < 3; x++)
        {
            map.SetTile(new Vector3Int(x, 2, 0), null);
        }
        // These reads come straight after the removal, with no second pass as in Map, so the
        // remaining cells are expected to pick new sprites as soon as a neighbour goes.
        Assert.Equal("Top", At(1, 1));
        Assert.Equal("TopCorner mirrored", At(0, 1));
    }

    /// <summary>
    /// Columns are the grid, whether to pad, a sprite field to leave null, and the sprite expected
    /// at '?'. Reading rows top first, ".#./.?./..." has a neighbour only above and expects
    /// BottomSingle, and ".../.?./.#." has one only below and expects TopSingle. Unpadded, a lone
    /// "?" or a "#?#" row expects Solid, while the same lone cell with padding expects AllAlone, so
    /// the outcome depends on the empty ring lying inside the map's bounds.
    /// </summary>
    [Theory]
    [InlineData(".../.?./...", true, null, "AllAlone")]
    [InlineData(".../.?./...", true, "AllAlone", "TopSingle")]
    [InlineData(".../.?./.#.", true, null, "TopSingle")]
    [InlineData(".#./.?./...", true, null, "BottomSingle")]
    [InlineData(".#./.?./.#.", true, null, "DoubleWall")]
    [InlineData(".../.?#/...", true, null, "ThinLedge mirrored")]
    [InlineData(".../#?./...", true, null, "ThinLedge")]
    [InlineData(".../#?#/...", true, null, "ThinWalkaway")]
    [InlineData(".#./#?#/###", true, null, "DoubleBottomInnerCorner")]
    [InlineData(".##/#?#/.##", true, null, "DoubleInnerCorner mirrored")]
    [InlineData("###/#?#/.#.", true, null, "DoubleInnerTopCorner")]
    [InlineData("###/#?#/##.", true, null, "TopInnerCorner")]
    [InlineData("###/#?#/.##", true, null, "TopInnerCorner mirrored")]
    [InlineData("##./#?#/###", true, null, "BottomInnerCorner")]
    [InlineData("##./#?#/###", true, "BottomInnerCorner", "Solid")]
    [InlineData("?", false, null, "Solid")]
    [InlineData("#?#", false, null, "Solid")]
    public void SmartTile_PicksSpriteAndMirror(string grid, bool pad, string unset, string expected)
    {
        // Leaving a field unset shows the fallback in the data: AllAlone missing gives TopSingle,
        // and BottomInnerCorner missing gives Solid.
        var map = Map(NewTile<SmartTile>(unset), pad, grid, out var at);
        Assert.Equal(expected, Look(map, at));
    }

    /// <summary>
    /// With only the left neighbour the cell expects TopOfSlope, and with only the right one that
    /// sprite mirrored. With both side neighbours plus the upper-left diagonal it expects
    /// BottomOfSlope, mirrored for the upper-right. Both sides plus the cell above give Solid, and
    /// adding the upper-left to that ("##./#?#/...") gives no sprite.
    /// </summary>
    [Theory]
    [InlineData(".../.?./...", true, "Flat")]
    [InlineData(".../#?./...", true, "TopOfSlope")]
    [InlineData(".../.?#/...", true, "TopOfSlope mirrored")]
    [InlineData("#../#?#/...", true, "BottomOfSlope")]
    [InlineData("..#/#?#/...", true, "BottomOfSlope mirrored")]
    [InlineData("###/#?#/###", true, "Solid")]
    [InlineData(".#./#?#/...", true, "Solid")]
    [InlineData("##./#?#/...", true, null)]
    [InlineData("#?.", false, "Solid")]
    public void GentleSlope_PicksSpriteAndMirror(string grid, bool pad, string expected)
    {
        var map = Map(NewTile<GentleSlope>(), pad, grid, out var at);
        Assert.Equal(expected, Look(map, at));
    }

    [Fact]
    public void BridgeTile_EdgesRowsAndColumnsAlternate()
    {
        // Unpadded 4x3 block: x runs 0..3 and y 0..2, with y = 2 the top row.
        var map = Map(NewTile<BridgeTile>(), false, "####/####/####", out _);
        string Row(int y) => string.Join(" ", Enumerable.Range(0, 4).Select(x => Look(map, new Vector3Int(x, y, 0))));
        // End columns use Left and Right, inner columns alternate Middle2 then Middle1 from x = 1,
        // and the appended array index is expected to be 0 on the top row, 2 on y = 1 and 1 on y =
        // 0.
        Assert.Equal("Left0 Middle20 Middle10 Right0", Row(2));
        Assert.Equal("Left2 Middle22 Middle12 Right2", Row(1));
        Assert.Equal("Left1 Middle21 Middle11 Right1", Row(0));
        // The top row expects a sprite collider and the row under it none.
        Assert.Equal(Tile.ColliderType.Sprite, map.GetColliderType(new Vector3Int(1, 2, 0)));
        Assert.Equal(Tile.ColliderType.None, map.GetColliderType(new Vector3Int(1, 1, 0)));
        // Negative rows keep the parity: y = -1 is odd.
        var low = Map(NewTile<BridgeTile>(), false, "#", out _);
        // Copying the tile asset from (0, 0) keeps everything equal but the row of the cell.
        low.SetTile(new Vector3Int(0, -1, 0), low.GetTile(Vector3Int.zero));
        Assert.Equal("Left2", low.GetSprite(new Vector3Int(0, -1, 0)).name);
    }

    [Fact]
    public void OtherTiles_SpriteColliderAndObject()
    {
        var map = new GameObject("Map").AddComponent<Tilemap>();
        // NewTile gives the animated tile Frames0..Frames2 in its Frames array; the first is
        // expected as the cell's sprite, and the collider follows the tile's ColliderType.
        var animated = NewTile<AnimatedTile>();
        animated.ColliderType = Tile.ColliderType.Grid;
        map.SetTile(Vector3Int.zero, animated);
        Assert.Equal("Frames0", map.GetSprite(Vector3Int.zero).name);
        Assert.Equal(Tile.ColliderType.Grid, map.GetColliderType(Vector3Int.zero));
        // An animated tile made without NewTile has no frame sprites assigned and is expected to
        // leave the cell without a sprite.
        var empty = ScriptableObject.CreateInstance<AnimatedTile>();
        map.SetTile(Vector3Int.zero, empty);
        Assert.Null(map.GetSprite(Vector3Int.zero));

        // A placeholder tile shows nothing, yet it still expects a Grid collider.
        map.SetTile(Vector3Int.right, NewTile<PlaceholderTile>());
        Assert.Null(map.GetSprite(Vector3Int.right));
        Assert.Equal(Tile.ColliderType.Grid, map.GetColliderType(Vector3Int.right));

        // The ledge prefab is expected to be cloned as the map's first child, at cell (2, 3)
        // offset by (0.75, 0.25), while the tile's own Sprite field still gives the cell's sprite.
        var ledgeTile = NewTile<ObjectTile>();
        ledgeTile.Ledge = Engine.Prefab("Ledge");
        ledgeTile.colliderType = Tile.ColliderType.Sprite;
        map.SetTile(new Vector3Int(2, 3, 0), ledgeTile);
        var ledge = map.transform.GetChild(0);
        Assert.Equal("Ledge(Clone)", ledge.name);
        Assert.Equal(new Vector3(2.75f, 3.25f), ledge.position);
        Assert.Equal("Sprite", map.GetSprite(new Vector3Int(2, 3, 0)).name);
    }

    [Fact]
    public void RandomTile_SameCellSameSpriteWhateverTheRandomState()
    {
        var tile = ScriptableObject.CreateInstance<RandomTile>();
        // Variants named V0 to V3 are assigned by hand rather than through NewTile.
        tile.m_Sprites = Enumerable.Range(0, 4).Select(i => Named("V" + i)).ToArray();
        string Row()
        {
            var map = new GameObject("Map").AddComponent<Tilemap>();
            for (int x = -10; x < 10; x++)
            {
                // Reseeding before each SetTile makes the global random state differ from cell to
                // cell; a tile that drew from it would be free to pick differently when the row is
                // rebuilt after InitState(99).
                UnityEngine.Random.InitState(x * 31);
                map.SetTile(new Vector3Int(x, 5, 0), tile);
            }
            return string.Join(",", Enumerable.Range(-10, 20).Select(x => map.GetSprite(new Vector3Int(x, 5, 0)).name));
        }
        var first = Row();
        UnityEngine.Random.InitState(99);
        // Equal rows show that the pick depends on the cell alone, not on UnityEngine.Random.
        Assert.Equal(first, Row());
        // More than two of the four variants across the 20 cells, with the row text as the failure
        // message, shows that the pick still varies by position.
        Assert.True(first.Split(',').Distinct().Count() > 2, first);
        // No variants: the plain tile's sprite.
        var plain = ScriptableObject.CreateInstance<RandomTile>();
        // With m_Sprites left unset the tile is expected to fall back to its sprite field.
        plain.sprite = Named("Base");
        var one = new GameObject("Map").AddComponent<Tilemap>();
        one.SetTile(Vector3Int.zero, plain);
        Assert.Equal("Base", one.GetSprite(Vector3Int.zero).name);
    }

    [Fact]
    public void Job26_CreditsRollDevelopersThenPatreons()
    {
        // The camera root must exist first, because the credit text is later expected to sit under
        // CameraRoot.Root.
        Host.Obj("Camera").AddComponent<CameraRoot>();
        var credits = Host.Obj("Credits").AddComponent<CreditsRunner>();
        credits.Texts = Enumerable.Range(0, 3).Select(i => Host.Obj("Text", credits.transform).AddComponent<TextMeshPro>()).ToArray();
        // The names carry stray spaces and a trailing newline; the expected output is Bob, Zed and
        // amy, so entries are trimmed and the empty tail adds nothing.
        credits.Patreons = new TextAsset(" Zed,amy , Bob\n");
        credits.TextColor = Color.white;
        Host.Wake();
        var shown = new List<string>();
        var last = new string[3];
        // 250 frames of 0.1 s cover 25 seconds. Whenever any of the three texts changes, its new
        // text is appended, so shown becomes the sequence of captions across all three text
        // objects.
        for (int f = 0; f < 250; f++)
        {
            Engine.Frame(0.1f);
            for (int i = 0; i < 3; i++)
            {
                if (credits.Texts[i].text != last[i])
                {
                    shown.Add(last[i] = credits.Texts[i].text);
                }
            }
            // After 26 frames, 2.6 s in, the middle text is expected to show the first caption,
            // re-parented under the camera root and above y = -2 locally.
            if (f == 25)
            {
                Assert.Equal("Created by", credits.Texts[1].text);
                Assert.Same(CameraRoot.Root, credits.Texts[1].transform.parent);
                Assert.True(credits.Texts[1].transform.localPosition.y > -2);
            }
        }
        Assert.Equal(new[] { "Created by", "Pixel Foundry", "Lantern Moth", "Quiet Harbor", "Wandering Dusty", "Velvet Dawn", "A Special thanks to all of our Patreons!" }, shown.Take(7));
        // After the seven fixed captions come exactly the three patron names, in any order;
        // ordinal sorting puts the lower-case amy after Bob and Zed.
        Assert.Equal(new[] { "Bob", "Zed", "amy" }, shown.Skip(7).OrderBy(s => s, StringComparer.Ordinal));
        // When the roll ends every text is expected to be fully transparent.
        Assert.All(credits.Texts, t => Assert.Equal(Color.clear, t.color));
    }

    [Fact]
    public void CreditsParser_ShufflesEveryTrimmedName()
    {
        var names = Enumerable.Range(0, 40).Select(i => "P" + i).ToList();
        // Joining with " ,\n" leaves each raw entry with a trailing space or a leading newline,
        // which must be trimmed for the sorted lists to match.
        var parser = new CreditsParser(new TextAsset(string.Join(" ,\n", names)));
        var orders = new HashSet<string>();
        for (int i = 0; i < 20; i++)
        {
            var list = parser.GetRandom().ToList();
            // Each shuffle must hold every name exactly once, checked by comparing sorted lists.
            Assert.Equal(names.OrderBy(s => s), list.OrderBy(s => s));
            orders.Add(string.Join(",", list));
        }
        // At least 16 distinct orders are expected from 20 shuffles.
        Assert.True(orders.Count > 15);
        // Unbiased: the last of ten names stays last about one time in ten.
        var ten = new CreditsParser(new TextAsset(string.Join(",", names.Take(10))));
        var last = ten.GetRandom().Last();
        int stays = 0;
        for (int i = 0; i < 1000; i++)
        {
            var now = ten.GetRandom().Last();
            stays += now == last ? 1 : 0;
            last = now;
        }
        // Over 1000 shuffles, the last name repeats the previous shuffle's last about 100 times if
        // each of the ten names is equally likely there; 60 to 140 allows for chance.
        Assert.InRange(stays, 60, 140);
    }

    static Texture2D Sheet(params Color[] pixels)
    {
        // One pixel per colour in a row one pixel high, so GetPixels returns the colours in the
        // order given.
        var t = new Texture2D(pixels.Length, 1);
        t.SetPixels(pixels);
        return t;
    }

    [Fact]
    public void Job27_MirrorCopiesTheTargetsFrameRecoloured()
    {
        Color red = new Color(1, 0, 0), blue = new Color(0, 0, 1);
        var set = ScriptableObject.CreateInstance<SheetSet>();
        // Sheet 1 is red, red, black, and the hero's rect starting at x 1 with width 2 covers its
        // red and black pixels.
        set.Sheets = new List<Texture2D> { Sheet(Color.white, red), Sheet(red, red, Color.black) };
        var target = Host.Obj("Hero");
        var look = target.AddComponent<SpriteRenderer>();
        // The pivot is given normalised, (0.5, 0) of a 2-pixel-wide rect, so the copy's pivot in
        // pixels is expected to be (1, 0).
        look.sprite = Sprite.Create(set.Sheets[1], new Rect(1, 0, 2, 1), new Vector2(0.5f, 0), 16);
        look.color = Color.gray;
        target.AddComponent<SheetRefference>().SheetSet = set;
        var copy = Host.Obj("Shadow");
        var mine = copy.AddComponent<SpriteRenderer>();
        var painter = copy.AddComponent<SheetPainter>();
        painter.sourceColors = new[] { red };
        painter.targetColors = new[] { blue };
        // The shadow recolours red to blue and mirrors the hero through its SheetRefference.
        copy.AddComponent<SheetMirror>().Target = target.GetComponent<SheetRefference>();
        // Without a painter a mirror takes the same sheet from its own set.
        var alt = ScriptableObject.CreateInstance<SheetSet>();
        alt.Sheets = new List<Texture2D> { Sheet(blue), Sheet(blue) };
        var other = Host.Obj("Twin");
        var plain = other.AddComponent<SpriteRenderer>();
        var mirror = other.AddComponent<SheetMirror>();
        mirror.Target = target.GetComponent<SheetRefference>();
        // The twin mirrors the same hero, but with its own sheet set and no painter.
        mirror.sheetSet = alt;
        var source = look.sprite;
        Host.Wake();
        Frames(1);
        var first = mine.sprite;
        // The whole painted sheet is copied, not just the rect: both reds turn blue and black
        // stays.
        Assert.Equal(new[] { blue, blue, Color.black }, first.texture.GetPixels());
        Assert.Equal(new Rect(1, 0, 2, 1), first.rect);
        Assert.Equal(new Vector2(1, 0), first.pivot);
        Assert.Equal(16, first.pixelsPerUnit);
        Assert.Equal(Color.gray, mine.color);
        // The renderer colour is copied as well, and the hero's sheet keeps its red pixels.
        Assert.Equal(new[] { red, red, Color.black }, set.Sheets[1].GetPixels());
        // Switching the hero to sheet 0 is expected to switch the copy to painted sheet 0: white
        // kept, red turned blue.
        look.sprite = Sprite.Create(set.Sheets[0], new Rect(0, 0, 2, 1), Vector2.zero, 16);
        Frames(1);
        Assert.Equal(new[] { Color.white, blue }, mine.sprite.texture.GetPixels());
        look.sprite = source;
        Frames(1);
        // Going back to the first sprite is expected to return the identical sprite object from
        // before, not a rebuilt one.
        Assert.Same(first, mine.sprite);
        // The twin uses index 1 of its own set, the index of the hero's sheet in the hero's set.
        Assert.Same(alt.Sheets[1], plain.sprite.texture);
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(2, 2)]
    [InlineData(3, 3)]
    [InlineData(4, 4)]
    [InlineData(5, 5)]
    [InlineData(6, 6)]
    [InlineData(7, 7)]
    [InlineData(8, 8)]
    [InlineData(9, 9)]
    [InlineData(3, 2)]
    public void SheetPainter_MapsEachPaletteColourKeepingAlpha(int sources, int targets)
    {
        Color From(int i) => new Color(0.1f * (i + 1), 0.5f, 0, 0.6f);
        Color To(int i) => new Color(0, 0.1f * (i + 1), 1, 0.2f);
        var painter = Host.Obj("Painter").AddComponent<SheetPainter>();
        painter.sourceColors = Enumerable.Range(0, sources).Select(From).ToArray();
        painter.targetColors = Enumerable.Range(0, targets).Select(To).ToArray();
        // The sheet holds the source colours in reverse, then a gray that matches none, so source
        // i sits at pixel sources - 1 - i.
        var sheet = Sheet(painter.sourceColors.Reverse().Append(Color.gray).ToArray());
        var painted = painter.Paint(new List<Texture2D> { sheet })[0];
        var expected = sheet.GetPixels();
        // Only equal palette sizes expect replacement; with 3 sources and 2 targets the loop never
        // runs and the expected pixels equal the input. Each match takes the target's RGB but
        // keeps the source alpha of 0.6 rather than the target's 0.2. For two colours the expected
        // row is To(1), To(0), gray, all with alpha 0.6.
        for (int i = 0; i < sources && sources == targets; i++)
        {
            expected[sources - 1 - i] = new Color(0, 0.1f * (i + 1), 1, 0.6f);
        }
        Assert.Equal(expected, painted.GetPixels());
        Assert.Equal(FilterMode.Point, painted.filterMode);
        // The painted result must be a new texture with point filtering.
        Assert.NotSame(sheet, painted);
    }

    [Fact]
    public void Job28_PlayerAnimatorFollowsTheJump()
    {
        var player = Level();
        var anim = player.GetComponent<Animator>();
        Frames(10);
        // Holding Z for two frames is expected to set JumpStartup while the player is still
        // grounded; the Jump flag follows six frames later.
        Hold(2, KeyCode.Z);
        Assert.True(anim.GetBool("JumpStartup"));
        Assert.True(anim.GetBool("Grounded"));
        Frames(6);
        Assert.True(anim.GetBool("Jump"));
        // Exactly one jump dust renderer is expected, placed at the player's x on y = 0 and facing
        // the same way as the player.
        var dust = Assert.Single(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Jump Dust(Clone)");
        Assert.Equal(new Vector3(player.transform.position.x, 0), dust.transform.position);
        Assert.Equal(player.Forward, dust.transform.Forward());
        Frames(20);
        Assert.False(anim.GetBool("Grounded"));
        // A destroyed UnityEngine.Object converts to false, so this expects the dust gone after
        // those 20 frames, with the player airborne by then.
        Assert.False(dust);
    }

    [Fact]
    public void PlatformingAnimator_TurnSpeedAndFlinch()
    {
        var player = Level();
        var anim = player.GetComponent<Animator>();
        var health = player.GetComponent<Health>();
        Input.Press(KeyCode.LeftArrow);
        Frames(1);
        // Left for one frame, then right with left released, is expected to set Turn, which clears
        // again within ten frames.
        Input.Press(KeyCode.RightArrow);
        Input.Release(KeyCode.LeftArrow);
        Frames(2);
        Assert.True(anim.GetBool("Turn"));
        Frames(10);
        Assert.False(anim.GetBool("Turn"));
        Assert.True(player.HMomentum > 0);
        // Speed mirrors HMomentum, which is positive while the player moves right.
        Assert.Equal(player.HMomentum, anim.GetFloat("Speed"));
        Input.Release(KeyCode.RightArrow);
        // A blocked hit still costs its damage but is expected not to trigger Flinch.
        health.Hurt(new AttackData { Damage = 1, blocked = true });
        Assert.Equal(1, health.Loss);
        Assert.False(anim.GetBool("Flinch"));
        Frames(60);
        // An unblocked hit 60 frames later sets both Flinch and Flinching.
        health.Hurt(new AttackData { Damage = 1 });
        Assert.Equal(2, health.Loss);
        Assert.True(anim.GetBool("Flinch"));
        Assert.True(anim.GetBool("Flinching"));
    }

    [Fact]
    public void AnimationHelpers_PlayClipsAndPickSprites()
    {
        // Each clip lasts 0.5 s, the same time that is run at the end.
        var clips = Enumerable.Range(0, 3).Select(i => new AnimationClip { name = "C" + i, length = 0.5f }).ToArray();
        var sample = Host.Obj("Sample");
        sample.AddComponent<Animator>();
        sample.AddComponent<PlayAnimationSample>().clip = clips[0];
        // Twelve objects each pick one clip, and all three clips are expected to appear among
        // them.
        var randoms = Enumerable.Range(0, 12).Select(i => Host.Obj("Random")).ToList();
        randoms.ForEach(r => r.AddComponent<Animator>());
        randoms.ForEach(r => r.AddComponent<RandomAnimation>().clips = clips);
        var sprites = new[] { Named("A"), Named("B"), Named("C") };
        var props = Enumerable.Range(0, 300).Select(i => Host.Obj("Prop")).ToList();
        props.ForEach(p => p.AddComponent<SpriteRenderer>());
        // Prop 0 gets a single-sprite list and must show that sprite.
        props.ForEach(p => p.AddComponent<RandomCrapScript>().Sprites = p == props[0] ? sprites.Take(1).ToArray() : sprites);
        Host.Wake();
        Frames(1);
        var animator = sample.GetComponent<Animator>();
        Assert.Same(clips[0], animator.PlayingClip);
        var picked = randoms.Select(r => r.GetComponent<Animator>().PlayingClip).ToList();
        Assert.Equal(3, picked.Distinct().Count());
        Assert.All(picked, c => Assert.Contains(c, clips));
        var counts = sprites.Select(s => props.Count(p => p.GetComponent<SpriteRenderer>().sprite == s)).ToArray();
        // The ranges expect A on more than half of the 300 props and B and C on smaller shares.
        Assert.InRange(counts[0], 160, 200);
        Assert.InRange(counts[1], 55, 90);
        Assert.InRange(counts[2], 35, 65);
        Assert.Same(sprites[0], props[0].GetComponent<SpriteRenderer>().sprite);
        // Disabling the sample component is expected to stop its clip at once.
        sample.GetComponent<PlayAnimationSample>().enabled = false;
        Assert.Null(animator.PlayingClip);
        // After the clips' 0.5 s length the random-animation objects are expected to be destroyed,
        // while the sample object survives.
        Engine.Run(0.5f);
        Assert.All(randoms, r => Assert.False(r));
        Assert.True(sample);
    }
}
