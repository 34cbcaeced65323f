/*
 * A tile that picks its sprite by which of its eight neighbouring cells are open, and mirrors
 * right-facing sprites for left-facing cases. RefreshTile refreshes the whole 3×3 block, so
 * neighbours recompute when a tile is placed or removed. GetTileData stores the cell and the
 * tilemap in fields before testing, and the IsOpen, HasTile and WithinBounds helpers read those
 * fields, so their answers only have meaning during that call. Branches go from most to least
 * specific, and the first match wins.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Chooses a rotation and place in a tile map
/// </summary>
[CreateAssetMenu(fileName = "New Smart Tile", menuName = "Tiles/Smart Tile")]
public class SmartTile : TileBase
{
    /// <summary>
    /// Each optional sprite enables its branch only when assigned, because an unassigned Sprite
    /// tests false; Solid is the fallback.
    /// </summary>
    public Sprite Solid, Top, TopCorner, Side, BottomCorner, Bottom;

    [Space(10)]
    public Sprite DoubleInnerCorner, TopInnerCorner, DoubleInnerTopCorner, BottomInnerCorner, DoubleBottomInnerCorner;

    [Space(10)]
    public Sprite TopSingle, DoubleWall, BottomSingle, AllAlone;

    [Space(10)]
    public Sprite ThinWalkaway, ThinLedge;

    private Vector3Int position;

    private ITilemap tilemap;

    public override void RefreshTile(Vector3Int position, ITilemap tilemap)
    {
        for (int yD = -1; yD <= 1; yD++)
        {
            for (int xD = -1; xD <= 1; xD++)
            {
                Vector3Int pos = position + new Vector3Int(xD, yD, 0);

                base.RefreshTile(pos, tilemap);
            }
        }
    }

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);

        this.position = position;
        this.tilemap = tilemap;

        // Sprite colliders follow the chosen sprite's physics shape, so edges collide the way they
        // are drawn.
        tileData.colliderType = Tile.ColliderType.Sprite;

        // matrix is reset to identity but only written back in the mirrored branches. Other
        // branches keep the transform from the base call.
        Matrix4x4 matrix = tileData.transform;

        matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, 0), Vector3.one);

        if (AllAlone && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.right) && IsOpen(Vector3Int.left))
        {
            // This tile is open on all four sides; if AllAlone is unassigned, such tiles fall
            // through to later branches.
            tileData.sprite = AllAlone;
        }
        else if (TopSingle && IsOpen(Vector3Int.left) && IsOpen(Vector3Int.right) && IsOpen(Vector3Int.up))
        {
            tileData.sprite = TopSingle;
        }
        else if (BottomSingle && IsOpen(Vector3Int.left) && IsOpen(Vector3Int.right) && IsOpen(Vector3Int.down))
        {
            tileData.sprite = BottomSingle;
        }
        else if (DoubleWall && IsOpen(Vector3Int.left) && IsOpen(Vector3Int.right))
        {
            tileData.sprite = DoubleWall;
        }
        else if (ThinLedge && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.right))
        {
            // Up, down and right are open here, so left must be filled, because the all-four-open
            // case was caught above.
            tileData.sprite = ThinLedge;
        }
        else if (ThinLedge && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.left))
        {
            tileData.sprite = ThinLedge;

            // A 180° turn about Y flips the sprite horizontally, so the right-facing ThinLedge
            // also serves the left-facing case.
            matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);

            tileData.transform = matrix;

            tileData.flags = TileFlags.LockTransform;
        }
        else if (ThinWalkaway && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.down))
        {
            tileData.sprite = ThinWalkaway;
        }
        else if (TopCorner && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.right))
        {
            // For example, a tile that is empty above and to the right gets TopCorner as drawn,
            // while empty above and to the left uses the mirrored branch below. If TopCorner is
            // unassigned, both cases fall through to Top.
            tileData.sprite = TopCorner;
        }
        else if (TopCorner && IsOpen(Vector3Int.up) && IsOpen(Vector3Int.left))
        {
            tileData.sprite = TopCorner;

            matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);

            tileData.transform = matrix;

            tileData.flags = TileFlags.LockTransform;
        }
        else if (BottomCorner && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.right))
        {
            tileData.sprite = BottomCorner;
        }
        else if (BottomCorner && IsOpen(Vector3Int.down) && IsOpen(Vector3Int.left))
        {
            tileData.sprite = BottomCorner;

            matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);

            tileData.transform = matrix;

            tileData.flags = TileFlags.LockTransform;
        }
        else if (Top && IsOpen(Vector3Int.up))
        {
            tileData.sprite = Top;
        }
        else if (Side && IsOpen(Vector3Int.right))
        {
            tileData.sprite = Side;
        }
        else if (Side && IsOpen(Vector3Int.left))
        {
            tileData.sprite = Side;

            matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);

            tileData.transform = matrix;
        }
        else if (Bottom && IsOpen(Vector3Int.down))
        {
            tileData.sprite = Bottom;
        }
        else if (DoubleBottomInnerCorner && IsOpen(new Vector3Int(1, 1, 0)) && IsOpen(new Vector3Int(-1, 1, 0)))
        {
            // When Top, Side and Bottom are assigned, reaching this branch means all four
            // orthogonal neighbours are filled, because each open side was caught earlier; only
            // diagonal openings remain to test.
            tileData.sprite = DoubleBottomInnerCorner;
        }
        else if (DoubleInnerCorner && IsOpen(new Vector3Int(1, 1, 0)) && IsOpen(new Vector3Int(1, -1, 0)))
        {
            tileData.sprite = DoubleInnerCorner;
        }
        else if (DoubleInnerCorner && IsOpen(new Vector3Int(-1, 1, 0)) && IsOpen(new Vector3Int(-1, -1, 0)))
        {
            tileData.sprite = DoubleInnerCorner;

            matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);

            tileData.transform = matrix;
        }
        else if (DoubleInnerTopCorner && IsOpen(new Vector3Int(1, -1, 0)) && IsOpen(new Vector3Int(-1, -1, 0)))
        {
            tileData.sprite = DoubleInnerTopCorner;
        }
        else if (TopInnerCorner && IsOpen(new Vector3Int(1, -1, 0)))
        {
            // This is checked only after the double cases, so an opening only at the lower right
            // gets TopInnerCorner.
            tileData.sprite = TopInnerCorner;
        }
        else if (TopInnerCorner && IsOpen(new Vector3Int(-1, -1, 0)))
        {
            tileData.sprite = TopInnerCorner;

            matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);

            tileData.transform = matrix;
        }
        else if (BottomInnerCorner && IsOpen(new Vector3Int(1, 1, 0)))
        {
            tileData.sprite = BottomInnerCorner;
        }
        else if (BottomInnerCorner && IsOpen(new Vector3Int(-1, 1, 0)))
        {
            tileData.sprite = BottomInnerCorner;

            matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);

            tileData.transform = matrix;
        }
        else
        {
            // Reached when no branch matched, which includes a fully surrounded tile or one whose
            // matching sprites are unassigned.
            tileData.sprite = Solid;
        }

        // Set for every tile so the tilemap does not change the transform chosen above.
        tileData.flags = TileFlags.LockTransform;
    }

    private bool IsOpen(Vector3Int direction)
    {
        // Cells outside cellBounds never count as open, so tiles at the map edge are drawn as if
        // the area beyond were filled.
        return !HasTile(direction) && WithinBounds(direction);
    }

    private bool HasTile(Vector3Int direction)
    {
        return tilemap.GetTile(position + direction) != null;
    }

    private bool WithinBounds(Vector3Int direction)
    {
        return tilemap.cellBounds.Contains(position + direction);
    }
}
