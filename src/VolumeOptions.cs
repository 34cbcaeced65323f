using UnityEngine;

/// <summary>
/// The options screen: one slider row for each Volume setting, from 0 to 1.
/// </summary>
public class VolumeOptions : OptionsMenu
{
    void Awake()
    {
        RegisterFloat("Music", v => Volume.Music = v, () => Volume.Music, 0, 1);
        RegisterFloat("Effects", v => Volume.Effects = v, () => Volume.Effects, 0, 1);
        RegisterFloat("Steps", v => Volume.Steps = v, () => Volume.Steps, 0, 1);
    }
}
