/*
 * Checks each scoring model's Evaluate on an answer against a key, with ScoreInfo built by Info
 * from score limits and optional weighted responses. Ids in answers and keys are separated by '*'.
 * The cases with narrow limits show that every result is clamped to MinimumScore..MaximumScore.
 * The last test loads an item through TestDriver and rescores saved states with each model the
 * item's ScoringModelType can pick.
 */
using System;
using System.IO;
using System.Text;
using Evsanor.IIEditor.Components;
using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Scoring;
using Xunit;

namespace IIEditor.Tests
{
	public class ScoringModelTests
	{
		private static ScoreInfo Info(int min, int max, bool weighted, params ResponseItem[] responses)
		{
			ScoreInfo info = new ScoreInfo();
			info.MinimumScore = min;
			info.MaximumScore = max;
			info.IsWeighted = weighted;
			info.Responses = new ResponseItemCollection();
			foreach (ResponseItem item in responses)
				info.Responses.Add(item);
			return info;
		}

		private static ResponseItem Weighted(string id, object answer, decimal weight)
		{
			// The third argument is passed as true on every response the tests build.
			ResponseItem item = new ResponseItem(id, answer, true);
			item.Weight = weight;
			return item;
		}

		[Fact]
		public void Dichotomous_scores_only_the_exact_answer_and_takes_the_weight_of_its_first_id()
		{
			IScoringModel model = new DichotomousScoringModel();
			// The first two asserts show exact matches only: "01*02" scores 1, and the partial
			// "01" scores 0. In the weighted case the score is the weight of the first id, 01,
			// which is 3. The weight 3 is cut to the maximum 2, and a wrong answer's 0 is raised
			// to the minimum 1.
			Assert.Equal(1m, model.Evaluate(Info(0, 5, false), "01*02", "01*02"));
			Assert.Equal(0m, model.Evaluate(Info(0, 5, false), "01", "01*02"));
			Assert.Equal(3m, model.Evaluate(Info(0, 5, true, Weighted("01", "a", 3), Weighted("02", "b", 4)), "01*02", "01*02"));
			Assert.Equal(2m, model.Evaluate(Info(0, 2, true, Weighted("01", "a", 3)), "01", "01"));
			Assert.Equal(1m, model.Evaluate(Info(1, 5, false), "02", "01"));
		}

		[Fact]
		public void MultipleOptionSumNegative_adds_right_ids_and_subtracts_wrong_ones()
		{
			IScoringModel model = new MultipleOptionSumNegativeScoringModel();
			// 01 and 02 are right (+2) and 03 is wrong (−1), giving 1; the next case's −3 is
			// raised to the minimum −2.
			Assert.Equal(1m, model.Evaluate(Info(-5, 5, false), "01*02*03", "01*02"));
			Assert.Equal(-2m, model.Evaluate(Info(-2, 5, false), "03*04*05", "01"));
			// The right id 01 adds its weight 3, and the wrong id 03, weighted −2, brings the
			// total to 1.
			Assert.Equal(1m, model.Evaluate(Info(-5, 5, true, Weighted("01", "a", 3), Weighted("03", "c", -2)), "01*03", "01"));
			Assert.Equal(2m, model.Evaluate(Info(0, 2, false), "01*02*03", "01*02*03"));
		}

		[Fact]
		public void MultipleOptionSum_adds_right_ids_and_ignores_wrong_ones()
		{
			IScoringModel model = new MultipleOptionSumScoringModel();
			// Two right ids score 2; 03 is ignored. In the weighted case 2 + 3 = 5, and 04 is
			// ignored.
			Assert.Equal(2m, model.Evaluate(Info(0, 5, false), "01*02*03", "01*02"));
			Assert.Equal(5m, model.Evaluate(Info(0, 9, true, Weighted("01", "a", 2), Weighted("02", "b", 3)), "01*02*04", "01*02"));
			Assert.Equal(1m, model.Evaluate(Info(0, 1, false), "01*02", "01*02"));
			Assert.Equal(1m, model.Evaluate(Info(1, 5, false), "04", "01"));
		}

		[Fact]
		public void AdjacentOrdering_earns_a_point_for_each_entry_that_follows_one_placed_before_it()
		{
			IScoringModel model = new AdjacentOrderingScoringModel();
			// Each adjacent pair that appears in key order earns a point: A,B,C has A→B and B→C,
			// which is 2. A,C,B has only A→C, which is 1. C,B,A has none.
			Assert.Equal(2m, model.Evaluate(Info(0, 5, false), "A,B,C", "A,B,C"));
			Assert.Equal(1m, model.Evaluate(Info(0, 5, false), "A,C,B", "A,B,C"));
			Assert.Equal(0m, model.Evaluate(Info(0, 5, false), "C,B,A", "A,B,C"));
			Assert.Equal(1m, model.Evaluate(Info(0, 1, false), "A,B,C", "A,B,C"));
			Assert.Equal(1m, model.Evaluate(Info(1, 5, false), "C,B,A", "A,B,C"));
		}

