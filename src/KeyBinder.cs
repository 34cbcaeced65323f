using UnityEngine;

/// <summary> KeyBinder class controls rebinding of keys. </summary>
public class KeyBinder
{
    /// <summary>
    /// Bindings are loaded on construction so GetKey can read them.
    /// </summary>
    public KeyBinder()
    {
        MyInput.LoadBindings();
    }

    /// <summary> Sets a new value to button changing the key to key. </summary>
    /// <param name="button"> Button to change. </param>
    /// <param name="key"> New value of button. </param>
    public void SetKey(string button, KeyCode key)
    {
        if (MyInput.Bindings != null)
            MyInput.Bindings[button] = key;

        // The key is saved under "Key" plus the button name even when no bindings are held in
        // memory.
        PlayerPrefs.SetString("Key" + button, key.ToString());
    }

    /// <summary> Gets the key value of key button. </summary>
    /// <param name="button"> Button to check. </param>
    /// <returns> The value of button. </returns>
    public string GetKey(string button)
    {
        return MyInput.Bindings[button].ToString();
    }
}
