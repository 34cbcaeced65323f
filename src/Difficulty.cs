/*
 * Keeps the difficulty level in a static field, loaded lazily from PlayerPrefs and saved on each
 * assignment.
 */
using UnityEngine;

public class Difficulty
{
    private static int _value;

    public static int Value
    {
        get
        {
            // Zero also means "not loaded", so a stored 0 is reread on each access. Out-of-range
            // stored values fall back to Easy.
            if (_value == 0)
            {
                _value = PlayerPrefs.GetInt("difficulty");
                if (_value < (int)DifficultyLevel.Easy || _value > (int)DifficultyLevel.Hard)
                {
                    _value = (int)DifficultyLevel.Easy;
                }
            }

            return _value;
        }
        set
        {
            _value = value;
            PlayerPrefs.SetInt("difficulty", value);
        }
    }
}
