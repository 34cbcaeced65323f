using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a line over a speaker for 1 s plus 0.05 s a character, one bubble per speaker.
/// </summary>
public class SpeechBubbler : MonoBehaviour
{
    readonly HashSet<GameObject> speaking = new HashSet<GameObject>();

    /// <summary>
    /// False, showing nothing, while that speaker's last bubble is still up.
    /// </summary>
    public bool Run(GameObject speaker, string text)
    {
        if (!speaking.Add(speaker))
        {
            return false;
        }

        var bubble = new GameObject("Speech Bubble").AddComponent<TextMeshPro>();
        bubble.transform.SetParent(transform);
        bubble.text = text;
        StartCoroutine(Show(speaker, bubble, 1 + text.Length * 0.05f));
        return true;
    }

    IEnumerator Show(GameObject speaker, TextMeshPro bubble, float seconds)
    {
        // Follows the speaker, 1.5 units above it, without turning when the speaker does.
        for (float t = 0; t < seconds && speaker; t += Time.deltaTime)
        {
            bubble.transform.position = speaker.transform.position + Vector3.up * 1.5f;
            yield return null;
        }
        speaking.Remove(speaker);
        Destroy(bubble.gameObject);
    }
}
