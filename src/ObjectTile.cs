/*
 * Tile showing a fixed sprite and collider that also places the Ledge prefab in its cell. When the
 * tilemap starts that object, StartUp nudges it by OffSet and mirrors the x part if the cell's
 * transform has any rotation, so a mirrored tile keeps its object on the matching side.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "New Object Tile", menuName = "Tiles/Object Tile", order = 0)]
public class ObjectTile : TileBase
{
    public Sprite Sprite;
    public Tile.ColliderType colliderType;
    public GameObject Ledge;
    public Vector2 OffSet = new Vector2(0.25f, -0.25f);

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);

        tileData.sprite = Sprite;

        tileData.gameObject = Ledge;

        tileData.colliderType = colliderType;
    }

    public override bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go)
    {
        // Nothing moves when no object was spawned or OffSet is zero. The default (0.25, -0.25)
        // becomes (-0.25, -0.25) on a rotated cell.
        if (go != null && OffSet != Vector2.zero)
        {
            // The tile's rotation describes the object's orientation
            if (tilemap.GetTransformMatrix(position).rotation == Quaternion.identity)
            {
                go.transform.position += (Vector3)OffSet;
            }
            else
            {
                go.transform.position += new Vector3(-OffSet.x, OffSet.y);
            }
        }

        return base.StartUp(position, tilemap, go);
    }
}
