/*
 * Maps a hit category to freeze frames, screen shake, stun frames, knockback, damage and sound
 * pitch through switch expressions.
 */
using UnityEngine;

public enum DamageCategory
{
    light,
    medium,
    heavy,
    poke
}

public static class DamageCategoryExtentions
{
    /// <summary>
    /// Only light and medium have their own arms; heavy, poke and any other value fall to the
    /// default in every mapping here.
    /// </summary>
    public static int FreezeFrames(this DamageCategory dc) => dc switch
    {
        DamageCategory.light => 5
        ,
        DamageCategory.medium => 7
        ,
        _ => 9
    };

    public static float ScreenShake(this DamageCategory dc) => dc switch
    {
        DamageCategory.light => 0.14f
        ,
        DamageCategory.medium => 0.30f
        ,
        _ => 0.45f
    };

    public static int StunFrames(this DamageCategory dc) => dc switch
    {
        DamageCategory.light => 10
        ,
        DamageCategory.medium => 20
        ,
        _ => 30
    };

    public static int KBForce(this DamageCategory dc) => dc switch
    {
        DamageCategory.light => 1
        ,
        DamageCategory.medium => 2
        ,
        _ => 3
    };

    /// <summary>
    /// Multiplies power by 1, 2 or 3, so power 2 gives 2, 4 or 6.
    /// </summary>
    public static int Damage(this DamageCategory dc, int power) => dc switch
    {
        DamageCategory.light => power,
        DamageCategory.medium => power * 2,
        _ => power * 3
    };

    /// <summary>
    /// Each step multiplies pitch by 0.875, so 1, then 0.875, then 0.765625.
    /// </summary>
    public static float Pitch(this DamageCategory dc) => dc switch
    {
        DamageCategory.light => 1,
        DamageCategory.medium => 0.875f,
        _ => 0.765625f
    };
}
