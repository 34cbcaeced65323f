using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One body's input, filled by its owner and read by its controllables: held directions and block,
/// and presses of attack, jump and special that stay readable for Buffer seconds or until cleared.
/// Presses and motions are timed in game time, so a press made during a screen freeze survives it.
/// </summary>
[Serializable]
public class InputToken
{
    /// <summary> Seconds a press stays readable. </summary>
    public float Buffer = 0.15f;

    /// <summary> Seconds a dragon punch or half-circle motion may take, counted back from now. </summary>
    const float MotionWindow = 0.35f;

    // Written for a motion towards the right; the left one mirrors x.
    static readonly Vector2Int[] DPMotion = { new Vector2Int(1, 0), new Vector2Int(0, -1), new Vector2Int(1, -1) };
    static readonly Vector2Int[] HalfRollMotion = { new Vector2Int(-1, 0), new Vector2Int(0, -1), new Vector2Int(1, 0) };

    float attackTime = float.NegativeInfinity;
    float jumpTime = float.NegativeInfinity;
    float specialTime = float.NegativeInfinity;

    /// <summary> Each held direction and when it began, oldest first. </summary>
    readonly List<(Vector2Int direction, float time)> history = new List<(Vector2Int, float)>();

    static float Now => Time.timeSinceLevelLoad;

    public float Horizontal { get; private set; }
    public float Vertical { get; private set; }
    public float AbsHor => Mathf.Abs(Horizontal);
    public Vector2Int CurrentDirection => new Vector2Int(Math.Sign(Horizontal), Math.Sign(Vertical));
    public bool HoldBlock { get; set; }

    public bool Attack => Fresh(attackTime);
    public bool Jump => Fresh(jumpTime);
    public bool Special => Fresh(specialTime);

    /// <summary> The side (1 right, -1 left, 0 none) of a recent forward, down, down-forward motion. </summary>
    public int DPDirection => MotionSide(DPMotion);

    /// <summary> The side a recent back, down, forward motion ended on (1 right, -1 left, 0 none). </summary>
    public int HalfRollDirection => MotionSide(HalfRollMotion);

    public void PressAttack() => attackTime = Now;
    public void PressJump() => jumpTime = Now;
    public void PressSpecial() => specialTime = Now;
    public void ClearAttack() => attackTime = float.NegativeInfinity;
    public void ClearJump() => jumpTime = float.NegativeInfinity;

    public void SetDirection(float horizontal, float vertical)
    {
        Horizontal = horizontal;
        Vertical = vertical;
        if (history.Count == 0 || history[history.Count - 1].direction != CurrentDirection)
        {
            history.Add((CurrentDirection, Now));
        }
        // Keeps the direction that was held when the window opened, and all after it.
        while (history.Count > 1 && history[1].time < Now - MotionWindow)
        {
            history.RemoveAt(0);
        }
    }

    bool Fresh(float pressTime) => Now >= pressTime && Now - pressTime < Buffer;

    int MotionSide(Vector2Int[] motion)
    {
        for (int side = 1; side >= -1; side -= 2)
        {
            int step = 0;
            foreach (var entry in history)
            {
                if (step < motion.Length && entry.direction == new Vector2Int(motion[step].x * side, motion[step].y))
                {
                    step++;
                }
            }
            if (step == motion.Length)
            {
                return side;
            }
        }
        return 0;
    }
}
