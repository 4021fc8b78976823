/*
 * Holds the settings one item is scored by: the response items to match, the weighting flag, a
 * per-response score, and the bounds the document's scoring model clamps its total into, with the
 * minimum defaulting to zero.
 */
using Evsanor.IIEditor.Framework.Serialization;
using System.Text.RegularExpressions;

namespace Evsanor.IIEditor.Framework.Scoring
{
	public class ScoreInfo
	{
		private IFormatModel _formatModel;
		private System.Text.RegularExpressions.Regex FormatExpression;
		private bool _isWeighted = false;
		private int _maximumScore;
		private int _minimumScore = 0;
		private ResponseItemCollection _responses;
		private int _scorePerResponse;

		public IFormatModel FormatModel
		{
			get
			{	
				// Resolved on first read by casting FormatExpression; if the cast fails the field
				// stays null and each later read tries again.
				if(_formatModel == null)
				{
					IFormatModel fm = FormatExpression as IFormatModel;
					if(fm != null)
						_formatModel = fm;
				}
				return _formatModel;
			}
		}

		/// <summary>
		/// corresponds to the ISWEIGHTED attribute discussed in CR_089
		/// </summary>
		public bool IsWeighted
		{
			get{ return _isWeighted; }
			set{ _isWeighted = value; }
		}

		public int MaximumScore
		{
			get{ return _maximumScore; }
			set{ _maximumScore = value; }
		}

		public int MinimumScore
		{
			get{ return _minimumScore; }
			set{ _minimumScore = value; }
		}

		public ResponseItemCollection Responses
		{
			get{ return _responses; }
			set{ _responses = value; }
		}

		public int ScorePerResponse
		{
			get{ return _scorePerResponse; }
			set{ _scorePerResponse = value; }
		}
	}
}
