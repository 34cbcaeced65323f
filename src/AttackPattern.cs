/*
 * Editor-created asset for one attack: main and airborne frame data, air and jump-cancel flags,
 * follow-up patterns for hit-confirm cancels, and a chain of frame data played after the main
 * part.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Attack Pattern", menuName = "Animation/Attack Pattern")]
[System.Serializable]
public class AttackPattern : ScriptableObject
{
    public FrameData FrameData;
    public FrameData AirVariant;

    public bool jumpCancel;
    public bool AirOkay;

    public AttackPattern NeutralCancel;
    public AttackPattern CrouchCancel;
    public AttackPattern DPCancel;
    public AttackPattern BackRollCancel;

    public FrameData[] Chain;
}
