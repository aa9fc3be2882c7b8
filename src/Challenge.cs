/*
 * Turns a challenge's type and target value into a rich-text prompt, with the number or stage
 * wrapped in a color tag for display.
 */
using UnityEngine;

[System.Serializable]
public class Challenge
{
	public ChallengeType TypeOfChallenge;
	public int value;

	public string GetChallengeText()
	{
			switch(TypeOfChallenge)
			{
			case ChallengeType.GetPoints:
					return "Get <color=#B34F55>" + value + "</color> trick points!";
			case ChallengeType.DoTricks:
					return "Do <color=#B34F55>" + value + "</color> tricks!";
			case ChallengeType.GetCrashPoints:
					return "Get <color=#B34F55>" + value + "</color> crash points!";
			case ChallengeType.SkateMeters:
					return "Skate <color=#B34F55>" + value + "</color> meters!";
			case ChallengeType.GetStage:
					return "Get to <color=#B34F55>stage " + value + "</color>!";
			// A type not handled above logs an error and returns an empty prompt instead of
			// throwing.
			default:
					Debug.LogError("Challenge Object has no challenge type!");
					return string.Empty;
			}
	}
}
