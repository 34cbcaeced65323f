/*
 * Every cooldown seconds, spawns the prefab as a child at its position and destroys that copy
 * after LifeTime seconds.
 */
using UnityEngine;

public class ContinousSpawner : MonoBehaviour
{
    public float cooldown = 4f;
    public GameObject Prefab;
    public float LifeTime = 500;
    private float timer;

    void Update()
    {
        if ((timer -= Time.deltaTime) < 0)
        {
            // Adding cooldown rather than resetting the timer carries leftover time over, keeping
            // spawns on schedule.
            timer += cooldown;
            var spawned = Instantiate(Prefab, transform.position, Quaternion.identity);
            spawned.transform.SetParent(transform);
            Destroy(spawned, LifeTime);
        }
    }
}
