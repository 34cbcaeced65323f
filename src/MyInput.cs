using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The key bound to each button. KeyBinder rebinds them and saves each as "Key" plus the button name.
/// </summary>
public static class MyInput
{
    static readonly (string button, KeyCode key)[] Defaults =
    {
        ("Left", KeyCode.LeftArrow),
        ("Right", KeyCode.RightArrow),
        ("Up", KeyCode.UpArrow),
        ("Down", KeyCode.DownArrow),
        ("Jump", KeyCode.Z),
        ("Attack", KeyCode.X),
        ("Block", KeyCode.C),
        ("Special", KeyCode.V),
    };

    public static Dictionary<string, KeyCode> Bindings { get; } = new Dictionary<string, KeyCode>();

    /// <summary> Binds each button to the key saved in PlayerPrefs, or else to its default. </summary>
    public static void LoadBindings()
    {
        foreach (var (button, key) in Defaults)
        {
            Bindings[button] = Enum.TryParse(PlayerPrefs.GetString("Key" + button), out KeyCode saved) ? saved : key;
        }
    }
}
