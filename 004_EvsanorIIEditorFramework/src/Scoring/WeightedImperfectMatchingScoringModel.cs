using System;
using Evsanor.IIEditor.Framework.Serialization;

namespace Evsanor.IIEditor.Framework.Scoring
{
	public class WeightedImperfectMatchingScoringModel : ScoringModelBase, IScoringModel
	{
		public decimal Evaluate( ScoreInfo scoreInfo,string response, string correct )
		{
			// response is the raw response string typed by the candidate, as in:
			// 1:resId003*2:resId001

			// first break up the response into Hot Spot:Label pairs
			System.Collections.Specialized.StringCollection responsePairs = 
				new System.Collections.Specialized.StringCollection();
			
			// The response passed in the candidate response will be delimited by a '*' as in
			// "1:answer003*2:answer001"
			responsePairs.AddRange(response.Split('*'));

			string[] currentPair;
			decimal totalScore = 0;

			foreach(string pair in responsePairs)
			{
				// first split the pair from its label
				currentPair = pair.Split(':');

				// an empty response, or a segment without its colon, scores nothing
				if(currentPair.Length < 2)
					continue;

				currentPair[1] = currentPair[1].Trim();

				// compare each response pair to the criteria, set score programmatically
				foreach(ResponseItem responseItem in scoreInfo.Responses)
				{
					//Note that the Collection will check to see if the response item type is 
					//correct for the current instance in which it's created.
					if( responseItem.Type == RESPONSE_TYPE.COLLECTION )
					{ //responsePairs are in the format "label:answer"
						if(currentPair[0].EndsWith(responseItem.ID))
						{
							foreach( ResponseItem collectionResponseItem in responseItem.CollectionAnswer )
							{
								if(currentPair[1].ToLower() == collectionResponseItem.TextAnswer.Trim().ToLower())
								{
									if(scoreInfo.IsWeighted)
									{
										totalScore += collectionResponseItem.Weight;
										break;
									}
									else
									{
										totalScore++;
										break;
									}
								}
							}
						}
					}
				}
			}

			// Now make sure the total score is betwen the miniumum and maximum values allowed
			if(totalScore < scoreInfo.MinimumScore)
				totalScore = scoreInfo.MinimumScore;

			if(totalScore > scoreInfo.MaximumScore)
				totalScore = scoreInfo.MaximumScore;

			return totalScore;
		}
	}
}
