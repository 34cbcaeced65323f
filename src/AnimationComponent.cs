using UnityEngine;
using MyBox;

[System.Serializable]
public struct AnimationComponent
{
    /// <summary>
    /// Frames are counted from startFrame, and the component stays in effect for activeFrames
    /// frames.
    /// </summary>
    public int startFrame;
    public int activeFrames;
    // Conditions
    public Precondition precondition;
    // The actual function
    public AnimationComponentType type;

    // TYPES
    //0
    // If the type is AnimationComponentType.strike, animcomps will be able to affect the health of other witches
    [ConditionalField("type", AnimationComponentType.strike)]
    public DamageCategory DamageCategory;
    [ConditionalField("type", AnimationComponentType.strike)]
    public int verticalKnockback;
    [ConditionalField("type", AnimationComponentType.strike)]
    public string powClip;
    //1
    // if the type is AnimationComponentType.addForce, animcomps will be able to affect rigidbodies with forces
    [ConditionalField("type", AnimationComponentType.addForce)]
    public Vector2 force;
    [ConditionalField("type", AnimationComponentType.addForce)]
    public float MomentumMultiplier;

    [ConditionalField("type", AnimationComponentType.strike)]
    public AudioClip HitSound;

    [ConditionalField("type", AnimationComponentType.strike)]
    public AudioClip MissSound;

    [ConditionalField("type", AnimationComponentType.playSound)]
    public AudioClip AudioClip;

    [ConditionalField("type", AnimationComponentType.limitedControl)]
    public float Control;


    [ConditionalField("type", AnimationComponentType.spawnObject)]
    public GameObject prefab;
}
/// <summary>
/// Values are stored by position, so reordering or inserting entries changes assets that were
/// already saved.
/// </summary>
[System.Serializable]
public enum AnimationComponentType
{
    strike,
    superArmor, // Super armor makes the character immune to recoil
    iFrames, //(invincibillity frames)
    addForce,
    playSound,
    cancelAnimation,
    limitedControl,
    groundFriction,
    spawnObject
}
[System.Serializable]
public enum Precondition
{
    any,
    hit,
    miss,
    air,
    ground
}
