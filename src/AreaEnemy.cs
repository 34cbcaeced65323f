using System.Collections.Generic;
using UnityEngine;

/// <summary> Class that sets an enemy spawning area when player is in an area. </summary>
public class AreaEnemy : MonoBehaviour
{
    /// <summary>
    /// The spawn x offset from the camera is spawnDirection times 8. 0 picks -8 or 8 at random.
    /// </summary>
    public int spawnDirection = 1;

    public GameObject Prefab;
    public int Limit = 2;
    public int Minimum = 1;
    public float averageDelay = 3;

    List<GameObject> Active = new List<GameObject>();

    bool ForceSpawn => Active.Count < Minimum;
    bool CanSpawn => Active.Count < Limit;

    private void Start()
    {
        // Difficulty 1 allows one enemy at a time and never forces a spawn.
        if (Difficulty.Value == (int)DifficultyLevel.Easy)
        {
            Limit = 1;
            Minimum = 0;
        }
        // Difficulty 1 stretches the delay by 1.25; other values shorten it to 0.85 of the set
        // value.
        averageDelay *= Difficulty.Value == (int)DifficultyLevel.Easy ? 1.25f : 0.85f;
        gameObject.layer = LayerMask.NameToLayer("Pickups");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        playerInside = true;
        // The entering collider's Mobile sets the height of later spawns.
        player = collision.GetComponent<Mobile>();
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        playerInside = false;
    }

    bool playerInside;
    int frameCount;
    float counter;
    Mobile player;

    /// <summary> Check for if player is within area, it will attempt to spawn an object after a certain delay related to difficulty.
    /// Also removes dead objects in list. </summary>
    private void FixedUpdate()
    {
        frameCount ++;
        if (playerInside)
        {
            // Every 10 physics steps the counter grows by a random 0 to 1/3, 1/6 on average. With
            // averageDelay 3 that is about 18 checks, or 180 steps.
            if(frameCount % 10 == 5)
            {
                counter += Random.value / 3;
                if (CanSpawn)
                {
                    // Below Minimum the area spawns at once, whatever the counter.
                    if (ForceSpawn)
                    {
                        Spawn();
                    }
                    else if (counter > averageDelay)
                    {
                        Spawn();
                    }
                }

                // Destroyed objects compare as false in Unity, so this removes enemies that were
                // destroyed.
                Active.RemoveAll(o => !o);
            }
        }
    }
    /// <summary> Sets variables like spawn direction, the prefab object to spawn, and the location to spawn the object. </summary>
    private void Spawn()
    {
        GameObject next = GameObject.Instantiate(Prefab);
        float x = spawnDirection * 8;
        if (x == 0)
        {
            x = Random.value < 0.5f ? -8 : 8;
        }
        // Spawns at camera x plus the offset, at the player's height plus up to 1 unit.
        next.transform.position = new Vector3(UsefulShit.Camera.transform.position.x + x, player.transform.position.y + Random.value);
        Active.Add(next);
        // The counter restarts after every spawn, forced ones included.
        counter = 0;
    }
}
