/// <summary>
/// What a Challenge asks for; Challenge.GetChallengeText and ChallengeManager.CheckForChallengeSuccess
/// switch on it.
/// </summary>
public enum ChallengeType
{
	GetPoints,
	DoTricks,
	GetCrashPoints,
	SkateMeters,
	GetStage,
}
