/// <summary>
/// Leaderboards. The order must match PluginsBinding.leaderboardsNames.
/// </summary>
public enum LeaderboardName
{
	TotalScore,
	TotalScoreEasyMode
}
