/*
 * Each frame copies a Health target's values into a resource bar, an optional shield bar that is
 * shown only while bonus health remains, and a portrait sprite chosen by health level.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthDisplay : MonoBehaviour
{
    public bool OverridePortait { get; set; }
    public Health Target;
    public Image Portrait;

    public Sprite HealthySprite;
    public Sprite KOSprite;

    public Sprite[] HealthSprites;

    public GameObject HealthBar;

    private IResourceDisplay _healthbar;

    public HeartDisplay _shieldbar;

    void Start()
    {
        _healthbar = HealthBar.GetComponent<IResourceDisplay>();
        if (_healthbar == null)
            Debug.LogError("Missing Health Display", this);
    }

    void Update()
    {
        _healthbar.SetScale(Target.HPLeft, Target.MaxHP);

        if (_shieldbar != null)
        {
            if (Target.bonusHealthLeft > 0)
            {
                _shieldbar.gameObject.SetActive(true);
                _shieldbar.SetScale(Target.bonusHealthLeft, Target.bonusHealth);
            }
            else
            {
                _shieldbar.gameObject.SetActive(false);
            }
        }

        // The override stops only portrait changes; both bars above keep updating.
        if (OverridePortait)
            return;

        // Zero HP is tested first so the KO sprite wins, and full HP uses the healthy sprite,
        // which leaves the scaled pick for partial health only.
        if (Target.HPLeft == 0)
        {
            Portrait.sprite = KOSprite;
        }
        else if (Target.HPLeft == Target.MaxHP)
        {
            Portrait.sprite = HealthySprite;
        }
        else
        {
            // With five sprites and HPPercent 0.5, 0.5 × 4 = 2, which selects index 2.
            Portrait.sprite = HealthSprites[Mathf.RoundToInt(Target.HPPercent * (HealthSprites.Length - 1))];
        }
    }
}
