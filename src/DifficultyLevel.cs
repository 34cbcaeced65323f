/// <summary>
/// The values Difficulty.Value holds: 1 normal (Easy), 2 hard.
/// </summary>
public enum DifficultyLevel
{
    Easy = 1,
    Hard = 2,
}
