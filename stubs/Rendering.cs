// Stand-in for the engine's 2D rendering types (Sprite, Texture2D, SpriteRenderer, Camera) and the
// 2D Pixel Perfect package's PixelPerfectCamera. Nothing is drawn: they keep the values the scripts
// set and read.
using UnityEngine;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public class Texture2D : Object
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            System.Array.Copy(colors, pixels, pixels.Length);
        }

        /// <summary>
        /// Uploads to the GPU in the engine; nothing to do here.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// In pixels from the rect's corner, as the engine reports it.
        /// </summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// The pivot is given normalized (0..1 of the rect).
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool enabled { get; set; } = true;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        public float aspect { get; set; } = 16f / 9f;

        /// <summary>
        /// The first enabled camera on an active object tagged MainCamera, else the first enabled one.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var go in GameObject.All)
                {
                    var c = go.GetComponent<Camera>();
                    if (c != null && c.isActiveAndEnabled)
                    {
                        if (go.tag == "MainCamera")
                        {
                            return c;
                        }
                        first = first ?? c;
                    }
                }
                return first;
            }
        }
    }
}

namespace UnityEngine.U2D
{
    public class PixelPerfectCamera : MonoBehaviour
    {
        public int assetsPPU { get; set; } = 100;

        /// <summary>
        /// Snaps x and y to the 1/assetsPPU world grid; z is kept.
        /// </summary>
        public Vector3 RoundToPixel(Vector3 position)
        {
            float unit = 1f / assetsPPU;
            return new Vector3(System.MathF.Round(position.x / unit) * unit, System.MathF.Round(position.y / unit) * unit, position.z);
        }
    }
}
