/*
 * Plays scrolling credits. RunCredits waits, then starts one Show coroutine for each developer
 * line, then a thanks line, then each shuffled patron name, spacing them with fixed delays. Each
 * Show slides its text up with an ease-out, holds it, then fades it out while it drifts higher.
 * Lines overlap in time, so each one takes the next text object from the Texts ring instead of
 * sharing one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CreditsRunner : MonoBehaviour
{
    public TextMeshPro[] Texts;
    int count = 0;
    /// <summary>
    /// The pre-increment means the first call returns Texts[1]; with three texts the order is 1, 2,
    /// 0, 1 and so on.
    /// </summary>
    public TextMeshPro Next => Texts[++count % Texts.Length];
    public TextAsset Patreons;

    CreditsParser patreonParser;

    public Color TextColor;

    string[] Developers
    {
        get
        {
            return new string[]{
                "Created by",
                "Pixel Foundry",
                "Lantern Moth",
                "Quiet Harbor",
                "Wandering Dusty",
                "Velvet Dawn",
            };
        }
    }

    void Start()
    {
        try
        {
            patreonParser = new CreditsParser(Patreons);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        StartCoroutine(RunCredits());

        foreach (var t in this.Texts)
        {
            // Parenting the texts to the camera root makes the local positions in Show relative to
            // the camera; (100, 100) parks each text away from them until it is used.
            t.transform.SetParent(CameraRoot.Root);
            t.transform.localPosition = new Vector3(100, 100);
        }
    }

    IEnumerator RunCredits()
    {
        yield return new WaitForSeconds(2);

        foreach (var d in Developers)
        {
            StartCoroutine(Show(1.75f, Next, d));
            yield return new WaitForSeconds(2.5f);
        }

        yield return new WaitForSeconds(1f);

        StartCoroutine(Show(1f, Next, "A Special thanks to all of our Patreons!"));

        yield return new WaitForSeconds(1.5f);

        foreach (var patreon in patreonParser.GetRandom())
        {
            StartCoroutine(Show(0.75f, Next, patreon));
            yield return new WaitForSeconds(1.15f);
        }
    }

    IEnumerator Show(float duration, TextMeshPro uiText, string text)
    {
        Vector3 start = new Vector3(0, -2, 10);
        Vector3 end = new Vector3(0, 2, 10);
        Vector3 fadeEnd = new Vector3(0, 4, 10);

        uiText.transform.localPosition = start;

        uiText.text = text;
        uiText.color = TextColor;

        float f = 0;

        while (f < 1)
        {
            // 1 − (1 − f)² eases out: at f = 0.5 the text is already 0.75 of the way up. f grows
            // by frame time, so each phase lasts about one second.
            uiText.transform.localPosition = Vector3.Lerp(start, end, 1 - (1 - f) * (1 - f));
            yield return null;
            f += Time.deltaTime;
        }

        uiText.transform.localPosition = end;

        yield return new WaitForSeconds(duration);

        f = 0;

        while (f < 1)
        {
            uiText.color = Color.Lerp(TextColor, Color.clear, f);
            uiText.transform.localPosition = Vector3.Slerp(end, fadeEnd, f);
            yield return null;
            f += Time.deltaTime;
        }

        uiText.color = Color.clear;
    }
}
