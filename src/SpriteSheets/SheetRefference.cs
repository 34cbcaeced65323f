/*
 * Exposes which sheet a renderer is showing, as the position of its current texture in a sheet
 * set.
 */
using UnityEngine;

namespace SpriteSheets
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SheetRefference : MonoBehaviour
    {
        SpriteRenderer Renderer;
        Sprite Sprite
        {
            get
            {
                return Renderer.sprite;
            }
        }

        public SheetSet SheetSet;

        public int SheetIndex
        {
            get
            {
                // Gives -1 when the texture is not in the set, and fails before Start has fetched
                // the renderer.
                return SheetSet.Sheets.IndexOf(Sprite.texture);
            }
        }

        Color Color
        {
            get
            {
                return Renderer.color;
            }
        }

        void Start()
        {
            Renderer = GetComponent<SpriteRenderer>();
        }
    }
}
