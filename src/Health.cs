/*
 * Tracks damage as Loss against MaxHP, with a bonus-health pool that absorbs damage before Loss
 * grows. Hurt runs a fixed order: BeforeStruck listeners may set ignore to cancel the hit, then
 * damage is floored at zero, drained from the bonus pool and capped so Loss never passes MaxHP. It
 * then shows a sprite flash and floating number and reports the hit through OnStruck. Heal lowers
 * Loss, refills the bonus pool and raises OnHeal, which Mana listens to.
 */
using System;
using System.Collections;
using UnityEngine;

public class Health : MonoBehaviour
{
    public float EasyMultiplier = 0.5f;
    public int MaxHP = 1000;
    public int bonusHealth = 0;
    public int bonusHealthLeft = 0;
    public int Loss;
    public float weight = 1;
    public int LostBonusHealth => bonusHealth - bonusHealthLeft;
    public int HPLeft => MaxHP - Loss;
    public float HPPercent => HPLeft / (float)MaxHP;
    public bool KO => Loss >= MaxHP;
    public event Action<AttackData> BeforeStruck;
    public event Action<AttackData> OnStruck;
    public event Action<int> OnHeal;

    private void Start()
    {
        // Runs in Start, so code reading MaxHP before Start sees the unscaled value; on Easy 1000
        // * 0.5 gives 500.
        if (Difficulty.Value == (int)DifficultyLevel.Easy)
            MaxHP = Mathf.RoundToInt(MaxHP * EasyMultiplier);
    }

    public void Hurt(AttackData attackData)
    {
        BeforeStruck?.Invoke(attackData);
        if (attackData.ignore) return;
        if (attackData.Damage < 0)
            attackData.Damage = 0;
        attackData.hit = true;
        // Keeps the heavier of this target's weight and any weight already on the attack.
        attackData.StruckWeight = Mathf.Max(this.weight, attackData.StruckWeight);
        attackData.Struck = this;

        // Freezes only when the target was not already KO and this hit, less the bonus health left,
        // reaches its remaining HP.
        if (Loss < MaxHP && attackData.Damage - bonusHealthLeft >= HPLeft)
        {
            ScreenFreeze.Freeze(6);
        }

        //bonus health
        if (bonusHealthLeft >= attackData.Damage)
        {
            bonusHealthLeft -= attackData.Damage;
        }
        else
        {
            // Example: Damage 120 with 50 bonus left empties the pool and adds 70 to Loss.
            int lostbonus = attackData.Damage - bonusHealthLeft;
            bonusHealthLeft = 0;
            Loss += lostbonus;
        }

        Loss = Loss > MaxHP ? MaxHP : Loss;
        StartCoroutine(Flash(attackData.blocked));
        FloatingNumbers.SpawnText(transform.position, -attackData.Damage);
        OnStruck?.Invoke(attackData);
    }

    /// <summary>
    /// Skips BeforeStruck, the ignore check and the screen freeze; OnStruck listeners get a new
    /// AttackData holding only Damage.
    /// </summary>
    public void Hurt(int damage)
    {
        if (damage < 0)
            damage = 0;
        if (bonusHealthLeft >= damage)
        {
            bonusHealthLeft -= damage;
        }
        else
        {
            int lostbonus = damage - bonusHealthLeft;
            bonusHealthLeft = 0;
            Loss += lostbonus;
        }


        Loss = Loss > MaxHP ? MaxHP : Loss;
        StartCoroutine(Flash());
        FloatingNumbers.SpawnText(transform.position, -damage);
        OnStruck?.Invoke(new AttackData { Damage = damage });
    }

    public void Heal(int damage)
    {
        Loss -= damage;
        Loss = Loss < 0 ? 0 : Loss;
        // Integer division: a heal of 10 adds 2, and the clamp keeps the pool within 0 to
        // bonusHealth.
        bonusHealthLeft += damage / 4;
        bonusHealthLeft = Mathf.Clamp(bonusHealthLeft, 0, bonusHealth);
        FloatingNumbers.SpawnText(transform.position, damage);
        OnHeal?.Invoke(damage);
    }

    public void RefreshBonusHealth()
    {
        bonusHealthLeft = bonusHealth;
    }

    /// <summary>
    /// Each hit starts its own flash, lasting about 0.06 s when quick (blocked) and 0.21 s
    /// otherwise, and ending on Color.gray.
    /// </summary>
    IEnumerator Flash(bool quick = false)
    {
        var sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(0.45f, 0.42f, 0.4f);
        yield return new WaitForSeconds(0.01f);
        sr.color = new Color(0.7f, 0.7f, 0.7f);
        yield return new WaitForSeconds(quick ? 0.05f : 0.1f);
        if (!quick)
        {
            sr.color = new Color(0.4f, 0.4f, 0.4f);
            yield return new WaitForSeconds(0.05f);
            sr.color = new Color(0.6f, 0.6f, 0.6f);
            yield return new WaitForSeconds(0.05f);
        }
        sr.color = Color.gray;
    }
}
