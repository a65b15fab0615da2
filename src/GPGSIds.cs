/// <summary>
/// Holds a leaderboard identifier as a compile-time constant string.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_scoreboard_of_play_the_ball = "YOUR_LEADERBOARD_ID";
}
