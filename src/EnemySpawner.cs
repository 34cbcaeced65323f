/*
 * Spawns one creature from a prefab at this position, destroying any earlier one, and spawns it
 * again on each reset. When the current difficulty flag is off, the spawner destroys itself at
 * start instead. When its creature reaches zero HP, one death event runs per spawn: it can start a
 * dialogue, add to a drop counter and fade out into another scene. The drop counter is static, so
 * every spawner adds to the same total across kills.
 */
using UnityEngine;
using Yarn.Unity;
public class EnemySpawner : MonoBehaviour, ResetManager.IOnReset
{
    public GameObject Prefab;
    GameObject Creature;
    bool eventFired;
    public string DeathDialogue;
    public string transition_map, transition_entrance;

    public bool Easy = true;
    public bool Hard = true;

    public GameObject Drops;

    static int count;

    /// <summary>
    /// The Easy flag applies only on easy difficulty, and every other level reads Hard.
    /// </summary>
    bool ShouldSpawn => Difficulty.Value == (int)DifficultyLevel.Easy?Easy:Hard;

    /// <summary>
    /// The spawned creature is not parented to the spawner, so it is destroyed here explicitly when
    /// the spawner is disabled.
    /// </summary>
    void OnDisable()
    {
        if (Creature)
        {
            Destroy(Creature);
        }
    }

    void Start()
    {
        if (ShouldSpawn)
        {
            Reset();
            ResetManager.Instance.Observers.Add(this);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void Spawn()
    {
        if (Creature)
        {
            Destroy(Creature);
        }

        Creature = Instantiate(Prefab);
        Creature.transform.position = transform.position;
        
        // The damage handler is attached only when a death has some effect.
        if ((DeathDialogue.Length>0) || Drops || transition_map.Length>0)
        {
            Creature.GetComponent<Health>().OnStruck += OnHurt;
        }
    }

    public void Reset()
    {
        Spawn();
        // Cleared after each spawn so that the new creature can fire the death event once.
        eventFired = false;
    }

    void OnHurt(AttackData ad)
    {
        // HP must be exactly zero, and eventFired stops further hits on the dead creature from
        // repeating the event.
        if (ad.Struck && !eventFired && ad.Struck.HPLeft == 0)
        {
            eventFired = true;
            if (DeathDialogue.Length>0)
            {
                var runner = FindObjectOfType<DialogueRunner>();
                runner.startNode = DeathDialogue;
                runner.StartDialogue();
            }

            if (Drops)
            {
                DropOnDeath();
            }

            if(!string.IsNullOrWhiteSpace(transition_map))
            {
                StartCoroutine(Transition());
            }
        }
    }

    void DropOnDeath()
    {
        if (Drops)
        {
            // A lower player health fraction earns more points, because Random.Range with integers
            // excludes its maximum. Below 0.45 it adds 2–3 points, below 0.75 it adds 1–2, and
            // otherwise 0–1.
            var hp = FindObjectOfType<PlatformingController>().GetComponent<Health>().HPPercent;
            if (hp < 0.45f)
            {
                count+=Random.Range(2,4);
            }
            else if (hp < 0.75f)
            {
                count+=Random.Range(1,3);
            }
            else
            {
                count+=Random.Range(0,2);
            }

            // On easy, the chance of an extra point is 1 − hp, so a player at 30% health gets it
            // 70% of the time.
            if(Difficulty.Value == (int)DifficultyLevel.Easy && hp < Random.value)
            {
                count++;
            }
                
            // An item drops only once the shared total reaches 7. Any surplus is discarded when
            // the total is reset.
            if (count > 6)
            {
                Instantiate(Drops).transform.position = Creature.transform.position;
                count = 0;
            }
        }
    }

    System.Collections.IEnumerator Transition()
    {
        // The half second lets the death play out before the screen fades to black over one second
        // and the scene changes.
        yield return new WaitForSeconds(0.5f);
        
        yield return FindObjectOfType<OverlayFader>().Fade(Color.black, 1);
        FindObjectOfType<SceneTransitionManager>().StartTransition(transition_map, transition_entrance);
    }
}
