/*
 * Picks a bridge sprite and collider for each cell from which neighbouring cells hold this same
 * tile asset: the top row collides and uses frame 0, lower rows alternate frames, and columns
 * choose the left, right or one of two alternating middle sprite sets.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class BridgeTile : TileBase
{
    public Sprite[] Left;
    public Sprite[] Middle1;
    public Sprite[] Middle2;
    public Sprite[] Right;

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        var isEdge = IsEdge(tilemap, position, Vector3Int.up);
        tileData.colliderType = isEdge ? Tile.ColliderType.Sprite : Tile.ColliderType.None;

        var isEdgeLeft = IsEdge(tilemap, position, Vector3Int.left);
        var isEdgeRight = IsEdge(tilemap, position, Vector3Int.right);

        var rowParity = position.y % 2;
        // Frame 0 on the top row, else 1 on even rows and 2 on odd ones; C# remainder keeps the
        // sign, so y = -3 gives -1 and frame 2. Each sprite array needs at least three entries.
        int spriteIndex = isEdge ? 0 : rowParity == 0 ? 1 : 2;
        if (isEdge)
        {
            spriteIndex = 0;
        }

        // A bridge one cell wide is edged on both sides and takes the Left set, since left is
        // checked first.
        if (isEdgeLeft)
        {
            tileData.sprite = Left[spriteIndex];
        }
        else if (isEdgeRight)
        {
            tileData.sprite = Right[spriteIndex];
        }
        else
        {
            if (position.x % 2 == 0)
            {
                tileData.sprite = Middle1[spriteIndex];
            }
            else
            {
                tileData.sprite = Middle2[spriteIndex];
            }
        }
    }

    /// <summary>
    /// True for any neighbour that is not this exact asset, including empty cells and other
    /// BridgeTile assets.
    /// </summary>
    private bool IsEdge(ITilemap map, Vector3Int location, Vector3Int direction)
    {
        return map.GetTile(location + direction) != this;
    }
}
