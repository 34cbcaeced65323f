/*
 * Asset for one attack segment: animator state name, length in frames, earliest cancel frame,
 * landing-cancel flag with its end lag, and the components run each frame.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New Framedata", menuName = "Animation/Frame Data")]
[Serializable]
public class FrameData : ScriptableObject
{
    public string AnimationClip;

    public int duration;
    
    public int cancelFrame;

    public bool landCancel;
    public int endLag;

    public AnimationComponent[] Components;
}
