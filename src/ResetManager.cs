/*
 * A single scene-wide instance that holds the full and soft respawn points and runs two kinds of
 * reset. Reset moves the player to the full point and calls Reset on every registered observer.
 * SoftReset hurts the player lightly and, if they survive, fades out, moves them to the soft point
 * and fades back in. Instance is assigned in Awake, so objects registering in Start can reach it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResetManager : MonoBehaviour
{
    public Transform Player;
    public static ResetManager Instance { get; private set; }
    /// <summary>
    /// Observers register themselves, and the set ignores duplicates.
    /// </summary>
    public readonly HashSet<IOnReset> Observers = new HashSet<IOnReset>();
    Vector3 _respawnPoint;

    private void Awake()
    {
        Instance = this;
    }
    bool lockout;
    /// <summary>
    /// Setting the full respawn point also moves the soft one to it.
    /// </summary>
    public Vector3 RespawnPoint 
    {
        get =>_respawnPoint;
        set 
        {
            _respawnPoint = value;
            SoftRespawnPoint = value;
        } 
    }
    public Vector3 SoftRespawnPoint { get; set; }

    public void Reset()
    {
        Player.position = RespawnPoint;
        // A destroyed Unity object compares equal to null through Equals, so this prunes observers
        // whose objects are gone before calling them.
        Observers.RemoveWhere(o => o == null || o.Equals(null));
        Observers.ForEach(o => o.Reset());
    }

    public void SoftReset()
    {
        // Ignored while a soft reset's fade-out is running.
        if (lockout)
        {
            return;
        }
        // Hard difficulty costs 2 damage. Other levels cost 0, leaving just a 150-frame stun with
        // no knockback.
        int damage = Difficulty.Value == (int)DifficultyLevel.Hard ? 2 : 0;
        var health = Player.GetComponent<Health>();
        AttackData ad = new AttackData()
        {
            Damage = damage,
            NoKnockBack = true,
            StunFrames = 150,
        };
        health.Hurt(ad);
        // A hit that empties health skips the respawn.
        if (health.HPLeft <=0)
        {
            return;
        }
        StartCoroutine(SoftResetting());
    }

    IEnumerator SoftResetting()
    {
        lockout = true;
        OverlayFader fade = FindObjectOfType<OverlayFader>();
        yield return fade.Fade(Color.black, 1);
        Player.position = SoftRespawnPoint;
        Player.GetComponent<Mobile>().HMomentum = 0;
        // The lockout lifts once the player is moved, before the fade back in.
        lockout = false;
        yield return fade.Fade(Color.clear, 1);
    }

    void Start()
    {
        // The starting position becomes both respawn points.
        RespawnPoint = Player.position;
    }

    public interface IOnReset
    {
        void Reset();
    }
}
