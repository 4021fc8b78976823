namespace Evsanor.IIEditor.Framework.Scoring
{
	/// <summary>
	/// Scores a candidate response against the correct one.
	/// </summary>
	public interface IScoringModel
	{
		decimal Evaluate(ScoreInfo scoreInfo, string response, string correct);
	}

	/// <summary>
	/// A format that a response must follow.
	/// </summary>
	public interface IFormatModel
	{
	}
}
