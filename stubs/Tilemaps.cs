// Stand-in for the engine's UnityEngine.Tilemaps: tiles, tile data and a Tilemap that keeps a tile
// per cell and asks the tiles for their data the way the engine does when a cell is set.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Tilemaps
{
    public enum TileFlags
    {
        None = 0,
        LockTransform = 2
    }

    public struct TileData
    {
        public Sprite sprite;
        public Color color;
        public Matrix4x4 transform;
        public GameObject gameObject;
        public TileFlags flags;
        public Tile.ColliderType colliderType;
    }

    public struct TileAnimationData
    {
        public Sprite[] animatedSprites;
        public float animationSpeed;
        public float animationStartTime;
    }

    public abstract class TileBase : ScriptableObject
    {
        /// <summary>
        /// By default refreshes only this cell.
        /// </summary>
        public virtual void RefreshTile(Vector3Int position, ITilemap tilemap)
        {
            tilemap.RefreshTile(position);
        }

        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }

        public virtual bool GetTileAnimationData(Vector3Int position, ITilemap tilemap, ref TileAnimationData tileAnimationData)
        {
            return false;
        }

        public virtual bool StartUp(Vector3Int position, ITilemap tilemap, GameObject go)
        {
            return false;
        }
    }

    public class Tile : TileBase
    {
        public enum ColliderType
        {
            None,
            Sprite,
            Grid
        }

        public Sprite sprite;
        public Color color = Color.white;
        public Matrix4x4 transform = Matrix4x4.identity;
        public TileFlags flags;
        public ColliderType colliderType = ColliderType.Sprite;

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = sprite;
            tileData.color = color;
            tileData.transform = transform;
            tileData.flags = flags;
            tileData.colliderType = colliderType;
        }
    }

    /// <summary>
    /// The view of a Tilemap that tiles get in their callbacks.
    /// </summary>
    public class ITilemap
    {
        private readonly Tilemap map;

        internal ITilemap(Tilemap map)
        {
            this.map = map;
        }

        public BoundsInt cellBounds => map.cellBounds;

        public TileBase GetTile(Vector3Int position)
        {
            return map.GetTile(position);
        }

        public Matrix4x4 GetTransformMatrix(Vector3Int position)
        {
            return map.GetTransformMatrix(position);
        }

        public void RefreshTile(Vector3Int position)
        {
            map.refresh.Add(position);
        }
    }

    public class Tilemap : Behaviour
    {
        private class Cell
        {
            public TileBase tile;
            public TileData data;
            public GameObject instance;
        }

        private readonly Dictionary<Vector3Int, Cell> cells = new Dictionary<Vector3Int, Cell>();
        internal readonly HashSet<Vector3Int> refresh = new HashSet<Vector3Int>();
        [System.NonSerialized]
        private ITilemap view;
        private bool hasBounds;

        public Color color { get; set; } = Color.white;

        /// <summary>
        /// Grows to hold every cell ever set (z stays 0..1), as the engine's does until compressed.
        /// </summary>
        public BoundsInt cellBounds { get; private set; }

        /// <summary>
        /// Stores the tile, lets the old and the new tile name the cells to refresh (by default the
        /// cell itself), asks every refreshed cell's tile for its TileData and TileAnimationData,
        /// then for the set cell instantiates TileData.gameObject at the cell centre (a child of
        /// this object) and calls StartUp with it.
        /// </summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            view = view ?? new ITilemap(this);
            cells.TryGetValue(position, out var cell);
            var old = cell?.tile;
            if (cell?.instance != null)
            {
                DestroyImmediate(cell.instance);
            }
            if (tile == null)
            {
                cells.Remove(position);
            }
            else
            {
                cells[position] = new Cell { tile = tile };
                Grow(position);
            }

            refresh.Clear();
            if (old != null)
            {
                old.RefreshTile(position, view);
            }
            if (tile != null)
            {
                tile.RefreshTile(position, view);
            }
            var todo = new List<Vector3Int>(refresh);
            refresh.Clear();
            foreach (var p in todo)
            {
                if (cells.TryGetValue(p, out var c))
                {
                    c.data = new TileData { color = Color.white, transform = Matrix4x4.identity };
                    c.tile.GetTileData(p, view, ref c.data);
                    var animation = new TileAnimationData();
                    c.tile.GetTileAnimationData(p, view, ref animation);
                }
            }

            if (tile != null)
            {
                var set = cells[position];
                if (set.data.gameObject != null)
                {
                    set.instance = Instantiate(set.data.gameObject, CellToWorld(position) + new Vector3(0.5f, 0.5f, 0), Quaternion.identity);
                    set.instance.transform.SetParent(transform);
                }
                tile.StartUp(position, view, set.instance);
            }
        }

        private void Grow(Vector3Int p)
        {
            var min = hasBounds ? cellBounds.min : p;
            var max = hasBounds ? cellBounds.max - new Vector3Int(1, 1, 1) : p;
            min = new Vector3Int(System.Math.Min(min.x, p.x), System.Math.Min(min.y, p.y), System.Math.Min(min.z, p.z));
            max = new Vector3Int(System.Math.Max(max.x, p.x), System.Math.Max(max.y, p.y), System.Math.Max(max.z, p.z));
            cellBounds = new BoundsInt(min, max - min + new Vector3Int(1, 1, 1));
            hasBounds = true;
        }

        public TileBase GetTile(Vector3Int position)
        {
            return cells.TryGetValue(position, out var c) ? c.tile : null;
        }

        public Sprite GetSprite(Vector3Int position)
        {
            return cells.TryGetValue(position, out var c) ? c.data.sprite : null;
        }

        public Tile.ColliderType GetColliderType(Vector3Int position)
        {
            return cells.TryGetValue(position, out var c) ? c.data.colliderType : Tile.ColliderType.None;
        }

        public Matrix4x4 GetTransformMatrix(Vector3Int position)
        {
            return cells.TryGetValue(position, out var c) ? c.data.transform : Matrix4x4.identity;
        }

        /// <summary>
        /// The cell's lower-left corner in world space (cells are one unit).
        /// </summary>
        public Vector3 CellToWorld(Vector3Int cellPosition)
        {
            return transform.TransformPoint(new Vector3(cellPosition.x, cellPosition.y, cellPosition.z));
        }
    }
}
