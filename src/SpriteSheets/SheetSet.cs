/*
 * Asset holding an ordered list of sprite sheet textures; sheet indexes depend on this order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpriteSheets
{
    [CreateAssetMenu(fileName = "New Sheet Set", menuName = "Sheet Set", order = 13)]
    public class SheetSet : ScriptableObject
    {
        public List<Texture2D> Sheets;
    }
}
