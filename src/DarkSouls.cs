/*
 * Watches the player's health and, when it reaches zero, runs a death sequence. It shows the
 * game-over object, fades to black, resets the level and camera while the screen is dark, fades
 * back in, and then restores full health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DarkSouls : MonoBehaviour
{
    public Health Player;

    bool Playing = false;

    public GameObject GameOver;
    public GameObject SpawnGroup;

    public string[] DeathMessages;

    Vector3 spawnPoint;

    void Start()
    {
        spawnPoint = Player.transform.position;
    }

    void Update()
    {
        if (Player.HPLeft == 0 & !Playing)
        {
            StartCoroutine(YOU_DIED());
        }
    }

    IEnumerator YOU_DIED()
    {
        // This is set first because Update polls every frame while HP is still zero; the flag
        // stops a second sequence from starting before healing is done.
        Playing = true;
        yield return new WaitForSeconds(0.35f);
        GameOver.SetActive(true);

        yield return new WaitForSeconds(3f);

        var fade = FindObjectOfType<OverlayFader>();

        yield return fade.Fade(Color.black, 1f);

        FindObjectOfType<ResetManager>().Reset();
        FindObjectOfType<CameraFollow>().CalculateConstraints(null);

        yield return new WaitForSeconds(2.5f);

        GameOver.SetActive(false);
        yield return fade.Fade(Color.clear, 1f);

        yield return new WaitForSeconds(0.5f);

        Player.Heal(Player.MaxHP);
        Player.RefreshBonusHealth();

        Playing = false;
    }
}
