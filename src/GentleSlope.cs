/*
 * Chooses a sprite and mirroring for each cell of a two-cell-wide slope from which neighbours are
 * open, meaning empty and inside the tilemap's cellBounds. GetTileData stores the cell and map in
 * fields before calling the helper checks, which read them from there. Cells with an open top
 * become the top or bottom of a slope or flat ground, and covered cells become solid or blank.
 * RefreshTile redraws the whole 3x3 block, since each cell's look depends on its neighbours.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "Gentle Slope Tile", menuName = "Tiles/Gentle Slope")]
public class GentleSlope : TileBase
{
    public Sprite Flat;
    public Sprite TopOfSlope;
    public Sprite BottomOfSlope;
    public Sprite Solid;

    /// <summary>
    /// Set at the start of every GetTileData call; the IsOpen, HasTile and WithinBounds checks are
    /// only valid after that.
    /// </summary>
    Vector3Int position;
    ITilemap tilemap;

    /// <summary>
    /// Cells beyond cellBounds count as closed, so the edge of the map behaves like filled ground.
    /// </summary>
    bool IsOpen(Vector3Int direction)
    {
        return !HasTile(direction) && WithinBounds(direction);
    }

    bool HasTile(Vector3Int direction)
    {
        return tilemap.GetTile(position + direction) != null;
    }

    bool WithinBounds(Vector3Int direction)
    {
        return tilemap.cellBounds.Contains(position + direction);
    }

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);

        this.position = position;
        this.tilemap = tilemap;

        tileData.colliderType = Tile.ColliderType.Sprite;

        // Matrix4x4 is a struct, so this is a local copy; it reaches the tile only where it is
        // assigned back, in the two slope branches.
        var matrix = tileData.transform;
        matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, 0), Vector3.one);


        if (IsOpen(Vector3Int.up))
        {
            var clipRight = IsOpen(Vector3Int.right);
            var clipLeft = IsOpen(Vector3Int.left);

            // Exactly one open side marks the top of a slope; the 180-degree Y rotation mirrors
            // the sprite when the open side is the left.
            if (clipRight != clipLeft)
            {
                tileData.sprite = TopOfSlope;
                if (IsOpen(Vector3Int.left))
                {
                    matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
                }
                else
                {
                    matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, 0), Vector3.one);
                }
                tileData.transform = matrix;
                // LockTransform keeps the tilemap from replacing the mirror transform.
                tileData.flags = TileFlags.LockTransform;
            }
            else
            {
                // With both sides open or both closed, the upper diagonals decide: if the upper
                // right is filled and the upper left is open, the cell is a mirrored
                // BottomOfSlope.
                var bottomclipRight = IsOpen(new Vector3Int(1, 1, 0));
                var bottomclipLeft = IsOpen(new Vector3Int(-1, 1, 0));

                if (bottomclipRight != bottomclipLeft)
                {
                    tileData.sprite = BottomOfSlope;
                    if (IsOpen(new Vector3Int(-1, 1, 0)))
                    {
                        matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 180, 0), Vector3.one);
                    }
                    else
                    {
                        matrix.SetTRS(Vector3.zero, Quaternion.Euler(0, 0, 0), Vector3.one);
                    }
                    tileData.transform = matrix;
                    tileData.flags = TileFlags.LockTransform;
                }
                else
                {
                    tileData.sprite = Flat;
                }
            }
        }
        else
        {
            // A covered cell with exactly one open upper diagonal sits under a slope and shows no
            // sprite; otherwise it is Solid. The collider type stays Sprite either way.
            var bottomclipRight = IsOpen(new Vector3Int(1, 1, 0));
            var bottomclipLeft = IsOpen(new Vector3Int(-1, 1, 0));

            if (bottomclipRight != bottomclipLeft)
            {
                tileData.sprite = null;
            }
            else
            {
                tileData.sprite = Solid;
            }
        }
    }

    /// <summary>
    /// Covers the changed cell and its eight neighbours, because each of them reads this cell's
    /// filled or empty state.
    /// </summary>
    public override void RefreshTile(Vector3Int position, ITilemap tilemap)
    {
        for (int y = -1; y <= 1; y++)
        {
            for (int x = -1; x <= 1; x++)
            {
                base.RefreshTile(position + new Vector3Int(x, y, 0), tilemap);
            }
        }
    }
}
