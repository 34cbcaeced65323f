/*
 * Base class for options screens built from sliders. Each RegisterFloat creates a slider from the
 * prefab, passes user changes to SetValue, and adds a handler so OnRefreshValues reloads the
 * slider from GetValue. The refresh runs at Start and each time the menu is enabled.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class OptionsMenu : MonoBehaviour
{
    public GameObject SliderPrefab;

    internal event Action OnRefreshValues;

    protected void Start()
    {
        OnRefreshValues();
    }

    protected void OnEnable()
    {
        OnRefreshValues();
    }

    public void RegisterFloat(string label, Action<float> SetValue, Func<float> GetValue, float min, float max)
    {
        (TextMeshProUGUI text, Slider slider) = CreateSlider();

        text.text = label;

        slider.minValue = min;
        slider.maxValue = max;

        OnRefreshValues += () =>
        {
            // Setting the value without notify means reloading does not fire onValueChanged, so
            // SetValue is not called back.
            slider.SetValueWithoutNotify(GetValue());
        };

        slider.onValueChanged.AddListener(e =>
        {
            SetValue(e);
        });
    }

    (TextMeshProUGUI ui, Slider s) CreateSlider()
    {
        var sliderObj = Instantiate(SliderPrefab);

        sliderObj.transform.SetParent(this.transform);

        Slider slider = sliderObj.GetComponentInChildren<Slider>();
        var text = sliderObj.GetComponentInChildren<TextMeshProUGUI>();

        return (text, slider);
    }
}
