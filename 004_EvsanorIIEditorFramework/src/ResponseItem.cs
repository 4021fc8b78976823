/*
 * Holds one answer choice of an item: its ID, correctness flag, weight, font and an answer object
 * whose kind is tracked in a RESPONSE_TYPE. The typed properties all share the single answer
 * field. Setting TextAnswer, ImageAnswer, RtfAnswer or CollectionAnswer replaces whatever was
 * stored and switches the type. The getters return null or empty when the stored kind does not
 * match. Collections nest further ResponseItems, which the word-list scorer reads for
 * per-alternative weights.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Evsanor.IIEditor.Framework
{
    [Serializable]
	public class ResponseItem
	{
		/// <summary>
		/// The Correct answer is to be shown with Students answer also
		/// </summary>
		private bool _Correct = false;		
		private decimal _Weight = 0.0M;
		private string _ID = "01";
        private Font _font = null;

		private RESPONSE_TYPE _type;
		private object _Answer = System.String.Empty;

        public ResponseItem(){	    }

		/// <summary>
		/// Derives the type from the object: an Image or a GraphicResponse as IMAGE, a
		/// CollectionBase, or a string starting with '{' as RTF; any other string, or null, leaves
		/// the type at its default value.
		/// </summary>
		public ResponseItem(object Answer)
		{
			this._Answer = Answer;
			if(Answer is System.Drawing.Image || Answer is Evsanor.IIEditor.Framework.GraphicResponse)
				this._type = Evsanor.IIEditor.Framework.RESPONSE_TYPE.IMAGE;
			else if(Answer is System.Collections.CollectionBase)
				this._type = Evsanor.IIEditor.Framework.RESPONSE_TYPE.COLLECTION;
			else if(_Answer is System.String && (_Answer as System.String).StartsWith("{"))
				this._type = Evsanor.IIEditor.Framework.RESPONSE_TYPE.RTF;
		}

		/// <summary>
		/// Runs the type detection first, then sets ID and Correct.
		/// </summary>
		public ResponseItem(string ID, object Answer, bool isCorrect) : this (Answer)
		{
			_ID = ID;
			_Correct = isCorrect;
		}

		public bool Correct
		{
			get
			{
				return this._Correct;
			}
			set
			{
				this._Correct = value;
			}
		}

        /// <summary>
        /// Weight is used for both MultipleResponse &amp; FillInBlank.
        /// </summary>
        public decimal Weight
        {
            get
            {
                return _Weight;
            }
            set
            {
                _Weight = value;
            }
        }
       

        /// <summary>
        /// ID is used for both MultipleResponse &amp; FillInBlank
        /// </summary>
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
       

		public RESPONSE_TYPE Type
		{
			get {				return this._type;			}
		}


        public Font Font
        {
            get {return _font;}
            set {_font = value;}
        }

		public string TextAnswer
		{
			set
			{
				this._type = Evsanor.IIEditor.Framework.RESPONSE_TYPE.TEXT;
				// The literal token {BR} is stored as a line break rather than as text.
				if( value == "{BR}") //Check for newline token
					value = System.Environment.NewLine;
				this._Answer = value;
			}
			get
			{
				// For a collection the text of its first child is returned, e.g. a collection
				// holding "red" and "blue" yields "red", and an empty collection yields an empty
				// string; every other type yields null.
				if(this._type == Evsanor.IIEditor.Framework.RESPONSE_TYPE.TEXT)
					return this._Answer as string;
				else if(this._type == Evsanor.IIEditor.Framework.RESPONSE_TYPE.COLLECTION && (this._Answer as ResponseItemCollection).Count > 0)
					return (this._Answer as ResponseItemCollection)[0].TextAnswer;
				else if(this._type == Evsanor.IIEditor.Framework.RESPONSE_TYPE.COLLECTION)
					return string.Empty;

				return null;
			}
		}		
      
		[System.ComponentModel.Editor(typeof(ImagePropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GraphicResponse ImageAnswer
		{
			get
			{
				if(this._Answer is Evsanor.IIEditor.Framework.GraphicResponse)
					return this._Answer as Evsanor.IIEditor.Framework.GraphicResponse;

				return null;
			}
			set
			{
				this._type = Evsanor.IIEditor.Framework.RESPONSE_TYPE.IMAGE;
				this._Answer = value;
			}
		}

      /// <summary>
      /// Gets or sets the default value for the control
      /// </summary>
		[System.ComponentModel.Editor(typeof(TextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string RtfAnswer
		{
			get
			{
				if(this._type != Evsanor.IIEditor.Framework.RESPONSE_TYPE.RTF)
					return null;

				return this._Answer as string;
			}
			set
			{
				this._type = Evsanor.IIEditor.Framework.RESPONSE_TYPE.RTF;
				this._Answer = value;
			}
		}

		public ResponseItemCollection CollectionAnswer
		{
			set
			{
				this._type = Evsanor.IIEditor.Framework.RESPONSE_TYPE.COLLECTION;
				this._Answer = value;
			}
			get
			{
				return this._Answer as Evsanor.IIEditor.Framework.ResponseItemCollection;
			}

		}

        #region IDisposable Implementation
        /// <summary>
        /// Clean up of the ResponseItem
        /// </summary>
		public virtual void Dispose()
		{
		}

#endregion

        /// <summary>
        /// Overload the base ToString() method.
        /// </summary>
        /// <returns>The string based answer if on exists;otherwise return a unique representation</returns>
		public override string ToString()
		{
			// A null answer is replaced in the field by an empty string so the final ToString call
			// cannot fail.
			if(this._Answer == null)
				this._Answer = string.Empty;

			if(this._Answer is Evsanor.IIEditor.Framework.GraphicResponse)
				return string.Format("Selected Image: {0}", this.ID);

			return this._Answer.ToString();
		}

        public virtual ResponseItem Copy()
        {
            // The type is derived again from the answer object by the constructor rather than
            // copied, the answer object itself is shared by both items, and Font is not carried
            // over.
            ResponseItem copy = new ResponseItem(this._Answer);
            copy.Correct = this.Correct;
            copy.ID = this.ID;
            copy.Weight = this.Weight;

            return copy;
        }
    }
}
