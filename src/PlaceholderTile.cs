/*
 * Invisible tile: its cell shows no sprite but gets a full grid-shaped collider.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "New Invisible Tile", menuName = "Tile/Invisible Tile", order = 0)]
public class PlaceholderTile : TileBase
{
    public Sprite EditorGFX;

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);

        tileData.sprite = null;

        tileData.colliderType = Tile.ColliderType.Grid;
    }

    public override void RefreshTile(Vector3Int position, ITilemap tilemap)
    {
        base.RefreshTile(position, tilemap);
    }

    /// <summary>
    /// Reports an animation of a single null frame, leaving speed and start time as they came in.
    /// </summary>
    public override bool GetTileAnimationData(Vector3Int position, ITilemap tilemap, ref TileAnimationData tileAnimationData)
    {
        tileAnimationData.animatedSprites = new Sprite[1];
        return true;
    }
}
