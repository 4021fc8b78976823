using System;
using System.Collections.Generic;

namespace Evsanor.IIEditor.Framework.Scoring
{
    public class MultipleOptionSumNegativeScoringModel : ScoringModelBase, IScoringModel
    {
        #region IScoringModel Members

        public decimal Evaluate(ScoreInfo scoreInfo, string response, string correct)
        {
            System.Collections.Specialized.StringCollection responseIDs = new System.Collections.Specialized.StringCollection();
            System.Collections.Specialized.StringCollection correctIDs = new System.Collections.Specialized.StringCollection();
            decimal score = 0;

            //Split ID string up into list of IDs
            responseIDs.AddRange(response.Split('*'));
            correctIDs.AddRange(correct.Split('*'));

            //loop through list of response IDs
            foreach (string id in responseIDs)
            {
                bool correctAnswerFound = false; // indicaes if an ID in responseIDs match an ID in correctIDs.

                //Loop through list of correct IDs
                foreach (string correctid in correctIDs)
                {
                    //Match if true, break out of inner loop
                    if (id == correctid)
                    {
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
                        correctAnswerFound = true;
                        break;
                    }

                }// end correctIDs foreach loop <----break to here

                // ok, the above loop did not find a correct match for this response
                if (!correctAnswerFound)
                {
                    decimal weight = -1;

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
            } // end responseIDs foreach loop


            if (score < scoreInfo.MinimumScore)
                score = scoreInfo.MinimumScore;
            if (score > scoreInfo.MaximumScore)
                score = scoreInfo.MaximumScore;

            return score;
        }

        #endregion
    }
}
