/*
 * Shows a health bar for one boss at a time. Show(boss) points the display at that boss's Health
 * and makes it visible, and Update hides it again once the boss is destroyed or fails the camera
 * check.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHealth : MonoBehaviour
{
    BossEnemy boss;
    public HealthDisplay display;
    bool visible = false;

    void Start()
    {
        Hide();
    }

    void Update()
    {
        if (visible)
        {
            if (boss == null || !boss.transform.OnCamera(2))
            {
                Hide();
            }
        }
    }

    private void Hide()
    {
        display.gameObject.SetActive(false);
        visible = false;
        // Clearing the boss lets a later Show with the same boss pass the inequality test and
        // appear again.
        boss = null;
    }

    void Show()
    {
        visible = true;
        display.gameObject.SetActive(true);
    }

    public void Show(BossEnemy boss)
    {
        if (boss != this.boss)
        {
            this.boss = boss;
            display.Target = boss.GetComponent<Health>();
            Show();
        }
    }
}
