/*
 * Picks a sprite at start: index 0 comes up 60% of the time, and each later index is 40% as likely
 * as the one before.
 */
using UnityEngine;
public class RandomCrapScript : MonoBehaviour
{
    public Sprite[] Sprites;
    void Start()
    {
        int randomSprite = 0;
        for (; Random.value < 0.4f && randomSprite < Sprites.Length-1; randomSprite++) ;

        GetComponent<SpriteRenderer>().sprite = Sprites[randomSprite];
    }
}
