using System;
using System.Collections.Specialized;

namespace Evsanor.IIEditor.Framework.Scoring
{
    /// <summary>
    /// Each response ID found among the correct IDs earns one point, or its weight when the
    /// score is weighted; other IDs earn nothing. The sum is clamped to the ScoreInfo range.
    /// </summary>
    public class MultipleOptionSumScoringModel : ScoringModelBase, IScoringModel
    {
        #region IScoringModel Members

        public decimal Evaluate(ScoreInfo scoreInfo, string response, string correct)
        {
            StringCollection correctIDs = new StringCollection();
            correctIDs.AddRange(correct.Split('*'));
            decimal score = 0;

            foreach (string id in response.Split('*'))
            {
                if (!correctIDs.Contains(id))
                    continue;

                decimal weight = 1;
                if (scoreInfo.IsWeighted)
                {
                    foreach (ResponseItem ri in scoreInfo.Responses)
                    {
                        if (id == ri.ID)
                        {
                            weight = ri.Weight;
                            break;
                        }
                    }
                }
                score += weight;
            }

            if (score < scoreInfo.MinimumScore)
                score = scoreInfo.MinimumScore;
            if (score > scoreInfo.MaximumScore)
                score = scoreInfo.MaximumScore;

            return score;
        }

        #endregion
    }
}
