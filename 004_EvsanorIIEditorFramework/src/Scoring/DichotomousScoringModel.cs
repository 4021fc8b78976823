/*
 * Scores a response all-or-nothing against the correct answer string. An exact match scores 1, or
 * a weight taken from the score info's response items when scoring is weighted; a mismatch scores
 * 0. The result is then clamped to the score info's minimum and maximum.
 */
using System;
using System.Collections.Generic;

namespace Evsanor.IIEditor.Framework.Scoring
{
    public class DichotomousScoringModel : ScoringModelBase, IScoringModel
    {
        #region IScoringModel Members
        /// <summary>
        /// Calculates the score based on the given input. 
        /// </summary>
        public decimal Evaluate(ScoreInfo scoreInfo, string response, string correct)
        {
            decimal score = 0;
            // Whole-string comparison, so the ids must match in the same order: "A*B" does not
            // equal "B*A".
            if (response == correct)
            {
                if (scoreInfo.IsWeighted)
                {
                    decimal weight = 1;

                    System.Collections.Specialized.StringCollection responseIds = new System.Collections.Specialized.StringCollection();
                    responseIds.AddRange(response.Split('*'));

                    foreach (string id in responseIds)
                    {
                        // Because of the break below, only the first '*'-separated id is weighed;
                        // an id that has no entry in Responses counts 0.1.
                        weight = .1M;

                        foreach (ResponseItem ri in scoreInfo.Responses)
                        {
                            if (id == ri.ID)
                            {
                                weight = ri.Weight;
                                break;
                            }
                        }

                        score += weight;
                        break;
                    }
                }
                else
                {
                    score = 1;
                }
            }
            else
            {
                score = 0;
            }

            // Example: response and correct both "B*C", weighted, and B has weight 2: the score is
            // 2, or MaximumScore if that is lower. An unmatched response with MinimumScore 0.5
            // returns 0.5.
            if (score < scoreInfo.MinimumScore)
                score = scoreInfo.MinimumScore;
            if (score > scoreInfo.MaximumScore)
                score = scoreInfo.MaximumScore;

            return score;
        }

        #endregion
    }
}
