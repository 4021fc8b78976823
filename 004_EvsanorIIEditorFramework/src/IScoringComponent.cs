using Evsanor.IIEditor.Framework.Scoring;

namespace Evsanor.IIEditor.Framework
{
	/// <summary>
	/// A component that takes the candidate's answer and scores it; a TestQuestion holds one.
	/// </summary>
	public interface IScoringComponent
	{
		DisplayStatus DisplayStatus { get; }
		void InitState(ItemOptions options, bool showInTestDriver);
		string GetCurrentState();
		void SetCurrentState(string state);
		string GetCandidateResponse();
		string CorrectResponse { get; }
		bool IsCorrect { get; }
		bool IsScored { get; }
		decimal GetCandidateScore();
		decimal GetMaximumScore();
		ScoreInfo ScoreInfo { get; }
	}
}
