/*
 * Places a ledge prefab instance wherever solid and open cells sit side by side with open space
 * above both, and removes instances from an earlier run first. Generate clears the children, scans
 * every cell of Terrain.cellBounds and calls Place for each cell ValidSpot accepts. IsOpen and
 * IsExluded read both the terrain and semi-solid tilemaps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class LedgeGeneration : MonoBehaviour
{
    public Tilemap Terrain;
    public Tilemap SemiSolid;
    public Transform Prefab;
    public LedgeExlusionList Exluded;

    public void Generate()
    {
        Clear();
        foreach (var spot in Terrain.cellBounds.allPositionsWithin)
        {
            if (ValidSpot(spot))
            {
                Place(spot);
            }
        }
    }

    public void Clear()
    {
        // Children are copied to a list first so that destroying them does not change the
        // transform being iterated.
        List<Transform> children = new();
        foreach (Transform c in transform)
            children.Add(c);
        children.ForEach(c =>
        {
            DestroyImmediate(c.gameObject);
        });
    }

    public bool ValidSpot(Vector3Int spot)
    {
        // Example: a solid cell (3,2) beside an open (4,2), with (3,3) and (4,3) open, is accepted
        // unless either lower tile is excluded.
        if (IsOpen(spot) != IsOpen(spot + Vector3Int.right))
        {
            if (IsExluded(spot) || IsExluded(spot + Vector3Int.right))
            {
                return false;
            }
            return IsOpen(spot + Vector3Int.up) && IsOpen(spot + Vector3Int.up + Vector3Int.right);
        }
        return false;
    }

    bool IsExluded(Vector3Int spot)
    {
        var tile = Terrain.GetTile(spot);
        if (tile == null && SemiSolid)
        {
            tile = SemiSolid.GetTile(spot);
        }
        if (tile == null)
        {
            return false;
        }
        return Exluded.Contains(tile);
    }

    bool IsOpen(Vector3Int spot)
    {
        if (SemiSolid)
        {
            // A semi-solid tile with no collider counts as open.
            return Terrain.GetTile(spot) == null
                && (SemiSolid.GetTile(spot) == null || SemiSolid.GetColliderType(spot) == Tile.ColliderType.None);
        }

        return Terrain.GetTile(spot) == null;
    }

    public void Place(Vector3Int spot)
    {
        // Offsets half a unit in x and y from the position CellToWorld gives for the cell.
        var pos = Terrain.CellToWorld(spot) + new Vector3(.5f, .5f);
        Transform t = Instantiate(Prefab);
        t.position = pos;
        t.SetParent(transform);
    }


}
