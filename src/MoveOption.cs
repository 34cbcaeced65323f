using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "New Move Option", menuName = "AI/Move Option", order = 0)]
public class MoveOption : ScriptableObject
{
    public AttackPattern AttackPattern;
	public AttackPattern EasyVariant;
    /// <summary>
    /// On difficulty 1 the easy variant replaces the pattern when one is set.
    /// </summary>
    public AttackPattern GetMove => (EasyVariant != null && Difficulty.Value == (int)DifficultyLevel.Easy) ? EasyVariant : AttackPattern;

    public float reach;
    public float minimumRange;
    public float maxy, miny;
    public float anticipation;
    public float cooldown;

    
    [Range(0, 1)]
    public float chance = 1;

    /// <summary> Useful setting up the attacks enemy is able to do. </summary>
    /// <param name="user"> User mob. </param>
    /// <param name="target"> Target mob. </param>
    /// <returns> Whether the user can use this move against the target. </returns>
    public bool Valid(Mobile user, Mobile target)
    {
        // With chance 0.25 the move passes this roll about a quarter of the time.
        if (chance < Random.value)
            return false;
        if (!AttackPattern.AirOkay && !user.Grounded)
            return false;

        Vector2 delta = target.transform.position - user.transform.position;

        // Minimum range uses the real offset, before anticipation shifts it.
        if (delta.sqrMagnitude < minimumRange * minimumRange)
            return false;

        // Leads the target horizontally: a full lead when both face the same way, a random
        // fraction otherwise. For example, HMomentum 2 and anticipation 0.5 add 1 unit.
        if (anticipation > 0)
            if (user.Forward == target.Forward)
                delta += new Vector2(target.HMomentum, 0) * anticipation;
            else
                delta += new Vector2(target.HMomentum, 0) * Random.value * anticipation;

        // The vertical offset must lie strictly between miny and maxy.
        return delta.y < maxy && delta.y > miny && delta.sqrMagnitude < reach * reach;
    }
}
