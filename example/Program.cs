// The host's frame loop: reads what the player does from standard input and prints what the
// player would see once a second of game time and when the input ends.
//   hold KEY[+KEY...] FRAMES   hold keys (KeyCode names) for that many frames
//   wait FRAMES                run frames with no key held
//   click NAME                 click the menu button or toggle of that name
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Real time in seconds at which the next report is due. It advances by 1 per report, so a long
    /// frame yields one report per later frame until it catches up.
    /// </summary>
    static float nextReport = 1;
    /// <summary>
    /// The last dialogue line seen, so a line is printed only when it changes.
    /// </summary>
    static string lastLine;

    public static void Main()
    {
        Host.Setup();
        SceneManager.LoadScene("MainMenu");
        // One frame runs first, so the menu exists before the first click.
        Frames(1);
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines, single words and lines starting with # are skipped.
            if (words.Length < 2 || words[0].StartsWith("#"))
            {
                continue;
            }
            try
            {
                switch (words[0])
                {
                    case "hold":
                        // For example, "hold LeftArrow+Z 30". An unknown key name throws
                        // ArgumentException, and a hold with no frame count throws
                        // IndexOutOfRangeException; both are caught below.
                        var keys = words[1].Split('+').Select(k => Enum.Parse<KeyCode>(k)).ToList();
                        var frames = int.Parse(words[2]);
                        // The keys are pressed before the frames run and released after them.
                        keys.ForEach(Input.Press);
                        Frames(frames);
                        keys.ForEach(Input.Release);
                        break;
                    case "wait":
                        Frames(int.Parse(words[1]));
                        break;
                    case "click":
                        Click(words[1]);
                        // One frame runs so the click takes effect before the next line is read.
                        Frames(1);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Console.WriteLine("not understood: " + line);
            }
        }
        // A final report when input ends or the engine quits.
        Report();
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.Quitting; i++)
        {
            Engine.Frame();
            var line = UnityEngine.Object.FindObjectOfType<DialogueUI>()?.CurrentLine;
            // A null line is not printed but is still recorded, so the same line shown again in a
            // later dialogue prints again.
            if (line != lastLine && line != null)
            {
                Console.WriteLine($"[{Time.realtimeSinceStartup,5:0.0}s] says \"{line}\"");
            }
            lastLine = line;
            if (Time.realtimeSinceStartup >= nextReport)
            {
                nextReport += 1;
                Report();
            }
        }
    }

    static void Click(string name)
    {
        var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        var toggle = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == name);
        // A button wins over a toggle with the same name.
        if (button)
        {
            button.onClick.Invoke();
        }
        else if (toggle)
        {
            toggle.isOn = !toggle.isOn;
        }
        else
        {
            Console.WriteLine("no button or toggle named " + name);
        }
    }

    static void Report()
    {
        var report = $"[{Time.realtimeSinceStartup,5:0.0}s] {SceneManager.GetActiveScene().name}";
        var player = UnityEngine.Object.FindObjectOfType<PlatformingController>();
        if (player)
        {
            var p = player.transform.position;
            // The first match wins, in this order: KO, slide, ledge, hurt, air, crouch, run
            // (momentum above 0.1), idle.
            var state = player.KO ? "KO" : player.Sliding ? "slide" : player.LedgeGrabDuration > 0 ? "ledge" : player.Flinching ? "hurt" : !player.Grounded ? "air" : player.Crouching ? "crouch" : Mathf.Abs(player.HMomentum) > 0.1f ? "run" : "idle";
            report += $" player ({p.x:0.0}, {p.y:0.0}) {state} hp {player.Health.HPLeft}/{player.Health.MaxHP} mana {player.GetComponent<Mana>().Left} money {MoneyCounter.Held}";
        }
        // Every other Health, such as the crate and the Blob, with its remaining hit points.
        foreach (var health in UnityEngine.Object.FindObjectsOfType<Health>().Where(h => h.gameObject != player?.gameObject))
        {
            report += $" | {health.name} hp {health.HPLeft}";
        }
        foreach (var bubble in UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Where(t => t.name == "Speech Bubble"))
        {
            report += $" | bubble \"{bubble.text}\"";
        }
        Console.WriteLine(report);
    }
}
