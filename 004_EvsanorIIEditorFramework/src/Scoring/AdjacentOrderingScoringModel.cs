/*
 * Scores an ordering answer given as comma-separated response and correct lists, clamped to the
 * ScoreInfo minimum and maximum.
 */
using System;

namespace Evsanor.IIEditor.Framework.Scoring
{
	/// <summary>
	/// Implements the Adjacent ItemDef Scoring model.  Each adjacent item that matches in the Response and
	/// the Correct conditions earns one point.
	/// </summary>
	public class AdjacentOrderingScoringModel : ScoringModelBase, IScoringModel
	{
		#region IScoringModel Members

		/// <summary>
		/// Calculates the a score based on the Adjacent ItemDef scoring model.  Each adjacent item that matches in the Response and
		/// the Correct conditions earns one point.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033")]
		public decimal Evaluate(ScoreInfo scoreInfo, string response, string correct)
		{
			string[] aResponse    = response.Split(',');
			string[] aCorrect     = correct.Split(',');
			decimal lResult       = 0; // Keep track of the number of we have...			

			// Starting at the second response entry, each entry is located in the correct list; if
			// it is found past the first position and the previous response entry appears anywhere
			// before it there, one point is earned. Example: correct A,B,C and response A,C,B give
			// C (previous A is earlier) one point and B (previous C is not earlier) none, so 1.
			// Entries are compared exactly, without trimming.
			for(int i = 1; i < aResponse.Length; i++)
			{
				for ( int j = 0; j < aCorrect.Length; ++j)
				{
					if ( aResponse[i] == aCorrect[j] )  // found an NCSItem in the correct order
					{
						if (j == 0) // found on the first correct element
						{
							break;
						}
                        for (int iFindLastElement = 0; iFindLastElement < j; ++iFindLastElement)
						{
							if (aResponse[i - 1] == aCorrect[iFindLastElement]) // found last element in this response
							{
								lResult++; // add the match...
								break;
							}
						}
						break;
					}
				}
			}
			if (lResult < scoreInfo.MinimumScore)
				lResult = scoreInfo.MinimumScore;
			if (lResult > scoreInfo.MaximumScore)
				lResult = scoreInfo.MaximumScore;
			
			return lResult;
		}

		#endregion
	}
}
