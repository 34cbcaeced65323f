/*
 * Copies a target renderer's current sprite and colour onto this renderer every frame, but swaps
 * its texture for the sheet at the same position in a second list. Start picks that list, either
 * recoloured by a SheetPainter or taken from this object's own sheet set. LateUpdate looks up a
 * replacement for each source sprite, builds it on first sight and caches it, so each one is
 * created only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpriteSheets
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SheetMirror : MonoBehaviour
    {
        public SheetRefference Target;
        public SheetSet sheetSet;
        List<Texture2D> SheetSet { get; set; }

        SpriteRenderer MyRenderer;
        SpriteRenderer RefRenderer;
        SheetSet RefSheetSet { get; set; }

        void Start()
        {

            SheetPainter pg = GetComponent<SheetPainter>();
            if (pg)
            {
                SheetSet = pg.Paint(Target.SheetSet.Sheets);
            }
            else
            {
                SheetSet = sheetSet.Sheets;
            }

            MyRenderer = GetComponent<SpriteRenderer>();
            RefRenderer = Target.GetComponent<SpriteRenderer>();
            RefSheetSet = Target.SheetSet;
        }
        Dictionary<Sprite, Sprite> Sprites = new Dictionary<Sprite, Sprite>();
        /// <summary>
        /// Runs after the target's sprite has been set for this frame.
        /// </summary>
        void LateUpdate()
        {
            if (Sprites.ContainsKey(RefRenderer.sprite))
            {
                MyRenderer.sprite = Sprites[RefRenderer.sprite];
            }
            else
            {
                MyRenderer.sprite = GenerateSprite(RefRenderer.sprite);
            }
            MyRenderer.color = RefRenderer.color;
        }
        Sprite GenerateSprite(Sprite source)
        {
            // Both lists must share order, because a source texture's index in the target's set
            // picks the replacement; a texture missing from that set gives -1 and the lookup
            // throws.
            Texture2D tex = SheetSet[RefSheetSet.Sheets.IndexOf(source.texture)];
            // Sprite.pivot is in pixels but Sprite.Create wants a fraction of the rect, so a pivot
            // of (16, 0) in a 32x32 rect becomes (0.5, 0).
            Vector2 pivot = new Vector2(source.pivot.x / source.rect.width, source.pivot.y / source.rect.height);
            Sprite sprite = Sprite.Create(tex, source.rect, pivot, source.pixelsPerUnit);
            Sprites.Add(source, sprite);
            return sprite;
        }
    }
}
