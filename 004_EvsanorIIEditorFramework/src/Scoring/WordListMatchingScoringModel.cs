/*
 * Scores a free-text answer against a list of accepted words: the response is stripped of
 * punctuation, lowercased and split on spaces, while the correct string is lowercased and split on
 * '*'. Each correct entry is a word, or a main word followed by bracketed comma-separated
 * alternatives such as london[uk,england], and scores at most once, for 1 or, when weighted, the
 * Weight of the matching ResponseItem.
 */
using System;
using System.Collections.Specialized;

namespace Evsanor.IIEditor.Framework.Scoring
{
	public class WordListMatchingScoringModel : ScoringModelBase, IScoringModel
	{		
		#region IScoringModel Members

		/// <summary>
		/// Calculates the Score based on Word-List-Matching-Scoring-Model.
		///  It adds the weight for each matched word or set of words with predefined answer and returns the final response.
		/// </summary>
		public decimal Evaluate(ScoreInfo scoreInfo, string response, string correct)
		{
			StringCollection foundCollection = new StringCollection();
			StringCollection actual = new StringCollection();
			decimal score = 0;

			//remove punctuation
			string processedString = RemovePunctuation(response);

			string actualS = correct;

			//convert to lower case
			processedString = processedString.ToLower();
			actualS = actualS.ToLower();

			//split the string
			foundCollection.AddRange(processedString.Split(' '));
			actual.AddRange(actualS.Split('*'));
			
			bool found;
			string phrase;
			decimal currWeight;
			
			// Each response word is tried against the entries still unmatched, in order, and stops
			// at the first match.
			foreach(string original in foundCollection)
			{
				//ignore blank lines
				if(original.Length < 1)
					continue;

				foreach(string oTemp in actual)
				{
					found = false;
					phrase = oTemp;
					//remove any blank spaces from the ends
					phrase = phrase.Trim();

					if(original == phrase)
					{	
						//we found an exact match
						currWeight = 1;

						//get the weight
						if(scoreInfo.IsWeighted)
						{
							// With weighting on, the weight comes from the first response whose
							// lowercased TextAnswer equals the entry; without one it stays 1.
							foreach (ResponseItem item in scoreInfo.Responses)
							{
								if(phrase == item.TextAnswer.ToLower())
								{
									currWeight = item.Weight;
									break;
								}
							}
						}

						//add to score
						score += currWeight;

						//remove from actual?
						found = true;
						// Breaking right after Remove matters: removing from the collection
						// invalidates its enumerator, so continuing the loop would throw.
						actual.Remove(oTemp);
						break;
					}
					else if(oTemp.Contains("["))
					{
						// Text before '[' is the main word; a match on it takes its weight from
						// the sub-item of the same text inside that main response's
						// CollectionAnswer.
						int index = oTemp.IndexOf('[');
						string temp = oTemp.Substring(0, index);
						temp = temp.Trim();
						if (original == temp)
						{
							//We found the main phrase, now get the weight
							currWeight = 1;

							//get the weight
							if(scoreInfo.IsWeighted)
							{
								bool found2 = false;
								foreach (ResponseItem item in scoreInfo.Responses)
								{
									if(temp == item.TextAnswer.ToLower())
									{
										foreach (ResponseItem subItem in item.CollectionAnswer)
										{
											if(temp == subItem.TextAnswer.ToLower())
											{
												currWeight = subItem.Weight;
                                                found2 = true;
												break;
											}
										}
									}
                                    if (found2)
                                        break;
								}
							}

							//add to the score
							score += currWeight;

							//remove from actual
							found = true;
							actual.Remove(oTemp);
							break;
						}
						else
						{
							// Otherwise the bracket part is split on commas and trimmed: for
							// response "England." and entry london[uk,england], the word england
							// matches the second alternative, scores 1 unweighted, and removes the
							// entry.
							StringCollection temporary = new StringCollection();
							string tempString = oTemp.Substring(index);
							tempString = tempString.Replace("[", " ");
							tempString = tempString.Replace("]", " ");
							temporary.AddRange(tempString.Split(','));
							foreach (string testString in temporary)
							{
								string testString1 = testString.Trim();
								if (original == testString1)
								{
									//We found a match, now get the weight
									currWeight = 1;

									//get the weight
									if(scoreInfo.IsWeighted)
									{
										bool found2 = false;
										foreach (ResponseItem item in scoreInfo.Responses)
										{
											// Weighted alternatives are looked up as a sub-item of
											// the response whose text is the main word.
											if(temp == item.TextAnswer.ToLower())
											{
												foreach (ResponseItem subItem in item.CollectionAnswer)
												{
													if(testString1 == subItem.TextAnswer.ToLower())
													{
														currWeight = subItem.Weight;
														found2 = true;
														break;
													}
												}
											}
											if (found2)
												break;
										}
									}
									
									//add to the score
									score += currWeight;

									//remove from the actual
									found = true;
									actual.Remove(oTemp);
									break;
								}
							}
						}
					}

					if(found)
						break;
				}				
			}			

			// The total is clamped to the ScoreInfo range, so with MaximumScore 2 three matches
			// still score 2.
			if (score < scoreInfo.MinimumScore)
				score = scoreInfo.MinimumScore;
			if (score > scoreInfo.MaximumScore)
				score = scoreInfo.MaximumScore;

			return score;
		}
		
		/// <summary>
		/// Line breaks and tabs become spaces so words stay apart; the other marks are removed
		/// outright, so "Paris, France." becomes "Paris France" while apostrophes and hyphens stay.
		/// </summary>
		private string RemovePunctuation(string inString)
		{
			
			string outString = inString;
           
			outString = outString.Replace(".", "");
			outString = outString.Replace(",", "");
			outString = outString.Replace("?", "");
			outString = outString.Replace("/", "");
			outString = outString.Replace("]", "");
			outString = outString.Replace("[", "");
			outString = outString.Replace("\"", "");
			outString = outString.Replace("\r", " ");
			outString = outString.Replace("\n", " ");
			outString = outString.Replace("\t", " ");
			outString = outString.Replace(";", "");
			outString = outString.Replace("*", "");
			outString = outString.Replace("_", "");
			
			return outString;
		}
		#endregion
	}
}
