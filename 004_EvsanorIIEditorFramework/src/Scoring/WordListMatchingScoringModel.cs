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
			StringCollection responseWords = new StringCollection();
			StringCollection correctEntries = new StringCollection();
			decimal score = 0;

			//remove punctuation
			string processedString = RemovePunctuation(response);

			string correctText = correct;

			//convert to lower case
			processedString = processedString.ToLower();
			correctText = correctText.ToLower();

			//split the string
			responseWords.AddRange(processedString.Split(' '));
			correctEntries.AddRange(correctText.Split('*'));
			
			bool found;
			string phrase;
			decimal currWeight;
			
			// Each response word is tried against the entries still unmatched, in order, and stops
			// at the first match.
			foreach(string word in responseWords)
			{
				//ignore blank lines
				if(word.Length < 1)
					continue;

				foreach(string entry in correctEntries)
				{
					found = false;
					phrase = entry;
					//remove any blank spaces from the ends
					phrase = phrase.Trim();

					if(word == phrase)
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

						//remove from the correct entries?
						found = true;
						// Breaking right after Remove matters: removing from the collection
						// invalidates its enumerator, so continuing the loop would throw.
						correctEntries.Remove(entry);
						break;
					}
					else if(entry.Contains("["))
					{
						// Text before '[' is the main word; a match on it takes its weight from
						// the sub-item of the same text inside that main response's
						// CollectionAnswer.
						int index = entry.IndexOf('[');
						string mainWord = entry.Substring(0, index);
						mainWord = mainWord.Trim();
						if (word == mainWord)
						{
							//We found the main phrase, now get the weight
							currWeight = 1;

							//get the weight
							if(scoreInfo.IsWeighted)
							{
								bool weightFound = false;
								foreach (ResponseItem item in scoreInfo.Responses)
								{
									if(mainWord == item.TextAnswer.ToLower())
									{
										foreach (ResponseItem subItem in item.CollectionAnswer)
										{
											if(mainWord == subItem.TextAnswer.ToLower())
											{
												currWeight = subItem.Weight;
                                                weightFound = true;
												break;
											}
										}
									}
                                    if (weightFound)
                                        break;
								}
							}

							//add to the score
							score += currWeight;

							//remove from the correct entries
							found = true;
							correctEntries.Remove(entry);
							break;
						}
						else
						{
							// Otherwise the bracket part is split on commas and trimmed: for
							// response "England." and entry london[uk,england], the word england
							// matches the second alternative, scores 1 unweighted, and removes the
							// entry.
							StringCollection alternatives = new StringCollection();
							string bracketText = entry.Substring(index);
							bracketText = bracketText.Replace("[", " ");
							bracketText = bracketText.Replace("]", " ");
							alternatives.AddRange(bracketText.Split(','));
							foreach (string alternative in alternatives)
							{
								string trimmedAlternative = alternative.Trim();
								if (word == trimmedAlternative)
								{
									//We found a match, now get the weight
									currWeight = 1;

									//get the weight
									if(scoreInfo.IsWeighted)
									{
										bool weightFound = false;
										foreach (ResponseItem item in scoreInfo.Responses)
										{
											// Weighted alternatives are looked up as a sub-item of
											// the response whose text is the main word.
											if(mainWord == item.TextAnswer.ToLower())
											{
												foreach (ResponseItem subItem in item.CollectionAnswer)
												{
													if(trimmedAlternative == subItem.TextAnswer.ToLower())
													{
														currWeight = subItem.Weight;
														weightFound = true;
														break;
													}
												}
											}
											if (weightFound)
												break;
										}
									}
									
									//add to the score
									score += currWeight;

									//remove from the correct entries
									found = true;
									correctEntries.Remove(entry);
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
