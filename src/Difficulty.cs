/// <summary>
/// Level difficulty, chosen by score.
/// </summary>
public enum Difficulty
{
    Easy,
    Medium,
    Hard
}
