/*
 * Lists rebindable actions with their current keys. Clicking a row's button starts listening, and
 * the next key pressed is stored through KeyBinder and shown on that row.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeyBindUI : MonoBehaviour
{
    public GameObject ListPrefab;

    public string[] buttons;

    bool listening = false;
    string bindButton;

    float when = 0;

    /// <summary>
    /// Time.realtimeSinceStartup ignores time scale, so the delay still runs while the game is
    /// paused.
    /// </summary>
    bool CanBind => listening && when < Time.realtimeSinceStartup;

    KeyBinder binder;

    Dictionary<string, TextMeshProUGUI> buttonTexts;

    void Start()
    {
        binder = new KeyBinder();
        buttonTexts = new Dictionary<string, TextMeshProUGUI>();

        foreach (var button in buttons)
        {
            var obj = Instantiate(ListPrefab, transform);
            var text = obj.GetComponentInChildren<TextMeshProUGUI>();
            text.text = button;
            var buttonUI = obj.GetComponentInChildren<Button>();

            // Each pass has its own loop variable, so each row rebinds its own button.
            buttonUI.onClick.AddListener(() => Listen(button));

            text = buttonUI.GetComponentInChildren<TextMeshProUGUI>();
            text.text = binder.GetKey(button);

            // Rows are looked up by name, so a repeated name keeps only the last row for later
            // label updates.
            buttonTexts[button] = text;
        }
    }

    void Update()
    {
        if (CanBind && Input.anyKeyDown)
        {
            // Every KeyCode value is tested and the first one held down is bound; if none matches,
            // listening still ends below.
            foreach (KeyCode kc in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(kc))
                {
                    Bind(bindButton, kc);
                    break;
                }
            }

            listening = false;
        }
    }

    void Listen(string button)
    {
        Debug.Log("Binding " + button);
        this.listening = true;
        this.bindButton = button;
        // The 0.1 second gap keeps input from the frame that started listening from being taken as
        // the new key.
        this.when = Time.realtimeSinceStartup + 0.1f;
    }

    void Bind(string button, KeyCode key)
    {
        binder.SetKey(button, key);
        buttonTexts[button].text = key.ToString();

        Debug.Log("Pressed " + key);
    }
}
