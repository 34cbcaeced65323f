/*
 * Draws a value as a row of heart images. Each heart holds Sprites.Count − 1 points, and Sprites
 * runs from empty to full. Setmax sizes the row, SetCurrent picks each heart's sprite, and
 * SetScale stores the value before resizing so that both use it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeartDisplay : MonoBehaviour, IResourceDisplay
{
    public List<Sprite> Sprites;

    public List<Image> Hearts;

    private int current;

    void SetHeartCount(int hearts)
    {
        if (hearts < Hearts.Count)
        {
            // Stopping at index 0 keeps the first heart, which is the template copied when hearts
            // are added.
            for (int i = Hearts.Count - 1; i >= hearts && i > 0; i--)
            {
                Destroy(Hearts[i].gameObject);
                Hearts.RemoveAt(i);
            }
        }
        else if (hearts > Hearts.Count)
        {
            var quant = hearts - Hearts.Count;

            for (int i = 0; i < quant; i++)
            {
                var newHeart = Instantiate(Hearts[0]);
                newHeart.transform.SetParent(transform);
                Hearts.Add(newHeart);

                newHeart.transform.localScale = Vector3.one;
            }
        }
    }

    public void SetScale(int current, int max)
    {
        this.current = current;
        this.Setmax(max);
    }

    public void SetCurrent(int current)
    {
        this.current = current;

        int step = Sprites.Count - 1;

        for (int i = 0; i < Hearts.Count; i++)
        {
            // With three sprites (step 2) and current 5, 5/2 = 2: hearts 0 and 1 are full, heart 2
            // gets Sprites[5 − 4] = Sprites[1], and the rest are empty.
            if (current / step > i)
            {
                //more than
                Hearts[i].sprite = Sprites[step];
            }
            else if (current / step < i)
            {
                //less than
                Hearts[i].sprite = Sprites[0];
            }
            else
            {
                //somewhw between full and empty
                Hearts[i].sprite = Sprites[current - (i * step)];
            }
        }
    }

    public void Setmax(int max)
    {
        int step = Sprites.Count - 1;

        // This is integer division, so max 7 with step 2 gives three hearts.
        SetHeartCount(max / step);
        SetCurrent(this.current);
    }
}
