/*
 * Recolours sprite sheets by palette swap, returning new point-filtered textures and leaving the
 * originals alone. A pixel equal to a source colour takes the RGB of the target at the same index
 * and keeps its alpha. Palettes of 1 to 9 colours are split into passes of up to four colours
 * each.
 */
using System.Collections.Generic;
using UnityEngine;

public class SheetPainter : MonoBehaviour
{
    public Color[] sourceColors;
    public Color[] targetColors;

    public List<Texture2D> Paint(List<Texture2D> sourceSheet)
    {
        List<Texture2D> finalSheet = new List<Texture2D>();
        foreach (var texture in sourceSheet)
        {
            // Point filtering keeps pixel-art edges sharp.
            Texture2D finalTexture = new Texture2D(texture.width, texture.height)
            {
                filterMode = FilterMode.Point
            };

            var colors = texture.GetPixels();
            // The pixel array is recoloured in place, then written to the new texture and uploaded
            // by Apply.
            Paint(colors, sourceColors, targetColors);

            finalTexture.SetPixels(colors);
            finalTexture.Apply();

            finalSheet.Add(finalTexture);
        }

        return finalSheet;
    }

    /// <summary>
    /// Dispatches by palette length. A length mismatch logs an error and changes nothing, and
    /// lengths 0 or above 9 change nothing. Passes run in order on the same array, so a pixel whose
    /// new colour equals a later pass's source changes again. Example: 3 colours run source 0
    /// alone, then 1 and 2 together; 9 colours start with index 8.
    /// </summary>
    private static void Paint(Color[] pixels, Color[] source, Color[] target)
    {
        if (source.Length != target.Length)
        {
            Debug.LogError("Source and Target colour palette missmatch");
            return;
        }

        if (source.Length == 1)
        {
            Paint(pixels, source[0], target[0]);
        }
        if (source.Length == 2)
        {
            Paint(pixels, source[0], source[1], target[0], target[1]);
        }
        if (source.Length == 3)
        {
            Paint(pixels, source[0], target[0]);
            Paint(pixels, source[1], source[2], target[1], target[2]);
        }
        if (source.Length == 4)
        {
            Paint(pixels, source[0], source[1], source[2], source[3],
                          target[0], target[1], target[2], target[3]);
        }
        if (source.Length == 5)
        {
            Paint(pixels, source[0], target[0]);
            Paint(pixels, source[4], source[1], source[2], source[3],
                          target[4], target[1], target[2], target[3]);
        }
        if (source.Length == 6)
        {
            Paint(pixels, source[0], source[1], target[0], target[1]);
            Paint(pixels, source[4], source[5], source[2], source[3],
                          target[4], target[5], target[2], target[3]);
        }
        if (source.Length == 7)
        {
            Paint(pixels, source[0], target[0]);
            Paint(pixels, source[1], source[2], target[1], target[2]);
            Paint(pixels, source[4], source[5], source[6], source[3],
                          target[4], target[5], target[6], target[3]);
        }
        if (source.Length == 8)
        {
            Paint(pixels, source[0], source[1], source[2], source[3],
                          target[0], target[1], target[2], target[3]);
            Paint(pixels, source[4], source[5], source[6], source[7],
                          target[4], target[5], target[6], target[7]);
        }
        if (source.Length == 9)
        {
            Paint(pixels, source[8], target[8]);
            Paint(pixels, source[0], source[1], source[2], source[3],
                          target[0], target[1], target[2], target[3]);
            Paint(pixels, source[4], source[5], source[6], source[7],
                          target[4], target[5], target[6], target[7]);
        }
    }

    /// <summary>
    /// Within a pass, the first matching source in order s1 to s4 wins, so each pixel changes at
    /// most once per pass. Only channels 0 to 2 (red, green, blue) are copied, and alpha stays.
    /// </summary>
    private static void Paint(Color[] pixels, Color s1, Color s2, Color s3, Color s4, Color t1, Color t2, Color t3, Color t4)
    {
        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i] == s1)
            {
                pixels[i][0] = t1[0];
                pixels[i][1] = t1[1];
                pixels[i][2] = t1[2];
            }
            else if (pixels[i] == s2)
            {
                pixels[i][0] = t2[0];
                pixels[i][1] = t2[1];
                pixels[i][2] = t2[2];
            }
            else if (pixels[i] == s3)
            {
                pixels[i][0] = t3[0];
                pixels[i][1] = t3[1];
                pixels[i][2] = t3[2];
            }
            else if (pixels[i] == s4)
            {
                pixels[i][0] = t4[0];
                pixels[i][1] = t4[1];
                pixels[i][2] = t4[2];
            }
        }
    }

    /// <summary>
    /// Two-colour pass with the same first-match rule.
    /// </summary>
    private static void Paint(Color[] pixels, Color s1, Color s2, Color t1, Color t2)
    {
        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i] == s1)
            {
                pixels[i][0] = t1[0];
                pixels[i][1] = t1[1];
                pixels[i][2] = t1[2];
            }
            else if (pixels[i] == s2)
            {
                pixels[i][0] = t2[0];
                pixels[i][1] = t2[1];
                pixels[i][2] = t2[2];
            }
        }
    }

    /// <summary>
    /// Single-colour pass.
    /// </summary>
    private static void Paint(Color[] pixels, Color s1, Color t1)
    {
        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i] == s1)
            {
                pixels[i][0] = t1[0];
                pixels[i][1] = t1[1];
                pixels[i][2] = t1[2];
            }
        }
    }
}
