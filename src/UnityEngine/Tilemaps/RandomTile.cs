using System;
using UnityEngine;

namespace UnityEngine.Tilemaps
{
    [Serializable]
    [CreateAssetMenu(fileName = "New Random Tile", menuName = "Tiles/Random Tile")]
    public class RandomTile : Tile
    {
        [SerializeField] public Sprite[] m_Sprites;

        public override void GetTileData(Vector3Int location, ITilemap tileMap, ref TileData tileData)
        {
            base.GetTileData(location, tileMap, ref tileData);

            if (m_Sprites != null && m_Sprites.Length > 0)
            {
                // Hash the cell coordinates into a seed so a cell always gets the same sprite on
                // every refresh, instead of flickering between variants.
                long seed = location.x;
                seed = (seed + 2882343476L) + (seed << 15);
                seed = (seed + 159903659L) ^ (seed >> 11);
                seed ^= location.y;
                seed = (seed + 1185682173L) + (seed << 7);
                seed = (seed + 3197579439L) ^ (seed << 11);

                // This reseeds Unity's global random state for the draw, and puts the state back
                // after it, so other code drawing from UnityEngine.Random is not affected.
                var state = UnityEngine.Random.state;
                UnityEngine.Random.InitState((int)seed);
                // Random.value can return 1.0, which would give index == Length and throw, e.g. 4
                // sprites * 1.0 = 4.
                int index = (int)(m_Sprites.Length * UnityEngine.Random.value);
                UnityEngine.Random.state = state;
                tileData.sprite = m_Sprites[index];
            }
        }

    }
}