		[Fact]
		public void WeightedImperfectMatching_scores_each_label_found_among_its_spots_answers()
		{
			ResponseItemCollection spot1 = new ResponseItemCollection();
			spot1.Add(Weighted("a", "Cat", 2));
			spot1.Add(Weighted("b", "kitten", 1));
			ResponseItemCollection spot2 = new ResponseItemCollection();
			spot2.Add(Weighted("a", "dog", 4));
			ResponseItem[] spots = { new ResponseItem("1", spot1, true), new ResponseItem("2", spot2, true) };

			IScoringModel model = new WeightedImperfectMatchingScoringModel();
			// Labels are trimmed and matched without case: cat is in spot 1 and DOG in spot 2,
			// which is 2. Kitten in spot 1 scores but cat is not in spot 2, which is 1. "2" with
			// no label scores nothing.
			Assert.Equal(2m, model.Evaluate(Info(0, 5, false, spots), "1: cat*2:DOG", ""));
			Assert.Equal(1m, model.Evaluate(Info(0, 5, false, spots), "1:kitten*2:cat", ""));
			Assert.Equal(1m, model.Evaluate(Info(0, 5, false, spots), "1:cat*2", ""));
			// Weighted: kitten 1 + dog 4 = 5; cat 2 + dog 4 = 6, cut to the maximum 3.
			Assert.Equal(5m, model.Evaluate(Info(0, 9, true, spots), "1:kitten*2:dog", ""));
			Assert.Equal(3m, model.Evaluate(Info(0, 3, true, spots), "1:cat*2:dog", ""));
			Assert.Equal(1m, model.Evaluate(Info(1, 5, false, spots), "1:dog", ""));
		}

		[Fact]
		public void WordListMatching_matches_words_main_words_and_alternatives_once_each()
		{
			IScoringModel model = new WordListMatchingScoringModel();
			// Punctuation and case are ignored, and a repeated word counts once: Paris and Rome
			// give 2.
			Assert.Equal(2m, model.Evaluate(Info(0, 9, false), "Paris, and PARIS. Rome?", "paris*rome"));
			// A main word or one of its bracketed alternatives matches the key entry.
			Assert.Equal(1m, model.Evaluate(Info(0, 9, false), "London", "london[uk,england]"));
			Assert.Equal(1m, model.Evaluate(Info(0, 9, false), "England.", "london[uk,england]"));
			Assert.Equal(2m, model.Evaluate(Info(0, 2, false), "a b c", "a*b*c"));
			Assert.Equal(1m, model.Evaluate(Info(1, 9, false), "madrid", "paris"));

			ResponseItemCollection alternatives = new ResponseItemCollection();
			alternatives.Add(Weighted("1", "london", 3));
			alternatives.Add(Weighted("2", "uk", 2));
			ResponseItem london = new ResponseItem("1", alternatives, true);
			// A collection response gives each alternative its own weight: london 3, uk 2.
			Assert.Equal(3m, model.Evaluate(Info(0, 9, true, london), "london", "london[uk,england]"));
			Assert.Equal(2m, model.Evaluate(Info(0, 9, true, london), "uk", "london[uk,england]"));
			Assert.Equal(4m, model.Evaluate(Info(0, 9, true, Weighted("1", "rome", 4)), "rome", "rome"));
			// Spaces around '*' in the key still let rome match.
			Assert.Equal(4m, model.Evaluate(Info(0, 9, true, Weighted("1", "rome", 4)), "rome", "paris * rome"));
		}

		[Fact]
		public void The_items_scoring_model_type_picks_the_model_that_rescores_a_state()
		{
			// The driver opens the multiple-choice item, and its scoring component's limits are
			// then changed for the states below.
			TestDriver.Driver driver = new TestDriver.Driver(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "multiplechoice.xml"), 0, null, null, new StringWriter());
			driver.Show();
			TestQuestion item = (TestQuestion)driver.Item;
			MultipleChoiceComponent choices = (MultipleChoiceComponent)item.ScoringComponent;
			choices.WeightedScoring = false;
			choices.MinimumScore = -2;
			choices.MaximumResponses = 4;
			// Selects the model, encodes the state as UTF-16, and rescores it; raw starts at −9,
			// so a returned value shows the call wrote it.
			Func<SCORINGMODEL_TYPE, string, float> rescore = delegate(SCORINGMODEL_TYPE model, string state)
			{
				item.ScoringModelType = model;
				byte[] response = Encoding.Unicode.GetBytes(state);
				short correct = 0, incorrect = 0, notAttempted = 0, notScored = 0;
				float raw = -9;
				Assert.True(item.RescoreExternalDisplay(ref response, response.Length, ref correct, ref incorrect, ref notAttempted, ref notScored, ref raw));
				return raw;
			};
			Assert.Equal(1f, rescore(SCORINGMODEL_TYPE.MultipleOptionSum, "01*03"));
			// Under the negative model the wrong id 03 cancels the right id 01, and "03*04"
			// reaches the minimum −2 set above.
			Assert.Equal(0f, rescore(SCORINGMODEL_TYPE.MultipleOptionSumNegative, "01*03"));
			Assert.Equal(-2f, rescore(SCORINGMODEL_TYPE.MultipleOptionSumNegative, "03*04"));
			Assert.Equal(0f, rescore(SCORINGMODEL_TYPE.Dichotomous, "01*03"));
			Assert.Equal(3f, rescore(SCORINGMODEL_TYPE.Dichotomous, "01*02"));
			// An External model gives 0 for a state the Dichotomous model scores 3.
			Assert.Equal(0f, rescore(SCORINGMODEL_TYPE.External, "01*02"));
			driver.Dispose();
		}
	}
}
