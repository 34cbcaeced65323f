using System;
using TMPro;
using UnityEngine;
using Yarn.Unity;

/// <summary>
/// Shows the DialogueRunner's lines one at a time; any key moves on once a line has been up for
/// 0.2 s of real time. The player is held still meanwhile, so that key does not also act.
/// </summary>
public class DialogueUI : MonoBehaviour, IDialogueView
{
    /// <summary>
    /// Fired once, with this UI and the node that was run, when a dialogue ends; then cleared.
    /// </summary>
    public static event Action<DialogueUI, string> OnEndDialogueOnce;

    public TextMeshProUGUI Text;

    public string CurrentLine { get; private set; }

    Action next;
    float readyAt;

    public void RunLine(string line, Action onLineFinished)
    {
        CurrentLine = line;
        Text.text = line;
        next = onLineFinished;
        // The key press that started the dialogue or showed this line does not skip it.
        readyAt = Time.realtimeSinceStartup + 0.2f;
    }

    public void DialogueComplete()
    {
        CurrentLine = null;
        Text.text = "";
        var handler = OnEndDialogueOnce;
        // Cleared before the call, so a handler may subscribe again for a new dialogue.
        OnEndDialogueOnce = null;
        handler?.Invoke(this, FindObjectOfType<DialogueRunner>()?.startNode);
    }

    void Update()
    {
        if (next == null)
        {
            return;
        }

        var player = FindObjectOfType<PlatformingController>();
        if (player)
        {
            player.Disable = Mathf.Max(player.Disable, 0.2f);
            player.HMomentum = 0;
        }

        if (Input.anyKeyDown && readyAt < Time.realtimeSinceStartup)
        {
            var finished = next;
            next = null;
            finished();
        }
    }
}
